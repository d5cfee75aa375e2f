/*
 * A physical area attack whose children fire one after another, never at random offsets. Each gap
 * is the phantom strike animation's default duration divided by the attack animation speed and
 * then by 1.5. For example, 0.6 s at speed 2 gives 0.2 s gaps, so the children start at 0, 0.2 s,
 * 0.4 s and so on.
 */
using System;
using System.Collections.Generic;
using Galsavel.Framework;
using MidBoss.Entities;
using MidBoss.Graphics;

namespace MidBoss.Combat
{
    public class PhantomStrikeAoE : PhysicalAoEAttack
    {
        protected override string PreSoundAsset
        {
            get { return null; }
        }

        public PhantomStrikeAoE(IMobile source, IEnumerable<BaseAttack> attacks)
            : base(source, attacks)
        {
            RandomDelay = false;
        }

        protected override TimeSpan GetDelay(Random random, bool sequential)
        {
            return PhantomStrikeAttackAnimation.DefaultDuration.Divide(Engine.AttackAnimSpeed).Divide(1.5);
        }

    }
}
