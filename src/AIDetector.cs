/*
 * Answers whether colliders, tagged objects or transforms are close to this object or visible to
 * it. Nearness is a distance or overlap-sphere test against the near radius. Sight is a cone test
 * around a flattened eye forward, followed by a physics raycast that must hit the target first.
 * CanDetect combines both and returns proximity flags in an AIDetectInfo. Radius, height, scope
 * distance and angle can be changed at runtime, either at once or eased by FixedUpdate toward
 * target values seeded in Awake, with the component enabling itself while easing.
 */
using UnityEngine;
using System;

public class AIDetector : MonoBehaviour {

  /// <summary>
  /// Settings for the nearby test; radius drives the tests, while in this class shape and height
  /// only change the gizmo that is drawn.
  /// </summary>
  [Serializable]
  public class NearTest {
    public Transform nearTransform = null;
    /// <summary>
    /// Runtime goals for easing radius and height; they are not serialized, are copied from radius
    /// and height in Awake, and are set by ChangeNearTest.
    /// </summary>
    [NonSerialized]
    public float targetRadius = 0.0f;
    [NonSerialized]
    public float targetHeight = 0.0f;

    public Shape shape = Shape.Sphere;
    public float radius = 3.0f;
    public float height = 2.0f;  // only effective for Cylinders
    public float transitionLength = 0.5f;
  }

  //===========================================================================

  [Serializable]
  public class ScopeTest {
    /// <summary>
    /// Switches the sight cone on; when false, CanDetect relies on the nearby test alone and no
    /// wedge is drawn.
    /// </summary>
    public bool enabled;
    public Transform eyeTransform = null;
    public float eyeLevel = 0.0f;  // from transform of this object
    public bool invertForward = false;
    /// <summary>
    /// Runtime goals for ChangeScopeTest easing, seeded in Awake from forwardAngle and distance.
    /// </summary>
    public float targetForwardAngle = 0.0f;
    public float targetDistance = 0.0f;

    /// <summary>
    /// Full cone width in degrees; InScope accepts up to half of it on each side, so 90 allows 45
    /// degrees left or right.
    /// </summary>
    public float forwardAngle = 90.0f;
    public float distance = 5.0f;
    public float height = 1.0f;
    public float transitionLength = 0.5f;
  }

  //===========================================================================

  public enum InternalState {
    /// <summary>
    /// None means no easing is pending; Animating is set by the Change methods and cleared by
    /// FixedUpdate once every value has reached its target.
    /// </summary>
    None = 0,
    Animating
  }
  
  //===========================================================================

  public enum Shape {
    Circle = 0,
    Sphere,
    Cylinder
  }

  //===========================================================================

  public enum Region {
    Middle = 0,
    Above,
    Below
  }

  //===========================================================================

  [SerializeField]
  private bool _useCache = false;
  /// <summary>
  /// When true, ChangeNearTest and ChangeScopeTest ease values over several physics steps instead
  /// of applying them at once.
  /// </summary>
  [SerializeField]
  private bool _animateChanges = false;
  /// <summary>
  /// Layer name passed to AIDetectorCache.Create; Awake throws if it is empty while the cache is in
  /// use.
  /// </summary>
  [SerializeField]
  private string _cacheLayer = "Default";
  [SerializeField]
  private NearTest _nearTest = new NearTest();
  [SerializeField]
  private ScopeTest _scopeTest = new ScopeTest();
  /// <summary>
  /// Physics layers considered by the overlap spheres and scope raycasts in the near and sight
  /// tests.
  /// </summary>
  [SerializeField]
  private LayerMask _testMask;
  [SerializeField]
  private Color _color = Color.green;

  private AIDetectorCache _cache = null;
  private InternalState _internalState = InternalState.None;
  private Transform _transform = null;
  /// <summary>
  /// Optional NavMeshAgent on the same object; when present, RayCast tests the navmesh instead of
  /// physics.
  /// </summary>
  private NavMeshAgent _agent = null;

  //===========================================================================

  public void SetCache(AIDetectorCache cache) {
    _cache = cache;
  }

  //===========================================================================

