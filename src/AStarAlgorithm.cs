using System;
using System.Collections.Generic;

public class AStarAlgorithm : IAIAlgorithm
{
    #region Properties

    private IAIGraph _graph;
    /// <summary>
    /// IAIGraph instance to search the graph for
    /// </summary>
    public IAIGraph Graph
    {
        set { _graph = value; }
        get { return _graph; }
    }

    #endregion

    #region Search Vars

    /// <summary>
    /// _SF[n] holds the best edge found so far into node n. When n is popped, that edge is copied
    /// into _SPT[n] and no longer changes.
    /// </summary>
    private AIEdge[] _SPT;
    private AIEdge[] _SF;
    private float[] _fCost;
    private float[] _gCost;
    /// <summary>
    /// Maps each graph node to its slot in the arrays below.
    /// </summary>
    private Dictionary<AINode, int> _NodeIndices;
    private IIndexPriorityQueue _IndexPQ;

    public AStarAlgorithm(IAIGraph graph)
    {
        _graph = graph;
        Refresh();
    }

    #endregion

    /// <summary>
    /// Call this again whenever the graph's nodes change, because every array is sized to NodeCount
    /// here.
    /// </summary>
    public void Refresh()
    {
        _NodeIndices = _graph.CreateNodeIndexList();

        _SPT = new AIEdge[_graph.NodeCount];
        _fCost = new float[_graph.NodeCount];
        _gCost = new float[_graph.NodeCount];
        _SF = new AIEdge[_graph.NodeCount];
        _IndexPQ = new PIndexPriorityQueue(_fCost);

    }

    private void NewSearch()
    {
        _IndexPQ.Clear();
        // All per-node state is reset so nothing carries over from the previous search.
        for (int n = 0; n < _graph.NodeCount; n++)
        {
            _SPT[n] = null;
            _SF[n] = null;
            _fCost[n] = 0f;
            _gCost[n] = 0f;
        }
    }

    /// <summary>
    /// Given the starting and target node, determine the shortest path using search heuristics
    /// </summary>
    public void Search(AINode startNode, AINode targetNode)
    {
        NewSearch();

        // The Dictionary indexer throws for nodes outside the graph. GetPath swaps such nodes for
        // their nearest graph node first.
        int target = _NodeIndices[targetNode];

        _IndexPQ.Insert(_NodeIndices[startNode]);
        int currIndex = 0;
        AINode current = null;

        while (!_IndexPQ.IsEmpty)
        {
            currIndex = _IndexPQ.Pop();
            current = _graph.GetNode(currIndex);

            // Once popped, a node's best incoming edge becomes final.
            _SPT[currIndex] = _SF[currIndex];

            // The search stops at the target, so other nodes may stay unsettled.
            if (currIndex == target)
            {
                //	found, stop search
                return;
            }

            for (int i = 0; i < current.EdgeCount; i++)
            {
                AIEdge edge = current.GetEdge(i);
                AINode to = edge.NextFrom(current);
                int nextIndex = _NodeIndices[to];

                // The heuristic is the straight-line distance, which never exceeds the real cost.
                float hCost = (to.position - targetNode.position).magnitude;
                float newGCost = _gCost[currIndex] + edge.Cost;

                // This is the first time the node has been reached, so it is queued with its costs
                // set before Insert.
                if (_SF[nextIndex] == null)
                {
                    _fCost[nextIndex] = newGCost + hCost;
                    _gCost[nextIndex] = newGCost;
                    _IndexPQ.Insert(nextIndex);
                    _SF[nextIndex] = edge;
                }
                else if (newGCost < _gCost[nextIndex] && _SPT[nextIndex] == null)
                {
                    // Only nodes that are not yet settled can improve.
                    _fCost[nextIndex] = newGCost + hCost;
                    _gCost[nextIndex] = newGCost;
                    _IndexPQ.ReorderUp();
                    _SF[nextIndex] = edge;
                }
            }
        }
    }

    /// <summary>
    /// Searches the graph and converts it into a path of A*
    /// </summary>
    /// <param name="start">Starting AINode for this path</param>
    /// <param name="target">Target goal for this path</param>
    /// <param name="path">Reference to resulting path</param>
    /// <returns>Indication of result of search and generation procedure</returns>
    public bool GetPath(AINode start, AINode target, ref AIPath path)
    {
        if (path.Count > 0)
        {
            path.Clear();
        }

        AINode t = target;
        AINode s = start;
        // Nodes outside the graph are replaced by the graph node nearest their position.
        if (!_graph.Contains(t))
        {
            t = _graph.GetNearest(t.position);
        }
        if (!_graph.Contains(s))
        {
            s = _graph.GetNearest(s.position);
        }

        // When start and target are the same node, the path holds just that node.
        if (t == s)
        {
            path.Add(s);
            return true;
        }

        Search(s, t);

        int index = _NodeIndices[t];
        int startIndex = _NodeIndices[s];

        // The route is walked back from the target along settled edges. A walk longer than the
        // node count is stopped with an error log.
        List<AINode> nodes = new List<AINode>(_SPT.Length);
        int count = 1;
        nodes.Add(t);

        AINode n = t;
        while (index != startIndex)
        {
            // If the target was never reached it has no settled edge, so the path ends up holding
            // only the target and the method returns false.
            if (_SPT[index] == null)
            {
                break;
            }

            AIEdge e = _SPT[index];
            n = e.NextFrom(n);
            index = _NodeIndices[n];

            //	catch, debug purposes only
            if (nodes.Count >= _SPT.Length)
            {
                UnityEngine.Debug.LogError("SEARCH PATH EXCEEDED EXPECTED LENGTH!");
                break;
            }
            nodes.Add(n);
            count++;
        }

        // Nodes were collected target-first, so they are added in reverse to run start -> target.
        // A fixed path stops when full and keeps the start end. The method returns true when the
        // walk reached the start.
        for (int i = count - 1; i >= 0; i--)
        {
            if (path.IsFixedLength)
            {
                if (path.Count == path.FixedLength)
                {
                    break;
                }
            }
            path.Add(nodes[i]);
        }

        nodes.Clear();
        nodes = null;

        return index == startIndex;
    }

    /// <summary>
    /// Searches the graph and converts it into a path of A*
    /// </summary>
    /// <param name="start">Starting AINode for this path</param>
    /// <param name="target">Target AINode goal for this path</param>
    /// <param name="length">Maximum number of nodes to create a path with</param>
    /// <param name="path">Reference to resulting path</param>
    /// <returns>Indication of result of search and generation procedure</returns>
    public bool GetPath(AINode start, AINode target, int length, ref AIPath path)
    {
        if (path.Count > 0)
        {
            path.Clear();
        }

        // With length 3, count starts at 4 and drops to 3 after the start is added, so the path
        // holds at most 4 nodes.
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

        // The search runs from the target, so settled edges from s lead toward t and the path can
        // be built forward without reversing.
        Search(t, s);

        int index = _NodeIndices[s];
        int targetIndex = _NodeIndices[t];

        path.Add(s);
        count--;

        AINode n = s;
        // The walk stops at the target, at a node with no settled edge, or when the budget runs
        // out. Only the start can lack a settled edge, when the target cannot reach it, and then
        // the method returns false.
        while (index != targetIndex && _SPT[index] != null && count > 0)
        {
            AIEdge e = _SPT[index];
            n = e.NextFrom(n);
            index = _NodeIndices[n];
            path.Add(n);

            count--;
        }

        return index == targetIndex || _SPT[index] != null;
    }
}
