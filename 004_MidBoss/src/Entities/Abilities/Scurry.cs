/*
 * Self-buff ability that queues a stamina animation action and applies Haste when that action
 * starts. Haste is checked both when queueing and when the action starts. Player sources get
 * messages that say "You are" or "That is", depending on whether the target is themselves.
 */
using System.Linq;

using Galsavel;
using Microsoft.Xna.Framework;

using MidBoss.Combat;
using MidBoss.Entities.StatusEffects;
using MidBoss.Graphics;
using MidBoss.PC;
using MidBoss.GUI;
using MidBoss.Attributes;

namespace MidBoss.Entities.Abilities
{
    [Ability(ItemPrefix="Rodent's")]
    public class Scurry : Ability
    {
        public Scurry(IMobile owner)
            : base(owner, "Scurry", "abilityicon_scurry",
            false, false, true, 0, 8, 0, true, false, false, false, true, false)
        { }

        public override bool Target(IAttackable target, IMobile source)
        {
            if (!IsValidTarget(target, source))
            {
                return false;
            }

            // An already hasted target is refused before anything is queued.
            if (target.Buffs.Contains(new Haste()))
            {
                if (source.IsPlayer)
                {
                    GameLog.Write((target == source ? "You are" : "That is") + " already hasted.");
                }

                return false;
            }

            StaminaBuffAnimation animation = new StaminaBuffAnimation(source, this.UseSound);

            AnimationAction action = new AnimationAction(source, animation);

            // The lambda captures the target and source, so Started applies the buff to the target
            // chosen here.
            action.OnStart += (ac) =>
            {
                Started(ac, target, source);
            };

            ActiveActions.AddToQueue(action);

            return true;
        }

        /// <summary>
        /// Runs at action start. It revalidates the target, cancels if the target no longer
        /// qualifies, and otherwise tries to add a new Haste.
        /// </summary>
        private void Started(GameAction action, IAttackable target, IMobile source)
        {
            if (!IsValidTarget(target, source))
            {
                action.Cancel();
                return;
            }

            Haste eff = new Haste();

            bool success = target.Buffs.Add(eff);

            // DisplayUseMessage runs only on success. Failure messages go to the log only for
            // player sources, separating an existing Haste from other rejections.
            if (success)
            {
                DisplayUseMessage(target, source);
            }
            else
            {
                if (source.IsPlayer)
                {
                    if (target.Buffs.Contains(eff))
                    {
                        GameLog.Write((target == source ? "You are" : "That is") + " already hasted.");
                    }
                    else
                    {
                        GameLog.Write("Failed.");
                    }
                }
            }
        }
        
        protected override string GetDesc()
        {
            return "Applies the Haste buff to yourself for this turn. " + StatusEffects.Haste.BuffDesc;
        }

        public override string CardText
        {
            get
            {
                return "Scurrying all about";
            }
        }
    }
}
