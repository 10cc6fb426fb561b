/*
 * Abstract behaviour tree node type that adds nothing to AIBehaviourNode.
 */
using UnityEngine;

public abstract class AIPriority : AIBehaviourNode {
}
