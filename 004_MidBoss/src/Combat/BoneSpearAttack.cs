/*
 * A piercing melee thrust. Piercing halves the defense in MeleeAttack. The damage range is scaled
 * by the BoneSpear ability's multipliers, and there is no trail.
 */
using Galsavel.Framework;
using MidBoss.Entities;
using MidBoss.Graphics;

namespace MidBoss.Combat
{
    public class BoneSpearAttack : MeleeAttack
    {
        /// <summary>
        /// These overrides always return null, so the pre and miss sounds passed to the constructor
        /// are ignored. Hit and crit sounds still fall back to MeleeAttack's rules.
        /// </summary>
        protected override string MissSoundAsset
        {
            get { return null; }
        }
        protected override string PreSoundAsset
        {
            get { return null; }
        }

        public BoneSpearAttack(IMobile source, IAttackable target, double accuracyBonus = 0,
            bool inflictDamage = true, bool canCrit = true, string hitSoundAsset = null,
            string missSoundAsset = null, string critSoundAsset = null, int critBonus = 0, string preSoundAsset = null)
            : base(source, target, accuracyBonus, inflictDamage, canCrit, hitSoundAsset, missSoundAsset, critSoundAsset, critBonus, preSoundAsset)
        {
            Verb = "speared";
            Piercing = true;
        }

        protected override int CalculateDamage(int baseMinDmg, int baseMaxDmg, int baseDefense)
        {
            return base.CalculateDamage(Calc.Round(baseMinDmg * Entities.Abilities.BoneSpear.MinDamageMultiplier), Calc.Round(baseMaxDmg * Entities.Abilities.BoneSpear.MaxDamageMultiplier), baseDefense);
        }

        public override IWeaponEmitter CreateWeaponTrailEmitter()
        {
            return null;
         }
    }
}
