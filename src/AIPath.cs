using System;
using System.Collections;

/// <summary>
/// A path of IAITransform points. The constructor picks the storage: DynamicList grows, FixedList
/// is preallocated and capped, and PoolList borrows nodes from an AIPathPool.
/// </summary>
public class AIPath : IEnumerable
{
    #region Path Nodes - AIPath.IPathList and AIPath.Node and AIPath.AIPathEnum

    /// <summary>
    /// Interface for Path List storage
    /// </summary>
    public interface IPathList : IDisposable
    {
        Node this[int index] { get; }

        Node First { get; }

        Node Last { get; }

        int Count { get; }

        /// <summary>
        /// FixedList returns false when full. DynamicList always returns true, and PoolList throws
        /// when its pool is exhausted.
        /// </summary>
        bool Add(IAITransform transform);

        void Insert(int index, IAITransform transform);

        void Clear();
    }

    /// <summary>
    /// Internal class for managing nodes in the path.  
    /// </summary>
    public class Node
    {
        private IAITransform _point;

        /// <summary>
        /// A node built without pool ids keeps -1 for both, so AIPathPool.Recycle rejects it.
        /// </summary>
        public Node() : this(null) { }

        /// <summary>
        /// Index of the pool block this node belongs to
        /// </summary>
        private int _PoolID = -1;

        /// <summary>
        /// Index of this node within its pool block
        /// </summary>
        private int _PoolIndex = -1;

        public Node(IAITransform node)
        {
            _point = node;
        }
        public Node(IAITransform node, int poolID, int poolIndex)
        {
            _point = node;
            _PoolID = poolID;
            _PoolIndex = poolIndex;
        }

        /// <summary>
        /// Index of the pool block this node belongs to
        /// </summary>
        public int PoolID
        {
            get { return _PoolID; }
        }

        /// <summary>
        /// Index of this node within its pool block
        /// </summary>
        public int PoolIndex
        {
            get { return _PoolIndex; }
        }

        public IAITransform Point
        {
            get { return _point; }
            set { _point = value; }
        }

        private Node _Next;
        public Node Next
        {
            get { return _Next; }
            set { _Next = value; }
        }

        private Node _Prev;
        public Node Prev
        {
            get { return _Prev; }
            set { _Prev = value; }
        }
    }

    /// <summary>
    /// Enumerator walking the nodes of a path from first to last
    /// </summary>
    public class AIPathEnum : IEnumerator
    {
        private IPathList _PathList;
        private Node _Current;
        private bool _IsFirst = true;

        public AIPathEnum(IPathList pathList)
        {
            _PathList = pathList;
            Reset();
        }

        /// <summary>
        /// The first call stays on First, so a list whose First is null yields nothing. Later calls
        /// follow Next until it is null.
        /// </summary>
        public bool MoveNext()
        {
            if (_IsFirst)
            {
                _IsFirst = false;
            }
            else
            {
                _Current = _Current.Next;
            }

            return (_Current == null) ? false : true;
        }

        public void Reset()
        {
            _IsFirst = true;
            _Current = _PathList.First;
        }

        public object Current
        {
            get { return _Current; }
        }
    }

    #endregion


    private IPathList _pathList;

    /// <summary>
    /// Default constructor - Dynamically sized path
    /// </summary>
    public AIPath()
    {
        _pathList = new DynamicList();
    }

    /// <summary>
    /// Construct path from a defined object pool
    /// </summary>
    /// <param name="pathPool">Pool of nodes to build the path from</param>
    public AIPath(AIPathPool pathPool)
    {
        if (pathPool == null)
        {
            throw new ArgumentNullException("Cannot allocate path with null pool");
        }

        // Disposing this path disposes its PoolList, which gives its nodes back to the pool; the
        // pool stays alive for the other paths that share it.
        _pathList = new PoolList(pathPool);
    }

    /// <summary>
    /// Specialized case where memory is fixed; no additional memory is allocated
    /// </summary>
    /// <param name="maxLength">Maximum number of nodes the path can contain</param>
    public AIPath(int maxLength)
    {
        _pathList = new FixedList(maxLength);
    }

    /// <summary>
    /// Determines if this path has a static length
    /// </summary>
    public bool IsFixedLength
    {
        get { return _pathList is FixedList; }
    }

    /// <summary>
    /// Fixed path only!
    /// </summary>
    public int FixedLength
    {
        get
        {
            if (IsFixedLength)
            {
                return (_pathList as FixedList).Length;
            }
            // -1 marks a path that is not fixed-length.
            return -1;
        }
    }

