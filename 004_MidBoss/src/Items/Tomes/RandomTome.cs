/*
 * Loot source that returns ItemFactory.CreateTome's result for the given random and hazard,
 * ignoring both flag arguments.
 */
using System;

using Galsavel;

using MidBoss.Entities.Abilities;
using MidBoss.Items;

namespace MidBoss.Items.Tomes {
	public class RandomTome : ILoot {
		public IItem CreateItem(Random random, int hazard, bool unidentified, bool cursed) {
			IItem result = ItemFactory.CreateTome(random, hazard);
			return result;
		}
	}
}
