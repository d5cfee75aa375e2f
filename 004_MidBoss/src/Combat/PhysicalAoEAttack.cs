/*
 * An area attack whose group sounds default to MeleeAttack's plain hit, miss and critical sounds,
 * never the bladed ones. It plays no pre-sound unless one is given, and its damage type is
 * Physical. Each sound property takes the custom asset when it is non-empty, so an empty string
 * counts as unset.
 */
using System.Collections.Generic;
using Galsavel.Framework;
using MidBoss.Entities;
using MidBoss.Graphics;

namespace MidBoss.Combat
{
    public class PhysicalAoEAttack : AoEAttack
    {
        private string customPreAsset;
        private string customHitAsset;
        private string customMissAsset;
        private string customCritAsset;

        public PhysicalAoEAttack(IMobile source, IEnumerable<BaseAttack> attacks, string hitSoundAsset = null, string missSoundAsset = null, string critSoundAsset = null, string preSoundAsset = null)
            
            : base(source, attacks)
        {
            customHitAsset = hitSoundAsset;
            customMissAsset = missSoundAsset;
            customCritAsset = critSoundAsset;
            customPreAsset = preSoundAsset;
        }

        protected override string PreSoundAsset
        {
            // Both null and empty custom values give null, so no pre-sound plays.
            get { return customPreAsset.IsNullOrEmpty() ? null : customPreAsset; }
        }

        protected override string HitSoundAsset
        {
            // The group cannot see a weapon trail, so the bladed variant is never chosen here.
            get { return customHitAsset.IsNullOrEmpty() ? MeleeAttack.DefaultHitSound : customHitAsset; }
        }

        protected override string MissSoundAsset
        {
            get { return customMissAsset.IsNullOrEmpty() ? MeleeAttack.DefaultMissSound : customMissAsset; }
        }

        protected override string CriticalSoundAsset
        {
            get { return customCritAsset.IsNullOrEmpty() ? MeleeAttack.DefaultCriticalSound : customCritAsset; }
        }

        protected override DamageType DamageType
        {
            get { return DamageType.Physical; }
        }
    }
}