    /// <summary>
    /// Gets the first node in the list
    /// </summary>
    public Node First
    {
        get { return _pathList.First; }
    }

    /// <summary>
    /// Gets the last node in the list
    /// </summary>
    public Node Last
    {
        get { return _pathList.Last; }
    }

    /// <summary>
    /// Gets the total number path nodes in the path
    /// </summary>
    public int Count
    {
        get { return _pathList.Count; }
    }

    /// <summary>
    /// Retrieve the Node at the specified index location; will return null if invalid index
    /// </summary>
    /// <param name="index">Index location to retrieve</param>
    /// <returns>Node at specified index location</returns>
    public AIPath.Node this[int index]
    {
        get { return _pathList[index]; }
    }

    /// <summary>
    /// Clears the Path Nodes information
    /// </summary>
    public void Clear()
    {
        _pathList.Clear();
    }

    /// <summary>
    /// Adds a point to the list; position is not checked, just a matter of connection
    /// </summary>
    /// <param name="transform"></param>
    public bool Add(IAITransform transform)
    {
        return _pathList.Add(transform);
    }

    /// <summary>
    /// Allows manual insertion into the path
    /// </summary>
    public void Insert(int index, IAITransform transform)
    {
        _pathList.Insert(index, transform);
    }

    /// <summary>
    /// Reverses the order of the path
    /// </summary>
    public void Reverse()
    {
        if (_pathList.Count == 0 || _pathList.Count == 1)
        {
            return;
        }

        if (_pathList.Count == 2)
        {
            // Only the Points are swapped. The Node objects and their links stay where they are.
            IAITransform temp = _pathList.First.Point;
            _pathList.First.Point = _pathList.Last.Point;
            _pathList.Last.Point = temp;
            return;
        }

        // With 5 nodes, half is 2, so positions 0<->4 and 1<->3 swap and the middle stays put.
        // Only Points move, so pool ids and fixed slots are unchanged.
        int half = (int)Math.Floor(_pathList.Count * 0.5f);

        Node front = _pathList.First;
        Node back = _pathList.Last;

        for (int i = 0; i < half; i++)
        {
            IAITransform temp = front.Point;
            front.Point = back.Point;
            back.Point = temp;

            front = front.Next;
            back = back.Prev;
        }
    }

    /// <summary>
    /// Destructor; releases the path list
    /// </summary>
    ~AIPath()
    {
        // The finalizer passes false, so it only drops the list reference and does not touch other
        // managed objects.
        Dispose(false);
    }

    /// <summary>
    /// Disposes the underlying path list
    /// </summary>
    public void Dispose()
    {
        _pathList.Dispose();
    }

    private void Dispose(bool disposing)
    {
        if (disposing)
        {
            _pathList.Dispose();
        }
        _pathList = null;
    }

    /// <summary>
    /// Required from IEnumerable
    /// </summary>
    /// <returns></returns>
    public IEnumerator GetEnumerator()
    {
        return new AIPathEnum(_pathList);
    }

    /// <summary>
    /// Dynamically manages the length of the path
    /// </summary>
    public class DynamicList : IDisposable, IPathList
    {
        private Node _First;
        private Node _Last;
        private int _Count;

    
        public DynamicList()
        {
            
        }

        /// <summary>
        /// The indexer walks from First on each call. An index that is negative or past the end
        /// returns null.
        /// </summary>
        public Node this[int index]
        {
            get
            {
                int at = 0;
                for (Node n = _First; n != null; n = n.Next)
                {
                    if (at == index) return n;
                    at++;
                }
                return null;
            }
        }

        public Node First
        {
            get { return _First; }
        }

        public Node Last
        {
            get { return _Last; }
        }

        public int Count
        {
            get { return _Count; }
        }

