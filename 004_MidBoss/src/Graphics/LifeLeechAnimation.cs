/*
 * Attack animation whose Start, when Engine.OtherAnimations is set, attaches a LifeLeechEmitter
 * lasting the animation's duration; the emitter gets Parent as source along with the attacked
 * target, and its constructor starts it.
 */
namespace MidBoss.Graphics
{
    using System;
    using Combat;
    using Entities;

    public class LifeLeechAnimation : Animation
    {
        IAttackable target;

        public LifeLeechAnimation(IMobile source, IAttackable target) : base(AnimationType.Attack, source, TimeSpan.FromSeconds(0.66))
        {
            pauses = true;
            this.target = target;
        }

        public override void Start()
        {
            base.Start();

            if (Engine.OtherAnimations)
            {
                var emitter = new LifeLeechEmitter(Parent, target, duration);
                Parent.AttachEmitter(emitter);
            }
        }
    }
}
