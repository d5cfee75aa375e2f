/*
 * Holds references in a linked list of Node objects that always starts with an empty sentinel, so
 * FHead.Next is the first real item. Enqueue appends at the tail and Dequeue moves the head
 * forward, both with compare-and-swap retries instead of locks.
 */
using System.Threading;

namespace Galsavel.Framework.Collections
{
	/// <summary>
	/// LockFreeQueue is a thread-safe queue.
	/// </summary>
	public class LockFreeQueue<T> where T: class {
		private class Node {
			public T Value;
			public volatile Node Next;
		}

		private volatile Node FHead;
		private volatile Node FTail;

		public LockFreeQueue() {
			// Both ends start at one shared empty sentinel; the queue is empty whenever the head
			// node has no Next.
			FHead = FTail = new Node();
		}

		/// <summary>
		/// Walks FTail forward along Next links until it reaches a node with no successor, so a
		/// tail left behind by another thread's unfinished enqueue is caught up first.
		/// </summary>
		private Node GetTailAndCatchUp() {
			var tail = FTail;
			var next = tail.Next;
			while(next != null) {
				Interlocked.CompareExchange(ref FTail, next, tail);
				tail = FTail;
				next = tail.Next;
			}
			return tail;
		}

		public void Enqueue(T item) {
			var node = new Node();
			node.Value = item;
			Node oldTail;
			do {
				oldTail = GetTailAndCatchUp();
				node.Next = oldTail.Next;
			} while(Interlocked.CompareExchange(ref oldTail.Next, node, null) != null); 
			// This may fail if another thread has already moved FTail; GetTailAndCatchUp repairs
			// the lag on the next call.
			Interlocked.CompareExchange(ref FTail, node, oldTail);
		}

		public T Dequeue() {
			Node oldHead,
				newHead;
			do {
				oldHead = FHead;
				newHead = oldHead.Next;
				if(newHead == null)
					return default(T);
			} while(Interlocked.CompareExchange(ref FHead, newHead, oldHead) != oldHead);
			return newHead.Value;
		}
		
		public T Peek() {
			Node head,
				firstAfterHead;
			head = FHead;
			firstAfterHead = head.Next;
			
			return firstAfterHead == null ? default(T) : firstAfterHead.Value;
		}
		
		public bool IsEmpty {
			get {
				return FHead.Next == null;
			}
		}
	}
}
