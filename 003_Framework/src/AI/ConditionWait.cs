/*
 * Acts as a behaviour-tree condition that reports false until a random delay has passed since the
 * node was entered, then true. Test is installed as the condition callback and picks the deadline
 * on each fresh visit.
 */
using System;

namespace Galsavel.Framework.AI
{
    public class ConditionWait : NodeCondition
    {
        TimeSpan minTime;
        TimeSpan maxTime;
        TimeSpan lastTime;
        System.Random rnd;
        TimeSpan targetTime;

        public ConditionWait(TimeSpan time, System.Random random)
            : this(time, time, random)
        {
        }
        public ConditionWait(TimeSpan minTime, TimeSpan maxTime, System.Random random)
            : base(null, true)
        {
            ConditionTest = Test;
            this.minTime = minTime;
            this.maxTime = maxTime;
            rnd = random;
        }

        private bool Test()
        {
            if (State == NodeState.Visiting)
            {
                lastTime = CurrentTime;
                // With minTime 2s, maxTime 5s and NextDouble 0.5, the deadline lands 3.5s after
                // the visit.
                targetTime = lastTime + minTime + new TimeSpan((long)((rnd.NextDouble() * (maxTime - minTime).Ticks)));

                return false;
            }
            else if (CurrentTime < targetTime)
                return false;
            else
                return true;
        }
    }
}