  public float nearRadius {
    get {
      return _nearTest.radius;
    }

    set {
      _nearTest.radius = value;
    }
  }

  //===========================================================================

  public bool enableScope {
    get {
      return _scopeTest.enabled;
    }

    set {
      _scopeTest.enabled = value;
    }
  }

  //===========================================================================

  void Awake() {
    // The properties below read this cached transform and fall back to transform when called
    // before Awake, for example from OnDrawGizmos in the editor.
    _transform = transform;
    _agent = GetComponent<NavMeshAgent>();
    // Seeding the targets with the current values keeps FixedUpdate from easing anything until a
    // Change method sets new targets.
    _nearTest.targetRadius = _nearTest.radius;
    _nearTest.targetHeight = _nearTest.height;
    _scopeTest.targetDistance = _scopeTest.distance;
    _scopeTest.targetForwardAngle = _scopeTest.forwardAngle;

    // A cache is created only when _useCache is set, and it needs a layer name; a null or empty
    // name throws ArgumentException here.
    if (_useCache) {
      if (string.IsNullOrEmpty(_cacheLayer)) {
        throw new ArgumentException("You must specify a cache layer name "   +
                                    "to allower cache to detect collision "  +
                                    "pairs");
      }
      SetCache(AIDetectorCache.Create(gameObject, _cacheLayer));
    }
  }

  //===========================================================================
  /// <summary>
  /// Returns the eye position; used for line-of-sight. If an eye transform was
  /// supplied, its position is used as the origin of the eyes. If not, eye level
  /// is added to the transform's position and used.
  /// </summary>
  public Vector3 eyePosition {
    get {
      if (_scopeTest.eyeTransform) {
        return _scopeTest.eyeTransform.position; 
      }

      // Before Awake _transform is still null, so the component's own transform is read instead.
      var trans = _transform;
      if (!trans) {
        trans = transform;
      }

      var vec = trans.position;
      vec.y += _scopeTest.eyeLevel;
      return vec;
    }
  }

  //===========================================================================
  /// <summary>
  /// Returns the eye's forward direction. If eye transform is not specified, 
  /// this object's transform is used to calculate forward. Notice the conversion
  /// to a 2D vector (y = 0) that's needed to prevent vertical angle to affect
  /// the correct forwards vector to use!
  /// </summary>
  public Vector3 eyeForwards {
    get {
      Transform trans;
      if (_scopeTest.eyeTransform) {
        trans =  _scopeTest.eyeTransform;
      }
      else {
        trans = _transform;
      }

      if (!trans) {
        trans = transform;
      }

      Vector3 result = 
              _scopeTest.invertForward ? -trans.forward : trans.forward;

      result.y = 0.0f;
      // If the forward points straight up or down, the flattened vector is too short to normalize
      // and Unity sets it to zero.
      result.Normalize();

      return result;
    }
  }

  //===========================================================================
  /// <summary>
  /// Position used for the nearby test. If a near transform was supplied, its
  /// position is used. If not, the transform of this object is used.
  /// </summary>
  public Vector3 nearPosition {
    get {
      if (_nearTest.nearTransform) {
        return _nearTest.nearTransform.position;
      }

      var trans = _transform;
      if (!trans) {
        trans = transform;
      }

      return trans.position;
    }
  }

  //===========================================================================

  public bool RayCast(Vector3 target, out AIHitInfo hitInfo) {
    // With a NavMeshAgent, the navmesh is traced from the agent to the target; otherwise a physics
    // ray is cast from this transform over exactly the distance to the target, so a hit means
    // something lies between them.
    if (_agent) {
      NavMeshHit hit;
      if (_agent.Raycast(target, out hit)) {
        hitInfo.position = hit.position;
        hitInfo.normal = hit.normal;
        hitInfo.distance = hit.distance;
        // On this path mask holds the navmesh area mask of the hit, while the physics path stores
        // a layer number; testMethod tells which one applies.
        hitInfo.mask = hit.mask;
        hitInfo.testMethod = AIHitInfo.TestMethod.NavMeshAgent;
        return true;
      }
    }
    else {
      var d = target - _transform.position;
      RaycastHit rhit;
      // No layer mask is passed, so _testMask does not filter this ray.
      if (Physics.Raycast(_transform.position, d.normalized, out rhit, d.magnitude)) {
        hitInfo.distance = rhit.distance;
        hitInfo.position = rhit.point;
        hitInfo.normal = rhit.normal;
        hitInfo.mask = rhit.collider.gameObject.layer;
        hitInfo.testMethod = AIHitInfo.TestMethod.Physics;
        return true;
      }
    }

    // With no hit, every out field is still assigned: this position, zero normal and distance, and
    // TestMethod.None.
    hitInfo.position = _transform.position;
    hitInfo.normal = Vector3.zero;
    hitInfo.distance = 0.0f;
    hitInfo.mask = 0;
    hitInfo.testMethod = AIHitInfo.TestMethod.None;
    return false;
  }

