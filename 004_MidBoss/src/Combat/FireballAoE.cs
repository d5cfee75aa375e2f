/*
 * A magic area attack that plays no pre-attack sound and otherwise behaves as MagicAoEAttack.
 */
using System.Collections.Generic;
using MidBoss.Entities;

namespace MidBoss.Combat
{
	public class FireballAoE : MagicAoEAttack
	{
		protected override string PreSoundAsset => null; // Suppresses the usual magic noise.

		public FireballAoE(IMobile source, IEnumerable<BaseAttack> attacks)
			: base(source, attacks) {
		}
	}
}
