using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Regulates how many AI can exist on the screen at a certain time.
/// This is due to conditions and cheeses scripts.
/// 
/// AIRegulator will regulate how many targets are allowed to attack depending
/// on condition. They can be ordered by who walks into the trigger first,
/// as the way they turn or even the distance they are from the player.
/// 
/// The limitations of using a simple ordering system is AI can pass each
/// other the worst case is they fight each other in confusion. To accommodate
/// this we use different orders.
/// 
/// Ordering when inside the trigger from their default ordering system will purely
/// just change the way they are currently ordered. The actual ordering of who is
/// allowed to attack is sustained within the actual AI.
/// </summary>
public abstract class AIRegulator : MonoBehaviour
{
    /// <summary>
    /// Decides which queued controller MakeNewActive promotes when an active slot frees.
    /// </summary>
    public enum Ordering
    {
        FirstInFirst,           // First ai in will be the first to attack.(Default)
        LastInFirst,            // Last one to spot will be first
        Randomised              // Spotted AI will have a random position
    }

    public enum ActiveConditions
    {
        Closest,                // Shortest distance to target is active.
        Turn,                   // Depending on the AI, basic soldier can only attack when not running as he has no turn / run animation.
    }

    public class ControllerInfo
    {
        public AIController controller;
        public float distance;

        public ControllerInfo(AIController con, float dist)
        {
            controller = con;
            distance = dist;
        }
    }

    [SerializeField]
    private Ordering _ordering;

    [SerializeField]
    private ActiveConditions _condition;

    /// <summary>
    /// Max size back behind target
    /// </summary>
    [SerializeField]
    private int _maxAIQueue = 12;

    [SerializeField]
    private int _maxActive = 4;

    /// <summary>
    /// Distance back from the character those who dont attack will wait
    /// </summary>
    [SerializeField]
    private float _waitingDistance = 4f;

    [SerializeField]
    private float _minimumAttackDistance = 0.5f;

    [SerializeField]
    private float _updateFrequency = 0.5f;

    private float _lastUpdate;

    private int _currentAICount;
    private int _totalAICount;

    private List<AIController> _queue;
    private List<AIController> _active;

    public float waitingDistance { get { return _waitingDistance; } }

    public float minimumAttackDistance { get { return _minimumAttackDistance; } }

    public Vector3 GetWaitingPosition(Vector3 position)
    {
        // Point on the waiting ring in the direction of position. Example: regulator at origin,
        // position (10, 0, 0), waiting distance 4 gives (4, 0, 0). Height is not flattened, and a
        // position equal to the regulator's yields the regulator's own position.
        return ((position - this.position).normalized * _waitingDistance) + this.position;
    }

    public Vector3 GetMinimumPosition(Vector3 position)
    {
        // Same as GetWaitingPosition, on the minimum attack ring.
        return ((position - this.position).normalized * _minimumAttackDistance) + this.position;
    }

    private Transform _transform = null;

    void Awake()
    {
        // Both limits must be positive; failing here surfaces a bad setup at load instead of
        // later.
        if (_maxAIQueue <= 0)
        {
            throw new System.ArgumentException("Max Queue size has be be at least one!");
        }

        if (_maxActive <= 0)
        {
            throw new System.ArgumentException("Max Attackers has to be greater then zero!");
        }

        // Hard cap on registered controllers; with the defaults 12 + 4 = 16.
        _totalAICount = _maxAIQueue + _maxActive;

        _queue = new List<AIController>(_maxAIQueue);
        _active = new List<AIController>(_maxActive);
        
        // Cached once; position and the sorting read it, so both need Awake to have run.
        _transform = transform;
    }

    /// <summary>
    /// We want to make sure we clear anything that might have been previously there when soft loading the game.
    /// </summary>
    void OnLevelWasLoaded()
    {
        Debug.Log("Clear Regulator on Level Loaded");
        _queue.Clear();
        _active.Clear();
        _currentAICount = 0;
    }

    public Vector3 position { get { return _transform.position; } }

    /// <summary>
    /// Can any AI attack right now?
    /// </summary>
    public bool CanAttack { get { return _active.Count < _maxActive; } }

    /// <summary>
    /// Registers an AI into the queue depending on its position in the queue
    /// </summary>
    /// <param name="controller"></param>
    public bool Register(AIController controller)
    {
        // Once the cap is reached even an already registered controller gets false, because this
        // check runs before the duplicate check.
        if (_currentAICount >= _totalAICount)
        {
            return false;
        }

        // A duplicate is accepted without counting it again, keeping _currentAICount equal to the
        // entries held.
        if (_queue.Contains(controller) || _active.Contains(controller))
        {
            return true;
        }
        
        // Active slots fill first; only the overflow goes to the queue.
        if (_active.Count < _maxActive)
        {
            _active.Add(controller);
        }
        else
        {
            _queue.Add(controller);
        }

        _currentAICount++;

        return true;
    }

    public bool IsActive(AIController controller)
    {
        return _active.Contains(controller);
    }

