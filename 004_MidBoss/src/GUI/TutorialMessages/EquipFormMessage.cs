/*
 * Prompts the player to equip an optional form when they know more forms than they have equipped
 * and at least one equipped slot is empty. CheckState reads the known-form count and the
 * equipped-form slots from Tutorial. Script picks its closing pair of lines by whether the current
 * form is Imp, and one of its directive lines opens the equip menu.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MidBoss.GUI.Reminders;
using MidBoss.PC;

namespace MidBoss.GUI.TutorialMessages
{
	public class EquipFormMessage : TutorialMessage, IReminder
	{
		public EquipFormMessage() : base(TutorialMsgType.EquipForm, new DateTime(2016, 2, 1))
		{
		}

		public override bool CheckState()
		{
			if (Tutorial.Player == null)
			{
				return false;
			}

			// The gate is looser in Imp form. An Imp with KnownForms 2 passes, while a non-Imp
			// form needs at least 3 known forms.
			if ((Tutorial.Player.CurrentForm.FormName == "Imp" && Tutorial.KnownForms >= 2) || Tutorial.KnownForms > 2)
			{
				int emptyForms = Tutorial.Player.EquippedForms.Where(f => f == null).Count();
				int count = Tutorial.Player.EquippedForms.Count();
				int filled = count - emptyForms;
				// This needs both a free slot and a known form that is not yet equipped. With 3
				// slots and 1 null, filled is 2, so KnownForms 3 returns true but KnownForms 2
				// returns false.
				if (emptyForms > 0 && filled < Tutorial.KnownForms)
				{
					return true;
				}
			}

			return false;
		}

		public override IEnumerable<string> Script
		{
			get
			{
				// This is evaluated once when enumeration starts, and it selects which pair of
				// form-count lines ends the script.
				bool isImp = Tutorial.Player != null && Tutorial.Player.CurrentForm.FormName == "Imp";

				yield return "Mid|Hey Boss, since we know more forms, let's equip an optional one!";
				yield return string.Format("pos: 100, 1.0 - 150; mood: wink|To do that open the equipment menu ({0}). No please, allow me!", GetBindString(InputTypes.EquipWindow));
				yield return "open-menu: equip; pos: 0.3, 0.5; mood: normal|In the top left you can equip optional forms.";
				yield return "Equipping a form lets you use that form's equipped abilities.";

				if (isImp)
				{
					yield return "mood: oh|Since we're in our natural form right now, we get to pick THREE optional forms!";
					yield return "mood: normal|When we're in another form our soul is weaker, so we can only choose one.";
				}
				else
				{
					yield return "mood: normal|Since we're in another form our soul is weaker, so we can only choose one.";
					yield return "mood: oh|But if we're in our natural form, we get to pick THREE optional forms!";
				}
			}
		}

		public bool IsHint => true;
		public bool Reminder { get; set; }
		public string ReminderText => string.Format("Hey Boss! You should equip an optional form in the equipment menu ({0} to open)!", GetBindString(InputTypes.EquipWindow));
		public override ExperienceLevel Experience => ExperienceLevel.Advanced;
		public ExperienceLevel ReminderExperience => ExperienceLevel.Advanced;
	}
}
