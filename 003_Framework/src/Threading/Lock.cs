/*
 * A monitor-based lock that waits at most ten seconds and throws LockAcquisitionException on
 * timeout. Enter returns the instance so a using block releases it through Dispose, and the static
 * overloads do the same on any object.
 */
using System;
using System.Threading;

namespace Galsavel.Framework.Threading
{
	public class LockAcquisitionException : CustomException
	{
		public LockAcquisitionException(string message)
			: base(message)
		{ }
	}

	public class Lock : IDisposable
	{
		public Lock Enter()
		{
			bool lockAcquired = false;
			// The timeout is 10000 milliseconds, and lockAcquired stays false if it runs out.
			Monitor.TryEnter(this, 10000, ref lockAcquired);

			if (!lockAcquired)
				throw new LockAcquisitionException("Timout expired prior to acquisition");
			
			return this;
		}

		public static void Enter(object item)
		{
			bool lockAcquired = false;
			Monitor.TryEnter(item, 10000, ref lockAcquired);

			if (!lockAcquired)
				throw new LockAcquisitionException("Timout expired prior to acquisition");
		}

		public void Exit()
		{
			Monitor.Exit(this);
		}

		public static void Exit(object item)
		{
			Monitor.Exit(item);
		}

		public void Dispose()
		{
			Monitor.Exit(this);
		}

		public T Locked<T>(Func<T> locked)
		{
			using (Enter())
			{
				return locked();
			}
		}
	}
}
