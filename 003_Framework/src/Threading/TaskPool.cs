/*
 * Runs queued BackgroundTasks on a fixed set of background threads that share one lock-free queue
 * and one auto-reset event. QueueTask enqueues a task and signals the event to wake one sleeping
 * worker. Each worker loops, waits only when the queue looks empty, then dequeues and runs a task
 * at that task's priority. With zero threads, tasks run synchronously on the caller. Stop and Join
 * spin and re-signal until the shared counters reach zero.
 */
using System.Collections.Generic;
using System.Threading;
using System.Globalization;

using Galsavel.Framework.Collections;

namespace Galsavel.Framework.Threading
{
	public class TaskPool
	{
		protected readonly int numThreads;
		List<Thread> threads;
		EventWaitHandle waitHandle;
		volatile bool stopped = false;
		long threadCount;
		long activeThreadCount;

		LockFreeQueue<BackgroundTask> queuedTasks;

		public TaskPool(int numberOfThreads = 6, CultureInfo culture = null)
		{
			if (culture == null)
				culture = CultureInfo.InvariantCulture;

			queuedTasks = new LockFreeQueue<BackgroundTask>();
			waitHandle = new EventWaitHandle(false, EventResetMode.AutoReset);

			numThreads = numberOfThreads;
			threads = new List<Thread>(numThreads);
			for (int i = 0; i < numThreads; ++i)
			{
				var thread = new Thread(PerformTask);
				thread.Priority = ThreadPriority.BelowNormal;
				thread.CurrentCulture = culture;
				thread.IsBackground = true;

				threads.Add(thread);
				thread.Start(i);
			}
		}

		public virtual void QueueTask(BackgroundTask task)
		{
			if (numThreads > 0)
			{
				queuedTasks.Enqueue(task);

				// Signal that a thread should wake and do the task
				waitHandle.Set();
			}
			else
			{
				// Invokes the task synchronously on the calling thread
				ExecuteTask(task, null);
			}
		}

		void PerformTask(object data)
		{
			int index = (int)data;
			Thread cur = threads[index];

			Interlocked.Increment(ref threadCount);
			while (!stopped)
			{
				// No more tasks
				if (queuedTasks.IsEmpty)
					waitHandle.WaitOne();

				if (!stopped)
				{
					BackgroundTask task = queuedTasks.Dequeue();
					ExecuteTask(task, cur);
				}
			}

			Interlocked.Decrement(ref threadCount);
		}

		protected void ExecuteTask(BackgroundTask task, Thread thread)
		{
			if (task != null)
			{
				// Adjust thread priority?
				if (thread != null && thread.Priority != task.Priority)
				{
					// The priority is not restored afterwards, so it carries over to the next task
					// this thread runs.
					thread.Priority = task.Priority;
				}

				Interlocked.Increment(ref activeThreadCount);
				task.Function(task.Arguments);
				Interlocked.Decrement(ref activeThreadCount);
			}
		}

		public void Stop()
		{
			stopped = true;
			// An auto-reset event releases one waiter per Set, so repeated signalling lets each
			// sleeping worker wake, see stopped and exit.
			while (Interlocked.Read(ref threadCount) > 0)
			{
				waitHandle.Set();
				Thread.Sleep(10);
			}
		}

		public void Join()
		{
			while (Interlocked.Read(ref activeThreadCount) > 0)
			{
				waitHandle.Set();
				Thread.Sleep(0);
			}
		}
	}
}
