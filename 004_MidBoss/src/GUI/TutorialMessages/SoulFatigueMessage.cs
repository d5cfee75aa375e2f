/*
 * Tutorial explaining soul fatigue from swapping equipped forms, due while Tutorial.SoulFatigue is
 * set. Like the experiment message it is flagged Instant, and it also serves as a reminder with a
 * shorter ReminderText.
 */
using System;
using System.Collections.Generic;

namespace MidBoss.GUI.TutorialMessages
{
	/// <summary>
	/// Tutorial message: soul fatigue
	/// </summary>
	public class SoulFatigueMessage : TutorialMessage, Reminders.IReminder
	{
		public SoulFatigueMessage() : base(TutorialMsgType.SoulFatigue, new DateTime(2017, 8, 1))
		{
			// Set in the constructor because Instant has only a protected setter.
			Instant = true;
		}

		public override bool CheckState()
		{
			return Tutorial.SoulFatigue;
		}

		public override IEnumerable<string> Script
		{
			get
			{
				yield return "Mid; mood: normal; pos: 0.5, 0.3|Hey Boss! You should know switching equipped forms takes it out of you.";
				yield return "The first time you do it is fine, but every time after that you'll get weaker.";
				yield return "That weakness is called soul fatigue. You can get rid of it by possessing a new body, though!";
				// Lines starting with "None|" use a different prefix from the "Mid; …|" lines
				// above them.
				yield return "None|The first time you swap forms the soul fatigue debuff will be visible above your health bar, but be dimmed. This warns you that if you switch forms again, the soul fatigue penalty will become active. When the penalty is active, the icon will no longer be dimmed.";
				yield return "None|You can switch as many forms as you like and only gain one stack of soul fatigue if you don't close any of the menu windows.";
			}
		}
		/// <summary>
		/// Always reports itself as a hint, as the mastered-form reminder does.
		/// </summary>
		public bool IsHint { get { return true; } }

		public bool Reminder { get; set; }

		public string ReminderText
		{
			get
			{
				return "Hey Boss! Remember that every time you switch forms after the first, your stats go down from soul fatigue!";
			}
		}

		public override ExperienceLevel Experience { get { return ExperienceLevel.Advanced; } }

		/// <summary>
		/// The reminder is tagged Intermediate while the full tutorial is Advanced.
		/// </summary>
		public ExperienceLevel ReminderExperience { get { return ExperienceLevel.Intermediate; } }
	}
}
