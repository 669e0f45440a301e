// Stand-in for UdpKit's RingBuffer<T>: a fixed-capacity queue of the latest items.
using System;

namespace UdpKit {
	/// <summary>
	/// Index 0 is the oldest item. With autofree set, Enqueue on a full buffer drops the oldest
	/// item; without it, Enqueue on a full buffer throws.
	/// </summary>
	public class RingBuffer<T> {
		readonly T[] items;
		int head;
		int size;

		public bool autofree;

		public RingBuffer(int capacity) {
			if( capacity < 1 ) {
				throw new ArgumentOutOfRangeException("capacity");
			}
			items = new T[capacity];
		}

		public int count {
			get { return size; }
		}

		public bool full {
			get { return size == items.Length; }
		}

		public T this[int index] {
			get {
				if( index < 0 || index >= size ) {
					throw new IndexOutOfRangeException();
				}
				return items[(head + index) % items.Length];
			}
		}

		public void Enqueue(T item) {
			if( full ) {
				if( !autofree ) {
					throw new InvalidOperationException("ring buffer is full");
				}
				items[head] = default(T);
				head = (head + 1) % items.Length;
				size--;
			}
			items[(head + size) % items.Length] = item;
			size++;
		}

		public void Clear() {
			Array.Clear(items, 0, items.Length);
			head = 0;
			size = 0;
		}
	}
}
