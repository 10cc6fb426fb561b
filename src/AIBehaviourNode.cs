/*
 * Base for behaviour tree nodes: each node knows its parent, reports whether it is a leaf, and
 * runs against an agent to give an AIResult.
 */
using UnityEngine;

public abstract class AIBehaviourNode : MonoBehaviour {

  private AIBehaviourNode _parent = null;

  //===========================================================================

  public AIBehaviourNode parent {
    get {
      return _parent;
    }
    set {
      _parent = value;
    }
  }

  //===========================================================================

  public abstract bool isLeaf {
    get;
  }
  
  //===========================================================================

  public abstract AIResult Run(AIAgent agent);
}
