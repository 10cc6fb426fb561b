using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Interface for AI graphs
/// </summary>
public interface IAIGraph
{
    /// <summary>
    /// Get node count
    /// </summary>
    int NodeCount { get; }
    
    
    /// <summary>
    /// Get edge count
    /// </summary>
    int EdgeCount { get; }


    /// <summary>
    /// Get node at position
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    AINode GetNode(int index);


    /// <summary>
    /// Whether node is in the graph
    /// </summary>
    /// <param name="node"></param>
    /// <returns></returns>
    bool Contains(AINode node);


    /// <summary>
    /// Get nearest node
    /// </summary>
    /// <param name="position"></param>
    /// <returns></returns>
    AINode GetNearest(Vector3 position);

    
    /// <summary>
    /// Create a node index list
    /// </summary>
    /// <returns></returns>
    Dictionary<AINode, int> CreateNodeIndexList();
}
