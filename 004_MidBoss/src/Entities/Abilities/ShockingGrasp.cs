/*
 * Shocking Grasp ability: Target queues a ShockingGraspAttack on a valid target, and when the
 * queue starts that attack, Started checks the target again and either resolves the attack or
 * cancels it. The damage range shown comes from the owner's magic attack and is labelled as
 * magical damage.
 */
using MidBoss.Attributes;
using MidBoss.Combat;

namespace MidBoss.Entities.Abilities
{
    [Ability(ItemPrefix = "Shocking")]
    public class ShockingGrasp : Ability
    {
        public ShockingGrasp(IMobile owner)
            : base(owner, "Shocking Grasp", "abilityicon_shocking_grasp", false, false,
                true, 1, 0, 8, false, false, true, true, true, true)
        {
        }

        public override bool Target(IAttackable target, IMobile source)
        {
            if (!IsValidTarget(target, source))
                return false;

            var attack = new ShockingGraspAttack(source, target);
            attack.OnStart += Started;
            // Target deals no damage itself; the attack is only resolved once the queue starts it.
            ActiveActions.AddToQueue(attack);

            return true;
        }

        private void Started(GameAction action)
        {
            var attack = action as BaseAttack;
            // An action that is not a BaseAttack, and a target that stopped being valid while the
            // attack was queued, both cancel the action instead of resolving it.
            if (attack == null || !IsValidTarget(attack.Target, action.Source))
            {
                action.Cancel();
                return;
            }

            attack.Resolve();
        }

        protected override string GetDesc()
        {
            return "Grasp an adjacent foe with crackling hands, dealing your magic damage against its resistance.";
        }

        public override int GetMinDamage()
        {
            return MagicAttack.GetMinDamage(Owner, true);
        }

        public override int GetMaxDamage()
        {
            return MagicAttack.GetMaxDamage(Owner, true);
        }

        public override string GetDamageType()
        {
            return BaseAttack.DamageTypeToString(DamageType.Magical, true);
        }

        public override string CardText
        {
            get { return "Shaking hands, shockingly"; }
        }
    }
}
