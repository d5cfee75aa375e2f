/*
 * A magic area attack with no pre-sound. Its hit, miss and crit sounds fall back to
 * MagicAoEAttack's defaults.
 */
using System.Collections.Generic;
using Galsavel.Framework;
using MidBoss.Entities;
using MidBoss.Graphics;

namespace MidBoss.Combat
{
    public class InfernoAoE : MagicAoEAttack
    {
        protected override string PreSoundAsset
        {
            get { return null; }
        }

        public InfernoAoE(IMobile source, IEnumerable<BaseAttack> attacks)
            : base(source, attacks)
        {

        }
    }
}
