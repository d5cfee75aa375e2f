using Galsavel.Framework.Xna;
using MidBoss.Entities;
using MidBoss.Entities.StatusEffects;
using MidBoss.GameModes;
using MidBoss.GUI;
using MidBoss.Items;
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;

namespace MidBoss.Combat
{
    /// <summary>
    /// An attack containing sub-attacks that occur in place around a center point.
    /// </summary>
    public class ThrowAoE : PhysicalAoEAttack
    {
        /// <summary>
        /// No pre-attack sound is played for throws.
        /// </summary>
        protected override string PreSoundAsset { get { return null; } }

        /// <summary>
        /// Create a new throw attack.
        /// </summary>
        /// <param name="source">
        /// The mob that caused this attack.
        /// </param>
        /// <param name="attacks">
        /// The attacks to make upon entities in the area of effect of this attack.
        /// </param>
        public ThrowAoE(IMobile source, IEnumerable<BaseAttack> attacks)
            : base(source, attacks, null, null, null, null)
        {
            // With RandomDelay off, every sub-attack uses the fixed delay below instead of a
            // random amount up to it.
            RandomDelay = false;
        }

        /// <summary>
        /// Gets the delay amount in seconds for each of this attack's sub-attacks on execution.
        /// </summary>
        /// <param name="random">
        /// The random number generator that is used to generate a random
        /// number between 0 and the return value of this method when the
        /// delay is random.
        /// </param>
        /// <param name="sequential">
        /// Indicates whether the delay will be added together for every
        /// previous attack (true) or be just for this attack (false).
        /// </param>
        /// <returns>
        /// The amount of time in seconds as a random amount up to the returned value.
        /// </returns>
        protected override TimeSpan GetDelay(Random random, bool sequential)
        {
            // This is always 0.05 s, whatever random and sequential are. Under sequential delays,
            // each further sub-attack adds another 0.05 s, so a fourth sub-attack sits 0.15 s
            // after the first.
            return TimeSpan.FromSeconds(0.05);
        }
    }
}
