/*
 * Self-buff ability: Target queues a spell animation with the magic-miss sound, and when that
 * action starts, the caster receives the Gravelord status effect. The target is checked when
 * queued and again at start, and the description is taken from the buff.
 */
using System;

using Microsoft.Xna.Framework;

using MidBoss.Combat;
using MidBoss.Attributes;
using MidBoss.Entities.StatusEffects;
using MidBoss.Graphics;

namespace MidBoss.Entities.Abilities
{
    [Ability(ItemPrefix = "Gravelord's")]
    public class Gravelord : Ability
    {
        public Gravelord(IMobile owner)
            : base(owner, "Gravelord", "abilityicon_gravelord", false, false, true, 0, 0, 12, true, false, true, false, true)
        {
        }

        protected override string UseSoundAsset => "sound_magicmiss";

        /// <summary>
        /// NPC logic casts it only when there is an owner without an active Gravelord buff.
        /// </summary>
        public override bool ShouldNpcUse(IMobile target)
        {
            return !(this.Owner is null) && !this.Owner.Buffs.Contains(typeof(StatusEffects.Gravelord));
        }

        public override bool Target(IAttackable target, IMobile source)
        {
            if (!this.IsValidTarget(target, source)) return false;

            MagicBuffAnimation animation = new MagicBuffAnimation(source, this.UseSound);
            AnimationAction action = new AnimationAction(source, animation);
            // Returning true means the action was queued, not that the buff was applied; the buff
            // is added in Started when the animation begins.
            action.OnStart += (GameAction a) => this.Started(a, target, source);
            ActiveActions.AddToQueue(action);

            return true;
        }

        private void Started(GameAction action, IAttackable target, IMobile source)
        {
            // If the target became invalid while queued, the action is cancelled and neither the
            // buff nor the use message appears.
            if (!this.IsValidTarget(target, source))
            {
                action.Cancel();
                return;
            }

            this.DisplayUseMessage(target, source);

            // The buff is applied to the source regardless of the target.
            source.Buffs.Add(new StatusEffects.Gravelord());
        }

        protected override string GetDesc()
        {
            return StatusEffects.Gravelord.BuffDesc;
        }

        public override string CardText => $"Gravelording hapless fools";
    }
}
