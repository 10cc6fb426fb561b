using UnityEngine;
using System.Collections.Generic;

public class DIndexPriorityQueue : IIndexPriorityQueue {
	private float[] _keys;
	private List<int> _data;

	/// <summary>
	/// The keys array is held by reference and indexed by each stored value, so values must lie in
	/// 0..keys.Length-1.
	/// </summary>
	public DIndexPriorityQueue(float[] keys) {
		_keys = keys;
		_data = new List<int>(keys.Length);
	}

	public void Insert(int value) {
		_data.Add(value);

		ReorderUp();
	}
	
	public void Clear() {
		_data.Clear();
	}
	
	/// <summary>
	/// Popping an empty queue throws, since item 0 is read before any count check.
	/// </summary>
	public int Pop() {
		int item = _data[0];
		
		if (_data.Count == 1) {
			_data.Clear();
		}
		else {
			_data[0] = _data[_data.Count - 1];
			_data.RemoveAt(_data.Count - 1);

			ReorderDown();
		}
		
		return item;
	}
	
	/// <summary>
	/// A full pass of adjacent swaps from the back keeps the list sorted ascending by key, moving a
	/// new tail or a lowered entry up to its place.
	/// </summary>
	public void ReorderUp() {
		for (int i = _data.Count - 1; i > 0; i--) {
			if (_keys[_data[i]] < _keys[_data[i - 1]])
            {
				int temp = _data[i];
				_data[i] = _data[i - 1];
				_data[i - 1] = temp;
			}
		}
	}

	public void ReorderDown() {
		for (int i = 0; i < _data.Count - 1; i++) {
			if (_keys[_data[i]] > _keys[_data[i + 1]])
            {
				int temp = _data[i];
				_data[i] = _data[i + 1];
				_data[i + 1] = temp;
			}
			else {
				return;
			}
		}
	}

	public bool IsEmpty {
		get { return _data.Count == 0; }
	}
}
