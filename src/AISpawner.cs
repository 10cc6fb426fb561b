/*
 * Spawns enemy prefabs from FixedUpdate whenever the spawn interval has passed. It places them at
 * this object, at child AISpawnPoint transforms, or at a random pick of either. At most
 * _maxReleased spawned controllers live at once: each is kept in a fixed-size pool until its
 * OnRelease event frees the slot. Unless endless, spawning stops after _maxSpawnable spawns in
 * total, and Depleted is raised when that count is reached. Spawning can also be skipped while
 * anything on the blocked layers overlaps the trigger sphere.
 */
using UnityEngine;
using System;

[RequireComponent(typeof(SphereCollider))]
public class AISpawner : MonoBehaviour {

  public enum SpawnMethod {
    Self,
    Points,
    Both
  }

  public enum SelectionMethod {
    Sequence,
    Randomized
  }

  /// <summary>
  /// Raised from Spawn after each successful spawn that leaves the lifetime count at or above
  /// _maxSpawnable.
  /// </summary>
  public event AISpawnerHandler Depleted;

	[SerializeField] private bool          _endless;
  /// <summary>
  /// Sets both the size of the released pool and the cap on controllers alive at once.
  /// </summary>
  [SerializeField] private int           _maxReleased = 3;
  [SerializeField] private int           _maxSpawnable = 10;
  [SerializeField] private float         _startDelay = 1.5f;
  [SerializeField] private float         _frequency = 3.0f;
  [SerializeField] private bool          _dontSpawnIfBlocked = true;

  [SerializeField] private Vector3       _spawnOffset = Vector3.zero;
  [SerializeField] private SpawnMethod   _spawnMethod;
  [SerializeField] private SelectionMethod _selectionMethod;
  [SerializeField] private LayerMask     _blockedMask;
  [SerializeField] private GameObject[]  _enemyTypes;

  [SerializeField] private AIGraph       _targetGraph;

  int _currentEnemyType  = 0;
  /// <summary>
  /// Counts controllers currently alive from this spawner: Spawn raises it and release lowers it,
  /// while the lifetime count never goes down.
  /// </summary>
  int _spawnCount        = 0;
  int _totalLifetimeSpawn= 0;
  float  _lastSpawnTime  = 0.0f;

  AIController[] _releasedPool              = null;
  SphereCollider _collider                  = null;
  Transform      _transform                 = null;
  AISpawnPoint[] _spawnPoints               = null;

  //===========================================================================

  void Awake() {
    // With no prefabs the spawner disables itself, which stops FixedUpdate and makes Spawn return
    // false.
    if (_enemyTypes == null || _enemyTypes.Length == 0) {
      enabled = false;
      return;
    }

    Debug.Log("Awakening SPAWNER!");
    _releasedPool = new AIController[_maxReleased];
    _collider = GetComponent<SphereCollider>();
    _transform = transform;
    // Made a trigger so the sphere marks an area without blocking anything; IsBlocked uses its
    // center and radius.
    _collider.isTrigger = true;

    if (_spawnMethod != SpawnMethod.Self) {
      // Spawn points are gathered from children only when they can be used, so _spawnPoints stays
      // null for Self.
      _spawnPoints = GetComponentsInChildren<AISpawnPoint>();

      foreach (var sp in _spawnPoints) {
        sp.OnDetect += SpawnPoint_Detect;
      }
    }
  }

  //===========================================================================

  void Start() {
    // Backdates the last spawn time. With frequency 3.0, startDelay 1.5 and Time.time 0, it starts
    // at -1.5, so the FixedUpdate check (-1.5 + 3 = 1.5) first passes after the start delay.
    _lastSpawnTime = Time.time - _frequency + _startDelay;
  }

  //===========================================================================

  void SpawnPoint_Detect(AISpawnPoint spawnPoint) {
  
  }

  //===========================================================================

  public bool CanSpawn {
    get {
      // Endless spawners ignore the lifetime cap and limit only how many are alive.
      if (_endless) {
        return _spawnCount < _maxReleased;
      }
      else {
        if (_totalLifetimeSpawn >= _maxSpawnable) {
          return false;
        }

        return _enemyTypes.Length > 0 && _spawnCount < _maxReleased;
      }
    }
  }

  //===========================================================================

  public bool IsBlocked {
    get {
      return Physics.CheckSphere(_transform.position + _collider.center, _collider.radius, _blockedMask.value);
    }
  }

  //===========================================================================

