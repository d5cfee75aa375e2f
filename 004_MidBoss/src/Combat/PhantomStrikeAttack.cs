using Galsavel.Framework;
using MidBoss.Entities;
using MidBoss.Graphics;

namespace MidBoss.Combat
{
    /// <summary>
    /// One blow of Phantom Strike. The blows share the ability's damage (DamageScalar); the extra blows thrown in
    /// for show (copies of a real one) deal none.
    /// </summary>
    public class PhantomStrikeAttack : MeleeAttack
    {
        public PhantomStrikeAttack(IMobile source, IAttackable target, bool isCopy, PhantomStrikeAttack original)
            : base(source, target, inflictDamage: !isCopy)
        {
            IsCopy = isCopy;
            Original = original;
            DamageScalar = original != null ? original.DamageScalar : 1;
            Verb = "struck";
            Animation = new PhantomStrikeAttackAnimation(this);
        }

        public bool IsCopy { get; private set; }

        public PhantomStrikeAttack Original { get; private set; }

        public double DamageScalar { get; set; }

        protected override int CalculateDamage(int baseMinDmg, int baseMaxDmg, int baseDefense)
        {
            return base.CalculateDamage(Calc.Round(baseMinDmg * DamageScalar), Calc.Round(baseMaxDmg * DamageScalar), baseDefense);
        }
    }
}
