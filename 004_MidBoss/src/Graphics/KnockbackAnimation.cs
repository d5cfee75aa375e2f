/*
 * Animates a target being knocked away from its attacker. Start moves the target logically to the
 * destination at once and picks a tilt. It also gives grounded mobiles a trail of ground puffs.
 * StartAttack records the screen path, and AnimateAttack slides and tilts the target along it.
 * StartRecover snaps the target to the destination and throws blunt hit sparks. AnimateRecover
 * straightens the target, and Finish snaps it again with zero rotation.
 */
using System;
using System.Linq;
using Galsavel.Framework;
using Galsavel.Framework.Easing;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.Audio;
using Galsavel.Framework.Xna.Particles;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MidBoss.Combat;
using MidBoss.Entities;

namespace MidBoss.Graphics
{
    public class KnockbackAnimation : AttackAnimation
    {
        /// <summary>
        /// The handler is called once, in Start, and its answer is kept in toPoint.
        /// </summary>
        GetKnockbackDestinationHandler knockbackDest;
        Vector2 from, to;
        EasingFormula ease;
        Point? toPoint;
        float rotation;
        EasingFormula rotEase = new BackEase(1);
        EasingFormula rotBackEase = new SineEase(EaseMode.Out);

        public KnockbackAnimation(BaseAttack attack, GetKnockbackDestinationHandler knockbackDest) :
            base(attack, TimeSpan.Zero, TimeSpan.FromSeconds(0.35), TimeSpan.FromSeconds(0.05))
        {
            this.knockbackDest = knockbackDest;
            this.ease = new CubicEase();
        }

        public override void Start()
        {
            base.Start();
            // The display position is saved and restored around SetPosition. The target then
            // counts as being at its destination while it is still drawn at its old spot, until
            // AnimateAttack slides it across.
            Vector2 disPos = this.Attack.Target.DisplayPosition;
            this.toPoint = this.knockbackDest();
            this.Attack.Target.SetPosition(this.toPoint.Value);
            this.Attack.Target.DisplayPosition = disPos;
            // The tilt is 0.2 radians, and its sign follows the direction between the two
            // positions. For the side directions the sign flips when the sprite is mirrored. Any
            // direction not listed leaves rotation at 0.
            switch (Entity.GetDirection(this.Attack.Target.Position, this.Attack.Source.Position))
            {
                case Direction.UpRight:
                case Direction.Right:
                case Direction.DownRight:
                    // For example, Right with an unmirrored or missing sprite gives -0.2.
                    this.rotation = 0.2f * ((this.Attack.Target.Sprite != null && this.Attack.Target.Sprite.Mirrored) ? 1 : -1);
                    break;
                case Direction.Left:
                case Direction.UpLeft:
                case Direction.DownLeft:
                    this.rotation = 0.2f * ((this.Attack.Target.Sprite != null && this.Attack.Target.Sprite.Mirrored) ? -1 : 1);
                    break;
                case Direction.Up:
                case Direction.Down:
                    this.rotation = 0.2f;
                    break;
            }
            if (this.Attack.Target is IMobile)
            {
                IMobile mob = (IMobile)this.Attack.Target;
                if (!mob.Flies)
                {
                    // With count 0, Start emits nothing at once. Particles come only from the
                    // 0.035 s interval for the 0.35 s attack, about ten puffs. Spread 0 zeroes
                    // their launch velocity, so they stay where they spawn.
                    var emitter = new ImpactEmitter(this.Attack.Target, null, 0)
                    {
                        Spread = 0f,
                        EmitInterval = TimeSpan.FromSeconds(0.035),
                        EmitDuration = this.AttackTime
                    };
                    this.Attack.Target.AttachEmitter(emitter);
                    emitter.Start();
                }
            }
        }

        protected override void AnimateRecover(TimeSpan time, TimeSpan elapsed)
        {
            // With the 0.05 s recovery, halfway through gives alpha 0.5 and rotation eased halfway
            // back to 0.
            float alpha = ((float)time.Divide(this.RecoverTime)).Clamp(0, 1f);
            this.Attack.Target.Rotation = rotation.Lerp(0f, this.rotBackEase.EaseF(alpha));
        }

        protected override void AnimateWindUp(TimeSpan time, TimeSpan elapsed)
        {

        }

        protected override void StartWindUp()
        {
        }

        protected override void StartAttack()
        {
            this.from = this.Attack.Target.DisplayPosition;
            // The added 0.5 moves the integer destination point to the centre of its cell.
            this.to = new Vector2(this.toPoint.Value.X + 0.5f, this.toPoint.Value.Y + 0.5f);
        }

        protected override void AnimateAttack(TimeSpan time, TimeSpan elapsed)
        {
            float alpha = ((float)time.Divide(this.AttackTime)).Clamp(0, 1f);
            // The position is interpolated only when the attack phase has length. The tilt is
            // applied in either case.
            if (this.AttackTime > TimeSpan.Zero)
            {
                this.Attack.Target.DisplayPosition = Vector2.Lerp(this.from, this.to, this.ease.EaseF(alpha));
            }
            this.Attack.Target.Rotation = 0f.Lerp(this.rotation, this.rotEase.EaseF(alpha));
        }

        protected override void StartRecover()
        {
            // Snapping here puts the target exactly on the destination even if the last attack
            // frame stopped short of alpha 1.
            if (this.toPoint.HasValue)
            {
                this.Attack.Target.SetPosition(this.toPoint.Value);
                this.Attack.Target.DisplayPosition = new Vector2(this.toPoint.Value.X + 0.5f, this.toPoint.Value.Y + 0.5f);
            }
            base.StartRecover();
            if (!this.cancelled)
            {
                // The StabWeaponEmitter here only builds its hit-spark emitters, using the blunt
                // type.
                var sparkEmitter = new StabWeaponEmitter(this.Attack.Source, this.Attack.Target) { HitSparkType = HitSparkType.Blunt };
                foreach (var emitter in sparkEmitter.CreateHitSparkEmitters())
                    emitter.Start();
            }
        }

        public override void Finish()
        {
            base.Finish();
            // Finish repeats the snap and clears the tilt, so the target ends upright at the
            // destination even if recovery was cut short.
            if (this.toPoint.HasValue)
            {
                this.Attack.Target.SetPosition(this.toPoint.Value);
                this.Attack.Target.DisplayPosition = new Vector2(this.toPoint.Value.X + 0.5f, this.toPoint.Value.Y + 0.5f);
            }
            this.Attack.Target.Rotation = 0f;
        }
    }
}
