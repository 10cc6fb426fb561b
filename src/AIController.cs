using System;
using UnityEngine;

/// <summary>
/// Callback that receives the AIController raising the event.
/// </summary>
public delegate void AIControllerHandler(AIController controller);

/// <summary>
/// Base of the AI characters. States are registered per controller type and each instance stores
/// its own data for them through AISystem; SetState&lt;T&gt; changes state through AISystem's FSM.
/// Each frame the current state updates, then OnMovement runs.
/// </summary>
public class AIController : MonoBehaviour, IAIObject
{
    #region Properties

    private IAIState _currentState;
    private IAIData _data;
    private float _stateTimer;

    /// <summary>
    /// Raised when the controller leaves the scene (it is destroyed).
    /// </summary>
    public event AIControllerHandler OnRelease;

    public IAIState CurrentState
    {
        get { return _currentState; }
    }

    /// <summary>
    /// Data of the current state, set by the state when it begins
    /// </summary>
    public IAIData data
    {
        get { return _data; }
    }

    /// <summary>
    /// Seconds spent in the current state
    /// </summary>
    public float stateTimer
    {
        get { return _stateTimer; }
    }

    public Vector3 position
    {
        get { return transform.position; }
    }

    #endregion

    #region MonoBehaviour Functions

    protected virtual void Awake()
    {
    }

    private void Update()
    {
        _stateTimer += Time.deltaTime;

        if (_currentState != null)
        {
            _currentState.Update(this);
        }

        OnMovement();
    }

    private void OnDestroy()
    {
        if (OnRelease != null)
        {
            OnRelease(this);
        }
    }

    #endregion

    #region States

    public bool IsRegistered(Type type)
    {
        return AISystem.Instance.IsRegistered(type);
    }

    public bool RegisterState<T>(Type type) where T : IAIState
    {
        return AISystem.Instance.RegisterState<T>(type);
    }

    /// <summary>
    /// Stores this instance's data for the state type T
    /// </summary>
    public bool StoreData<T>(IAIData data) where T : IAIState
    {
        return AISystem.Instance.Store<T>(this, data);
    }

    public void SetData(IAIData data)
    {
        _data = data;
    }

    /// <summary>
    /// Changes to the state of type T registered for this controller's type
    /// </summary>
    public void SetState<T>() where T : IAIState
    {
        AISystem.Instance.SetState<T>(this);
    }

    /// <summary>
    /// Called back by the FSM: the old state ends (unless it is the same state, which begins
    /// again), the new one begins and the state timer restarts.
    /// </summary>
    public void SetState(IAIState state)
    {
        if (_currentState != null && _currentState != state)
        {
            _currentState.End(this);
        }

        _currentState = state;
        _stateTimer = 0f;

        if (_currentState != null)
        {
            _currentState.Begin(this);
        }
    }

    #endregion

    #region Movement

    /// <summary>
    /// Whether the controller faces the target within minAngle degrees on the ground plane
    /// </summary>
    public bool IsFacing(Vector3 target, float minAngle)
    {
        Vector3 direction = AIHelper.FlattenY(target) - AIHelper.FlattenY(transform.position);

        return Vector3.Angle(AIHelper.FlattenY(transform.forward), direction.normalized) <= minAngle;
    }

    public virtual bool SetDestination(Vector3 target)
    {
        return false;
    }

    public virtual void Face(Vector3 target)
    {
    }

    public virtual void MoveTowards(Vector3 target)
    {
    }

    public virtual void StopMoving()
    {
    }

    /// <summary>
    /// Runs each frame after the current state's update
    /// </summary>
    protected virtual void OnMovement()
    {
    }

    #endregion
}
