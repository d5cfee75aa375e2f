/*
 * Holds one unit of queued work: the function to run, its arguments, and the thread priority the
 * pool switches to before running it.
 */
using System.Threading;

namespace Galsavel.Framework.Threading
{
	public class BackgroundTask
	{
		public ThreadPriority Priority;
		public BackgroundFunction Function;
		public object[] Arguments;

		public object[] ExtraInfo;

		public BackgroundTask(BackgroundFunction function, ThreadPriority priority, params object[] arguments)
		{
			this.Function = function;
			this.Priority = priority;
			this.Arguments = arguments;

			this.ExtraInfo = null;
		}
	}
}
