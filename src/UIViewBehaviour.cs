/*
 * Moves a transform through queued position and angle targets, one at a time. MoveTo and
 * TransformTo only enqueue; nothing runs until StartAnimations. Update then steps the queue head
 * through begin, update and end states. The head stays queued until its move finishes and is only
 * dequeued then.
 */
using UnityEngine;

///<summary>
/// View Behaviour: a crude statemachine handling queued transforms.
///</summary>
public class UIViewBehaviour : MonoBehaviour 
{
	public enum UIState
	{
		None,
		BeginTransition,
		UpdateTransition,
		EndTransition,
	}

	/// <summary>
	/// Holds one queued move. The start values are empty until SetStart records the transform at
	/// the moment the move begins.
	/// </summary>
	public class UIAnimate
	{
		public Vector2 TargetPosition;
		public float TargetAngle;
		public float Length;

		public Vector2 StartPosition;
		public float StartAngle;
		
		public UIAnimate( Vector2 position, float angle, float seconds )
		{
			this.TargetPosition = position;
			this.TargetAngle = angle;
			this.Length = seconds;
		}

		/// <summary>
		/// The start is taken when the move begins, not when it is queued, so each move starts
		/// where the previous one ended.
		/// </summary>
		public void SetStart( Transform transform )
		{
			this.StartPosition = transform.position;
			this.StartAngle = transform.eulerAngles.z;
		}
	}

	private Transform _transform;
	private bool _IsAnimating = false;
	private UIState _CurrentState;
	private FQueue _AnimateQueue = new FQueue();

	private void Awake()
	{
		_transform = transform;
	}

	public void MoveTo( Vector2 position, float lengthInSeconds )
	{
		// An angle of NaN selects the move-only path in UpdateTransition.
		_AnimateQueue.Enqueue(new UIAnimate(position, float.NaN, Mathf.Max(0.001f, lengthInSeconds) ));
	}

	public void TransformTo( Vector2 position, float angle, float lengthInSeconds )
	{
		// The 0.001 s floor keeps Length above zero, so the per-frame fraction in UpdateTransition
		// never divides by zero.
		_AnimateQueue.Enqueue(new UIAnimate(position, angle, Mathf.Max(0.001f, lengthInSeconds)));
	}

	public void StartAnimations()
	{
		_IsAnimating = true;
	}

	public void StopAnimations()
	{
		_IsAnimating = false;
	}

	private void BeginTransition()
	{
		(_AnimateQueue.Peek() as UIAnimate).SetStart(_transform);
		_CurrentState = UIState.UpdateTransition;
	}

	private void UpdateTransition()
	{
		UIAnimate animate = _AnimateQueue.Peek() as UIAnimate;
		// dt is the fraction of the move made this frame, so the whole move takes Length seconds.
		float dt = Time.deltaTime / animate.Length;
		// For a move from (0,0) to (10,0) over 2 s at 60 fps, each step is about 0.083 units;
		// MoveTowards stops exactly at the target.
		Vector2 step = (animate.TargetPosition - animate.StartPosition) * dt;
		// Only a move queued through MoveTo (angle NaN) leaves the angle as it is.
		if ( !float.IsNaN(animate.TargetAngle) )
		{
			Vector3 temppos = _transform.position;
			Vector3 tempeuler = _transform.eulerAngles;
			
			temppos.x = Mathf.MoveTowards(temppos.x, animate.TargetPosition.x, Mathf.Abs(step.x));
			temppos.y = Mathf.MoveTowards(temppos.y, animate.TargetPosition.y, Mathf.Abs(step.y));
			// The angle advances by the shortest start-to-target difference times dt, so it
			// finishes in the same time as the position.
			tempeuler.z = Mathf.MoveTowardsAngle(tempeuler.z, animate.TargetAngle, Mathf.Abs(Mathf.DeltaAngle(animate.StartAngle, animate.TargetAngle)) * dt);
			
			_transform.position = temppos;
			_transform.eulerAngles = tempeuler;
			
			if ( Vector2.Distance( _transform.position, animate.TargetPosition) <= 0.0001f &&
			     Mathf.Abs(animate.TargetAngle - tempeuler.z) <= 0.00001f )
			{
				_CurrentState = UIState.EndTransition;
			}
		}
		else
		{
			Vector3 temppos = _transform.position;
			
			temppos.x = Mathf.MoveTowards(temppos.x, animate.TargetPosition.x, Mathf.Abs(step.x));
			temppos.y = Mathf.MoveTowards(temppos.y, animate.TargetPosition.y, Mathf.Abs(step.y));

			_transform.position = temppos;
			
			if ( Vector2.Distance( _transform.position, animate.TargetPosition) <= 0.0001f )
			{
				_CurrentState = UIState.EndTransition;
			}
		}
	}

	private void EndTransition()
	{
		_AnimateQueue.Dequeue();
		_CurrentState = UIState.None;
	}

	/// <summary>
	/// Starting from None, the first frame only sets BeginTransition, and the next frame captures
	/// the start. After a move ends, the same frame dequeues it and queues up BeginTransition for
	/// the next entry.
	/// </summary>
	private void Update()
	{
		if ( !_IsAnimating ) { return; }
		
		if ( _AnimateQueue.Count > 0 )
		{
			switch(_CurrentState)
			{
			case UIState.BeginTransition:
				this.BeginTransition();
				break;
			case UIState.UpdateTransition:
				this.UpdateTransition();
				break;
			case UIState.EndTransition:
				this.EndTransition();
				break;
			}
			
			if ( _CurrentState == UIState.None && _AnimateQueue.Count > 0 )
			{
				_CurrentState = UIState.BeginTransition;
			}
		}
	}
}
