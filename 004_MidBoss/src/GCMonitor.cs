/*
 * Logs when a long frame coincides with a generation-2 garbage collection. Init must run before
 * Frame, which is called once per frame. The first call only records a baseline. Later calls keep
 * timestamps from the last five seconds to derive an average, and a frame at least twice that long
 * is checked against the generation-2 count from the last normal frame.
 */
using Galsavel.Framework.IO;
using System;
using System.Collections.Generic;

namespace MidBoss
{
    static class GCMonitor
    {
        static TimeSpan averageTimeFrame = TimeSpan.FromSeconds(5.0);

        struct GCCollectionCount
        {
            public readonly int Gen0;
            public readonly int Gen1;
            public readonly int Gen2;
            public GCCollectionCount(int g0, int g1, int g2)
            {
                this.Gen0 = g0;
                this.Gen1 = g1;
                this.Gen2 = g2;
            }
        }

        /// <summary>
        /// A negative value means no frame has been seen yet.
        /// </summary>
        static TimeSpan lastFrame = new TimeSpan(-1);
        static System.Diagnostics.Stopwatch timer;
        static LinkedList<TimeSpan> previousTimes;
        static GCCollectionCount lastCount;

        public static void Init()
        {
            timer = new System.Diagnostics.Stopwatch();
            timer.Start();
            previousTimes = new LinkedList<TimeSpan>();
        }

        public static void Frame()
        {
            if (lastFrame < TimeSpan.Zero)
            {
                lastFrame = timer.Elapsed;
                lastCount = new GCCollectionCount(GC.CollectionCount(0), GC.CollectionCount(1), GC.CollectionCount(2));
                return;
            }

            var currentTime = timer.Elapsed;
            var elapsed = currentTime - lastFrame;
            var average = GetAverageFrameTime(currentTime);
            // While fewer than two stored timestamps fall within the window the average is zero;
            // in that case the current time is stored, and the method returns without updating
            // lastFrame. Timestamps are added only in this state.
            if (average <= TimeSpan.Zero)
            {
                IncreaseAverage(currentTime);
                return;
            }

            // Example: with a 16 ms average, a frame of 32 ms or longer counts as long.
            if (elapsed >= TimeSpan.FromTicks(average.Ticks * 2))
            {
                var currentCount = new GCCollectionCount(GC.CollectionCount(0), GC.CollectionCount(1), GC.CollectionCount(2));
                if (currentCount.Gen2 > lastCount.Gen2)
                {
                    Log.WriteLine(LogType.Info, "Long frame time coincided with generation 2 garbage collection (low latency GC is " + (Engine.LowLatencyGC ? "on" : "off") + ")");
                }
            }
            else
            {
                // Refreshed only on normal frames, so a long frame is compared with the count
                // taken at the last normal one.
                lastCount = new GCCollectionCount(GC.CollectionCount(0), GC.CollectionCount(1), GC.CollectionCount(2));
            }
            lastFrame = currentTime;
        }

        static void IncreaseAverage(TimeSpan current)
        {
            previousTimes.AddLast(current);
        }

        static TimeSpan GetAverageFrameTime(TimeSpan current)
        {
            // Entries older than averageTimeFrame are removed during the walk. The first kept
            // entry becomes the start, and each later entry adds its distance from that start:
            // timestamps 0, 16 and 32 ms give (16 + 32) / 2 = 24 ms.
            var start = TimeSpan.FromTicks(-1);
            long totalTicks = 0, totalTimes = 0;
            var node = previousTimes.First;
            while (node != null)
            {
                var previousNode = node;
                var previous = node.Value;
                node = node.Next;

                if ((current - previous) <= averageTimeFrame)
                {
                    if (start < TimeSpan.Zero)
                    {
                        start = previous;
                    }
                    else
                    {
                        totalTicks += (previous - start).Ticks;
                        totalTimes++;
                    }
                }
                else
                {
                    previousTimes.Remove(previousNode);
                }
            }

            if (totalTimes <= 0)
            {
                return TimeSpan.Zero;
            }

            return TimeSpan.FromTicks(totalTicks / totalTimes);
        }
    }
}