        ~DynamicList()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true); GC.SuppressFinalize(this);
        }
        public void Dispose(bool isDisposing)
        {
            if (isDisposing)
            {
                Clear();
            }
        }

        /// <summary>
        /// Every node is unlinked and its Point dropped, so cleared nodes hold no references.
        /// </summary>
        public void Clear()
        {
            Node n = _First;
            while (n != null)
            {
                Node t = n;

                t.Prev = null;
                t.Point = null;
                n = t.Next;
                t.Next = null;
                t = null;
            }

            _First = null;
            _Last = null;
            _Count = 0;
        }

        /// <summary>
        /// There is no cap, so Add always returns true.
        /// </summary>
        public bool Add(IAITransform node)
        {
            if (_First == null)
            {
                //	path is empty, value becomes first and last
                _First = _Last = new Node(node);
            }
            else
            {
                Node newNode = new Node(node);
                _Last.Next = newNode;
                newNode.Prev = _Last;
                _Last = newNode;
            }

            _Count++;
            return true;
        }

        /// <summary>Inserts an AIPath.Node element at the specified index</summary>
        public void Insert(int index, IAITransform node)
        {
            //	check for any out of range issues
            if (index < 0 || index >= _Count)
            {
                // The index must be an existing position, so inserting into an empty list always
                // throws.
                throw new ArgumentException("Cannot insert path node out of range!");
            }

            //	last index, pretty much just add
            if (index == _Count - 1)
            {
                // The last index appends, so the new point ends up after the current last node.
                Add(node); return;
            }

            // The new node becomes the head. _Last is unchanged because at least two nodes now
            // exist.
            if (index == 0)
            {
                Node tempNode = _First;
                _First = new Node(node);
                _First.Next = tempNode;
                tempNode.Prev = _First;


                _Count++;
                return;
            }


            //	some where in the middle
            int currIndex = 0;
            Node n = _First;
            for (; currIndex != index && n != null; n = n.Next, currIndex++)
            {
            }


            if (n == null)
            {
                throw new ArgumentException("Cannot insert Path Node into list!");
            }
            Node newItem = new Node(node);

            // The new node is linked in just before n. n has a predecessor here because index is
            // greater than 0.
            newItem.Prev = n.Prev;
            newItem.Next = n;
            if (newItem.Prev != null)
            {
                newItem.Prev.Next = newItem;
            }
            n.Prev = newItem;

            _Count++;
        }

    }

    /// <summary>
    /// Represents a pre-allocated path kept in memory for efficency
    /// </summary>
    public class FixedList : IDisposable, IPathList
    {
        /// <summary>
        /// All Node objects are allocated once in the constructor. Clear and Add only reset and
        /// reuse them.
        /// </summary>
        private AIPath.Node[] _nodes;
        private int _fixedLength;
        public int _count = 0;

        public FixedList(int length)
        {
            _fixedLength = length;
            _nodes = new AIPath.Node[_fixedLength];

            for (int i = 0; i < _nodes.Length; i++)
            {
                _nodes[i] = new AIPath.Node();
            }
        }

        #region Properties

        public AIPath.Node this[int index]
        {
            get { return index < 0 || index >= _count ? null : _nodes[index]; }
        }

        /// <summary>
        /// Like Last, null when the list is empty.
        /// </summary>
        public AIPath.Node First
        {
            get { return _count == 0 ? null : _nodes[0]; }
        }

        public AIPath.Node Last
        {
            // Last uses Count, not capacity, and is null when the list is empty.
            get { return _count == 0 ? null : _nodes[_count - 1]; }
        }

        public int Count
        {
            get { return _count; }
        }

        public int Length
        {
            get { return _fixedLength; }
        }

        #endregion
        public bool Add(IAITransform node)
        {
            // A full list returns false instead of growing. A*'s GetPath checks FixedLength before
            // adding.
            if (_count >= _fixedLength)
            {
                return false;
            }

            if (_count == 0)
            {
                //	first time,  we're golden no need to reorder
                _nodes[_count++].Point = node;
                return true;
            }

            // Links are set as slots fill, so Next/Prev only connect the first Count slots.
            Node prev = _nodes[_count - 1];
            Node curr = _nodes[_count++];
            prev.Next = curr;
            curr.Prev = prev;
            curr.Point = node;

            return true;
        }

        /// <summary>Inserts an AIPath.Node element at the specified index</summary>
        public void Insert(int index, IAITransform node)
        {
            //	check for any out of range issues
            if (index < 0 || index >= _fixedLength || index > _count)
            {
                throw new ArgumentException("Cannot insert path node out of range!");
            }

            // Inserting at Count appends, linking the new point after the current last node.
            if (index == _count)
            {
                Add(node); return;
            }

            // The new point takes the index slot and each displaced point moves down one slot.
            // Points A,B,C (length 5) with Insert(1,X) become A,X,B,C and Count becomes 4.
            IAITransform storedNode = _nodes[index].Point;
            _nodes[index].Point = node;

            // When the list is full, the last point falls off the end and Count stays at the
            // capacity.
            if (_count == _fixedLength)
            {
                //	full list, just shift the nodes down the list
                for (var i = index; i < _fixedLength - 1; i++)
                {
                    IAITransform tempNode = _nodes[i + 1].Point;
                    _nodes[i + 1].Point = storedNode;
                    storedNode = tempNode;
                }
                return;
            }

            //	shift the nodes down the list
            for (var i = index; i < _count; i++)
            {
                IAITransform tempNode = _nodes[i + 1].Point;
                _nodes[i + 1].Point = storedNode;
                _nodes[i + 1].Prev = _nodes[i];
                _nodes[i].Next = _nodes[i + 1];
                storedNode = tempNode;
            }
            _count++;
        }

        /// <summary>
        /// Every slot is reset, not just the first Count, so no stale links survive into the next
        /// use.
        /// </summary>
        public void Clear()
        {
            for (int i = 0; i < _nodes.Length; i++)
            {
                _nodes[i].Point = null;
                _nodes[i].Next = null;
                _nodes[i].Prev = null;
            }
            _count = 0;
        }

        ~FixedList()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true); GC.SuppressFinalize(this);
        }

        private void Dispose(bool isDisposing)
        {
            if (isDisposing)
            {
                Clear();
            }

            // After disposal the slot array is gone, so the list cannot be used again.
            _nodes = null;
            _fixedLength = 0;
        }
    }

    /// <summary>
    /// This allows simple and efficent creation of paths with the use of a Path pool
    /// </summary>
    public class PoolList : IDisposable, IPathList
    {
        private AIPathPool _Pool;
        private Node _First;
        private Node _Last;
        private int _Count;

        public PoolList(AIPathPool pool)
        {
            _Pool = pool;
        }

        public Node this[int index]
        {
            get
            {
                int at = 0;
                for (Node n = _First; n != null; n = n.Next)
                {
                    if (at == index) return n;
                    at++;
                }
                return null;
            }
        }

        public Node First
        {
            get { return _First; }
        }

        public Node Last
        {
            get { return _Last; }
        }

        public int Count
        {
            get { return _Count; }
        }

        ~PoolList()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                Clear();
            }

            _Pool = null;
            _Count = 0;
            _First = null;
            _Last = null;
        }

        public bool Add(IAITransform node)
        {
            // Each added point takes a node from the pool. An exhausted pool throws instead of
            // returning false.
            Node n = _Pool.GetNextAvailable();
            if (n == null)
            {
                throw new ArgumentNullException("There are node more nodes available in the current pool");
            }

            n.Point = node;

            if (_First == null)
            {
                //	path is empty, value becomes first and last
                _Last = _First = n;
            }
            else
            {
                _Last.Next = n;
                n.Prev = _Last;
                _Last = n;
            }

            _Count++;
            return true;
        }

        /// <summary>Inserts an AIPath.Node element at the specified index</summary>
        public void Insert(int index, IAITransform node)
        {
            // As in DynamicList, the last index appends after the current last node.
            if (index == _Count - 1)
            {
                Add(node); return;
            }

            Node n = _Pool.GetNextAvailable();
            if (n == null)
            {
                throw new ArgumentNullException("There are node more nodes available in the current pool");
            }

            n.Point = node;

            if (index == 0)
            {
                Node tempNode = _First;
                _First = n;
                _First.Next = tempNode;
                // On an empty list the new node is also the last.
                if (tempNode == null)
                {
                    _Last = _First;
                }
                else
                {
                    tempNode.Prev = _First;
                }
                _Count++;
            }
            else
            {


                //	some where in the middle
                int currIndex = 0;
                Node n2 = _First;
                for (; currIndex != index && n2 != null; n2 = n2.Next, currIndex++)
                {
                }

                if (n2 == null)
                {
                    // The node taken above goes back to the pool.
                    _Pool.Recycle(n);
                    throw new ArgumentException("Cannot insert Path Node into list!");
                }

                n.Prev = n2.Prev;
                n.Next = n2;
                if (n.Prev != null)
                {
                    n.Prev.Next = n;
                }
                n2.Prev = n;

                _Count++;
            }
        }

        public void Clear()
        {
            if (_First == null)
            {
                return;
            }

            Node n = _First;
            while (n != null)
            {
                // Next is captured first because Recycle clears the node's links.
                Node t = n.Next;
                _Pool.Recycle(n);
                n = t;
            }
            n = null;

            _First = null;
            _Last = null;
            _Count = 0;
        }
    }
}
