using System;
using System.Collections.Generic;

public class Dijkstra : IAIAlgorithm
{
    #region Properties
    private IAIGraph _graph;
    /// <summary>
    /// IAIGraph instance to search the graph for
    /// </summary>
    public IAIGraph Graph
    {
        set { _graph = value; } get { return _graph; }
    }

    #endregion

    #region Search Vars
    private AIEdge[] _SPT;
    private AIEdge[] _SF;
    private float[] _costToNode;
    private Dictionary<AINode, int> _NodeIndices;
    private IIndexPriorityQueue _IndexPQ;
    #endregion

    public Dijkstra(IAIGraph graph)
    {
        _graph = graph;
        Refresh();
    }

    /// <summary>
    /// Call this again whenever the graph's nodes change, because the arrays are sized to NodeCount
    /// here.
    /// </summary>
    public void Refresh()
    {
        _SPT = new AIEdge[_graph.NodeCount];
        _SF = new AIEdge[_graph.NodeCount];
        _costToNode = new float[_graph.NodeCount];
        _IndexPQ = new PIndexPriorityQueue(_costToNode);
        _NodeIndices = _graph.CreateNodeIndexList();
    }

    /// <summary>
    /// All per-node state is reset so nothing carries over from the previous search.
    /// </summary>
    private void NewSearch()
    {
        _IndexPQ.Clear();
        for (int n = 0; n < _graph.NodeCount; n++)
        {
            _SPT[n] = null;
            _SF[n] = null;
            _costToNode[n] = 0f;
        }
    }

    /// <summary>
    /// Given the starting and target node, determine the shortest path by accumulated edge cost
    /// </summary>
    private void Search(AINode start, AINode target)
    {
        NewSearch();

        _IndexPQ.Insert(_NodeIndices[start]);

        int targetIndex = _NodeIndices[target];
        int current = 0;
        AINode n = null;

        while (!_IndexPQ.IsEmpty)
        {
            current = _IndexPQ.Pop();
            n = _graph.GetNode(current);

            // Once popped, a node's best incoming edge becomes final.
            _SPT[current] = _SF[current];

            if (current == targetIndex)
            {
                return;
            }

            for (int i = 0; i < n.EdgeCount; i++)
            {
                AIEdge e = n.GetEdge(i);
                int toIndex = _NodeIndices[e.NextFrom(n)];

                // Pure accumulated edge cost with no heuristic, so nodes leave the queue in order
                // of distance from the start.
                float newCost = _costToNode[current] + e.Cost;
                if (_SF[toIndex] == null)
                {
                    _costToNode[toIndex] = newCost;
                    _IndexPQ.Insert(toIndex);
                    _SF[toIndex] = e;
                }
                else if (newCost < _costToNode[toIndex] && _SPT[toIndex] == null)
                {
                    // Only nodes that are not yet settled can improve. The cost is written before
                    // the queue is reordered.
                    _costToNode[toIndex] = newCost;
                    _IndexPQ.ReorderUp();
                    _SF[toIndex] = e;
                }
            }
        }
    }

    /// <summary>
    /// Searches the graph and converts it into a path of Dijkstra
    /// </summary>
    /// <param name="start">Starting AINode for this path</param>
    /// <param name="target">Target AINode goal for this path</param>
    /// <param name="path">Output result of search from starting position to the target goal</param>
    /// <returns>Indication of result of search and generation procedure</returns>
    public bool GetPath(AINode start, AINode target, ref AIPath path)
    {
        path.Clear();

        AINode t = target;
        AINode s = start;
        if (!_graph.Contains(t))
        {
            t = _graph.GetNearest(t.position);
        }
        if (!_graph.Contains(s))
        {
            s = _graph.GetNearest(s.position);
        }

        if (t == s)
        {
            path.Add(t);
            return true;
        }

        Search(s, t);

        int index = _NodeIndices[t];
        int endIndex = _NodeIndices[s];

        // The path is built target-first and reversed at the end.
        path.Add(t);
        AINode n = t;
        // The walk stops at the start or at a node with no settled edge, which means the target
        // was not reached and the method returns false.
        while (index != endIndex && _SPT[index] != null)
        {
            AIEdge e = _SPT[index];
            n = e.NextFrom(n);
            index = _NodeIndices[n];

            path.Add(n);
        }
        path.Reverse(); // adjust path order to flow from startNode -> targetNode
        return index == endIndex;
    }

    /// <summary>
    /// Searches the graph and converts it into a path of Dijkstra
    /// </summary>
    /// <param name="start">Starting AINode for this path</param>
    /// <param name="target">Target AINode goal for this path</param>
    /// <param name="length">Maximum number of nodes to create a path with</param>
    /// <param name="path">Output result of search from starting position to the target goal</param>
    /// <returns>Indication of result of search and generation procedure</returns>
    public bool GetPath(AINode start, AINode target, int length, ref AIPath path)
    {
        path.Clear();

        // As in A*, adding the start uses up one of the budget, so length 3 gives at most 4 nodes.
        int count = length + 1; // count beginning node and remove checking condition

        AINode t = target;
        AINode s = start;
        if (!_graph.Contains(t))
        {
            t = _graph.GetNearest(t.position);
        }
        if (!_graph.Contains(s))
        {
            s = _graph.GetNearest(s.position);
        }

        if (t == s)
        {
            path.Add(t);
            return true;
        }

        // The search runs from the target, so settled edges from s lead toward t and the path
        // needs no reversing.
        Search(t, s);


        int index = _NodeIndices[s];
        int endIndex = _NodeIndices[t];

        path.Add(s);
        count--;

        AINode n = s;
        // As in A*, only an unreached start lacks a settled edge, and then the method returns false.
        while (index != endIndex && _SPT[index] != null && count > 0)
        {
            AIEdge e = _SPT[index];
            n = e.NextFrom(n);
            index = _NodeIndices[n];
            path.Add(n);

            count--;
        }

        return index == endIndex || _SPT[index] != null;
    }
}