    /// <summary>
    /// Callers must ensure the queue is not empty; indexing an empty list throws.
    /// </summary>
    private void MakeNewActive()
    {
        AIController newActive = null;
        switch (_ordering)
        {
            case Ordering.FirstInFirst:
                newActive = _queue[0];
                _queue.RemoveAt(0);
                break;
            
            case Ordering.LastInFirst:
                newActive = _queue[_queue.Count - 1];
                _queue.RemoveAt(_queue.Count - 1);
                break;
            
            case Ordering.Randomised:
                // The int overload's upper bound is exclusive, so index stays within the list.
                int index = Random.Range(0, _queue.Count);
                newActive = _queue[index];
                _queue.RemoveAt(index);
                break;

            default:
                return; 
        }

        _active.Add(newActive);
    }

    public bool Unregister(AIController controller)
    {
        bool success = true;

        if (_active.Contains(controller))
        {
            _active.Remove(controller);
        }
        else if (_queue.Contains(controller))
        {
            _queue.Remove(controller);
        }
        else
        {
            success = false;
        }

        // Only a real removal lowers the count.
        if (success)
        {
            _currentAICount--;
        }

        // When active count is lower then the active number
        // lets go ahead and add one new active
        if (success && _queue.Count > 0 && _active.Count < _maxActive)
        {
            MakeNewActive();
        }

        // Runs even when nothing was removed.
        if (_condition == ActiveConditions.Closest)
        {
            SortByClosest();
        }
        
        return success;
    }

    /// <summary>
    /// Redistributes all controllers so the nearest fill the active slots and the rest queue by
    /// distance.
    /// </summary>
    private void SortByClosest()
    {
        // If every controller fits in the active slots, order does not matter.
        if (_currentAICount <= _maxActive)
        {
            return;
        }
        
        // We'll use a simple selection sort for sorting the list by all
        // ai's that are currently allocated.
        ControllerInfo[] infos = new ControllerInfo[_currentAICount];
        // j counts filled slots; destroyed controllers are skipped, leaving null entries past j.
        int j = 0;

        Vector3 pos = _transform.position;
        Vector3 posAI;
        float dist;
        for (int i = 0; i < _queue.Count; ++i)
        {
            if (!_queue[i])
            {
                continue;
            }

            posAI = _queue[i].transform.position;
            dist = Vector3.Distance(pos, posAI);
            infos[j++] = new ControllerInfo(_queue[i], dist);
        }
        
        for (int i = 0; i < _active.Count; ++i )
        {
            // Unity's bool conversion is false for destroyed objects as well as null.
            if (!_active[i])
            {
                continue;
            }

            posAI = _active[i].transform.position;
            dist = Vector3.Distance(pos, posAI);
            infos[j++] = new ControllerInfo(_active[i], dist);
        }

        ControllerInfo u, v;
        // Swaps the contents of the info objects, not the slots, so infos[i] ends each pass
        // holding the nearest remaining controller.
        for (int i = 0;  i < j ; ++i)
        {
            u = infos[i];
            for (int k = i+1;  k < j ; ++k)
            {
                v = infos[k];
                if (v.distance < u.distance)
                {
                    AIController tcontroller = u.controller;
                    float tdistance = u.distance;
                    u.controller = v.controller;
                    u.distance = v.distance;
                    v.controller = tcontroller;
                    v.distance = tdistance;
                }
            }
        }

        _active.Clear();
        _queue.Clear();

        for (int i = 0; i < _currentAICount; ++i)
        {
            u = infos[i];

            // Slots past j stay null when controllers were skipped above.
            if (u == null)
            {
                continue;
            }

            if (i < _maxActive)
            {
                _active.Add(u.controller);
            }
            else if (i < _currentAICount)
            {
                _queue.Add(u.controller);
            }

            u.controller = null;
        }
        // Recounting drops skipped controllers from the count.
        _currentAICount = _active.Count + _queue.Count;

        infos = null;
        u = null;
        v = null;
    }

    public void Update()
    {

    }

    void LateUpdate()
    {
        float time = Time.time;
        // Sorts at most once per _updateFrequency seconds; with the default 0.5 that is about
        // twice a second.
        if (time <= _lastUpdate + _updateFrequency)
        {
            return;
        }

        switch (_condition)
        {
            case ActiveConditions.Closest:
                SortByClosest();
                break;

            case ActiveConditions.Turn:
                break;
        }

        _lastUpdate = Time.time;
    }

    void OnDrawGizmos()
    {
        Color prev = Gizmos.color;

        Gizmos.color = Color.cyan;

        // Cyan ring marks the waiting distance, red the minimum attack distance, both on the XZ
        // plane.
        AIHelper.DrawGizmoCircleY(transform.position, _waitingDistance, 16);

        Gizmos.color = Color.red;
        AIHelper.DrawGizmoCircleY(transform.position, _minimumAttackDistance, 16);
        
        Gizmos.color = prev;
    }
}
