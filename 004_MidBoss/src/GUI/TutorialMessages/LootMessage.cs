/*
 * Loot tutorial triggered by Tutorial.LootDropped, explaining pickup, equipping and item labels.
 * When Tutorial.FirstDropRareLoot is set, it splices RarityMessage's shared rarity lines in before
 * the label tips.
 */
using System;
using System.Collections.Generic;
using MidBoss.Items;
using MidBoss.PC;
using Galsavel.Framework;

namespace MidBoss.GUI.TutorialMessages
{
	public class LootMessage : TutorialMessage
	{
		public LootMessage() : base(TutorialMsgType.Loot, new DateTime(2017, 5, 17))
		{
		}

		public override bool CheckState()
		{
			return Tutorial.LootDropped;
		}

		public override void Loaded()
		{
			base.Loaded();
			// When LastSeen is not earlier than Modified, loading sets LootDropped to true, so
			// CheckState reports true from then on.
			if (Modified <= LastSeen)
			{
				Tutorial.LootDropped = true;
			}
		}

		public override IEnumerable<string> Script
		{
			get
			{
				yield return "Mid; mood: oh|Ohh, shiny loot! I call dibs.";
				yield return "mood: wink|Oh wait I can't use it anyway, I have no hands!";
				yield return string.Format("mood: normal|You can pick up items by clicking on them or pick up all items in range with {0}.", GetBindString(InputTypes.PickupDrop, true, true, " or "));
				yield return string.Format("To equip or use items open the equipment menu ({0}) and right click or double click them.", GetBindString(InputTypes.EquipWindow));
				if (Tutorial.FirstDropRareLoot)
				{
					foreach (string line in RarityMessage.RarityScript)
					{
						yield return line;
					}
				}
				yield return string.Format("mood: normal|To see loot on the ground, just hold down {0}, or toggle using {1}.", GetBindString(InputTypes.ItemLabelsHold, true, true, " or "), GetBindString(InputTypes.ItemLabelsToggle, true, true, " or "));
				// The position directive targets the lower-left label button. With GuiMargin 10 it
				// becomes "pos: 0.0+110, 1.0-155". Invariant formatting keeps the numbers free of
				// locale-specific separators.
				yield return string.Format("pos: 0.0+{0}, 1.0-{1}|Or you can click the item labels button down here to toggle them on and off.", (100 + Engine.GuiMargin).ToStringInvariant(), (145 + Engine.GuiMargin).ToStringInvariant());
			}
		}

		public override ExperienceLevel Experience => ExperienceLevel.Advanced;
	}
}
