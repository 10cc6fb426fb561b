using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A graph of the AINode children of this object. On Awake it joins its nodes from the connections
/// the scene gives it and registers itself with AISystem under its name. Paths are planned from
/// the node nearest the start to the node nearest the end with the chosen algorithm.
/// </summary>
public class AIGraph : MonoBehaviour, IAIGraph
{
    /// <summary>
    /// A connection set in the scene: the graph joins the two nodes with an edge.
    /// </summary>
    [Serializable]
    public class Connection
    {
        public AINode node1;
        public AINode node2;
    }

    #region Properties

    [SerializeField]
    private Connection[] _connections;

    //  algorithm used by GetPath
    [SerializeField]
    private AIPathGenerator.Algorithms _algorithm = AIPathGenerator.Algorithms.AStar;

    private List<AINode> _nodes;
    private List<AIEdge> _edges = new List<AIEdge>();
    private IAIAlgorithm _graphAlgorithm;
    private bool _isRegistered;

    /// <summary>
    /// The nodes are gathered and joined on first use, so the graph can be read before its own
    /// Awake (for example by an AIPathGenerator woken first).
    /// </summary>
    private List<AINode> Nodes
    {
        get
        {
            if (_nodes == null)
            {
                Build();
            }
            return _nodes;
        }
    }

    public int NodeCount
    {
        get { return Nodes.Count; }
    }

    public int EdgeCount
    {
        get
        {
            Build();
            return _edges.Count;
        }
    }

    #endregion

    private void Awake()
    {
        Build();

        _isRegistered = AISystem.Instance.RegisterGraph(name, this);
    }

    private void OnDestroy()
    {
        if (_isRegistered)
        {
            AISystem.Instance.UnregisterGraph(name);
        }
    }

    /// <summary>
    /// Gathers the AINode children and connects the nodes of each scene connection.
    /// </summary>
    private void Build()
    {
        if (_nodes != null)
        {
            return;
        }

        _nodes = new List<AINode>(GetComponentsInChildren<AINode>());

        if (_connections == null)
        {
            return;
        }

        foreach (Connection connection in _connections)
        {
            if (connection == null || !connection.node1 || !connection.node2)
            {
                continue;
            }

            AIEdge edge = connection.node1.Connect(connection.node2);
            if (edge != null)
            {
                _edges.Add(edge);
            }
        }
    }

    public AINode GetNode(int index)
    {
        return Nodes[index];
    }

    public bool Contains(AINode node)
    {
        return Nodes.Contains(node);
    }

    /// <summary>
    /// The node closest to the position; null for a graph without nodes.
    /// </summary>
    public AINode GetNearest(Vector3 position)
    {
        AINode nearest = null;
        float nearestDistance = float.MaxValue;

        foreach (AINode node in Nodes)
        {
            float distance = (node.position - position).sqrMagnitude;
            if (distance < nearestDistance)
            {
                nearestDistance = distance;
                nearest = node;
            }
        }

        return nearest;
    }

    /// <summary>
    /// Maps each node to its index in the graph
    /// </summary>
    public Dictionary<AINode, int> CreateNodeIndexList()
    {
        Dictionary<AINode, int> indices = new Dictionary<AINode, int>(Nodes.Count);
        for (int i = 0; i < _nodes.Count; i++)
        {
            indices.Add(_nodes[i], i);
        }
        return indices;
    }

    /// <summary>
    /// The first AIGoal of the graph with that label, or null.
    /// </summary>
    public AIGoal GetGoal(string label)
    {
        foreach (AINode node in Nodes)
        {
            AIGoal goal = node as AIGoal;
            if (goal != null && goal.label == label)
            {
                return goal;
            }
        }
        return null;
    }

    /// <summary>
    /// A node picked at random, or null for a graph without nodes.
    /// </summary>
    public AINode GetRandomNode()
    {
        if (Nodes.Count == 0)
        {
            return null;
        }
        return _nodes[UnityEngine.Random.Range(0, _nodes.Count)];
    }

    /// <summary>
    /// Fills the path from the node nearest start to the node nearest end; false for a graph
    /// without nodes.
    /// </summary>
    public bool GetPath(ref AIPath path, Vector3 start, Vector3 end)
    {
        return GetPath(ref path, start, end, -1);
    }

    /// <summary>
    /// Fills the path from the node nearest start to the node nearest end, cut to maxLength when
    /// it is positive; false for a graph without nodes.
    /// </summary>
    public bool GetPath(ref AIPath path, Vector3 start, Vector3 end, int maxLength)
    {
        AINode startNode = GetNearest(start);
        AINode endNode = GetNearest(end);

        if (startNode == null || endNode == null)
        {
            return false;
        }

        if (_graphAlgorithm == null)
        {
            switch (_algorithm)
            {
                case AIPathGenerator.Algorithms.Dijkstra:
                    _graphAlgorithm = new Dijkstra(this);
                    break;
                default:
                    _graphAlgorithm = new AStarAlgorithm(this);
                    break;
            }
        }

        if (maxLength > 0)
        {
            return _graphAlgorithm.GetPath(startNode, endNode, maxLength, ref path);
        }
        return _graphAlgorithm.GetPath(startNode, endNode, ref path);
    }
}
