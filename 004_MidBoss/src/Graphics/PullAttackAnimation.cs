/*
 * Plays a pull attack that has no wind-up or recover motion of its own. On a hit, StartAttack
 * fetches the destination tile from the supplied callback, stretches the attack time with distance
 * and sets up a hop and a sideways tilt. AnimateAttack then slides the target's display position,
 * height and rotation, and eases the source's rotation back to zero. On a miss the target stays
 * where it is. The logical move is applied only in StartRecover, or in Finish if recovery never
 * cleared it, and Finish resets the target's height and tilt.
 */
using System;
using Galsavel.Framework;
using Galsavel.Framework.Easing;
using Galsavel.Framework.Xna;
using Microsoft.Xna.Framework;
using MidBoss.Combat;
using MidBoss.Entities;

namespace MidBoss.Graphics
{
    /// <summary>
    /// Called once per hit, at attack start, to get the tile the target ends on.
    /// </summary>
    public delegate Point GetPullDestinationHandler();

    public class PullAttackAnimation : AttackAnimation
    {
        public PullAttackAnimation(BaseAttack attack, GetPullDestinationHandler pullDest) : base(attack, TimeSpan.Zero, TimeSpan.FromSeconds(0.35), TimeSpan.Zero)
        {
            this.pullDest = pullDest;
        }

        private GetPullDestinationHandler pullDest;
        private Point? toPos;
        private Hop hop;
        private Vector2 fromVec, toVec;
        private float toRot;
        private EasingFormula rotEase;
        /// <summary>
        /// The back ease overshoots slightly before settling, so the source snaps past upright.
        /// </summary>
        private BackEase pullEase = new BackEase(2.5, EaseMode.Out);
        private float sourceFromRot;

        protected override void AnimateRecover(TimeSpan time, TimeSpan elapsed)
        {
        }

        protected override void AnimateWindUp(TimeSpan time, TimeSpan elapsed)
        {
        }

        protected override void StartWindUp()
        {
        }

        protected override void StartAttack()
        {
            fromVec = Attack.Target.DisplayPosition;
            sourceFromRot = Attack.Source.Rotation;

            if (Attack.WasHit)
            {
                toPos = pullDest();

                // Tiles beyond the first add 0.1 s each. From (2,2) to (5,2) the length is 3, so
                // dist is 2 and the attack lasts 0.35 + 0.2 = 0.55 s.
                float dist = Math.Max(0, (toPos.Value.ToVector2() - Attack.Target.Position.ToVector2()).Length() - 1);
                AttackTime = TimeSpan.FromSeconds(AttackTime.TotalSeconds + dist * 0.1);

                hop = new Hop(35, AttackTime);

                if (Attack.Target != null && Attack.Target.Sprite != null && Attack.Source != null)
                {
                    // Rotating the source-to-target vector by 45° makes the sign of X pick which
                    // way the target leans. That choice is reversed for mirrored sprites.
                    var v = Vector2Extensions.Rotate(Attack.Target.Position.ToVector2() - Attack.Source.Position.ToVector2(), MathHelper.PiOver4);

                    float s = 0.5f;
                    if (v.X > 0)
                        toRot = Attack.Target.Sprite.Mirrored ? s : -s;
                    else
                        toRot = Attack.Target.Sprite.Mirrored ? -s : s;

                    rotEase = new SineEase(EaseMode.Out);
                }
            }
            else
            {
                toPos = Attack.Target.Position;
                // On a miss there is nothing to slide. Time is spent only if the source is tilted,
                // giving 0.3 s to straighten it.
                AttackTime = sourceFromRot == 0 ? TimeSpan.Zero : TimeSpan.FromSeconds(0.3);
            }

            // The +0.5 centers the display position on the tile.
            toVec = new Vector2(toPos.Value.X + 0.5f, toPos.Value.Y + 0.5f);
        }

        protected override void AnimateAttack(TimeSpan time, TimeSpan elapsed)
        {
            if (hop != null && !hop.Done)
            {
                hop.Update(elapsed);
                Attack.Target.Height = (int)Calc.Round(hop.Height);
            }

            // With zero attack time nothing is interpolated, which also avoids dividing by a zero
            // span.
            if (AttackTime > TimeSpan.Zero)
            {
                if (Attack.WasHit)
                {
                    Attack.Target.DisplayPosition = Vector2.Lerp(fromVec, toVec, (float)Calc.Clamp(time.Divide(AttackTime), 0, 1));
                    // The tilt finishes within its first 0.3 s, however long the slide lasts.
                    Attack.Target.Rotation = Calc.Lerp(0, toRot, rotEase.EaseF(Calc.Clamp(time.Divide(TimeSpan.FromSeconds(0.3)), 0, 1)));
                }

                float amt = Calc.Clamp((float)time.Divide(AttackTime), 0, 1);
                Attack.Source.Rotation = Calc.Lerp(sourceFromRot, 0, pullEase.EaseF(amt));
            }
        }

        protected override void StartRecover()
        {
            Attack.Source.Rotation = 0;

            // The target's tile is committed here. toPos is then cleared so Finish does not set it
            // a second time.
            if (toPos != null)
            {
                Attack.Target.SetPosition(toPos.Value);
                toPos = null;
            }

            if (Attack is BoneSpearAttack)
                WeaponTrail = (Attack as BoneSpearAttack).CreateWeaponTrailEmitter();

            base.StartRecover();
        }

        public override void Finish()
        {
            base.Finish();

            // This covers the case where StartRecover never ran and the pending move is still
            // unapplied.
            if (toPos != null)
                Attack.Target.SetPosition(toPos.Value);

            Attack.Target.Height = 0;
            Attack.Target.Rotation = 0;
        }
    }
}
