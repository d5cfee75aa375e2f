/*
 * Makes a weightless item that shows one entry of the static Lore list as its tooltip. SpawnLore
 * rolls a drop chance with the entity's random generator. On success it spawns a page through
 * Spawner, seeds it, and picks a lore index within an inclusive range. The chosen index is the
 * page's only extra state, and it is saved and loaded as XML.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

using Galsavel;
using Galsavel.Framework;
using Galsavel.Framework.Xml;

using TextureFontLib;

using MidBoss.Entities;

namespace MidBoss.Items {
	/// <summary>
	/// This key is the string SpawnLore passes to Spawner.SpawnEntity, so the two must match.
	/// </summary>
	[Spawnable("Torn page")]
	public class TornPage : Item {
		/// <summary>
		/// Used whenever SpawnLore is given a chance of zero or less, which gives a 4% drop roll.
		/// </summary>
		public static double DefaultLoreDropChance = 0.04d;

		/// <summary>
		/// Not range-checked. ToolTipInfo passes it through Calc.Wrap with Lore.Count before
		/// indexing.
		/// </summary>
		private int loreIndex;

		/// <summary>
		/// Returns the spawned page, or null when the roll fails or the range is empty.
		/// </summary>
		public static IItem SpawnLore(IEntity entity, double chance = 0, int minIndex = 0, int maxIndexInclusive = -1) {
			if (chance <= 0) {
				chance = DefaultLoreDropChance;
			}
			if (maxIndexInclusive < 0) {
				// A negative maximum counts back from the end of Lore. With the 22 initial
				// entries, -1 becomes 21 (the last entry) and -3 becomes 19, and Math.Max keeps
				// the result from going below 0.
				maxIndexInclusive = Math.Max(0, Lore.Count + maxIndexInclusive);
			}
			// An empty range, such as minIndex 5 with maximum 3, returns null before any random
			// number is drawn.
			if (minIndex > maxIndexInclusive) return null;
			Random random = Entity.GetRandom(entity);
			// The same generator supplies both the chance roll and the new page's seed.
			if (random.NextDouble() < chance) {
				// The cast holds only while the "Torn page" key spawns a TornPage.
				TornPage page = (TornPage)Spawner.SpawnEntity("Torn page", null, null, null, true);
				page.Seed = random.Next();
				// Random.Next excludes its upper bound, hence the + 1. Bounds 0 and 21 call
				// Next(0, 22) and yield 0 to 21. The draw comes from Entity.GetRandom(page), taken
				// after the page's Seed was set.
				page.LoreIndex = Entity.GetRandom(page).Next(minIndex, maxIndexInclusive + 1);
				return page;
			}
			return null;
		}

		/// <summary>
		/// Saved pages store only an index into this list, so inserting, removing or reordering
		/// entries changes which text existing pages show.
		/// </summary>
		public static List<string> Lore = new List<string> {
			"Ravinder is depicted on this page standing in a library that seems to stretch endlessly, wearing amorphous black robes with a hood. He wears a skeletal mask and holds a grimoire in one of his withered looking hands, a staff in the other.",
			"This page is a treatise on Ravinder. It explains that his spells are the result of knowledge, not magic. His dual aspects are death and the undead, as the first lich, but also the pursuit of knowledge and learning.",
			"This text contains references of Ravinder's hatred of Trask, explaining that Ravinder considers undeath to be superior to life (and death), as it is an eternal state in which gained knowledge will never be lost by death and decay.",
			"Trask is depicted on this page as an androgynous looking warrior with the head of a wolf, wielding a great axe and clad in leather armor. Trask stands in a forest clearing surrounded by beasts both predator and prey.",
			"This page is a treatise on Trask, explaining they embody the dual aspects of nature. As a provider Trask is seen as a healing, calming force, but as a destroyer Trask is considered a remorseless berserker.",
			"This text contains references of Trask's hatred of Stack, explaining that Trask considers the tinker automaton's creations unnatural and at odds with the proper order of the world, as they cannot grow.",
			"Devyn is depicted on this page as a magical glowing female figure with wings of a fairy, clad only in jewelry. Her home appears to be a starry void filled with planets, abstract shapes, and various clocks all indicating a different time.",
			"This page is a treatise on Devyn. She is considered to have given birth to magic and alchemy. She is seen as creating great wonders, but her alien sensibilities make her fickle and capricious, as likely to trick as to aid.", 
			"This text contains references of Devyn's hatred of Ravinder, explaining that Devyn considers Ravinder to have stolen her knowledge of spells and sorcery, and perverted it in his creation of the undead.", 
			"Stack is depicted on this page. He is in a workshop that glows red with flowing magma filled with works of armor but no weapons, a hulking automaton made up of gears covered by metal plates. He is wielding a smith's tongs and hammer.", 
			"This page is a treatise on Stack, a tinker and creator of all things mechanical. He is credited as creating many great works, he prefers solitude in his workshop and is prone to fits of anger, volatile as the magma he uses.",
			"This text contains references of Stack's hatred of Devyn, explaining that Stack - enraged by being denied her gifts after Devyn created him as the first automaton - has created non-magical constructs in his own image to spite Devyn.",
			"Shrine Decoration Weekly, volume 13. When deciding on the flooring for your shrine it's important to use a higher degree of dark tones if the shrine is devoted to the malevolent aspects of a deity.",
			"Part of a volume discussing the practice of splitting a small part of one's essence off and grafting it onto another being. These grafts can be given sentience and have complex instructions woven into their essence.",
			"A page detailing the deleterious effects of the void; the chaotic malleable space that lies beneath the dungeon that spawned the first of the monsters. It says only a few creatures in existence can survive both in and outside of the void.",
			"A rambling journal discussing a merchant in the guise of a cat. The author seems mad, claiming that the creature has fore knowledge of events, and despite there being multiple instances of him, they all appear to possess the same knowledge.",
			"An article about the problems of overstocking of fish in crates, leading to a massive surplus of crates within the dungeon.",
			"This page contains an announcement of marriage between Skeleton and Zombie.",
			"A notice warning all monsters against attempts to interact with wraiths. It goes on to explain wraiths are ghosts, their ectoplasm warped in agonizing ways over aeons of unlife. They are considered quite mad and very dangerous.",
			"A yarn to gold conversion chart. It appears to be out of date.",
			"This article posits a hypothesis that the beast races who live above ground with the humans are evolved from dungeon monsters, who themselves evolved from mad creatures that dwell within the chaotic eddies of the void.",
			"A copy of a table with depictions of potions and their corresponding effects. Unfortunately, the copy was done in black and white.",
		};

		#region Overridden properties
		public override string GraphicsResource {
			get {
				return "item_map_page";
			}
		}
		public override string InventoryGraphicsResource {
			get {
				return "item_inv_page";
			}
		}
		public override string DropSoundResource {
			get {
				return "sound_drop_scroll";
			}
		}
		public override string StatsCategory {
			get {
				return "Scroll";
			}
		}
		public override ItemType ItemType {
			get {
				return Items.ItemType.None;
			}
		}
		public override ItemRarity BaseRarity {
			get {
				return ItemRarity.Uncommon;
			}
		}
		public override string ToolTipInfo {
			get {
				// Shows the lore text, then a "Lore" line in the lore color, with the color reset
				// by passing null.
				return Lore[Calc.Wrap(loreIndex, Lore.Count)] + ControlCode.FromColor(Engine.Colors.LoreText) + Environment.NewLine + "Lore" + ControlCode.FromColor(null);
			}
		}

		public override ItemWeight Weight {
			get {
				return ItemWeight.None;
			}
		}
		#endregion

		public TornPage(long? id = null)
			: base(id) { }

		public override int CalculateCost(bool obfuscated) {
			// Every torn page has the same flat cost of 5, whatever its lore index.
			return 5;
		}
		public override int CalculateNonCursedCost(bool obfuscated) {
			return CalculateCost(obfuscated);
		}

		#region Loading and saving methods
		protected override void SaveToXml(XElement xml) {
			base.SaveToXml(xml);
			// Written after the base data, and LoadFromXml reads it back with 0 as the default
			// when the element is missing.
			xml.Add(IntegralToXml.ToXml(loreIndex, "loreIndex"));
		}
		protected override void LoadFromXml(XElement xml) {
			base.LoadFromXml(xml);
			loreIndex = XElementToIntegral.ToInt(xml.ElementByName("loreIndex"), 0);
		}
		#endregion

		public int LoreIndex {
			get {
				return loreIndex;
			}
			// Stores any value unchecked, since out-of-range indices are wrapped when the tooltip
			// is built.
			set {
				loreIndex = value;
			}
		}
	}
}
