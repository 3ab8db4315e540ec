/*
 * Thread-safe FIFO queue; Dequeue waits on the inner queue's monitor until Enqueue adds an item
 * and pulses it.
 */
using System.Collections.Generic;
using System.Threading;

class BlockingQueue<T>: IQueue<T> {
    private Queue<T> _queue = new Queue<T>();
	
    public BlockingQueue() { }

    public void Enqueue(T data) {
	    lock (_queue) {
			_queue.Enqueue(data);
			Monitor.Pulse(_queue);
	    }
    }
	
    public T Dequeue() {
	    lock (_queue) { 
			// Rechecked after waking, since another consumer may take the item first.
			while (_queue.Count == 0) 
				Monitor.Wait(_queue);
			return _queue.Dequeue();
	    }
    }

    public int count() {
	    lock (_queue) return _queue.Count;
    }
}
