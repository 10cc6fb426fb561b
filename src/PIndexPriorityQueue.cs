using UnityEngine;


// A priority indexed queue implementation where the priority of an element is
// indexed by its integer value.
public class PIndexPriorityQueue : IIndexPriorityQueue {
	private float[] _keys;
	private int[] _indices;
	private int _Count;


	/// <summary>
	/// The keys array is shared, not copied, and is indexed by each stored value, so inserted
	/// values must lie in 0..keys.Length-1 and changing a key after insertion does not reorder the
	/// queue.
	/// </summary>
	public PIndexPriorityQueue(float[] keys) {
		_keys = keys;

		_indices = new int[keys.Length];
	}
	
	/// <summary>
	/// Inserting more values than keys.Length overflows the fixed index array.
	/// </summary>
	public void Insert(int value) {
		_indices[_Count] = value;
		_Count++;
		
		ReorderUp();
	}
	
	/// <summary>
	/// An empty queue returns 0, which cannot be told apart from a real value 0, so check IsEmpty
	/// first.
	/// </summary>
	public int Pop() {
        if (_Count == 0)
        {
			return 0;
		}
		
		// Pop the integer from the list, and move the last element to the first
		int item = _indices[0];
		
		if (_Count > 1) {
			_indices[0] = _indices[_Count - 1];
			_Count--;
			
			ReorderDown();
		}
		else {
			_Count--;   // There is but one element in the queue
		}
		
		return item;
	}
	
	public void Clear() {
		for (int i = 0; i < _Count; i++) {
			_indices[i] = 0;
		}
		
		_Count = 0;
	}
	
	/// <summary>
	/// A full pass of adjacent swaps from the back keeps the array sorted ascending by key, moving
	/// a newly appended or a lowered element up to its place.
	/// </summary>
	public void ReorderUp() {
		for (int i = _Count - 1; i > 0; i--) {
			if (_keys[_indices[i]] < _keys[_indices[i - 1]])
            {
				int temp = _indices[i];
				_indices[i] = _indices[i - 1];
				_indices[i - 1] = temp;
			}
		}
	}
	
	/// <summary>
	/// Sinks the moved-in last element toward the back until its key is no greater than the next
	/// one.
	/// </summary>
	public void ReorderDown() {
		for (int i = 0; i < _Count - 1; i++) {
			if (_keys[_indices[i]] > _keys[_indices[i + 1]])
            {
				int temp = _indices[i];
				_indices[i] = _indices[i + 1];
				_indices[i + 1] = temp;
			}
			else {
				return;
			}
		}
	}
	
	public bool IsEmpty {
		get { return _Count == 0; }
	}
}
