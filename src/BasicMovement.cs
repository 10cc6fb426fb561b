/*
 * Moves a transform toward a destination without physics or a navmesh. The owner calls MoveTowards
 * to start, Stop to halt, and DoUpdate every frame to turn and step. The object moves only once it
 * faces the destination within minFacingAngle, as measured by AIHelper.RelativeTurnAngle.
 */
using UnityEngine;

public class BasicMovement : MonoBehaviour {

  [SerializeField] Vector3 _destination;
  [SerializeField] float _speed = 1.0f;
  [SerializeField] float _turnSpeed = 1.0f;
  [SerializeField] float _stoppingDistance = 0.1f;
  [SerializeField] float _minFacingAngle = 1.0f;

  /// <summary>
  /// Set by MoveTowards and cleared only by Stop; DoUpdate does nothing while it is false.
  /// </summary>
  bool _moving;

  //===========================================================================

  public Vector3 destination {
    get {
      return _destination;
    }
    set {
      _destination = value;
    }
  }
  
  //===========================================================================
  
  public float speed {
    get {
      return _speed;
    }
    set {
      _speed = value;
    }
  }
  
  //===========================================================================
  
  public float turnSpeed {
    get {
      return _turnSpeed;
    }
    set {
      _turnSpeed = value;
    }
  }

  //===========================================================================
  
  public float stoppingDistance {
    get {
      return _stoppingDistance;
    }
    set {
      _stoppingDistance = value;
    }
  }
  
  //===========================================================================

  public float minFacingAngle {
    get {
      return _minFacingAngle;
    }
    set {
      _minFacingAngle = value;
    }
  }
  
  //===========================================================================

  /// <summary>
  /// Turns about the world Y axis toward the target, at most turnSpeed degrees a second.
  /// </summary>
  public void Face(Vector3 target) {
    // The turn is limited per frame; with turnSpeed 90 and a 0.02 second frame it turns at most
    // 1.8 degrees.
    float maxAngle = _turnSpeed * Time.deltaTime;
    float angle = Mathf.Clamp(AIHelper.RelativeTurnAngle(transform, target), -maxAngle, maxAngle);
    transform.rotation = Quaternion.AngleAxis(angle, Vector3.up) * transform.rotation;
  }
  
  //===========================================================================

  public void MoveTowards(Vector3 target) {
    _destination = target;
    _moving = true;
  }

  //===========================================================================

  public void Stop() {
    _moving = false;
  }

  //===========================================================================

  /// <summary>
  /// Turns toward the destination and, once facing it within minFacingAngle, moves at speed until
  /// within stoppingDistance.
  /// </summary>
  public void DoUpdate() {
    Vector3 offset = _destination - transform.position;
    // The distance includes height, and arriving does not clear _moving, so a new destination set
    // through the property resumes movement.
    if (!_moving || offset.magnitude <= _stoppingDistance) {
      return;
    }

    Face(_destination);
    if (Mathf.Abs(AIHelper.RelativeTurnAngle(transform, _destination)) <= _minFacingAngle) {
      // The step is capped at the remaining distance so it never overshoots; with speed 2 and a
      // 0.02 frame it moves 0.04, or 0.03 when only 0.03 remains.
      transform.position += offset.normalized * Mathf.Min(_speed * Time.deltaTime, offset.magnitude);
    }
  }
}
