/*
 * Makes a melee attack whose damage is a single fixed value: both damage hooks of MeleeAttack
 * return the amount given at construction, while the accuracy, crit and sound options pass
 * straight to the base constructor.
 */
using Galsavel.Framework;
using MidBoss.Entities;
using MidBoss.Entities.StatusEffects;
using MidBoss.GameModes;
using MidBoss.Graphics;
using MidBoss.Items;
using Microsoft.Xna.Framework;
using MidBoss.GUI;
using MidBoss.Environments;

namespace MidBoss.Combat
{
    /// <summary>
    /// A melee attack with a fixed amount of splash damage and an accuracy bonus.
    /// </summary>
    public class SplashAttack : MeleeAttack
    {
        private int splashDamage;

        public SplashAttack(IMobile source, IAttackable target, int splashDamage, double accuracyBonus = 0, bool canCrit = true, string hitSoundAsset = null, string missSoundAsset = null, string critSoundAsset = null, int critBonus = 0, string preSoundAsset = null)
            : base(source, target, accuracyBonus, canCrit: canCrit, hitSoundAsset: hitSoundAsset, missSoundAsset: missSoundAsset, critSoundAsset: critSoundAsset, critBonus: critBonus, preSoundAsset: preSoundAsset)
        {
            this.splashDamage = splashDamage;
            // These assignments run after the base constructor, so they replace whatever it set
            // for IsProc and Animation.
            IsProc = true;     
            Animation = null;
        }

        protected override int GetMaxDamage()
        {
            return splashDamage;
        }

        /// <summary>
        /// maxDmg is ignored, and both bounds equal splashDamage, so a splashDamage of 7 gives a
        /// damage range of 7 to 7.
        /// </summary>
        protected override int GetMinDamage(int maxDmg)
        {
            return splashDamage;
        }
    }
}
