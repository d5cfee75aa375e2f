/*
 * Runs a fixed-step clock loop on the calling thread, blocking until Stop sets the volatile flag.
 * Start adds real elapsed time from a stopwatch to an accumulator. For each whole timestep in the
 * accumulator, it advances CurrentTime and raises OnBeat with the step and the new time. Handlers
 * can be added or removed concurrently through a compare-and-swap loop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Galsavel.Framework;

namespace Galsavel.Framework.Time
{
	public delegate void HeartbeatDelegate(TimeSpan elapsed, TimeSpan current);

	public class Heartbeat
	{
		TimeSpan baseTimestep, timestep;
		volatile bool stopped;
		event HeartbeatDelegate ch;
		volatile bool variableTimestep = true;

		System.Diagnostics.Stopwatch time;
		TimeSpan currentTime = TimeSpan.Zero; // Current global time

		public Heartbeat(int milliseconds = 50) : this(TimeSpan.FromMilliseconds(milliseconds))
		{ }

		public Heartbeat(TimeSpan timeStep)
		{
			this.baseTimestep = timeStep;
			this.timestep = timeStep;
		}

		public void Start()
		{
			var accumulatedTime = TimeSpan.Zero;
			var lastTime = TimeSpan.Zero;

			if (time == null)
				time = new System.Diagnostics.Stopwatch();
			time.Start();
			lastTime = time.Elapsed;

			stopped = false;

			while (!stopped)
			{
				var current = time.Elapsed;
				accumulatedTime += (current - lastTime);
				lastTime = current;

				if (variableTimestep)
				{
					// With variable steps, all waiting whole base steps merge into one beat. For
					// example, a base of 50 ms with 130 ms accumulated gives factor 2, one 100 ms
					// beat and 30 ms carried over; fixed steps would give two 50 ms beats. The
					// factor is at least 1, so the timestep is never zero.
					int factor = Math.Max((int)TimeSpanExtensions.Divide(accumulatedTime, baseTimestep), 1);
					timestep = baseTimestep.Multiply(factor);
				}
				else
					timestep = baseTimestep;

				while (accumulatedTime >= timestep)
				{
					accumulatedTime -= timestep;
					currentTime += timestep;
					if (ch != null)
						ch(timestep, currentTime);
				}

				Thread.Sleep(1);
			}

			time.Stop();
		}

		public void Stop()
		{
			stopped = true;
		}

		// Add and remove must be threadsafe
		public event HeartbeatDelegate OnBeat
		{
			add
			{
				HeartbeatDelegate cur, curNew;
				HeartbeatDelegate comb;
				do
				{
					cur = this.ch;
					comb = (HeartbeatDelegate)Delegate.Combine(cur, value);
					// If another thread changed the handler list between the read and the swap,
					// the exchange fails and the combine is retried on the new list.
					curNew = Interlocked.CompareExchange<HeartbeatDelegate>(ref this.ch, comb, cur);
				} while (curNew != cur);
			}
			remove
			{
				HeartbeatDelegate cur, curNew;
				HeartbeatDelegate comb;
				do
				{
					cur = this.ch;
					comb = (HeartbeatDelegate)Delegate.Remove(cur, value);
					curNew = Interlocked.CompareExchange<HeartbeatDelegate>(ref this.ch, comb, cur);
				} while (curNew != cur);
			}
		}

		public TimeSpan CurrentTime
		{
			get { return currentTime; }
			set { currentTime = value; }
		}

		public bool VariableTimestep
		{
			get { return variableTimestep; }
			set { variableTimestep = value; }
		}
	}

}
