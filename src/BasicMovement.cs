using UnityEngine;

/// <summary>
/// Serialized movement settings exposed through properties. The setters store values without
/// checks.
/// </summary>
public class BasicMovement : MonoBehaviour {

  [SerializeField] Vector3 _destination;
  [SerializeField] float _speed = 1.0f;
  [SerializeField] float _turnSpeed = 1.0f;
  [SerializeField] float _stoppingDistance = 0.1f;
  [SerializeField] float _minFacingAngle = 1.0f;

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

  public void Face(Vector3 target) {

  }
  
  //===========================================================================

  public void MoveTowards(Vector3 target) {

  }

  //===========================================================================

  public void Stop() {

  }

  //===========================================================================

  public void DoUpdate() {

  }
}
