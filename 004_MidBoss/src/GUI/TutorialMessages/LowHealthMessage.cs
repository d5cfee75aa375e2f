/*
 * Hint and reminder shown when the player's health drops below half its maximum, listing ways to
 * heal: possess, depossess and soul drain. Players at Beginner or lower also get a mana line, and
 * a caveat is added while still in Imp form.
 */
using System;
using System.Collections.Generic;
using Galsavel.Framework;
using MidBoss.GUI.Reminders;

namespace MidBoss.GUI.TutorialMessages
{
	public class LowHealthMessage : TutorialMessage, IReminder
	{
		public LowHealthMessage() : base(TutorialMsgType.LowHealth, new DateTime(2017, 8, 3))
		{
		}

		public override bool CheckState()
		{
			// Without a player or a mobile body there is no health to read, so the message is not
			// triggered.
			if (Tutorial.Player == null || Tutorial.Player.Mobile == null)
			{
				return false;
			}
			// The threshold is half of Max, rounded up. Max 15 gives 8, so health 7 triggers and 8
			// does not; Max 10 gives 5.
			return Tutorial.Player.Mobile.Health.Current < Calc.Ceiling(Tutorial.Player.Mobile.Health.Max * 0.5);
		}

		public override IEnumerable<string> Script
		{
			get
			{
				// Depossessing only applies outside Imp form, so in Imp the script adds a line
				// saying something must be possessed first.
				bool canDepossess = Tutorial.Player != null && Tutorial.Player.CurrentForm.FormName != "Imp";

				yield return "Mid; mood: oh|Hey Boss, you're not looking so hot.";
				yield return string.Format("mood: normal|Maybe you should possess something ({0}), that'll perk you right up!", GetBindString(InputTypes.Possess));
				if (Engine.Experience <= ExperienceLevel.Beginner)
				{
					yield return string.Format("Remember: possessing takes mana, and we have to rest ({0}) or pass ({1}) to get mana back!", GetBindString(InputTypes.Rest), GetBindString(InputTypes.Pass));
				}
				yield return string.Format("If you depossess ({0}) that'll heal you a little bit too!", GetBindString(InputTypes.Depossess));
				if (!canDepossess)
				{
					yield return "mood: oh|You'd have to possess something first, though.";
				}
				yield return "mood: normal|When you've cast possession on something and kill it but don't want to possess it, you can also drain its soul to regain some health!";
				yield return "Soul draining isn't as effective at healing you as possessing a new body, but handy if you don't want to switch forms.";
			}
		}

		public bool IsHint => true;
		public bool Reminder { get; set; }

		public string ReminderText => "Hey Boss! You don't look so good. Possess, soul drain, depossess, or use items and abilities to heal up!";
		public override ExperienceLevel Experience => ExperienceLevel.Advanced;
		public ExperienceLevel ReminderExperience => ExperienceLevel.Beginner;
	}
}
