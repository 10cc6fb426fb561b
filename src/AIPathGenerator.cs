using UnityEngine;

/// <summary>
/// Holder for the algorithms
/// </summary>
public class AIPathGenerator : MonoBehaviour
{
    //  available algorithms in this library
    public enum Algorithms
    {
        Dijkstra,
        AStar
    };

    //  sizing of the path pool
    [SerializeField]
    private int _pathPoolSize = 128;

    //  algorithm to use
    [SerializeField]
    private Algorithms _Algorithms = Algorithms.AStar;

    //  the graph object
    [SerializeField]
    private AIGraph _graph;
    public AIGraph Graph
    {
        get { return _graph; }
    }

    private AIPathPool _pathPool;
    /// <summary>
    /// The pool is created lazily, so it exists even if it is read before Awake.
    /// </summary>
    public AIPathPool PathPool
    {
        get
        {
            if (_pathPool == null)
            {
                _pathPool = new AIPathPool(_pathPoolSize);
            }
            return _pathPool;
        }
    }

    //  the goal target for the generated path
    [SerializeField]
    private AINode _target;
    public AINode Target
    {
        get { return _target; }
    }



    //  internals for performing the search
    private IAIAlgorithm _GraphAlgorithm;

    void Awake()
    {
        if (_pathPool == null)
        {
            _pathPool = new AIPathPool(_pathPoolSize);
        }

        // The algorithm is chosen once in Awake. Changing _Algorithms afterwards has no effect.
        // The chosen algorithm sizes its arrays from the graph's node count at this point.
        switch (_Algorithms)
        {
            case Algorithms.Dijkstra:
                _GraphAlgorithm = new Dijkstra(_graph);
                break;
            case Algorithms.AStar:
                _GraphAlgorithm = new AStarAlgorithm(_graph);
                break;
        }
    }

    /// <summary>
    /// Populates the path given the object to check from, and the goal node from the cached target
    /// </summary>
    public void GetPath(Vector3 position, ref AIPath path)
    {
        // Uses the target assigned in the inspector.
        GetPath(position, _target, ref path);
    }
    
    /// <summary>
    /// Populates the path given the object to start from, and the goal node to check
    /// </summary>
    public void GetPath(Vector3 position, AINode target, ref AIPath path)
    {
        //	get the node closes to the world space of the position given
        AINode start = _graph.GetNearest(position);

        //	search with and populate the path if found
        _GraphAlgorithm.GetPath(start, target, ref path);
    }
}
