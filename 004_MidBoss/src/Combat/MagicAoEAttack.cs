/*
 * An area attack whose group sounds default to the magic set and whose damage type is Magical. A
 * null or empty custom asset falls back to the magic default. Miss falls back to null, so by
 * default no sound plays on a miss.
 */
using System.Collections.Generic;
using Galsavel.Framework;
using MidBoss.Entities;
using MidBoss.Graphics;

namespace MidBoss.Combat
{
    public class MagicAoEAttack : AoEAttack
    {
        private string customPreAsset;
        private string customHitAsset;
        private string customMissAsset;
        private string customCritAsset;

        public MagicAoEAttack(IMobile source, IEnumerable<BaseAttack> attacks, string hitSoundAsset = null, string missSoundAsset = null, string critSoundAsset = null, string preSoundAsset = null)
            : base(source, attacks)
        {
            customHitAsset = hitSoundAsset;
            customMissAsset = missSoundAsset;
            customCritAsset = critSoundAsset;
            customPreAsset = preSoundAsset;
        }

        /// <summary>
        /// The pre-sound plays the magic cast unless a custom one is given.
        /// </summary>
        protected override string PreSoundAsset
        {
            get { return customPreAsset.IsNullOrEmpty() ? "sound_magic" : customPreAsset; }
        }

        protected override string HitSoundAsset
        {
            get { return customHitAsset.IsNullOrEmpty() ? "sound_magichit" : customHitAsset; }
        }

        protected override string MissSoundAsset
        {
            // Both null and empty custom values come out as null here.
            get { return customMissAsset.IsNullOrEmpty() ? null : customMissAsset; }
        }

        protected override string CriticalSoundAsset
        {
            get { return customCritAsset.IsNullOrEmpty() ? "sound_magiccritical" : customCritAsset;}
        }

        protected override DamageType DamageType
        {
            get { return DamageType.Magical; }
        }
    }
}
