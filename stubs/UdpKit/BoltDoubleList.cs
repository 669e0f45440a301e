// Stand-in for Bolt's BoltDoubleList<T>: a doubly linked list threaded through IBoltListNode.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UdpKit {
	/// <summary>
	/// The nodes carry the links, so a node sits in one list at a time.
	/// </summary>
	public class BoltDoubleList<T> : IEnumerable<T> where T : class, IBoltListNode {
		T head;
		T tail;
		int size;

		public int count {
			get { return size; }
		}

		/// <summary>
		/// The first node, or null when the list is empty.
		/// </summary>
		public T first {
			get { return head; }
		}

		public void AddLast(T item) {
			if( item.list != null ) {
				throw new InvalidOperationException("the node is already in a list");
			}
			item.list = this;
			item.prev = tail;
			item.next = null;
			if( tail == null ) {
				head = item;
			} else {
				tail.next = item;
			}
			tail = item;
			size++;
		}

		public T RemoveFirst() {
			if( head == null ) {
				throw new InvalidOperationException("the list is empty");
			}
			T item = head;
			head = (T)item.next;
			if( head == null ) {
				tail = null;
			} else {
				head.prev = null;
			}
			item.prev = null;
			item.next = null;
			item.list = null;
			size--;
			return item;
		}

		public IEnumerator<T> GetEnumerator() {
			for( T node = head; node != null; node = (T)node.next ) {
				yield return node;
			}
		}

		IEnumerator IEnumerable.GetEnumerator() {
			return GetEnumerator();
		}
	}
}
