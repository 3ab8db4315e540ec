/*
 * FIFO queue stored as a singly linked chain of fixed-size array blocks. Enqueue fills the last
 * block and links a new one once it is full. Dequeue reads from the first block, skipping forward
 * past drained blocks. No operation takes a lock.
 */
using System;

public class LocklessQueue<TYPE> : IQueue<TYPE> {
    private readonly int _allocSize;
    private Item _first;
    private Item _last;
	
    public LocklessQueue(int allocSize) {
	    // This is at least 1, so a fresh block always has room and the PutValue in Enqueue's
	    // fallback succeeds.
	    _allocSize = Math.Max(1, allocSize);
	    _first = _last = new Item(_allocSize);
	}
	
    public bool IsEmpty {
	    get {
			// Reading IsEmpty advances _first past drained blocks as a side effect.
			while (!_first.IsValid && _first.Next != null)
				_first = _first.Next;
			return !_first.IsValid;
	    }
	}
	
    public void Enqueue(TYPE value) {
	    if (!_last.PutValue(value)) {
			var item = new Item(_allocSize);
			item.PutValue(value);
			_last.Next = item;
			_last = item;
	    }
	}
	
    public TYPE Dequeue() {
	    while (!_first.IsValid && _first.Next != null)
			_first = _first.Next;
	    // An empty queue throws rather than returning a default value.
	    if (!_first.IsValid)
			throw new InvalidOperationException();
	    return _first.TakeValue();
	}

    public int count() {
	    int n = 0;
	    // Sums unread items per block; e.g. blocks holding 4 with 3 taken and 2 with none taken
	    // give 1 + 2 = 3.
	    for (var item = _first; item != null; item = item.Next)
			n += item.Count;
	    return n;
	}

	class Item {
	    public Item Next;
	    private int _pos;
	    private int _count;
	    private readonly TYPE[] _values;
	
	    public Item(int capacity) {
			_pos = _count = 0;
			_values = new TYPE[capacity];
			Next = null;
	    }
	
	    public int Count {
			get { return _count - _pos; }
	    }

	    public bool IsValid {
			get { return _pos < _count; }
	    }
	
	    public bool PutValue(TYPE value) {
			if (_count < _values.Length) {
				_values[_count++] = value;
				return true;
			}
			return false;
	    }
		
	    public TYPE TakeValue() {
			var index = _pos++;
			var result = _values[index];
			_values[index] = default(TYPE); // not to create confusion in GC
			return result;
	    }
	}
}
