/// <summary>
/// 	First in First Out Collection
/// </summary>
public class FQueue {
	//====================================================
	//	FQueue Pool Classes 
	//====================================================
	public interface IFQueuePool {
		/// <summary>
		/// Both pools below report through Enqueue's return value whether the item was taken, and
		/// both throw from Dequeue when empty.
		/// </summary>
		int					Count { get; }
		FQueue.Item			Front { get; }
		FQueue.Item			Back { get; }
		object				Peek();
		bool				Enqueue(object item);
		object				Dequeue();
		void				Clear();
	}

	/// <summary>
	/// 	Holds any number of items
	/// </summary>
	public class DynamicPool : IFQueuePool {
		/// <summary>
		/// Front and Back are both null exactly when _Count is 0; nodes link both ways through
		/// _Prev and _Next.
		/// </summary>
		int					_Count;
		FQueue.Item			_Front, _Back;

		public int Count { get { return _Count; } }
		public FQueue.Item Front { get { return _Front; } }
		public FQueue.Item Back { get { return _Back; } }

		public object	Peek() {
			// An empty pool and a stored null both give null here.
			if (_Front == null) return null;
			return _Front._Item;
		}
		public bool Enqueue(object item) {
			// Always accepts the item, null included, and grows by one node per call.
			if (_Front == null && _Back == null) {
				_Front = _Back = new FQueue.Item(item);
			} else {
				FQueue.Item	newBack = new FQueue.Item(item);
				_Back._Next = newBack;
				newBack._Prev = _Back;
				_Back = newBack;
			}
			_Count++;
			return true;
		}
		public object	Dequeue() {
			// Dequeue on an empty pool throws ArgumentException rather than returning null.
			if (_Count == 0) 
			    throw new System.ArgumentException("Tried to Dequeue from and empty FQueue!");
			object		obj = _Front._Item;
			_Front = _Front._Next;
			if (_Front != null) _Front._Prev = null;
			
			_Count--;
			// Both ends are reset once empty, so the next Enqueue takes its first-item branch,
			// which checks both.
			if (_Count == 0) {
				_Front = null;
				_Back = null;
			}

			return obj;
		}

		public void	Clear() {
			FQueue.Item		next = _Front;
			FQueue.Item		curr;
			// Every node is unlinked and its item released, so detached nodes keep neither each
			// other nor their items reachable.
			while (next != null) {
				curr = next;
				next = next._Next;
				
				curr._Item = null;
				curr._Next = null;
				curr._Prev = null;
			}
			_Front = null;
			_Back = null;
			_Count = 0;
		}
	}
	/// <summary>
	/// 	Holds a total of N items
	/// </summary>
	public class FixedPool : IFQueuePool {
		/// <summary>
		/// Two lists share one preallocated set of nodes: the free list and the queue. Each node
		/// sits on exactly one of them, and no node is allocated after construction.
		/// </summary>
		FQueue.Item			_AvailableFront;
		FQueue.Item			_AvailableBack;
		FQueue.Item			_Front;
		FQueue.Item			_Back;

		int					_FixedLength;
		public int			_Count;
		
		public FixedPool(int length) {
			//=====================================================================
			//	Setup
			//=====================================================================
			_FixedLength = length;

			//=====================================================================
			//	INITIALIZE pool
			//=====================================================================
			// Setup the first available item
			_AvailableFront = new FQueue.Item(null);
			// One node is made before the loop, so even a length of 0 or less builds a single free
			// node; FixedPool(3) builds a free chain of three.
			FQueue.Item next = _AvailableFront;

			// Initialize remaining n-1 items
			for (int i=1; i < _FixedLength; i++) {
				FQueue.Item		curr = new FQueue.Item(null);
				next._Next = curr;
				curr._Prev = next;
				next = curr;  //cycle
			}
			// Setup the last available item
			_AvailableBack = next;
		}
		
		public FQueue.Item Front { get { return _Front; } }
		public FQueue.Item Back { get { return _Back; } }
		public int Count { get { return _Count; } }
		
		public object Peek() {
			if (_Front == null) return null;
			return _Front._Item;
		}
		public bool Enqueue(object item) {
			//=====================================================================
			//	At Capacity
			//=====================================================================
			if (_Count == _FixedLength) {
				// Full: FixedPool(3) accepts three items and refuses the fourth without throwing.
				return false;
			}
			
			FQueue.Item	aItem = _AvailableFront;
			
			//=====================================================================
			//	Enqueue Setup
			//=====================================================================
			if (_AvailableFront == null) {
                // Refuses the item when the free list has no node to hand out.
                return false;
			} 
			
			//=====================================================================
			//	Enqueue Set free item
			//=====================================================================
			// set new item
			aItem._Item = item;
			
			// remove from available queue
			_AvailableFront = _AvailableFront._Next;
			// Taking the last free node empties the free list, so its back is cleared as well.
			if (_AvailableFront != null) _AvailableFront._Prev = null;
			else _AvailableBack = null;
			aItem._Next = null;
			
			// add to queue
			if (_Back == null) {
				// With no back the queue is empty, and the taken node becomes both front and back.
				_Front = aItem;
				aItem._Prev = null;
			} else {
				_Back._Next = aItem;
				aItem._Prev = _Back;
			}
			
			// set new back
			_Back = aItem;
			
			//=====================================================================	
			// Finish
			//=====================================================================	
			_Count++;
			return true;
		}
		
