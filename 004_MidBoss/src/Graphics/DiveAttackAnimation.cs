/*
 * Plays a three-phase dive attack: the wind-up rises 42 height units while drifting 0.4 units back
 * against Vector and tilting, the attack swoops to the target's stored position and height, and
 * the recovery hops back to where it started. Each Vector3 holds display X in X, height in Y and
 * display Y in Z. Every Start phase moves the previous `to` into `from`, so the phases chain
 * without jumps. Phase lengths come from the three constants passed to the base.
 */
using Galsavel.Framework;
using Galsavel.Framework.Easing;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.Particles;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MidBoss.Combat;
using MidBoss.Entities;
using Color = Microsoft.Xna.Framework.Color;
using System;

namespace MidBoss.Graphics
{
    public class DiveAttackAnimation : AttackAnimation {
        public const double WindUpSeconds = 0.5;
        public const double AttackSeconds = 0.18;
        public const double RecoverSeconds = 0.33;

        private Vector3 attackPos, from, to;
        private float fromRot;
        private EasingFormula windUpEase, windUpHeightEase, attackHeightEase, rotEase;
        private Hop hop;

        private IAttackable target;
        private int startHeight;

        public DiveAttackAnimation(BaseAttack attack)
            : base(attack, TimeSpan.FromSeconds(WindUpSeconds), TimeSpan.FromSeconds(AttackSeconds),
                   TimeSpan.FromSeconds(RecoverSeconds)) {
            target = attack.Target;

            // Captured at construction as a fallback; Start refreshes it so a target that moved
            // before the dive began is still hit.
            this.attackPos = new Vector3(attack.Target.DisplayPosition.X, (float)attack.Target.Height,
                attack.Target.DisplayPosition.Y);

            windUpEase = new ExponentialEase(5);

            windUpHeightEase = new SineEase(EaseMode.Out);
            attackHeightEase = new SineEase();
            rotEase = new SineEase(EaseMode.InOut);
        }

        public override void Start() {
            base.Start();
            // Recorded so the recovery phase can return the parent to this height.
            startHeight = Parent.Height;

            if(target != null) {
                attackPos = new Vector3(target.DisplayPosition.X, (float)target.Height,
                    target.DisplayPosition.Y);
            }
        }

        protected override void StartWindUp() {
            // Points away from Vector, normalized and scaled to 0.4, so the backstep is the same
            // whatever the attack distance; the zero check avoids normalizing a zero vector.
            Vector2 normDir = -Vector;
            if(normDir != Vector2.Zero) normDir.Normalize();
            normDir *= 0.4f;

            from = new Vector3(Parent.DisplayPosition.X, (float)Parent.Height, Parent.DisplayPosition.Y);
            to = from + new Vector3(normDir.X, 42, normDir.Y);
            fromRot = Parent.Rotation;

            var mob = Parent as IMobile;

            var sound = Resources.GetSound("sound_wing_beats");
            if(sound != null) {
                bool play = true;

                // Only a mobile that flies without wings stays silent; non-mobile parents and all
                // others play the sound.
                if(mob != null && mob.Flies && !mob.Winged) {
                    play = false;
                }

                if(play)
                    sound.Play();
            }

            // Wing particles appear for non-mobile parents or mobiles that neither fly nor are
            // winged.
            var emitter = (mob != null ? (!mob.Flies && !mob.Winged) : true);

            if(emitter) {
                var wingEmitter = new WingEmitter(Parent, TimeSpan.FromSeconds(0.75));
                wingEmitter.Start();
            }
        }

        protected override void AnimateWindUp(TimeSpan time, TimeSpan elapsed) {
            float t = (float)Calc.Clamp(time.Divide(WindUpTime), 0, 1);

            float xy = windUpEase.EaseF(t);

            // Horizontal drift is linear in t, while height follows a sine-out ease.
            Parent.DisplayPosition = new Vector2(Calc.Lerp(from.X, to.X, t), Calc.Lerp(from.Z, to.Z, t));
            Parent.Height = Calc.Round(Calc.Lerp(from.Y, to.Y, windUpHeightEase.EaseF(t)));

            // For the first 85% the tilt eases to 0.3; the last 15% swings to -0.75, e.g. t=0.925
            // gives (0.925-0.85)/0.15 = 0.5, halfway.
            if(t < 0.85) {
                Parent.Rotation = Calc.Lerp(fromRot, 0.3f, rotEase.EaseF(Calc.Clamp(t / 0.85, 0d, 1d)));
            } else {
                Parent.Rotation = Calc.Lerp(0.3f, -0.75f, rotEase.EaseF(Calc.Clamp((t - 0.85) / 0.15, 0d, 1d)));
            }
        }

        protected override void StartAttack() {
            from = to;
            to = attackPos;
            // Matches the rotation the wind-up ends on, so the attack starts without a snap.
            fromRot = -0.75f;
        }

        protected override void AnimateAttack(TimeSpan time, TimeSpan elapsed) {
            float t = (float)Calc.Clamp(time.Divide(AttackTime), 0, 1);

            Parent.DisplayPosition = new Vector2(Calc.Lerp(from.X, to.X, t), Calc.Lerp(from.Z, to.Z, t));

            float h = attackHeightEase.EaseF(t);
            Parent.Height = Calc.Round(Calc.Lerp(from.Y, to.Y, h));

            // Reuses the sine-out ease to level the rotation toward 0.1 during the swoop.
            Parent.Rotation = Calc.Lerp(fromRot, 0.1f, windUpHeightEase.EaseF(t));
        }

        protected override void StartRecover() {
            base.StartRecover();

            from = to;
            // Returns to startPos and the height captured in Start.
            to = new Vector3(startPos.X, startHeight, startPos.Y);

            // The hop adds an arc on top of the straight-line height return over the whole
            // recovery time.
            hop = new Hop(9.1, RecoverTime);

            Parent.Rotation = 0;
        }

        protected override void AnimateRecover(TimeSpan time, TimeSpan elapsed) {
            hop.Update(elapsed);
            // Height blends linearly by the hop's own progress from attack height to start height,
            // then the hop's current height is added on.
            Parent.Height = Calc.Round(Calc.Lerp(from.Y, to.Y, (float)Calc.Clamp(hop.Elapsed.Divide(hop.Duration),
                0, 1)) + hop.Height);

            // Position uses phase time, while height uses the hop's elapsed time.
            float t = Calc.Clamp((float)time.Divide(RecoverTime), 0, 1);
            Parent.DisplayPosition = new Vector2(Calc.Lerp(from.X, to.X, t), Calc.Lerp(from.Z, to.Z, t));
        }
    }
}
