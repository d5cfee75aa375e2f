using System;
using System.Collections;
using System.Collections.Generic;

namespace Galsavel.Framework.Collections {
	/// <summary>
	/// Circular buffer
	/// </summary>
	public class Buffer<T> : ICollection, IEnumerable<T>, IEnumerable {
		#region Variables
		/// <summary>
		/// The circular buffer
		/// </summary>
		private T[] buffer;
		/// <summary>
		/// Offset
		/// </summary>
		private int offset;
		/// <summary>
		/// the number of elements in the buffer (max is Capacity)
		/// </summary>
		private int count;

		/// <summary>
		/// Sync Root
		/// </summary>
		private object syncRoot = new object();
		#endregion

		/// <summary>
		/// Construct the buffer with the specified capacity.
		/// </summary>
		/// <param name="capacity">Capacity of the buffer.</param>
		public Buffer(int capacity) {
			buffer = new T[capacity];
			offset = 0;
			count = 0;
		}
		
		/// <summary>
		/// Add the specified item to the buffer.
		/// </summary>
		/// <param name="item">Item to add.</param>
		public void Add(T item) {
			offset--;
			if(offset == -1)
				offset = Capacity - 1;

			buffer[offset] = item;
			
			if(count < Capacity)
				count++;
		}

		/// <summary>
		/// Index of the item in the buffer's order (newest first), or -1.
		/// </summary>
		public int IndexOf(T item) {
			int index = 0;
			foreach (T entry in this) {
				if (EqualityComparer<T>.Default.Equals(entry, item))
					return index;
				index++;
			}
			return -1;
		}

		/// <summary>
		/// Copies to.
		/// </summary>
		/// <param name="array">Array.</param>
		/// <param name="index">Index.</param>
		public void CopyTo(Array array, int index) {
			T[] arr = array as T[];
			if(arr == null) {
				throw new ArgumentException(string.Format("Array not of type {0}.", typeof(T).ToString()));
			}


			foreach (T entry in this) {
				arr[index] = entry;
				index++;
			}
		}

		#region Properties
		/// <summary>
		/// Gets the size of the buffer
		/// </summary>
		/// <value>The buffer size.</value>
		public int Capacity {
			get {
				return buffer.Length;
			}
		}

		/// <summary>
		/// Gets the number of elements in the buffer
		/// </summary>
		/// <value>The count.</value>
		public int Count {
			get {
				return count;
			}
		}

		public bool IsSynchronized {
			get {
				return false;
			}
		}

		public object SyncRoot {
			get {
				return this.syncRoot;
			}
		}
		#endregion

		/// <summary>
		/// Gets the enumerator.
		/// </summary>
		public IEnumerator<T> GetEnumerator() {
			int curIndex = offset;
			int max = Math.Min(Capacity, count);
			// iterate over buffer
			for(int i = 0; i < max; i++, curIndex++) {
				if(curIndex == Capacity) {
					curIndex = 0;
				}
				yield return buffer[curIndex];
			}
		}

		IEnumerator IEnumerable.GetEnumerator() {
			return ((IEnumerable<T>)this).GetEnumerator();
		}

		public T this[int index] {
			get {
				if(index >= count)
					throw new ArgumentOutOfRangeException("index", "Index out of range.");
				return buffer[Calc.Wrap(index + offset, Capacity)];
			}
			set {
				buffer[Calc.Wrap(index + offset, Capacity)] = value;
			}
		}
	}
}