  private GameObject GetAIType() {
    int typeIndex = -1;
    switch (_selectionMethod) {
      case SelectionMethod.Sequence   :
        // The counter keeps growing and is wrapped by modulo; with 3 types and the counter at 4,
        // index 4 wraps to 1.
        typeIndex = _currentEnemyType++;
        if (typeIndex >= _enemyTypes.Length) {
          typeIndex %= _enemyTypes.Length;
        }
        break;
      case SelectionMethod.Randomized :
        typeIndex = UnityEngine.Random.Range(0, _enemyTypes.Length);
        break;
    }

    if (typeIndex == -1) {
      return null;
    }

    return _enemyTypes[typeIndex];
  }

  //===========================================================================

  private Transform GetSpawnPoint() {

    switch (_spawnMethod) {
      case SpawnMethod.Both:
        // The upper bound is exclusive, so one extra index stands for this transform; with 3
        // points, each of the four choices has the same chance.
        int randomIndex = UnityEngine.Random.Range(0, _spawnPoints.Length + 1);
        if (randomIndex == _spawnPoints.Length) {
          return _transform;
        }
        else {
          return _spawnPoints[randomIndex].transform;
        }
      case SpawnMethod.Points:
        int spIndex = UnityEngine.Random.Range(0, _spawnPoints.Length);
        return _spawnPoints[spIndex].transform;

      case SpawnMethod.Self:
      default:
        return _transform;
    }
  }

  //===========================================================================
 
  public bool Spawn() {
    // Each guard returns false without updating _lastSpawnTime, so FixedUpdate tries again on the
    // next physics step.
    if (!enabled || !CanSpawn) {
      return false;
    }

    if (_dontSpawnIfBlocked && IsBlocked) {
      return false;
    }

    var spawnPrefab = GetAIType();

    if (!spawnPrefab) {
      return false;
    }

    var spawnPoint = GetSpawnPoint();

    GameObject newObject = Instantiate(spawnPrefab, 
                                       (spawnPoint.position + _spawnOffset), 
                                       spawnPoint.rotation) as GameObject;

    var controller = newObject.GetComponent<AIController>();

    // The controller may sit on the root or on a child; if none is found, the instance remains in
    // the scene but is not counted.
    if (!controller) {
      controller = newObject.GetComponentInChildren<AIController>();
    }
    
    if (!controller) {
      return false;
    }

    // The release handler later frees this controller's pool slot and lowers the alive count.
    controller.OnRelease += new AIControllerHandler(AIController_OnRelease);
    OnNewController(controller);

    // CanSpawn kept _spawnCount below the pool size, so a free slot exists as long as the count
    // matches the pool contents.
    for (int i = 0; i < _releasedPool.Length; ++i) {
      if (_releasedPool[i] == null) {
        _releasedPool[i] = controller;
        break;
      }
    }
    _spawnCount++;

    _totalLifetimeSpawn++;
    _lastSpawnTime = Time.time;

    if (_totalLifetimeSpawn >= _maxSpawnable && Depleted != null) {
      Depleted(this);
    }

    return true;
  }

  //===========================================================================
  /// <summary>
  /// Called when a new AIController runs, let's the descendant so her and do what
  /// it's gotta do. 
  /// </summary>
  protected virtual void OnNewController(AIController controller) {

  }

  //===========================================================================

  void AIController_OnRelease(AIController controller) {
    // Controllers that are not in the pool are ignored. A match clears its slot, lowers the alive
    // count and unsubscribes; a new delegate for the same method and target compares equal, so it
    // removes the old one.
    for (int i = 0; i < _releasedPool.Length; ++i) {
      var c = _releasedPool[i];
      if (c != controller) {
        continue;
      }
 
      _releasedPool[i] = null;
      _spawnCount--;
      controller.OnRelease -= new AIControllerHandler(AIController_OnRelease);
      return;
    }
  }

  //===========================================================================

  void FixedUpdate () {
    // With frequency 3 and the last spawn at 1.5, the next attempt comes at 4.5.
    if (Time.time < _lastSpawnTime + _frequency) {
      return;
    }

    Spawn();
  }

  void OnDrawGizmos() {

    Gizmos.DrawIcon(transform.position + _spawnOffset, "ai_spawn.png");

    var c = Gizmos.color;
    Gizmos.color = Color.yellow;
    Gizmos.DrawSphere(transform.position + _spawnOffset, 0.02f);
    Gizmos.color = c;
  }
}
