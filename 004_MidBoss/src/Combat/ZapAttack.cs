using Galsavel.Framework;
using MidBoss.Entities;
using MidBoss.Entities.Abilities;

namespace MidBoss.Combat
{
    /// <summary>
    /// Zap: a melee hit whose physical damage (70%-90% of it) strikes as magic, against the target's resistance.
    /// </summary>
    public class ZapAttack : MeleeAttack
    {
        public ZapAttack(IMobile source, IAttackable target)
            : base(source, target)
        {
            Verb = "zapped";
        }

        protected override DamageType DamageType
        {
            get { return DamageType.Magical; }
        }

        protected override int CalculateDamage()
        {
            int baseMax = Calc.Round(GetMaxDamage() * Zap.MaxDamageFactor);
            int baseMin = System.Math.Min(Calc.Round(GetMinDamage(GetMaxDamage()) * Zap.MinDamageFactor), baseMax);
            return MagicalDamage(baseMin, baseMax);
        }

        /// <summary>
        /// Magic damage of a touch: the target's resistance defends, halved when the attack pierces.
        /// </summary>
        private int MagicalDamage(int baseMin, int baseMax)
        {
            int baseDefense = CriticalHit
                ? Calc.Round(Target.Resistance * 0.4)
                : Calc.Round(Target.Resistance * 0.7);
            if (Piercing)
                baseDefense /= 2;

            return CalculateDamage(Source.Random, baseMin, baseMax, damageMultiplier,
                GetGearDamageReduction(Target, DamageType.Magical), baseDefense);
        }
    }
}
