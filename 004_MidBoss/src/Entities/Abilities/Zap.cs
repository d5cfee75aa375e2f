/*
 * Single-target ability that queues a ZapAttack against a target within range 1. The attack
 * resolves only if, when it starts, it is a MeleeAttack and the target is still valid. Damage
 * previews report magic damage scaled from the owner's physical melee range.
 */
using System.Linq;
using Galsavel.Framework;
using Galsavel.Framework.Xna;
using Microsoft.Xna.Framework;
using MidBoss.Attributes;
using MidBoss.Combat;
using TextureFontLib;

namespace MidBoss.Entities.Abilities
{
    [Ability(ItemPrefix = "Zapping")]
    public class Zap : Ability
    {
        public Zap(IMobile owner)
            : base(owner, name: "Zap", image: "abilityicon_zap", innate: false, passive: false, targeted: true, range: 1, staCost: 7, manaCost: 0, endTurn: false, npcCanUse: true, isAttack: true, piercingDamage: true)
        {

        }

        public override bool Target(IAttackable target, IMobile source)
        {
            if (!IsValidTarget(target, source))
                return false;

            var zapAttack = new ZapAttack(source, target);
            // The closure keeps the original target and source so Started can check them again
            // when the attack runs.
            zapAttack.OnStart += (a) => Started(a, target, source);

            ActiveActions.AddToQueue(zapAttack);

            return true;
        }

        private void Started(GameAction action, IAttackable target, IMobile source)
        {
            var meleeAttack = action as MeleeAttack;
            // The action must be a MeleeAttack for the Resolve call below; anything else is
            // cancelled.
            if (meleeAttack == null)
            {
                action.Cancel();
                return;
            }

            // Checked again because the target may no longer be valid by the time the queued
            // attack starts.
            if (!IsValidTarget(target, source))
            {
                action.Cancel();
                return;
            }

            meleeAttack.Resolve();
        }

        protected override string GetDesc()
        {
            return "An attack which deals " + ControlCode.FromColor(Engine.Colors.MagicDamage) + "magic" + ControlCode.FromColor() + " damage, but uses your " + ControlCode.FromColor(Engine.Colors.PhysicalDamage) + "physical" + ControlCode.FromColor() + " damage (such as from strength, axes, swords, etc) to calculate the damage inflicted.";
        }

        public override int GetMinDamage()
        {
            // With a melee range of 10 to 20, the preview reads 7 (10 × 0.7) to 18 (20 × 0.9).
            return Calc.Round(MeleeAttack.GetMinDamage(Owner, true) * MinDamageFactor);
        }

        public override int GetMaxDamage()
        {
            return Calc.Round(MeleeAttack.GetMaxDamage(Owner, true) * MaxDamageFactor);
        }

        public override string GetDamageType()
        {
            // Reported as magical even though the amounts come from physical melee damage.
            return BaseAttack.DamageTypeToString(DamageType.Magical);
        }

        public static double MinDamageFactor { get { return 0.7; } }
        public static double MaxDamageFactor { get { return 0.9; } }

        public override string CardText
        {
            get { return "Zapping everything around"; }
        }
    }
}