  //===========================================================================


  public bool IsNear(string tag) {
    // Returns true as soon as any collider on the test layers within near radius of this transform
    // carries the tag.
    var cols = Physics.OverlapSphere(_transform.position, 
                                     _nearTest.radius, 
                                     _testMask.value);

    if (cols == null || cols.Length == 0) {
      return false;
    }

    foreach (var col in cols) {
      if (col.CompareTag(tag)) {
        return true;
      }
    }

    return false;
  }

  //===========================================================================

  public bool IsNear(Collider collider, out AIDetectInfo info) {
    // The collider is first checked with the closest-point test; on success the distance is
    // measured from the eye to the center of its bounds, not to the closest point.
    if (!IsNear(collider)) {
      info = AIDetectInfo.Empty;
      return false;
    }
    
    info = new AIDetectInfo(collider, 
                            Vector3.Distance(eyePosition, collider.bounds.center),
                            AIProximity.NearBy);
    return true;
  }

  //===========================================================================

  public bool IsNear(string tag, out AIDetectInfo info) {
    // Uses the same overlap as IsNear(string), but reports the first tagged collider in the order
    // Physics.OverlapSphere returns them.
    var cols = Physics.OverlapSphere(_transform.position, 
                                     _nearTest.radius, 
                                     _testMask.value);

    if (cols == null || cols.Length == 0) {
      info = AIDetectInfo.Empty;
      return false;
    }
    
    foreach (var col in cols) {
      if (!col.CompareTag(tag)) {
        continue;
      }

      info = new AIDetectInfo(col,
                              Vector3.Distance(eyePosition, col.bounds.center),
                              AIProximity.NearBy);
      return true;
    }

    info = AIDetectInfo.Empty;
    return false;
  }

  //===========================================================================

  public bool IsNear(Transform transform) {
    // The parameter hides this component's transform; the target's pivot is compared with the eye
    // position, not with nearPosition.
    Vector3 nearPos = eyePosition;
    return Vector3.Distance(transform.position, nearPos) <= _nearTest.radius;
  }

  //===========================================================================
  
  public bool IsNear(Collider collider) {
    return IsNear(collider, _nearTest.radius);
  }
  
  //===========================================================================
  
  public bool IsNear(Collider collider, float radius) {
    Vector3 nearPos = eyePosition;

    // Using the closest point on the collider's axis-aligned bounds lets large objects count as
    // near once any part of their box enters the radius; a box edge 2.5 from the eye with radius 3
    // is near even if its center is 6 away.
    Vector3 closestPoint = collider.ClosestPointOnBounds(nearPos);

    return Vector3.Distance(closestPoint,
                            nearPos) <= radius;
  }

  //===========================================================================

  public bool InScope(Collider collider) {
    RaycastHit hit;
    return InScope(collider, out hit);
  }

  //===========================================================================

