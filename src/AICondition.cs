/*
 * Base for condition nodes in the behaviour tree, marked as leaves.
 */
using UnityEngine;

public abstract class AICondition : AIBehaviourNode {

  public override bool isLeaf {
    get {
      return true;
    }
  }
}
