using System;
using Galsavel.Framework;
using Galsavel.Framework.Easing;
using Microsoft.Xna.Framework;

namespace MidBoss.Graphics
{
    /// <summary>
    /// A shaking offset: every period it moves towards a new point on a circle of the given amount,
    /// and its strength dies down over the duration (or builds up when reversed).
    /// </summary>
    public class Shake
    {
        private float amount;
        private TimeSpan period;
        private TimeSpan duration;
        private EasingFormula easing;
        private TimeSpan time;
        private TimeSpan periodTime;
        private Vector2 from;
        private Vector2 to;
        private Vector2 vector;
        private Random random = new Random();

        /// <param name="amount">How far (in pixels) the offset reaches.</param>
        /// <param name="period">How long the offset takes to move from one point to the next.</param>
        /// <param name="duration">How long the shake lasts.</param>
        /// <param name="easing">How the offset moves between two points; linear when null.</param>
        public Shake(float amount, TimeSpan period, TimeSpan duration, EasingFormula easing)
        {
            this.amount = amount;
            this.period = period;
            this.duration = duration;
            this.easing = easing;
            to = NextPoint();
        }

        public void Update(TimeSpan elapsed)
        {
            time += elapsed;
            periodTime += elapsed;

            if (Ended)
            {
                vector = Vector2.Zero;
                return;
            }

            if (period > TimeSpan.Zero)
            {
                while (periodTime >= period)
                {
                    periodTime -= period;
                    from = to;
                    to = NextPoint();
                }
            }

            float step = period > TimeSpan.Zero ? (float)periodTime.Divide(period) : 1f;

            if (easing != null)
            {
                step = easing.EaseF(step);
            }

            vector = Vector2.Lerp(from, to, step) * amount * Strength;

            if (RoundValue)
            {
                vector = new Vector2(Calc.Round(vector.X), Calc.Round(vector.Y));
            }
        }

        private Vector2 NextPoint()
        {
            if (FlipAxis && to != Vector2.Zero)
            {
                return -to;
            }

            double angle = random.NextDouble() * MathHelper.TwoPi;
            return new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle));
        }

        /// <summary>
        /// How strong (0-1) the shake is at this point of its duration.
        /// </summary>
        private float Strength
        {
            get
            {
                if (Persist)
                {
                    return 1f;
                }

                float progress = duration > TimeSpan.Zero ? Calc.Clamp((float)time.Divide(duration), 0, 1) : 1f;

                if (Envelope != null)
                {
                    progress = Envelope.EaseF(progress);
                }

                return Reversed ? progress : 1f - progress;
            }
        }

        /// <summary>The current offset.</summary>
        public Vector2 Vector
        {
            get { return vector; }
        }

        public bool Ended
        {
            get { return time >= duration; }
        }

        /// <summary>Whether the shake builds up over its duration instead of dying down.</summary>
        public bool Reversed { get; set; }

        /// <summary>Whether the shake keeps its full strength for its whole duration.</summary>
        public bool Persist { get; set; }

        /// <summary>How the strength changes over the duration; linear when null.</summary>
        public EasingFormula Envelope { get; set; }

        /// <summary>Whether the offset swings back and forth along one axis instead of to random points.</summary>
        public bool FlipAxis { get; set; }

        /// <summary>Whether the offset is rounded to whole pixels.</summary>
        public bool RoundValue { get; set; }
    }
}
