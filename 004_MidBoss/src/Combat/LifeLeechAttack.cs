/*
 * Magic attack that cuts its damage, caps it at the target's health and heals the attacker for a
 * share of the damage it deals. It logs how much was healed.
 */
using System;
using Galsavel.Framework;
using MidBoss.Entities;
using MidBoss.GUI;
using MidBoss.Graphics;

namespace MidBoss.Combat
{
    public class LifeLeechAttack : MagicAttack
    {
        public LifeLeechAttack(IMobile source, IMobile target) : base(source, target, 0, true, true)
        {
            Verb = "leeched";
        }

        protected override int CalculateDamage()
        {
            var dam = base.CalculateDamage();
            // The damage is 70% of the base, rounded up, and never more than the target's health.
            // Example: a base of 10 gives 7.
            dam = Math.Min(Calc.Ceiling(dam * 0.7), (int)Target.Health);

            return dam;
        }

        protected override void DamageTarget(int dam, bool criticalHit)
        {
            // Healing is 3/7 of the dealt damage, which is about 30% of the original base.
            // Example: 7 damage heals Round(3.0) = 3.
            var heal = Calc.Round(dam * (3d / 7d));

            if (heal == 0 && dam > 1)
            {
                heal = 1;

                dam--;

                if (dam < 0)
                {
                    dam = 0;
                }
            }

            base.DamageTarget(dam, criticalHit);
            // The amount logged is the value Heal returns, not the requested heal.
            var hp = Source.Heal(heal, Source);
            GameLog.Write(Engine.Colors.GetLogColor(true, Source, Target), $"{Entity.FormatName(Source)}{(Source.IsPlayer ? " are" : " is")} healed for {hp} points.");
        }
    }
}
