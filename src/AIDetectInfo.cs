/*
 * Carries one detection result from AIDetector: the collider found, the distance from the eye to
 * the collider's bounds center, and proximity flags. Only proximity can be changed after
 * construction.
 */
using UnityEngine;

public struct AIDetectInfo {
  private AIProximity _proximity;
  private float _distance;
  private Collider _collider;

  /// <summary>
  /// Stands for no detection: a null collider, zero distance and no flags.
  /// </summary>
  public static readonly AIDetectInfo Empty = 
    new AIDetectInfo(null, 0.0f, AIProximity.None);

  //===========================================================================

  public AIDetectInfo(Collider collider, 
                      float distance, 
                      AIProximity proximity) {
    _proximity = proximity;
    _distance = distance;
    _collider = collider;
  }

  //===========================================================================
  
  public AIProximity proximity {
    get {
      return _proximity;
    }

    set {
      _proximity = value;
    }
  }

  //===========================================================================
  
  public float distance {
    get {
      return _distance;
    }
  }
  
  //===========================================================================

  public Collider collider {
    get {
      return _collider;
    }
  }

  //===========================================================================

  public bool isNearBy {
    get {
      // Tests a single bit, so a value holding both NearBy and InScope answers true here and in
      // isInScope.
      return (_proximity & AIProximity.NearBy) != 0;
    }
  }

  //===========================================================================

  public bool isInScope {
    get {
      return (_proximity & AIProximity.InScope) != 0;
    }
  }
}
