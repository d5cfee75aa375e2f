/*
 * This code produces a small floating Vector3D offset for a sprite by running a chain of timed
 * movement states. Each Update writes Offset and returns the movement to use on the next frame, so
 * the caller must replace its current movement with the returned value. Idle and flit states take
 * turns through Next. When an idle state's time runs out, a random type from Movements is built,
 * and it can be idle again; any other state goes back to idle. Start hands the old Offset to the
 * new state, so motion picks up where it stopped. MidConvoMovement eases toward a target and then
 * hands control to an onFinish callback.
 */
using System;
using System.Collections.Generic;
using Xna = Microsoft.Xna.Framework;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Easing;
using Galsavel.Framework;
using Galsavel.Framework.Random;

namespace MidBoss.Graphics.Sprites
{
    public abstract class MidMovement
    {
        protected TimeSpan startTime;
        protected TimeSpan nextTime;
        protected TimeSpan duration;

        /// <summary>
        /// One static generator is shared by every movement instance.
        /// </summary>
        public static Random Random = new MersenneTwister();
        /// <summary>
        /// Next builds these types with Activator.CreateInstance and no arguments, so each listed
        /// type needs a public parameterless constructor.
        /// </summary>
        public static List<Type> Movements;

        public abstract MidMovement Update();

        static MidMovement()
        {
            Movements = new List<Type>();
            Movements.Add(typeof(MidIdleMovement));
            Movements.Add(typeof(MidFlitMovement));
        }

        public MidMovement(TimeSpan duration)
        {
            // Game time is captured at construction, so a movement's clock starts when it is
            // created, not when Start is called.
            startTime = Timing.GameTime;
            nextTime = startTime + duration;
            this.duration = duration;
        }

        public virtual void Start(Vector3D offset)
        {
            Offset = offset;
        }

        public MidMovement Next()
        {
            // Next only swaps once game time has strictly passed nextTime. Before that it returns
            // the same instance.
            if (Timing.GameTime > nextTime)
            {
                MidMovement ret;
                if (this is MidIdleMovement)
                    ret = (MidMovement)Activator.CreateInstance(Movements[Random.Next(Movements.Count)]);
                else
                    ret = new MidIdleMovement();

                ret.Start(Offset);
                return ret;
            }

            return this;
        }

        public Vector3D Offset { get; set; }

        public virtual bool IsConvoAnim => false;
    }

    public class MidIdleMovement : MidMovement
    {
        /// <summary>
        /// The idle time is random, anywhere from zero up to just under three seconds.
        /// </summary>
        public MidIdleMovement()
            : base(TimeSpan.FromSeconds(MidMovement.Random.NextDouble() * 3))
        { }

        public override MidMovement Update()
        {
            var offset = Offset;
            // Only Y is overwritten, so X and Z keep their last flit position. For example, with a
            // tile height of 32 the bob swings ±0.03125 and repeats about every 1.57 seconds.
            offset.Y = Math.Sin(Timing.GameTime.TotalSeconds * 4) / Engine.TileHeight;
            Offset = offset;
            return Next();
        }
    }

    public class MidConvoMovement : MidMovement
    {
        private Vector3D from, to;
        private EasingFormula easingXZ, easingY;
        private Func<MidConvoMovement, MidMovement> onFinish;

        private bool mirrored;
        private ISprite parentSprite;
        private TimeSpan lastMirror;
        private Vector3D mirrorTo;
        private TimeSpan mirrorDuration;

        public MidConvoMovement(Vector3D from, Vector3D to, Func<MidConvoMovement, MidMovement> onFinish, ISprite parentSprite)
            : base(TimeSpan.FromSeconds(0.7))
        {
            this.from = from;
            this.to = to;
            easingXZ = new BackEase(1, EaseMode.Out);
            easingY = new SineEase(EaseMode.InOut);
            this.onFinish = onFinish;
            // The parent's mirror state at creation is recorded, so Update can spot a later flip.
            this.mirrored = parentSprite?.Mirrored ?? false;
            this.parentSprite = parentSprite;
            mirrorTo = to;
        }
            
        public override void Start(Vector3D offset)
        {
            // The incoming offset is ignored and the motion always begins at from.
            Offset = from;
        }

