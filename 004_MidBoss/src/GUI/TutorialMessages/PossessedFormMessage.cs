/*
 * Tutorial that runs once Tutorial.Possessed is set and walks through the forms window. Its
 * directive lines position the speaker, and one of them opens the forms menu ahead of the lines
 * that describe it.
 */
using System;
using System.Collections.Generic;

namespace MidBoss.GUI.TutorialMessages
{
	public class PossessedFormMessage : TutorialMessage
	{
		public PossessedFormMessage() : base(TutorialMsgType.PossessedForm, new DateTime(2016, 2, 1))
		{
		}

		public override bool CheckState()
		{
			return Tutorial.Possessed;
		}

		public override IEnumerable<string> Script
		{
			get
			{
				yield return "Mid|Woohoo, we did it!";
				yield return "mood: oh|Ohh, I've never been a rat before. Let's open the forms window and see what this puppy can do!";
				yield return "pos: 100, 1.0 - 130; mood: normal|All your menus can be accessed from the buttons in the lower left corner of the screen or using their hotkeys.";
				yield return string.Format("mood: kiss|Don't worry Boss, I'll open the menu for you this time, but you can do it yourself later using {0}.", GetBindString(InputTypes.FormsWindow, true, true, " or "));
				// The open-menu directive precedes the lines that point into the menu, so their
				// positions refer to an open forms window.
				yield return "open-menu: forms; pos: 0.5, 0.4; mood: normal|At the top is a list of all the forms we know.";
				yield return "pos: 0.5, 0.5; mirror: true|In the middle is a list of all the abilities we know in that form.";
				yield return "pos: 0.25, 0.5; mirror: false|You can only use 3 abilities per form though, so pick those on the right.";
				yield return "pos: 0.25, 0.7; mood: oh|Oh, hey Boss, what do you think this next ability does? Let's go find out!";
				yield return "mood: wicked|All we gotta do is to kill more things while in this form!";
			}
		}

		public override ExperienceLevel Experience => ExperienceLevel.Advanced;
	}
}
