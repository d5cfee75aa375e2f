/*
 * Melee attack ability against mobiles that queues an InfectionAttack. IsValidTarget narrows the
 * base rule to IMobile targets, Target queues the attack with a start callback, and Started
 * rechecks both the action type and the target before resolving. The damage and damage type shown
 * are the owner's normal physical melee values.
 */
using MidBoss.Combat;
using MidBoss.Attributes;
using MidBoss.Entities.Masteries;
using MidBoss.Entities.StatusEffects;

namespace MidBoss.Entities.Abilities
{
    [Ability(ItemPrefix = "Necromancer's")]
    public class Infection : Ability
    {
        public Infection(IMobile owner)
            : base(owner, "Infection", "abilityicon_infection", false, false, true, 1, 3, 0, false, false, true, true, false)
        {
        }

        public override bool IsValidTarget(IAttackable target, IMobile source)
        {
            if (!base.IsValidTarget(target, source)) return false;

            IMobile mobileTarget = target as IMobile;
            // Non-mobile attackables are refused. The "Cannot infect that." line is written only
            // when a player casts, so NPC checks don't fill the log.
            if (mobileTarget is null)
            {
                if (!(source is null) && source.IsPlayer)
                {
                    GUI.GameLog.Write("Cannot infect that.");
                }
                return false;
            }

            return true;
        }

        public override bool Target(IAttackable target, IMobile source)
        {
            if (!this.IsValidTarget(target, source)) return false;

            IMobile mobileTarget = target as IMobile;
            // Repeats the type check so the callback captures a non-null IMobile.
            if (mobileTarget is null) return false;

            InfectionAttack action = new InfectionAttack(source, mobileTarget);
            action.OnStart += (GameAction a) => this.Started(a, mobileTarget, source);
            ActiveActions.AddToQueue(action);

            return true;
        }

        private void Started(GameAction action, IMobile target, IMobile source)
        {
            // Guards against the callback being attached to some other action type; a mismatch
            // cancels the action instead of resolving it.
            InfectionAttack attack = action as InfectionAttack;
            if (attack is null)
            {
                action.Cancel();
                return;
            }

            // The target may have changed while the action waited in the queue, so its validity is
            // checked again before resolving.
            if (!this.IsValidTarget(target, source))
            {
                action.Cancel();
                return;
            }

            // Resolution is left to InfectionAttack; nothing in this class raises a killed target.
            attack.Resolve();
        }

        protected override string GetDesc()
        {
            return "A normal physical attack which will raise the enemy as a zombie minion if they are killed by it.";
        }

        /// <summary>
        /// Minimum and maximum both come from MeleeAttack unchanged, so the tooltip matches a
        /// normal physical attack.
        /// </summary>
        public override int GetMinDamage() => MeleeAttack.GetMinDamage(this.Owner, true);

        public override int GetMaxDamage() => MeleeAttack.GetMaxDamage(this.Owner, true);

        public override string GetDamageType() => BaseAttack.DamageTypeToString(DamageType.Physical, true);

        public override string CardText => $"Causing the zombie apocalypse";
    }
}
