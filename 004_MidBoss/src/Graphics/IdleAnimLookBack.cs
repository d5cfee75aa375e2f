/*
 * Idle animation that flips its entity's sprite for half a second: Start saves the current
 * Mirrored flag and inverts it, and Cancel or a normal Finish restores the saved value.
 */
namespace MidBoss.Graphics
{
    using System;
    using Entities;

    public class IdleAnimLookBack : Animation
    {
        bool mirrored;

        public IdleAnimLookBack(IEntity entity) : base(AnimationType.Idle, entity, TimeSpan.FromSeconds(0.5))
        {
        }

        public override void Start()
        {
            base.Start();
            mirrored = Parent.Sprite.Mirrored;
            Parent.Sprite.Mirrored = !mirrored;
        }

        public override void Cancel()
        {
            base.Cancel();
            Parent.Sprite.Mirrored = mirrored;
        }

        public override void Finish()
        {
            base.Finish();
            if (!cancelled)
                Parent.Sprite.Mirrored = mirrored;
        }
    }
}