        public override MidMovement Update()
        {
            if (parentSprite != null)
            {
                if (parentSprite.Mirrored != mirrored)
                {
                    // On a flip, X and Z of the target are swapped. The time still left in the
                    // 0.7-second run becomes the length of the blend toward the swapped target.
                    lastMirror = Timing.GameTime;
                    mirrorTo = new Vector3D(mirrorTo.Z, to.Y, mirrorTo.X);
                    mirrored = parentSprite.Mirrored;
                    mirrorDuration = duration - (Timing.GameTime - startTime);
                }

                // lastMirror stays zero until the first flip, so blending only happens after the
                // parent has mirrored at least once.
                if (lastMirror > TimeSpan.Zero)
                {
                    var spot = Calc.Clamp((Timing.GameTime.TotalSeconds - lastMirror.TotalSeconds) / mirrorDuration.TotalSeconds, 0, 1);
                    // to is overwritten each frame, so the blend builds on itself. For example, a
                    // flip at 0.2 s leaves 0.5 s, and at 0.45 s the blend fraction is 0.5.
                    to = Vector3D.Lerp(to, mirrorTo, spot);
                }
            }

            // This is the fraction of the run that has passed. For example, 0.35 s into 0.7 s
            // gives 0.5.
            var pivot = 
                (Timing.GameTime.TotalSeconds - startTime.TotalSeconds) / 
                duration.TotalSeconds;

            // Once the callback is gone and the run is 20% past its end, the sprite hovers at To
            // with a sine bob.
            if (pivot > 1.2 && onFinish == null)
            {
                Offset = new Vector3D(
                    To.X,
                    (To.Y) + Math.Sin(Timing.GameTime.TotalSeconds * 3) / Engine.TileHeight,
                    To.Z);
            }
            else
            {
                // X and Z use a back ease that overshoots the target, while Y uses a sine in-out
                // curve.
                var xzVal = Calc.Lerp(from.X, to.X, easingXZ.Ease(Calc.Clamp(pivot, 0, 1)));
                var yVal = Calc.Lerp(from.Y, to.Y, easingY.Ease(Calc.Clamp(pivot, 0, 1)));
                var zVal = Calc.Lerp(from.Z, to.Z, easingXZ.Ease(Calc.Clamp(pivot, 0, 1)));
                Offset = new Vector3D(xzVal, yVal, zVal);
            }

            // The callback runs once, the first time progress reaches 1. If it returns null, this
            // movement keeps going and later settles into the hover.
            if (pivot >= 1 && onFinish != null)
            {
                var ret = onFinish.Invoke(this);
                onFinish = null;
                return ret ?? this;
            }
            return this;
        }

        public override bool IsConvoAnim => true;
        public Vector3D From => from;
        public Vector3D To => to;
        public ISprite ParentSprite => parentSprite;
    }

    public class MidFlitMovement : MidMovement
    {
        private Vector3D from, to;
        private EasingFormula easing;

        public MidFlitMovement()
            : base(TimeSpan.FromSeconds(0.66))
        {
        }

        public override void Start(Vector3D offset)
        {
            // base.Start sets Offset first, so from begins at wherever the previous movement left
            // the sprite.
            base.Start(offset);
            from = Offset;
            // X and Z land within ±0.25. Y stays within ±1/(4 × tile height), which is ±0.0078 for
            // a tile height of 32.
            double x = (Random.NextDouble() - 0.5) / 2;
            double y = (Random.NextDouble() - 0.5) / (Engine.TileHeight * 2);
            double z = (Random.NextDouble() - 0.5) / 2;
            to = new Vector3D(x, y, z);
            // One of three out-easing curves is picked at random for each flit.
            switch (Random.Next(3))
            {
                default:
                case 0:
                    easing = new BackEase(1, EaseMode.Out);
                    break;
                case 1:
                    easing = new SineEase(EaseMode.Out);
                    break;
                case 2:
                    easing = new CircleEase(EaseMode.Out);
                    break;
            }
        }

        public override MidMovement Update()
        {
            // Progress is elapsed time divided by 0.66 s. It reaches 1 at nextTime, and after that
            // Next switches back to idle.
            Offset = Vector3D
                .Lerp(from, to, easing.Ease(
                    (Timing.GameTime.TotalSeconds - startTime.TotalSeconds) / duration.TotalSeconds));
            return Next();
            
        }
    }
}
