/*
 * Moves each listed material's alpha back and forth between an out and an in target, and can
 * scroll its main texture, with one Blending entry per material. The component forwards its own
 * Start and Update to every entry. Each entry keeps its own alpha, direction and start time, and
 * changes nothing until its start wait has passed.
 */
using UnityEngine;

/// <summary>
/// Fades a series of materials in and out
/// </summary>
public class BlendTransitions : MonoBehaviour {
	//=========================================================================
    //  Blending
    //=========================================================================
	[System.Serializable]
	public class Blending {
		public Material _Material;
		
		public TransitionDirection _StartFadeDirection;
		public float _StartAlpha = 1;
		
		public float _StartWaitLength = 0;
		public float _TransitionLength = 1;
		
		public float _InTarget = 1;
		public float _OutTarget = 0;
		
		public bool _EnableScrolling;
		public Vector2 _ScrollSpeed = Vector2.one;
		
		/// <summary>
		/// Runtime state, rebuilt by Start and not saved with the component.
		/// </summary>
		[System.NonSerialized] public float _CurrentAlpha;
		[System.NonSerialized] public TransitionDirection _CurrentDirection;
		
		float _StartTime;

		public void Start() {
			_CurrentAlpha = _StartAlpha;
			_CurrentDirection = _StartFadeDirection;
			_StartTime = Time.time + _StartWaitLength;
			
			// Scrolling always begins from a zero offset.
			_Material.mainTextureOffset = Vector2.zero;
		}
		
		public void Update() {
			// Until the wait passes, alpha, scroll and color are all left alone, so the material
			// keeps the alpha it already had.
			if (Time.time < _StartTime) return;
			
			//=====================================================================
			// Update Transition
			//=====================================================================
			if (_CurrentDirection == TransitionDirection.Out) {
				// Alpha snaps to the target once within 0.01 of it and then reverses. Otherwise it
				// moves at 1/_TransitionLength per second, so with targets 0 and 1 and a length of
				// 2 each half of the cycle takes about 2 seconds.
				if (_CurrentAlpha <= _OutTarget + 0.01f) {
					_CurrentAlpha = _OutTarget;
					_CurrentDirection = TransitionDirection.In;
				} else 
					_CurrentAlpha = Mathf.MoveTowards(_CurrentAlpha, _OutTarget, Time.deltaTime / _TransitionLength);
			} else if (_CurrentDirection == TransitionDirection.In) {
				if (_CurrentAlpha >= _InTarget - 0.01f) {
					_CurrentAlpha = _InTarget;
					_CurrentDirection = TransitionDirection.Out;
				} else 
					_CurrentAlpha = Mathf.MoveTowards(_CurrentAlpha, _InTarget, Time.deltaTime / _TransitionLength);
			}
			
			//=====================================================================
			//	Scroll Texture
			//=====================================================================
			if (_EnableScrolling) {
				Vector2	offset = _Material.mainTextureOffset;
				offset += (_ScrollSpeed * Time.deltaTime);
				// Reaching 1 or -1 on an axis resets that axis to 0 instead of carrying the
				// remainder over.
				if (offset.x >= 1 || offset.x <= -1) offset.x = 0;
				if (offset.y >= 1 || offset.y <= -1) offset.y = 0;

				_Material.mainTextureOffset = offset;
			}
			

			//=====================================================================
			//	Update color
			//=====================================================================
			_Material.color = new Color(_Material.color.r, _Material.color.g, _Material.color.b, _CurrentAlpha);
		}
	}
	
	//=========================================================================
	//	Attributes 
	//=========================================================================
	public Blending[] _Blends;
	
	
	//=========================================================================
	//	Cycle Methods 
	//=========================================================================
	void Start() {
		// Blending is a plain serializable class, so its Start and Update run only when forwarded
		// from here.
		foreach (Blending b in _Blends) {
			b.Start();
		}
	}
	
	void Update() {
		foreach (Blending b in _Blends) {
			b.Update();
		}
	}
}
