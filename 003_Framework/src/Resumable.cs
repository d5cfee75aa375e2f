/*
 * Drives a step-by-step process one step per Tick. The first Tick creates the enumerator from the
 * wrapped value's Start, and each Tick advances it once. When the enumerator runs out, it is
 * disposed and Done becomes true. RunUntil repeats Tick until the process ends, Pause is called or
 * the time limit passes, invoking the delegate after each successful step. Reset discards the
 * enumerator, so the next Tick starts again from Start.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Galsavel.Framework.Time;

namespace Galsavel.Framework
{
	public abstract class Resumable : IDisposable
	{
		public abstract bool Done { get; }
		public abstract void Run(TickDelegate del);
		public abstract void RunUntil(TimeSpan timeLimit, TickDelegate del = null);
		public abstract bool Tick();
		public abstract void Pause();
		public abstract void Reset();
		public abstract void Dispose();
	}

	/// <summary>
	/// Allows a type encapsulating a given method to run in a single thread.
	/// </summary>
	public class Resumable<T> : Resumable where T : IResumable
	{
		T child;
		System.Collections.Generic.IEnumerator<int> process;
		bool paused = false, done = false;
		bool disposed = false;

		public T Value
		{
			get { return child; }
			protected set { child = value; }
		}

		public override bool Done
		{
			get { return done; }
		}

		public Resumable(T value)
		{
			this.child = value;
		}

		public override void Run(TickDelegate del)
		{
			RunUntil(TimeSpan.Zero, del);
		}

		public override void RunUntil(TimeSpan timeLimit, TickDelegate del = null)
		{
			paused = false;
			Stopwatch timer = null;
			// A limit of zero or less leaves the timer null, so the loop has no time bound; Run
			// relies on this by passing TimeSpan.Zero.
			if (timeLimit > TimeSpan.Zero)
			{
				timer = new Stopwatch();
				timer.Start();
			}
			while (!paused && Tick() && (timer == null || timer.Elapsed < timeLimit) )
			{
				if (del != null)
					del.Invoke(this);
			};
		}

		public override bool Tick()
		{
			if (process == null)
				GetProcess();

			bool success = process.MoveNext();
			if (!success)
			{
				this.Dispose();
				done = true;
			}

			return success;
		}

		public override void Pause()
		{
			paused = true;
		}


		public override void Reset()
		{
			// Disposing first releases the old enumerator, and clearing the disposed flag
			// afterwards lets the fresh enumerator from the next Tick be disposed in turn.
			Dispose();
			process = null;
			disposed = false;
			done = false;
		}

		private IEnumerator<int> GetProcess()
		{
			process = child.Start().GetEnumerator();
			return process;
		}

		public override void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			// The flag makes repeated calls no-ops, so the enumerator is disposed at most once;
			// any exception from its disposal is swallowed.
			if (!disposed)
			{
				if (disposing)
				{
					try
					{
						if (process != null)
							process.Dispose();
					}
					catch { }
				}
			}

			disposed = true;
		}

		~Resumable()
		{
			Dispose(false);
		}
	}
}