		public object Dequeue() {		
			//=====================================================================
			//	Throw ArgumentException if empty
			//=====================================================================
			if (_Count == 0)
				throw new System.ArgumentException("There are no items to dequeue");
			
			//=====================================================================
			//	Dequeue Front Item
			//=====================================================================
			FQueue.Item	dqueueItem = _Front;
			object		obj = dqueueItem._Item;

			// remove from queue
			_Front = dqueueItem._Next;
			if (_Front != null) _Front._Prev = null;
			dqueueItem._Next = null;
			
			// add to free
			if (_AvailableBack == null) {
				// An empty free list makes this node its only entry; otherwise it is appended at
				// the back, so nodes are reused in the order they were freed.
				dqueueItem._Prev = null;
				_AvailableFront = dqueueItem;
			} else {
				_AvailableBack._Next = dqueueItem;
				dqueueItem._Prev = _AvailableBack;
			}
			
			_AvailableBack = dqueueItem;
			
			//=====================================================================
			//	Cleanup
			//=====================================================================
			_Count--;
			if (_Count == 0) {
				// _Front is already null here, because the last node had no _Next.
				_Back = null;
			}

			return obj;
		}
		public void			Clear() {
			// put each item in the free list
			FQueue.Item		next = _Front;
			FQueue.Item		curr;
			// Each queued node is cleared and appended to the free list in queue order, so after
			// Clear every node is free again.
			while (next != null) {
				curr = next;
				next = next._Next;
				
				// clean
				curr._Item = null;
				curr._Next = null;
				
				// add item to free pool
				if (_AvailableFront == null) {
					// if it's empty, start it..
					curr._Prev = null;
					_AvailableBack = _AvailableFront = curr;
				} else {
					// ..else just add item
					curr._Prev = _AvailableBack;
					_AvailableBack._Next = curr;
					_AvailableBack = curr;
				}
			}
			
			// kill off current item pool
			_Front = null;
			_Back = null;
			_Count = 0;
		}
	}

	//====================================================
	//	FQueue.Item Class 
	//====================================================
	public class Item {
		/// <summary>
		/// Node used by both pools and by FQueue itself; _Prev points toward the front and _Next
		/// toward the back.
		/// </summary>
		public object	_Item;
		public Item		_Prev;
		public Item		_Next;

		public Item(object item) { _Item = item; }
		
		/// <summary>
		/// Walks recursively toward the back, clearing each item and back link; _Next links are
		/// left in place.
		/// </summary>
		public void Dispose() { 
			_Item = null;
			_Prev = null;
			
			if (_Next != null) _Next.Dispose();
		}
		
		/// <summary>
		/// Clears one node without touching its neighbours.
		/// </summary>
		public void Clean() { 
			_Item = null;
			_Next = null;
			_Prev = null;
		}
	}
	
	//====================================================
	//	FQueue Attributes 
	//====================================================
	IFQueuePool		_List;
	int				_Count;
	/// <summary>
	/// The queue's own list: _Front is the oldest item and _Back the newest, both null when empty.
	/// </summary>
	Item			_Front;
	Item			_Back;

	//====================================================
	//	FQueue Properties 
	//====================================================
	public int Count { get { return _Count; } }

	//====================================================
	//	Public Methods 
	//====================================================
	public void	Enqueue(object item) {
        // Null is rejected, so Contains can answer false for null without searching.
        if (item == null) {
        	throw new System.ArgumentNullException("Cannot push null value onto FQueue");
		}

		if (_Front == null)
		{
			_Front = _Back = new Item(item);
		}
		else
		{
			Item oldBack = _Back;
			_Back = new Item(item);
			_Back._Prev = oldBack;
			
			oldBack._Next = _Back;
		}

		_Count++;
	}
	public object	Peek() {
		return _Front._Item;
	}
	public object	Dequeue() {
		object obj;

		// With one item left (front equals back), both ends are cleared and the node is dropped as
		// it is.
		if (_Front == _Back)
		{
			obj = _Front._Item;
			_Front = null;
			_Back = null;
		}
		else
		{	
			// remove from queue
			Item temp = _Front;
			// With two or more items the front has a successor, so the new front is never null
			// here.
			_Front = _Front._Next;
			_Front._Prev = null;
			
			// get obj, cleanup old item
			obj = temp._Item;
			temp.Clean();
			temp = null;
		}

		_Count--;		
		return obj;
	}
	public bool		Contains(object item) {
		// Matches by reference through object ==, so an equal but distinct object, or a separately
		// boxed value, is not found.
		if (item == null) return false;
		
		for (Item i = _Front; i != null; i = i._Next)
		{
			if (i._Item == item) return true;
		}
		return false;
	}
	public void	Clear() {
		// Dispose walks the whole chain from the front, releasing every stored item.
		if (_Front != null) _Front.Dispose();
		
		_Back = null;
		_Front = null;
		_Count = 0;
	}
	public object[] ToArray() {
		// The array is sized by _Count and filled front to back, so index 0 holds the item Dequeue
		// would return next.
		object[] array = new object[_Count];
		Item		node = _Front;

		int i=0;
		while (node != null) {
			array[i] = node._Item;
			node = node._Next;
			i++;
		}
		
		return array;
	}
}
