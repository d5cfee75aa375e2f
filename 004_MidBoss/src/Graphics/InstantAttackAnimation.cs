/*
 * An AttackAnimation with zero-length phases and empty hooks, for attacks that need no visible
 * motion. Only the base class's phase handling runs.
 */
using System;
using Galsavel.Framework.Easing;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.Audio;
using Galsavel.Framework.Xna.Particles;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using MidBoss.Combat;
using MidBoss.Entities;

namespace MidBoss.Graphics
{
    public class InstantAttackAnimation : AttackAnimation
    {
        public InstantAttackAnimation(BaseAttack attack) :
            base(attack, TimeSpan.Zero, TimeSpan.Zero, TimeSpan.Zero)
        { }

        protected override void StartAttack() { }
        protected override void StartWindUp() { }
        protected override void AnimateAttack(TimeSpan time, TimeSpan elapsed) { }
        protected override void AnimateRecover(TimeSpan time, TimeSpan elapsed) { }
        protected override void AnimateWindUp(TimeSpan time, TimeSpan elapsed) { }
    }
}
