using System;
using System.Collections.Generic;
using MidBoss.GUI.Reminders;

namespace MidBoss.GUI.TutorialMessages
{
	/// <summary>
	/// Shown once the player has stat points to spend after leveling up; its reminder is set on each
	/// level up and cleared once a point is spent in the status window.
	/// </summary>
	public class LevelUpMessage : TutorialMessage, IReminder
	{
		public LevelUpMessage() : base(TutorialMsgType.LevelUp, new DateTime(2016, 2, 1))
		{
		}

		public override bool CheckState()
		{
			return Tutorial.Player != null && Tutorial.Player.StatPoints > 0;
		}

		public override IEnumerable<string> Script
		{
			get
			{
				yield return "mood: wink|Boss, we leveled up! That means we have stat points to spend.";
				yield return string.Format("mood: normal|Open the status window ({0}) and press the plus buttons on the meta attributes to raise them.", GetBindString(InputTypes.StatusWindow));
				yield return "Violence, cruelty, relentlessness and adamancy each raise the attributes beneath them, whichever form we're in.";
			}
		}

		public bool IsHint => true;
		public bool Reminder { get; set; }
		public string ReminderText => string.Format("Hey Boss! We have stat points to spend in the status window ({0} to open)!", GetBindString(InputTypes.StatusWindow));
		public override ExperienceLevel Experience => ExperienceLevel.Beginner;
		public ExperienceLevel ReminderExperience => ExperienceLevel.Beginner;
	}
}
