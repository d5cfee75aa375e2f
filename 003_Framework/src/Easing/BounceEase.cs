/*
 * Builds an ease-in from parabolic hops: time is cut into slots whose lengths grow geometrically
 * by the bounciness, and each slot holds a parabola that is zero at its ends and peaks midway.
 */
using System;

namespace Galsavel.Framework.Easing
{
    /// <summary>
    /// Bounces the given number of times; each bounce is the bounciness times smaller than the next.
    /// </summary>
    public class BounceEase : EasingFormula
    {
        private int bounces;
        private double bounciness;

        public BounceEase(int bounces, double bounciness, EaseMode mode = EaseMode.Out)
            : base(mode)
        {
            this.bounces = Math.Max(0, bounces);
            // A bounciness of 1 or less would zero the divisor below, so it is replaced.
            this.bounciness = bounciness <= 1.0 ? 1.001 : bounciness;
        }

        protected override double EaseIn(double progress)
        {
            double pow = Math.Pow(bounciness, bounces);
            double oneMinusBounciness = 1.0 - bounciness;
            double sumOfUnits = (1.0 - pow) / oneMinusBounciness + pow * 0.5;
            double unitAtT = progress * sumOfUnits;
            // With bounces 1 and bounciness 2, progress 0.25 lands in bounce 0, slot 0 to 0.5,
            // peak 0.5; progress 1 reaches the top of the last half slot, 1.
            double bounceAtT = Math.Log(-unitAtT * oneMinusBounciness + 1.0, bounciness);
            double start = Math.Floor(bounceAtT);
            double end = start + 1.0;
            double startTime = (1.0 - Math.Pow(bounciness, start)) / (oneMinusBounciness * sumOfUnits);
            double endTime = (1.0 - Math.Pow(bounciness, end)) / (oneMinusBounciness * sumOfUnits);
            double midTime = (startTime + endTime) * 0.5;
            double peakOffset = progress - midTime;
            double radius = midTime - startTime;
            double height = Math.Pow(1.0 / bounciness, bounces - start);
            return (-height / (radius * radius)) * (peakOffset - radius) * (peakOffset + radius);
        }
    }
}