  private bool InScope(Collider collider, out RaycastHit hitInfo) {
    Vector3 eyePos = eyePosition;
    Vector3 eyeFwd = eyeForwards;
    // The direction points at the bounds center, so both the cone test and the ray aim at the
    // middle of the target's box.
    Vector3 delta = collider.bounds.center - eyePos;
    delta.Normalize();

    // Vector3.Angle is unsigned, so comparing with half the cone width covers both sides; with
    // forwardAngle 90 a target 40 degrees off passes and one 50 degrees off fails.
    if (Vector3.Angle(delta, eyeFwd) <= _scopeTest.forwardAngle * 0.5f) {
      Ray ray = new Ray(eyePos, delta);

      // The ray stops at the first collider on the test layers within scope distance; the target
      // counts as seen only if that first hit is the target itself, so anything in between blocks
      // it.
      if (Physics.Raycast(ray, out hitInfo, _scopeTest.distance, _testMask.value)) {
        //  Debug Lines //
        Debug.DrawRay(eyePos, delta * _scopeTest.distance, _color);
        Debug.DrawRay(ray.origin, ray.direction * hitInfo.distance, Color.cyan);
        ///////////////////

        return hitInfo.collider == collider;
      } else {
        Debug.DrawRay(eyePos, delta * hitInfo.distance, Color.red);
      }
    }

    // Outside the cone or without a hit, hitInfo is reset to a default RaycastHit before returning
    // false.
    hitInfo = new RaycastHit();
    return false;
  }

  //===========================================================================

  public bool InScope(string tag) {
    AIDetectInfo detectInfo;
    return InScope(tag, out detectInfo);
  }

  //===========================================================================
  /// <summary>
  /// Checks whether a specified tag is visible to this object's eyes.
  /// </summary>
  /// <returns>True: Within line of sight, False: blocked by an obstacle</returns>
  public bool InScope(string tag, out AIDetectInfo detectInfo) {
    // Candidates are gathered within scope distance of this transform regardless of angle; each
    // tagged one then gets the cone and ray test, and the first that passes is reported.
    var cols = Physics.OverlapSphere(_transform.position, 
                                     _scopeTest.distance, 
                                     _testMask.value);

    if (cols == null || cols.Length == 0) {
      detectInfo = AIDetectInfo.Empty;
      return false;
    }

    foreach (var col in cols) {
      if (!col.CompareTag(tag)) {
        continue;
      }

      if (InScope(col)) {
        detectInfo = new AIDetectInfo( col,
                            Vector3.Distance(eyePosition, col.bounds.center),
                            AIProximity.InScope);

        return true;
      }
    }

    detectInfo = AIDetectInfo.Empty;
    return false;
  }

  //===========================================================================

  public bool CanDetect(string tag) {
    // The scope test runs only when enabled and short-circuits on success; otherwise the nearby
    // test decides.
    if (_scopeTest.enabled && InScope(tag)) {
      return true;
    }

    return IsNear(tag);
  }

  //===========================================================================

  public bool CanDetect(Collider collider) {
    if (_scopeTest.enabled && InScope(collider)) {
      return true;
    }

    return IsNear(collider);
  }

  //===========================================================================

  public bool CanDetect(string tag, out AIDetectInfo detectInfo) {

    bool success = false;
    AIProximity prox = AIProximity.None;

    AIDetectInfo nearInfo;
    // Unlike the plain overloads, both tests run here so the result can carry both flags; a tagged
    // object that is close and visible yields NearBy and InScope together.
    if (IsNear(tag, out nearInfo)) {
      prox |= AIProximity.NearBy;
      success = true;
    }

    // Default-initialized so its collider stays null when the scope test is skipped or fails,
    // which lets the choice below fall back to the nearby result.
    AIDetectInfo scopeInfo = default(AIDetectInfo);
    if (_scopeTest.enabled && InScope(tag, out scopeInfo)) {
      prox |= AIProximity.InScope;
      success = true;
    }

    if (success) {

      // When sight succeeded, its collider and distance are preferred; the two tests may have
      // picked different objects with the same tag.
      Collider col = scopeInfo.collider ? scopeInfo.collider : nearInfo.collider;
      float dist = scopeInfo.collider ? scopeInfo.distance : nearInfo.distance;
      detectInfo = new AIDetectInfo(col, dist, prox);
    } else {
      detectInfo = AIDetectInfo.Empty;
    }
    
    return success;
  }

  //===========================================================================

  public void ChangeNearTest(float radius, float length) {
    // Keeps the current height and changes only the radius and transition speed.
    ChangeNearTest(radius, _nearTest.height, length);
  }

  //===========================================================================

