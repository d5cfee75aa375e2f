/*
 * Tutorial shown while Tutorial.MasteredForm is set, explaining what a mastered form gives. It
 * also acts as a reminder through IReminder, with a one-line ReminderText and a settable Reminder
 * flag.
 */
using System;
using System.Collections.Generic;
using Galsavel.Framework;
using Microsoft.Xna.Framework;

namespace MidBoss.GUI.TutorialMessages
{
	/// <summary>
	/// Tutorial message: you mastered a form!
	/// </summary>
	public class MasteredFormMessage : TutorialMessage, Reminders.IReminder
	{
		public MasteredFormMessage() : base(TutorialMsgType.MasteredForm, new DateTime(2017, 5, 29)) { }

		public override bool CheckState()
		{
			return Tutorial.MasteredForm;
		}

		public override IEnumerable<string> Script
		{
			get
			{
				yield return "Mid; mood: normal|Hey Boss! You mastered this form, way to go! Mastering forms gives a few benefits.";
				yield return "When we're in our imp form and the form is equipped, you get the benefit of any innate abilities that form has even if they're not selected as active abilities!";
				yield return "mood: normal|Also, if we're in imp form, our meta attributes are multiplied by the best of all multipliers from our equipped mastered forms!";
				yield return "mood: wink|People always say it's best to be ourselves, but in our case it's actually true!";
			}
		}

		/// <summary>
		/// Always reports itself as a hint.
		/// </summary>
		public bool IsHint { get { return true; } }

		public bool Reminder { get; set; }

		public string ReminderText
		{
			get
			{
				return "Hey Boss! This form is mastered and we've got nothing left to learn. If you equip it while you're the imp, you'll be just as strong, if not stronger!";
			}
		}

		public override ExperienceLevel Experience { get { return ExperienceLevel.Advanced; } }

		/// <summary>
		/// The reminder targets Intermediate players, while the full tutorial is tagged Advanced,
		/// so the two may be offered at different experience levels.
		/// </summary>
		public ExperienceLevel ReminderExperience { get { return ExperienceLevel.Intermediate; } }
	}
}
