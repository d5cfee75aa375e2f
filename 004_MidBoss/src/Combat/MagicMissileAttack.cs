/*
 * Piercing magic projectile with its own animation and a lighter hitstop. It deals roughly a third
 * of the base damage, and it counts destructible objects that the player destroys with it.
 */
using System;
using Galsavel.Framework;
using MidBoss.Entities;
using MidBoss.Graphics;
using MidBoss.Items.Potions;

namespace MidBoss.Combat
{
    public class MagicMissileAttack : MagicAttack
    {
        protected override string PreSoundAsset => null;
        protected override string MissSoundAsset => "sound_miss";

        public MagicMissileAttack(IMobile source, IAttackable target, float rotation, IEntity animSource = null) : base(source, target, 0, true, true)
        {
            Verb = "magic missiled";
            // The animation starts from animSource when one is given, otherwise from the attacker.
            Animation = new MagicMissileAnimation(animSource ?? source, target, this, rotation);
            Piercing = true;
            // The hitstop uses half the default critical value and the full default kill value;
            // the other two values are zero.
            HitstopStyle = new HitstopStyle(0, HitstopStyle.Default.OnCritical / 2, HitstopStyle.Default.OnKill, 0);
        }

        protected override int CalculateDamage(int baseMinDmg, int baseMaxDmg, int baseDefense)
        {
            // Example: a base of 10–30 gives max Round(30 × 0.297) = 9 and min Min(Round(3.3), 9)
            // = 3. The Min keeps min at or below max.
            var mgm = Calc.Round(baseMaxDmg * 0.33 * 0.9);
            
            return base.CalculateDamage(Math.Min(Calc.Round(baseMinDmg * 0.33), mgm), mgm, baseDefense);
        }

        public override void Finish()
        {
            base.Finish();

            // This is checked after base.Finish, so the target's dead state already reflects this
            // hit.
            if (Source != null && Source.IsPlayer && Target != null && Target.IsDead && Target is IDestructibleObject)
            {
                if (Engine.Player != null && Engine.Player.Stats != null)
                {
                    Engine.Player.Stats.IncrementMagicMissileDestroyCount();
                }
            }
        }
    }
}
