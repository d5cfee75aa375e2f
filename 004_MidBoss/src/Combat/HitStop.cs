/*
 * Slows game time briefly after hits, using real time rather than game time. Stop starts or
 * extends a pause counted in 60 Hz frames. TimeScalar, when read, returns 1 outside a pause and
 * otherwise an eased value of the pause's elapsed fraction. HitstopStyle supplies frame counts for
 * each kind of hit.
 */
using System;
using Galsavel.Framework;
using Galsavel.Framework.Easing;
using Galsavel.Framework.Xna;

namespace MidBoss.Combat
{
    public struct HitstopStyle
    {
        /// <summary>
        /// Frame counts passed to Stop; at 60 per second, Default's 15 critical frames last 0.25 s.
        /// </summary>
        public readonly int OnDamage, OnCritical, OnKill, OnInanimate;

        public HitstopStyle(int onDamage, int onCrit, int onKill, int onInanimate)
        {
            OnDamage = onDamage;
            OnCritical = onCrit;
            OnKill = onKill;
            OnInanimate = onInanimate;
        }

        private static readonly HitstopStyle _default = new HitstopStyle(3, 15, 13, 1);
        public static HitstopStyle Default => _default;

        private static readonly HitstopStyle aoe = new HitstopStyle(3, 6, 4, 1);
        public static HitstopStyle AoE => aoe;
    }

    public static class Hitstop
    {
        private static bool active;
        private static TimeSpan startTime;
        private static TimeSpan duration;

        public static float TimeScalar
        {
            get
            {
                if (!active || !Engine.Hitstop || duration == TimeSpan.Zero)
                {
                    return 1;
                }

                // Once the window has elapsed, the stop is cleared here, so reading this getter is
                // also what ends it.
                if (Timing.RealTime - startTime > duration)
                {
                    active = false;
                    return 1;
                }

                return ease.EaseF((Timing.RealTime - startTime).Divide(duration));
            }
        }

        public static void Stop(int frames)
        {
            if (frames <= 0)
            {
                return;
            }

            TimeSpan difference = TimeSpan.FromSeconds(1.0 / 60.0 * frames);

            if (active)
            {
                // Adding difference gives the old end minus now: with 10 frames left, Stop(3)
                // keeps 10 while Stop(12) uses 12, so the end never moves earlier.
                TimeSpan remainder = startTime + duration - (Timing.RealTime + difference);
                if (remainder <= TimeSpan.Zero)
                {
                    duration = difference;
                }
                else
                {
                    duration = difference + remainder;
                }
                startTime = Timing.RealTime;
            }
            else
            {
                active = true;
                startTime = Timing.RealTime;
                duration = difference;
            }
        }

        private static EasingFormula ease = new CircleEase(EaseMode.Out);
    }
}
