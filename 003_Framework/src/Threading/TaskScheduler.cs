using System.Collections.Generic;
using System.Threading;

using Galsavel.Framework.Collections;

namespace Galsavel.Framework.Threading
{
	// Contains a collection of Task Pool Managers, arbitrarily made. Essentially determines
	// how many threads are to run at a certain time (in case of pooling by task type).
	// It will not surpass a certain number of threads.
	public class TaskScheduler<T>
	{
		bool initialized = false;
		/// <summary>
		/// One pool per task type; default(T) holds the generic pool.
		/// </summary>
		Dictionary<T, TaskPool> taskPools;
		volatile bool stopped = true;

		public TaskScheduler(int numberOfGenericThreads = 6)
		{
			if (initialized)
				return;
			if (!stopped)
				return;

			taskPools = new Dictionary<T, TaskPool>();
			// The overloads without a taskType queue here.
			taskPools[default(T)] = new TaskPool(numberOfGenericThreads);
			stopped = false;

			this.initialized = true;
		}

		/// <summary>
		/// Adds a new set of tasks of a certain type with a given thread count.
		/// Will invoke new threads in the thread pool as soon as possible. (no delay)
		/// </summary>
		public void AddTaskPool(T taskType, int maxThreads)
		{
			// An existing pool for the type is kept and the request is ignored.
			if (taskPools.ContainsKey(taskType))
				return;

			taskPools[taskType] = new TaskPool(maxThreads);
		}

		/// <summary>
		/// Adds a new set of tasks of a certain type with a user defined pool.
		/// Will invoke new threads in the thread pool as soon as possible. (no delay)
		/// </summary>
		public void AddTaskPool(T taskType, TaskPool pool)
		{
			// An existing pool is kept; the supplied pool is not started or stopped by this
			// scheduler.
			if (taskPools.ContainsKey(taskType))
				return;

			taskPools[taskType] = pool;
		}

		/// <summary>
		/// Queues a task on the default task pool.
		/// </summary>
		public void QueueTask(BackgroundFunction function, params object[] args)
		{
			// BelowNormal matches the starting priority of the pool threads.
			QueueTask(function, ThreadPriority.BelowNormal, args);
		}

		public void QueueTask(BackgroundFunction function, ThreadPriority priority, params object[] args)
		{
			QueueTask(default(T), function, priority, args);
		}

		public void QueueTask(T taskType, BackgroundFunction function, params object[] args)
		{
			QueueTask(taskType, function, ThreadPriority.BelowNormal, args);
		}

		public void QueueTask(T taskType, BackgroundFunction function, ThreadPriority priority, params object[] args)
		{
			QueueTask(taskType, new BackgroundTask(function, priority, args));
		}

		public void QueueTask(T taskType, BackgroundTask task)
		{
			// Throws KeyNotFoundException when no pool was added for taskType.
			this.taskPools[taskType].QueueTask(task);
		}

		/// <summary>
		/// Stops all threads. Must be called prior to cleanup or thread is terminated by the OS.
		/// </summary>
		public void Stop()
		{
			// Each pool's Stop blocks until its worker threads have left their loops.
			foreach (var pool in taskPools.Values)
				pool.Stop();

			stopped = true;
			initialized = false;
		}

		public TaskPool GetPool(T taskType)
		{
			return taskPools[taskType];
		}
	}
}