  public void ChangeNearTest(float radius, float height, float length) {
    // Targets and transition speed are stored in every case; the live values change either at once
    // or through FixedUpdate easing.
    _nearTest.targetRadius = radius;
    _nearTest.targetHeight = height;
    _nearTest.transitionLength = length;

    // Enabling the component restarts FixedUpdate, which turns the component off again once easing
    // ends.
    if (_animateChanges) {
      _internalState = InternalState.Animating;
      enabled = true;
    } else {
      _nearTest.radius = radius;
      _nearTest.height = height;
    }
  }

  //===========================================================================

  public void ChangeScopeTest(float distance, float forwardAngle, float length) {

    // Follows the same pattern as ChangeNearTest, for the sight cone's distance and angle.
    _scopeTest.targetDistance = distance;
    _scopeTest.targetForwardAngle = forwardAngle;
    _scopeTest.transitionLength = length;

    if (_animateChanges) {
      _internalState = InternalState.Animating;
      enabled = true;
    } else {
      _scopeTest.distance = distance;
      _scopeTest.forwardAngle = forwardAngle;
    }
  }


  //===========================================================================

  void FixedUpdate() {
    // Disabling affects only later calls; this call still runs the checks below.
    if (_internalState == InternalState.None) {
      enabled = false;
    }

    // Each eased value moves toward its target by a fraction of the remaining gap; with
    // transitionLength 0.5 and a 0.02 fixed step the fraction is 0.01, so a radius of 3 heading
    // for 5 becomes 3.02 on the first step.
    bool endTest = true;

    if (_nearTest.radius != _nearTest.targetRadius) {
      _nearTest.radius = 
              Mathf.Lerp(_nearTest.radius, 
                         _nearTest.targetRadius, 
                         _nearTest.transitionLength * Time.fixedDeltaTime);
      endTest = false;
    }

    if (_nearTest.height != _nearTest.targetHeight) {
      _nearTest.height = 
              Mathf.Lerp(_nearTest.height, 
                         _nearTest.targetHeight, 
                         _nearTest.transitionLength * Time.fixedDeltaTime);
      endTest = false;
    }

    if (_scopeTest.distance != _scopeTest.targetDistance) {
      _scopeTest.distance = 
              Mathf.Lerp(_scopeTest.distance, 
                          _scopeTest.targetDistance, 
                          _scopeTest.transitionLength * Time.fixedDeltaTime);
      endTest = false;
    }

    if (_scopeTest.forwardAngle != _scopeTest.targetForwardAngle) {
      _scopeTest.forwardAngle = 
              Mathf.Lerp(_scopeTest.forwardAngle, 
                          _scopeTest.targetForwardAngle, 
                          _scopeTest.transitionLength * Time.fixedDeltaTime);
      endTest = false;
    }

    // Easing ends only on a step where all four values already equalled their targets exactly.
    if (endTest) {
      _internalState = InternalState.None;
      enabled = false;
    }
  }

  //===========================================================================

  void OnDrawGizmos() {
    // The gizmo colour is saved and restored so that other gizmos keep their own.
    var c = Gizmos.color;

    Gizmos.color = _color;

    Vector3 nearPos = nearPosition;

    // Circle and Cylinder are drawn through AIHelper with 24 segments; Sphere uses Unity's wire
    // sphere.
    switch (_nearTest.shape) {
      case Shape.Circle:
        AIHelper.DrawGizmoCircleY(nearPos, _nearTest.radius, 24);
        break;

      case Shape.Cylinder:
        AIHelper.DrawGizmoCylinderY(nearPos, _nearTest.radius, _nearTest.height, 24);
        break;

      case Shape.Sphere:
        Gizmos.DrawWireSphere(nearPos, _nearTest.radius);
        break;
    };

    // The sight wedge is drawn only while the scope test is enabled, from the eye along the
    // flattened forward.
    if (_scopeTest.enabled) {
      Vector3 eyePos = eyePosition;
      Vector3 eyeFwd = eyeForwards;
      AIHelper.DrawWedge(eyePos, eyeFwd, _scopeTest.forwardAngle, _scopeTest.distance);
    }

    Gizmos.color = c;
  }
}
