using UnityEngine;

/// <summary>
/// An undirected connection between two AINodes. Both nodes list the same edge instance, and two
/// edges joining the same two nodes (in either order) are equal.
/// </summary>
public class AIEdge
{
    #region Properties

    private AINode _node1;
    private AINode _node2;

    public AIEdge(AINode node1, AINode node2)
    {
        _node1 = node1;
        _node2 = node2;
    }

    public AINode Node1
    {
        get { return _node1; }
        set { _node1 = value; }
    }

    public AINode Node2
    {
        get { return _node2; }
        set { _node2 = value; }
    }

    /// <summary>
    /// An edge missing either node (unset or destroyed) is a null edge that AINode.Connect may reuse.
    /// </summary>
    public bool IsNullEdge
    {
        get { return _node1 == null || _node2 == null; }
    }

    /// <summary>
    /// The cost of travelling the edge: the distance between its two nodes.
    /// </summary>
    public float Cost
    {
        get { return Vector3.Distance(_node1.position, _node2.position); }
    }

    #endregion

    /// <summary>
    /// Whether the node is one of the two ends of this edge
    /// </summary>
    public bool HasNode(AINode node)
    {
        return _node1 == node || _node2 == node;
    }

    /// <summary>
    /// The other end of the edge, seen from the node given; null if the node is not on this edge.
    /// </summary>
    public AINode NextFrom(AINode node)
    {
        if (_node1 == node)
        {
            return _node2;
        }
        if (_node2 == node)
        {
            return _node1;
        }
        return null;
    }

    /// <summary>
    /// Edges are equal when they join the same two nodes, whichever end is Node1.
    /// </summary>
    public override bool Equals(object obj)
    {
        AIEdge other = obj as AIEdge;
        if (other == null)
        {
            return false;
        }

        return (_node1 == other._node1 && _node2 == other._node2) ||
               (_node1 == other._node2 && _node2 == other._node1);
    }

    public override int GetHashCode()
    {
        int h1 = (object)_node1 == null ? 0 : _node1.GetHashCode();
        int h2 = (object)_node2 == null ? 0 : _node2.GetHashCode();
        return h1 ^ h2;
    }
}
