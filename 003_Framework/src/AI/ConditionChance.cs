/*
 * A condition node that succeeds with probability chance, drawing from the owner's Random on each
 * run. NextDouble lies in [0, 1), so 0.25 succeeds a quarter of the time, 0 never and 1 always.
 */
using System;

namespace Galsavel.Framework.AI
{
    public class ConditionChance : NodeCondition
    {
        private double chance;

        public ConditionChance(double chance)
            : base(null)
        {
            ConditionTest = Test;
            this.chance = chance;
        }

        private bool Test()
        {
            return Owner.Random.NextDouble() < chance;
        }

        public double Chance { get { return chance; } set { chance = value; } }
    }
}
