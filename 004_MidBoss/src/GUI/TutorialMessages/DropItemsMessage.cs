/*
 * Tutorial message and reminder whose trigger turns true once the player's inventory holds at
 * least seven non-null items. CheckState tests that count, and Script yields the dialogue lines,
 * which explain how to drop items through the equipment menu or the pickup/drop key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MidBoss.Items;
using MidBoss.GUI.Reminders;

namespace MidBoss.GUI.TutorialMessages
{
	public class DropItemsMessage : TutorialMessage, IReminder
	{
		public DropItemsMessage() : base(TutorialMsgType.DropItems, new DateTime(2017, 5, 17))
		{
		}

		public override bool CheckState()
		{
			if (Tutorial.Player != null && Tutorial.Player.Inventory != null)
			{
				// Null slots are filtered out, so only occupied slots count: six items plus any
				// number of empty slots returns false, seven items returns true.
				return Tutorial.Player.Inventory.Where(i => i != null).Count() >= 7;
			}
			return false;
		}

		public override IEnumerable<string> Script
		{
			get
			{
				yield return "Mid; mood: normal|Hey Boss! That's a lotta stuff you're carrying.";
				yield return "mood: wink|Let's not go into where you stash it all.";
				yield return string.Format("mood: normal|Anyway, if you want to drop some stuff, just drag and drop the item outside the equipment menu ({0}) to drop it!", GetBindString(InputTypes.EquipWindow));
				yield return string.Format("You can also hover your mouse over the item you want to drop and press {0}.", GetBindString(InputTypes.PickupDrop, true, true, " or "));
				// The loot-label tip is added only for players whose experience is Beginner or
				// lower.
				if (Engine.Experience <= ExperienceLevel.Beginner)
				{
					yield return string.Format("Remember that to see loot on the ground, you can hold down {0}, or toggle using {1}.", GetBindString(InputTypes.ItemLabelsHold, true, true, " or "), GetBindString(InputTypes.ItemLabelsToggle, true, true, " or "));
				}
			}
		}

		public bool IsHint => true;
		public bool Reminder { get; set; }

		public string ReminderText => "Hey Boss! To drop stuff, just drag and drop the item outside the equipment menu to drop it!";
		public override ExperienceLevel Experience => ExperienceLevel.Advanced;
		public ExperienceLevel ReminderExperience => ExperienceLevel.Beginner;
	}
}
