/*
 * Serializable pair of a sight angle and distance that the inspector can edit; the two-argument
 * constructor takes the angle first and then the distance, and the parameterless one leaves both
 * at zero.
 */
using UnityEngine;
using System;

[Serializable]
public class AILineOfSight {

  [SerializeField]
  private float _distance;
  [SerializeField]
  private float _angle;

  //===========================================================================

  public AILineOfSight() {
  }

  //===========================================================================

  public AILineOfSight(float angle, float distance) {
    _distance = distance;
    _angle = angle;
  }

  //===========================================================================

  public float distance {
    get {
      return _distance;
    }
    set {
      _distance = value;
    }
  }

  //===========================================================================

  public float angle {
    get {
      return _angle;
    }
    set {
      _angle = value;
    }
  }

}
