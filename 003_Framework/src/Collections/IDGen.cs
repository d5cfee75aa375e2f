using System.Threading;

namespace Galsavel.Framework.Collections
{
	public class IDGenerator {
		long curID;
		
		public IDGenerator() {
		}
		
		public IDGenerator(long minimumID) {
			SetMinimumID(minimumID);
		}

		/// <summary>
		/// This only ever raises the counter; lower or equal values are ignored. The next GetID
		/// returns id+1, so id itself is never handed out.
		/// </summary>
		public void SetMinimumID(long id) {
			if(id > GetCurrentID()) {
				Interlocked.Exchange(ref curID, id);
			}
		}

		public long GetCurrentID() {
			return Interlocked.Read(ref curID);
		}
		
		/// <summary>
		/// Gets the next ID.
		/// This function is thread-safe, and can be used to access a set of sequential,
		/// unique IDs without locking in a multi-threaded environment.
		/// </summary>
		public long GetID() {
			// Increment returns the new value, so a fresh generator's first ID is 1.
			return Interlocked.Increment(ref curID);
		}
	}
}
