using UnityEngine;

/// <summary>
/// Interface for AINodes
/// </summary>
public interface IAINode : IAITransform
{
    /// <summary>
    /// Create an edge
    /// </summary>
    /// <param name="fromNode"></param>
    /// <param name="toNode"></param>
    /// <returns></returns>
    AIEdge CreateEdge(AINode fromNode, AINode toNode);
}
