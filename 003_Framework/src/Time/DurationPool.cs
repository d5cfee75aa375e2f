/*
 * Keeps a list of Duration objects, each wrapped with a start offset and an auto-remove flag, and
 * drives them all at once. SetTime gives each duration the time elapsed since its own start.
 * AddTime advances every duration by the same step. Both drop ended durations that are marked for
 * auto-removal, and CleanUp drops every ended one. Remove matches wrappers through Equals, which
 * compares only the wrapped Duration, so the start passed to Remove does not affect which entry
 * goes.
 */
using System;
using System.Collections.Generic;

namespace Galsavel.Framework.Time
{
	public struct WrappedDuration : IEquatable<WrappedDuration>
	{
		TimeSpan start;
		Duration duration;
		bool autoRemove;

		public WrappedDuration(Duration duration, TimeSpan start, bool autoRemove = false)
		{
			this.duration = duration;
			this.autoRemove = autoRemove;
			this.start = start;
		}

		public override bool Equals(object obj)
		{
			if(obj is WrappedDuration)
				return Equals((WrappedDuration)obj);
			if(obj is Duration)
				return duration.Equals((Duration)obj);

			return false;
		}

		/// <summary>
		/// Compares only the wrapped Duration, by reference; start and autoRemove are ignored.
		/// </summary>
		public bool Equals(WrappedDuration d)
		{
			return ReferenceEquals(d.duration, duration);
		}

		public override int GetHashCode()
		{
			return duration.GetHashCode();
		}

		public static bool operator ==(WrappedDuration lhs, WrappedDuration rhs)
		{
			return lhs.duration.Equals(rhs.duration);
		}

		public static bool operator !=(WrappedDuration lhs, WrappedDuration rhs)
		{
			return !lhs.duration.Equals(rhs.duration);
		}

		public static implicit operator Duration(WrappedDuration d)
		{ return d.duration; }
		
		public bool AutoRemove
		{
			get { return autoRemove; }
		}

		public Duration Duration
		{
			get { return duration; }
		}

		public TimeSpan Start
		{
			get { return start; }
		}
	}
	
	// Manages multiple durations in a single place
	public class DurationPool
	{
		LinkedList<WrappedDuration> durations;

		public DurationPool()
		{
			durations = new LinkedList<WrappedDuration>();
		}

		public void Add(Duration duration, TimeSpan? start = null, bool autoRemove = false)
		{
			if (start == null)
				start = TimeSpan.Zero;

			durations.AddLast(new WrappedDuration(duration, start.Value, autoRemove));
		}

		public bool Remove(Duration duration, TimeSpan? start = null)
		{
			if (start == null)
				start = TimeSpan.Zero;

			return durations.Remove(new WrappedDuration(duration, start.Value));
		}

		public void SetTime(TimeSpan time)
		{
			var node = durations.First;
			while(node != null)
			{
				// Next is read before the node may be removed, so removing the current node does
				// not break the walk.
				var next = node.Next;
				var item = node.Value;
				// Example: a time of 5s with a start of 2s sets the duration's elapsed time to 3s.
				// Before its start this value is negative.
				item.Duration.SetElapsed(time - item.Start);

				if(node.Value.AutoRemove)
				{
					if(node.Value.Duration.Ended)
						durations.Remove(node);
				}

				node = next;
			}
		}

		public void AddTime(TimeSpan elapsed)
		{
			var node = durations.First;
			while (node != null)
			{
				var next = node.Next;
				var item = node.Value;
				item.Duration.AddTime(elapsed);

				if (node.Value.AutoRemove)
				{
					if (node.Value.Duration.Ended)
						durations.Remove(node);
				}

				node = next;
			}
		}

		public void CleanUp()
		{
			var node = durations.First;
			while (node != null)
			{
				var next = node.Next;
				
				// Unlike SetTime and AddTime, this step ignores AutoRemove and removes any ended
				// duration.
				if (node.Value.Duration.Ended)
					durations.Remove(node);

				node = next;
			}
		}

		public void Clear()
		{
			durations.Clear();
		}
		
	}
}
