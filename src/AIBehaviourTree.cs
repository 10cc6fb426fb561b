/*
 * Runs a tree from its serialized root selector and reports the root as the result node; with no
 * root it returns Failed.
 */
using UnityEngine;

public class AIBehaviourTree : MonoBehaviour {

  [SerializeField]
  private AISelector _root = null;

	private AIBehaviourNode[] _nodes = null;

  //===========================================================================

  public AIResult Run(AIAgent agent, out AIBehaviourNode resultNode) {

    resultNode = _root;
    return _root ? _root.Run(agent) : AIResult.Failed;
  }
}
