/*
 * Self-buff ability: Target queues a spell animation, and when that action starts, the caster
 * gains the Ethereal status effect. The target is checked when the action is queued and again when
 * it starts, since the situation can change while the action waits in ActiveActions.
 */
using System;

using Microsoft.Xna.Framework;

using MidBoss.Attributes;
using MidBoss.Combat;
using MidBoss.Entities.StatusEffects;
using MidBoss.Graphics;

namespace MidBoss.Entities.Abilities
{
    [Ability]
    public class Ethereal : Ability
    {
        public Ethereal(IMobile owner)
            : base(owner, "Ethereal", "abilityicon_ethereal", false, false, true, 0, 0, 7, true, false, true, false, true)
        {
        }

        protected override string UseSoundAsset => "sound_magic";

        /// <summary>
        /// NPCs use it only when it has an owner who is not already under Ethereal, so an active
        /// buff is not cast again.
        /// </summary>
        public override bool ShouldNpcUse(IMobile target)
        {
            return !(this.Owner is null) && !this.Owner.Buffs.Contains(typeof(StatusEffects.Ethereal));
        }

        public override bool Target(IAttackable target, IMobile source)
        {
            if (!this.IsValidTarget(target, source)) return false;

            MagicBuffAnimation animation = new MagicBuffAnimation(source, this.UseSound);
            AnimationAction action = new AnimationAction(source, animation);
            // The buff is applied in the OnStart callback and not here, so it lands with the
            // animation; returning true only means the action was queued.
            action.OnStart += (GameAction a) => this.Started(a, target, source);
            ActiveActions.AddToQueue(action);

            return true;
        }

        private void Started(GameAction action, IAttackable target, IMobile source)
        {
            if (!this.IsValidTarget(target, source))
            {
                // A target that became invalid while queued cancels the action, so no message or
                // buff appears.
                action.Cancel();
                return;
            }

            this.DisplayUseMessage(target, source);

            // The buff goes on the caster, whatever target was passed.
            source.Buffs.Add(new StatusEffects.Ethereal());
        }

        protected override string GetDesc()
        {
            return StatusEffects.Ethereal.BuffDesc;
        }

        public override string CardText => $"Being very ethereal";
    }
}
