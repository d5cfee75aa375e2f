/*
 * Rarity tutorial triggered by Tutorial.RareLoot, whose script is empty unless
 * Tutorial.FirstDropRareLoot is set. RarityScript is static and shared with LootMessage, which
 * splices it into its own loot script.
 */
using System;
using System.Collections.Generic;
using TextureFontLib;

namespace MidBoss.GUI.TutorialMessages
{
	public class RarityMessage : TutorialMessage
	{
		public RarityMessage() : base(TutorialMsgType.Rarity, new DateTime(2017, 5, 17))
		{
		}

		public override bool CheckState()
		{
			return Tutorial.RareLoot;
		}

		public override IEnumerable<string> Script
		{
			get
			{
				// When FirstDropRareLoot is false the iterator yields nothing, so the script is
				// empty even though CheckState may be true.
				if (Tutorial.FirstDropRareLoot)
				{
					foreach (string line in RarityScript)
					{
						yield return line;
					}

					if (Engine.Experience <= ExperienceLevel.Beginner)
					{
						yield return string.Format("Remember that to see loot on the ground, you can hold down {0}, or toggle using {1}.", GetBindString(InputTypes.ItemLabelsHold, true, true, " or "), GetBindString(InputTypes.ItemLabelsToggle, true, true, " or "));
					}
				}
			}
		}

		public static IEnumerable<string> RarityScript
		{
			get
			{
				yield return "Mid; mood: oh|Hey Boss! This item is pretty rare!";
				// Each rarity word is preceded by a colour control code built from its
				// Engine.Colors entry. It is closed with FromColor(null) before the following
				// separator, so the commas and "and" do not take a rarity colour.
				yield return "mood: normal|Items come in six rarities; " + (string)ControlCode.FromColor(Engine.Colors.Common) + "common" + (string)ControlCode.FromColor(null) + ", " + (string)ControlCode.FromColor(Engine.Colors.Uncommon) + "uncommon" + (string)ControlCode.FromColor(null) + ", " + (string)ControlCode.FromColor(Engine.Colors.Rare) + "rare" + (string)ControlCode.FromColor(null) + ", " + (string)ControlCode.FromColor(Engine.Colors.Epic) + "epic" + (string)ControlCode.FromColor(null) + ", " + (string)ControlCode.FromColor(Engine.Colors.Legendary) + "legendary" + (string)ControlCode.FromColor(null) + ", and " + (string)ControlCode.FromColor(Engine.Colors.Unique) + "unique" + (string)ControlCode.FromColor(null) + ".";
			}
		}

		public override ExperienceLevel Experience => ExperienceLevel.Advanced;
	}
}
