using System;
using System.Collections.Generic;
using UnityEngine;	//	for Vector3 & MonoBehavior

//	hackish solution to help managing various AI node types,
//	particularly for 2D & 3D nodes
public abstract class AINode : MonoBehaviour, IAITransform
{
    #region Properties

    /// <summary>
    /// Cached in Awake. It stays null until Awake runs, which is why the position getter falls back
    /// to the component's transform.
    /// </summary>
    protected Transform _transform;
	private List<AIEdge> _edges = new List<AIEdge>();

    /// <summary>
    /// Called once the node has cached its Transform
    /// </summary>
    protected abstract void OnAwaken();
	
    protected List<AIEdge> Edges
    {
        get { return _edges; }
    }

    public int EdgeCount
    {
        get { return _edges.Count; }
    }

    public AIEdge GetEdge(int index)
    {
        return _edges[index];
    }
    #endregion

    /// <summary>
    /// The Transform is cached before OnAwaken runs, so subclasses can use _transform inside that
    /// hook.
    /// </summary>
    private void Awake()
    {
        _transform = transform;
        OnAwaken();
    }



    /// <summary>
    /// Virtual method to allow child implementation to create the correct implementation of AIEdge
    /// </summary>
    /// <param name="fromNode"></param>
    /// <param name="toNode"></param>
    /// <returns></returns>
    public virtual AIEdge CreateEdge(AINode fromNode, AINode toNode)
	{
		return new AIEdge(fromNode, toNode);
	}

	/// <summary>
	///	Adds an existing AIEdge to the collection of edges.  Checks for duplicates.
	/// </summary>
	/// <param name="edge"></param>
	public void AddEdge(AIEdge edge)
	{
		// The duplicate check goes through List.Contains, so two edges count as the same by
		// AIEdge's equality.
		if(_edges.Contains(edge))	return;
		_edges.Add(edge);
	}

	/// <summary>
	/// Random selection of an AIEdge from the connected edges
	/// </summary>
	/// <returns>A random AIEdge (or null if edges empty)</returns>
	public AIEdge GetRandomEdge()
	{
		//	no connections at all
		if(_edges.Count == 0)	return null;;

        // The int overload of Random.Range excludes the upper bound, so the index always stays in
        // 0..Count-1.
        return _edges[UnityEngine.Random.Range(0, _edges.Count)];
	}

	
    /// <summary>
    /// Search cached edge list AIEdges marked as IsNullEdge
    /// </summary>
    /// <returns></returns>
	public AIEdge GetNullEdge()
	{
		// The first edge flagged IsNullEdge is returned, so Connect can reuse it instead of
		// allocating a new edge.
		for(int i = 0; i < _edges.Count; i++){
			if(_edges[i].IsNullEdge)
				return _edges[i];
		}
		
		return null;
	}
		
	/// <summary>
	/// Looks to see if there is a connection between two nodes
	/// </summary>
	/// <param name="node">The AINode to check for a connection with</param>
	/// <returns>Boolean on result of search</returns>
	public bool IsConnected(AINode node)
	{
		foreach(AIEdge edge in _edges){
			if(edge.HasNode(node))	return true;
		}
		
		return false;
	}

	/// <summary>
	/// Creates an edge from this node to the param node
	/// </summary>
	/// <param name="node">Node to attempt to connect to this node</param>
	/// <returns>AIEdge of connection; if connection is not possible, returns null</returns>
	public AIEdge Connect(AINode node)
	{
		//	check for any connection restrictions
		if(this == node || IsConnected(node))	return null;
		
	    if (!(node is AINode))
	    {
            throw new ArgumentException("Cannot mix AI Node types");
        }


	    // look for a "Null" edge that has been disconnected previously...
		AIEdge edge = GetNullEdge();		
		// A reused edge is already in this node's list, so only the other node has to register it
		// below.
		if(edge != null)
		{
            // null edge found, point to newly assigned nodes
			edge.Node1 = this;
			edge.Node2 = node;
		}else
        {
            // no null edge found, create a new instance of the AIEdge
            edge = CreateEdge(this, node);
		    // A new edge is listed here and on the other node below, so both ends share the same
		    // instance.
		    AddEdge(edge);
        }
        
        // register the edge with the other node as well
        node.AddEdge(edge);	
        
		return edge;
	}

    /// <summary>
    /// Disconnects a node from the list of edges
    /// </summary>
    /// <param name="node"></param>
	public void Disconnect(AINode node)
	{
		// Each pass removes one matching edge and then rescans, because Remove shifts the list.
		// The edge is taken off the other node's list as well.
		while(IsConnected(node)){
			for (int i = 0; i < _edges.Count; i++)
			{
				AIEdge edge = _edges[i];

                if (!edge.HasNode(node))
			    {
                    continue;
                }


                // remove the edge
  			    _edges.Remove(edge);
  			    node._edges.Remove(edge);
   			    break;
			}
		}
	}

    public void ClearEdges()
    {
        _edges.Clear();
    }


	/// <summary>
    /// Gets/sets the world position of this node
    /// </summary>
    public Vector3 position
    {
        set { transform.position = value; }
        get
        {
            // Before Awake (for example in the editor) _transform is unset. Unity's bool check is
            // also false for a destroyed Transform.
            if (!_transform)
            {
                return transform.position;
            }
            return _transform.position;
        }
    }

	/// <summary>
	/// Extended from System.Object
	/// </summary>
	/// <returns>Name of the node and position</returns>
	public override string ToString()
	{
		return string.Format("[AINode {0}: Position={1}]", name, position);
	}

	protected virtual void OnDrawGizmosSelected()
	{
	}

    protected virtual void OnDrawGizmos()
    {
        // A node with no edges draws no markers.
        if(_edges == null || _edges.Count <= 0)	return;

        // blue sphere on connection it has
        Color prevColor = Gizmos.color;


        Gizmos.color = new Color(0.0f, 0.0f, 1.0f, 0.5f);
        Vector3 fromPos = transform.position;

        foreach (AIEdge edge in _edges)
        {
            if (edge == null || edge.IsNullEdge)
            {  
                continue;
            }

            // edges missing a node are skipped
            if(!edge.Node1 || !edge.Node2) 
            {
                continue;
            }

            if(!(edge.NextFrom(this) is MonoBehaviour))	continue;

            Vector3 toPos = edge.NextFrom(this).transform.position;

            // This puts the marker 0.5 units from the other node toward this one. With nodes at
            // x=0 (this) and x=4, the sphere sits at x=3.5.
            Vector3 pos = (fromPos-toPos).normalized * 0.5f + toPos;	//prevent z-fighting
            Gizmos.DrawSphere(pos, 0.15f);
        }

        // Restore the colour so later gizmo draws are not tinted.
        Gizmos.color = prevColor;
    }
}	
