/*
 * A last-in first-out stack of linked StackItem nodes with a height limit. _Base is the oldest
 * item and _Top the newest, and each node points down through _Parent and up through _Child. Push
 * and Pop work at the top, while enumeration starts at the base and climbs. A foreach therefore
 * yields items in push order, the reverse of popping.
 */
using System.Collections;

/// <summary>
/// 	LIFO Collection
/// </summary>
public class FStack : IEnumerable {
	/// <summary>
	/// 	Non generic iteration script
	/// </summary>
	public class FStackEnumerator : IEnumerator {

		FStack		_Stack;
		StackItem	_Current;
		bool		_First = true;

		public FStackEnumerator(FStack stack) {
			_Stack = stack;
			Reset();
		}
		
		/// <summary>
		/// The first call stays on the base and each later call climbs one node; it returns false
		/// past the top, or at once on an empty stack.
		/// </summary>
		public bool MoveNext() {
			if (_First) {
				_First = false;
			} else {
				_Current = _Current._Child;
			}
			if (_Current == null) {
				return false;
			}
			return true;
		}
		
		public void Reset() {
			_Current = _Stack._Base;
			_First = true;
		}
		
		public object Current { get { return _Current._Item; } }
	}

	/// <summary>
	/// 	Stack Item
	/// </summary>
	public class StackItem {
		public object	_Item;
		public StackItem	_Child;
		public StackItem	_Parent;

		public StackItem(object item, StackItem parent) {
			_Item = item;
			_Parent = parent;
		}
	}

	//====================================================
	//	Atributes 
	//====================================================
	int			_Count;
	int			_MaxHeight = 32;
	StackItem	_Base;
	StackItem	_Top;

	//====================================================
	//	Properties 
	//====================================================
	public int	Count { get { return _Count; } }
	
	//====================================================
	//	Construction 
	//====================================================
	public FStack(int maxHeight) {
		// The constructor always sets the limit, so Push throws once Count reaches maxHeight:
		// FStack(2) takes two pushes and throws on the third.
		_MaxHeight = maxHeight;
	}

	//====================================================
	//	Interface Methods implementation 
	//====================================================
	IEnumerator IEnumerable.GetEnumerator() { return this.GetEnumerator();	}
	
	//====================================================
	//	Public Methods 
	//====================================================
	public void Push(object item) {
		if (_Count >= _MaxHeight) throw new System.ArgumentException("The GSM Stack is full!");

		if (_Base == null) {
			_Base = _Top = new StackItem(item, null);
		} else {
			StackItem parent = _Top;
			_Top = new StackItem(item, parent);
		
			// update the parent child
			parent._Child = _Top;
		}
		
		_Count++;
	}
	public object Peek() {
		// Returns null both for an empty stack and for a stored null.
		if (_Top == null) return null;
		return _Top._Item;
	}
	public object Pop() {
		if (_Count <= 0) throw new System.ArgumentException("Tried to pop an empty GSM stack!");
		
		StackItem	item = _Top;
		_Top = item._Parent;
		
		// Popping the only item leaves no parent, so both ends are cleared.
		if (_Top != null) {
			_Top._Child = null;
		} else {
			_Base = null;
			_Top = null;
		}
		
		_Count--;
		// The popped node is unlinked both ways, so it keeps no neighbours reachable.
		item._Child = null;
		item._Parent = null;
		return item._Item;
	}
	public bool Contains(object item) {
		// Searches from top to base by reference; a stored null is found when item is null.
		for (StackItem s = _Top; s != null; s = s._Parent) {
			if (s._Item == item) return true;
		}
		return false;
	}
	public void Clear() {
		// quick clear
		StackItem	i = _Top;
		// Walks from top to base, releasing each item and parent link.
		while (i != null) {
			StackItem	curr = i;
			curr._Item = null;
			i = curr._Parent;
			curr._Parent = null;
		}
		
		_Top = null;
		_Base = null;
		_Count = 0;
	}
	public FStackEnumerator GetEnumerator() { return new FStackEnumerator(this); }
}
