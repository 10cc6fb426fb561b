/*
 * Jiggles this object's local position around a rest point. Every _Speed seconds it picks a new
 * random offset and blends from the last reached offset toward it. After _Length it spends one
 * more _Speed interval blending back to rest, then may disable itself. Shake restarts this cycle
 * from the current position. An enabled shaker also runs one cycle on its own from Start, and its
 * first interval aims at the rest point because _ShakeVector starts at zero.
 */
using UnityEngine;

public class CameraShaker : MonoBehaviour
{
	public enum Shaking {
		Smooth
	}

	//======================================================
	//	Attributes 
	//======================================================
	public Transform _Camera;
	
	public bool _InfinateShake = false;
	public bool _DisableOnComplete = true;
	
	public Shaking _Shaking = Shaking.Smooth;
	public float _Speed = 0.2f;
	public float _ShakeX = 0.1f;
	public float _ShakeY = 0.1f;
	public float _ShakeZ = 0.1f;
	public float _Multiplier = 1.0f;
	public float _Length = 3.0f;
	
	float _TotalShake, _CurrentShake;
	Vector3 _StartPosition;
	Vector3 _LastShakePosition;
	Vector3 _ShakeVector = Vector3.zero;

	//======================================================
	//	Cycle Methods 
	//======================================================
	void Awake() {
		// The serialized _Camera is replaced here, so the shaker always moves its own transform.
		_Camera = this.transform;
	}
	
	void Start() {
		_LastShakePosition = _StartPosition = _Camera.localPosition;
	}
	
	//======================================================
	//	Support Methods 
	//======================================================
	/// <summary>
	/// 	Shake the camera
	/// </summary>
	/// <param name="length">
	/// A <see cref="System.Single"/>
	/// </param>
	public void Shake(float length, bool immediately) {
		_Length = length;
		
		_TotalShake = 0.0f;
		_CurrentShake = 0.0f;
		_StartPosition = _Camera.localPosition;
		_LastShakePosition = _StartPosition;
		_ShakeVector = ShakeOffset;
		
		// Re-enabling happens only when immediately is true and the shaker disables itself on
		// completion; otherwise the enabled state is left as it is.
		if (immediately && _DisableOnComplete && !enabled) {
			enabled = true;	
		}
	}
	
	/// <summary>
	/// Each axis is drawn on its own within plus or minus its extent times _Multiplier: _ShakeX 0.1
	/// with _Multiplier 2 gives x between -0.2 and 0.2.
	/// </summary>
	Vector3 ShakeOffset { 
		get {
			return new Vector3(
				Random.Range(-_ShakeX, _ShakeX) * _Multiplier,
				Random.Range(-_ShakeY, _ShakeY) * _Multiplier,
				Random.Range(-_ShakeZ, _ShakeZ) * _Multiplier
				);
		}
	}
	
	void SmoothShake() {
		_CurrentShake += Time.deltaTime;
		
		// With _Length 3 and _Speed 0.2, shaking runs for 3 seconds and settling until 3.2; an
		// infinite shake never leaves this branch.
		if (_InfinateShake || (!_InfinateShake && _TotalShake < _Length)) {
			_TotalShake += Time.deltaTime;
	
			// Reached time for a new rotation, set the new values
			if (_CurrentShake >= _Speed) {
				// At the end of an interval the position snaps to the target, which becomes the
				// start of the next blend; with _CurrentShake reset to 0 the lerp below is skipped
				// this frame.
				_Camera.localPosition = _StartPosition + _ShakeVector;
		
				_LastShakePosition = _Camera.localPosition;
				_ShakeVector = ShakeOffset;
				
				_CurrentShake = 0.0f;
			}
			
			// See how close we are to the next shake
			if (_CurrentShake != 0) {
				// Fraction of the current interval, from just above 0 to below 1, blending from
				// the last reached target toward the new one.
				float		val = _CurrentShake / _Speed;
				_Camera.localPosition = Vector3.Lerp(_LastShakePosition, _StartPosition + _ShakeVector, val);
			}
		} else 
		//========================================================
		// Settling phase
		//========================================================
		if (_InfinateShake || (!_InfinateShake && (_TotalShake < (_Length + _Speed)))) {
			// Lerp back
			_TotalShake += Time.deltaTime;
			// _CurrentShake carries over from the shaking phase, so the return blend may start
			// part way through and is clamped so it reaches rest once a full interval has passed.
			if (_CurrentShake == 0) {					
				_Camera.localPosition = _LastShakePosition;
			} else {
				_Camera.localPosition = 
					Vector3.Lerp(_LastShakePosition,
								 _StartPosition, 
								 Mathf.Clamp(_CurrentShake / _Speed, 0.0f, 1.0f));
			}
		} else if (_DisableOnComplete) {
			// Disable to stop further updates
			enabled = false;
		}
	}
	
	//================================================
	//	Cycle Methods 
	//================================================
	void Update() {
		switch (_Shaking) {
			case Shaking.Smooth:
				SmoothShake();
				break;
		}
	}
	
}
