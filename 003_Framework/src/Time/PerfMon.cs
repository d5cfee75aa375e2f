/*
 * Measures elapsed time with the Windows high-resolution performance counter through kernel32.
 * Start records a counter reading. Each GetElapsedTime call takes a fresh reading and divides the
 * tick difference by the counter frequency, scaled to ms, µs or ns, so it can be called repeatedly
 * against the same start. GetNS and GetUS convert the raw counter reading itself, not a
 * difference.
 */
using System;
using System.Runtime.InteropServices;

namespace Galsavel.Framework.Time
{
	public class PerfMon
	{
		long FStart;
		long FStop;

		[DllImport("kernel32.dll")]
		private static extern short /*DLL assembly returns 0 for false, 1 for true*/
			QueryPerformanceCounter(ref long x);

		[DllImport("kernel32.dll")]
		private static extern short QueryPerformanceFrequency(ref long x);

		public void Start()
		{
			FStart = 0;
			QueryPerformanceCounter(ref FStart);
		}

		public static long GetNS()
		{
			long a = 0;
			long b = 0;
			QueryPerformanceCounter(ref a);
			QueryPerformanceFrequency(ref b);
			// The multiply happens in double, so a large counter does not overflow a long.
			// Example: 3,000,000 ticks at a frequency of 10,000,000 gives 300,000,000 ns.
			return (long)((a * 1e9) / (double)b); ;
		}

		public static long GetUS()
		{
			long a = 0;
			long b = 0;
			QueryPerformanceCounter(ref a);
			QueryPerformanceFrequency(ref b);
			return (long)((a * 1e6) / (double)b);
		}

		public void PrintElapsedTimeMS(string prefix = "")
		{
			// The cast truncates, so 12.9 ms prints as 12.
			int intTime = (int)GetElapsedTimeMS();
			Console.WriteLine(prefix + "Time Elapsed: " + intTime + " ms");
		}

		public void PrintElapsedTimeUS(string prefix = "")
		{
			int intTime = (int)GetElapsedTimeUS();
			Console.WriteLine(prefix + "Time Elapsed: " + intTime + " us");
		}

		public void PrintElapsedTimeNS(string prefix = "")
		{
			int intTime = (int)GetElapsedTimeNS();
			Console.WriteLine(prefix + "Time Elapsed: " + intTime + " ns");
		}

		public double GetElapsedTimeMS()
		{
			FStop = 0;
			QueryPerformanceCounter(ref FStop);

			long lpFrequency = 0;
			QueryPerformanceFrequency(ref lpFrequency);

			return (FStop - FStart) * 1000.0 / (double)lpFrequency;
		}

		public double GetElapsedTimeUS()
		{
			FStop = 0;
			QueryPerformanceCounter(ref FStop);

			long lpFrequency = 0;
			QueryPerformanceFrequency(ref lpFrequency);

			return ((FStop - FStart) * 1e6) / (double)lpFrequency;
		}

		public double GetElapsedTimeNS()
		{
			FStop = 0;
			QueryPerformanceCounter(ref FStop);

			long lpFrequency = 0;
			QueryPerformanceFrequency(ref lpFrequency);

			return ((FStop - FStart) * 1e9) / (double)lpFrequency;
		}
	}
}
