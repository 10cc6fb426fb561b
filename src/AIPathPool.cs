/*
 * Keeps a fixed supply of reusable AIPath.Node objects, split into equal blocks. Each block links
 * its free nodes into its own doubly linked available list. GetNextAvailable takes the front node
 * of the first block that still has one. Recycle sends a node back to the block named by its
 * PoolID, which appends it at the back of that block's list. The block array is only assigned at
 * construction, so the pool never grows and GetNextAvailable returns null once every block is
 * empty.
 */
using System;

public class AIPathPool : IDisposable
{
    #region NodeBlock

    public const int DefaultBlockSize = 32;
    public NodeBlock[] _blocks;

    /// <summary>Creates a pathpool with fixed number of nodes, with a default node block allocation size for efficency</summary>
    /// <param name="totalNodes">Amount of nodes to be allocated - will pad additional nodes needed for default block allocated memory size</param>
    public AIPathPool(int totalNodes) : this(totalNodes, DefaultBlockSize) { }

    /// <summary>Creates a pathpool with fixed number of nodes, with a defined node block allocation size for efficency</summary>
    /// <param name="totalNodes">Amount of nodes to be allocated - will pad additional nodes needed based on the block size configured</param>
    /// <param name="blockSize">Size to allocate additional memory for if necessary - a smaller number should equate to smaller (but more frequent) allocations occuring</param>
    public AIPathPool(int totalNodes, int blockSize)
    {
        //	determine the number of blocks for poolSize by block size
        int blockCount = (totalNodes / blockSize) + 1;

        //	allocate all of the block nodes at once for fast random retrieval
        _blocks = new NodeBlock[blockCount];
        // The +1 always adds a block, so 128 nodes with blocks of 32 gives 5 blocks (160 nodes),
        // and 100 nodes gives 4 blocks (128 nodes).
        for (int i = 0; i < _blocks.Length; i++)
        {
            _blocks[i] = new NodeBlock(i, blockSize);
        }
    }

    public class NodeBlock : IDisposable
    {
        private int _PoolID;
        private int _Size;

        /// <summary>
        /// Ends of the free list; both are null when every node of the block is handed out, which
        /// is what HasAvailable tests.
        /// </summary>
        private AIPath.Node _AvailableFront;
        private AIPath.Node _AvailableBack;

        private AIPath.Node[] _Nodes;
        private int _AvailableCount;

        public NodeBlock(int poolId, int size)
        {
            _PoolID = poolId;
            _Size = size;

            _Nodes = new AIPath.Node[size];
            for (int i = 0; i < _Nodes.Length; i++)
            {
                // Each node is stamped with this block's index and its slot, so Recycle on the
                // pool can route it back to this block.
                _Nodes[i] = new AIPath.Node(null, _PoolID, i);
            }

            // Links all nodes in slot order into the free list, so a fresh block hands out slot 0
            // first; reading _Nodes[0] needs a size of at least one.
            AIPath.Node prev = _AvailableFront = _Nodes[0];
            for (int i = 1; i < _Nodes.Length; i++)
            {
                _Nodes[i].Prev = prev;
                prev.Next = _Nodes[i];
                prev = _Nodes[i];
            }

            _AvailableBack = prev;
            _AvailableCount = size;
        }

        public int PoolID
        {
            get { return _PoolID; }
        }

        public int Size
        {
            get { return _Size; }
        }

        ~NodeBlock()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only an explicit Dispose clears each node's point and links; the finalizer path just
        /// drops the references.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                AIPath.Node n = null;
                for (int i = 0; i < _Nodes.Length; i++)
                {
                    n = _Nodes[i];
                    n.Point = null;
                    n.Next = null;
                    n.Prev = null;
                    _Nodes[i] = null;
                }
                n = null;
            }
            _Nodes = null;

            _AvailableFront = null;
            _AvailableBack = null;
            _AvailableCount = 0;
        }

        #region Allocation/Recycle members

        public int AvailableCount
        {
            get { return _AvailableCount; }
        }

        public bool HasAvailable
        {
            get { return _AvailableFront != null; }
        }

        /// <summary>
        /// Pops the front of the free list. The list must not be empty, so callers check
        /// HasAvailable first, as the pool's GetNextAvailable does. When front equals back, the
        /// last free node is taken and both ends become null.
        /// </summary>
        public AIPath.Node GetNextAvailable(bool willUse)
        {
            AIPath.Node newNode = _AvailableFront;
            if (_AvailableFront == _AvailableBack)
            {
                _AvailableFront = null;
                _AvailableBack = null;
            }
            else
            {
                _AvailableFront = _AvailableFront.Next;
                _AvailableFront.Prev = null;
            }

            // The node leaves detached so the path list that takes it can link it freely.
            newNode.Next = null;
            newNode.Prev = null;
            _AvailableCount--;

            return newNode;
        }

        public void Recycle(AIPath.Node node)
        {
            // Nodes stamped with another block's index are left alone.
            if (node.PoolID != _PoolID)
            {
                return;
            }

            node.Point = null;
            node.Next = null;
            node.Prev = null;

            // Returned nodes join the back, so they are handed out again only after nodes that
            // were already free.
            if (_AvailableFront == null)
            {
                _AvailableBack = _AvailableFront = node;
            }
            else
            {
                node.Prev = _AvailableBack;
                _AvailableBack.Next = node;
                _AvailableBack = node;
            }
            _AvailableCount++;
        }

        private void Reorder()
        {
            AIPath.Node node = _AvailableFront.Next;
            while (node != _AvailableBack)
            {
                if (node.PoolIndex < _AvailableFront.PoolIndex)
                {
                    AIPath.Node n = node.Next;
                    _AvailableFront.Prev = node;
                    node.Next = _AvailableFront;
                    node.Prev = null;
                    node = n;
                }
                else
                {
                    node = node.Next;
                }
            }
        }

        #endregion
    }


    #endregion

        #region Methods
    public AIPath.Node GetNextAvailable()
    {
        // Blocks are scanned in index order, so lower blocks are drained first and a node always
        // comes from the lowest block with room.
        for(int i = 0;i<_blocks.Length;i++){			
        AIPathPool.NodeBlock block = _blocks[i];
        if (block.HasAvailable)
            {
                return block.GetNextAvailable(true);
            }
        }

        // Null means every block is exhausted; PoolList.Add turns this into an exception.
        return null;
    }

    public void Recycle(AIPath.Node node)
    {
        // Nodes built outside a pool keep PoolID -1 and are rejected here, as are IDs past the
        // last block.
        if (node.PoolID < 0 || node.PoolID >= _blocks.Length)
        {
            throw new ArgumentException("AIPath.Node is not from pool!");
        }

        _blocks[node.PoolID].Recycle(node);
    }

    #endregion

    ~AIPathPool()
    {
        Dispose(false);
    }

    public void Dispose()
    {
        Dispose(true); GC.SuppressFinalize(this);
    }

    private void Dispose(bool disposing)
    {
        if (disposing)
        {
            for (int i = 0; i < _blocks.Length; i++)
            {
                _blocks[i].Dispose();
                _blocks[i] = null;
            }
        }

        _blocks = null;
    }

    }
