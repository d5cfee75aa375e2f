/*
 * Attack animation for a phantom strike, with zero wind-up and attack times, a .2 second recovery,
 * and empty per-phase hooks. StartAttack starts a PhantomStrikeEmitter, built from the source
 * entity with a random direction, at the target's world position. If this is the final attack and
 * it was not cancelled, Finish blinks the entity back in and restores the alpha recorded by
 * InAnim.
 */
using Galsavel.Framework.Xna;
using MidBoss.Combat;
using System;
using Galsavel.Framework.Xna.Particles;

namespace MidBoss.Graphics
{
    public class PhantomStrikeAttackAnimation : AttackAnimation
    {
        public PhantomStrikeAttackAnimation(BaseAttack attack) : base(attack, TimeSpan.Zero, TimeSpan.Zero, DefaultDuration)
        {
            emitter = new PhantomStrikeEmitter(Attack.Source, DefaultDuration);
            // The Direction setter normalises the random vector.
            emitter.Direction = RandomVector.Vector3(emitter.Random);
        }

        public static readonly TimeSpan DefaultDuration = TimeSpan.FromSeconds(.2);

        PhantomStrikeEmitter emitter;
        BlinkEmitter blinkEmitter;

        public PhantomStrikeEmitter Emitter => emitter;

        protected override void StartAttack()
        {
            emitter.Start();
            emitter.Tag = null;

            // The position is set after Start, so the emitter appears at the target rather than at
            // the source it was created with.
            emitter.Position = Renderer.EntityToWorld(this.Attack.Target);
        }

        protected override void StartWindUp()
        {
        }

        protected override void AnimateWindUp(TimeSpan time, TimeSpan elapsed)
        {
        }

        protected override void AnimateAttack(TimeSpan time, TimeSpan elapsed)
        {
        }

        protected override void AnimateRecover(TimeSpan time, TimeSpan elapsed)
        {
        }

        public override void Finish()
        {
            base.Finish();

            // The caller must set IsFinalAttack and InAnim before Finish; InAnim is read when the
            // blink completes.
            if (IsFinalAttack && !cancelled)
            {
                blinkEmitter = new BlinkEmitter(Parent, duration, true);
                blinkEmitter.OnFinish += () => Parent.Alpha = InAnim.ParentAlpha;
                blinkEmitter.Start();
            }
        }

        public bool IsFinalAttack { get; set; }

        public PhantomStrikeAnimation InAnim { get; set; }
    }
}
