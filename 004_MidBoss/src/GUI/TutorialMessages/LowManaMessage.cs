/*
 * Hint and reminder triggered when current mana falls below 5, suggesting rest or pass and naming
 * the current key bindings for both.
 */
using System;
using System.Collections.Generic;
using MidBoss.GUI.Reminders;

namespace MidBoss.GUI.TutorialMessages
{
	public class LowManaMessage : TutorialMessage, IReminder
	{
		public LowManaMessage() : base(TutorialMsgType.LowMana, new DateTime(2016, 2, 1))
		{
		}

		public override bool CheckState()
		{
			// No player or mobile means there is no mana to inspect, so the hint stays
			// untriggered.
			if (Tutorial.Player == null || Tutorial.Player.Mobile == null)
			{
				return false;
			}
			// The threshold is fixed and not scaled by maximum mana: 4 triggers and 5 does not,
			// whatever the pool size.
			return Tutorial.Player.Mobile.Mana.Current < 5;
		}

		public override IEnumerable<string> Script
		{
			get
			{
				yield return "Mid; mood: oh|Hey Boss, did you know mana doesn't regenerate while you're running around the place?";
				yield return string.Format("mood: normal|Maybe we should rest a while ({0}), you know, take a load off.", GetBindString(InputTypes.Rest));
				yield return string.Format("Or I guess we could just stand here and pass some time ({0}), that'll work too!", GetBindString(InputTypes.Pass));
			}
		}

		public bool IsHint => true;
		public bool Reminder { get; set; }

		public string ReminderText => "Hey Boss! You should pass some time or rest to regain your mana!";
		public override ExperienceLevel Experience => ExperienceLevel.Advanced;
		public ExperienceLevel ReminderExperience => ExperienceLevel.Beginner;
	}
}
