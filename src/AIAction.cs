/*
 * Base for action nodes in the behaviour tree, marked as leaves.
 */
using UnityEngine;

public abstract class AIAction : AIBehaviourNode {

  public override bool isLeaf {
    get {
      return true;
    }
  }
}
