/*
 * Opening dialogue. CheckState always returns false, so game state never triggers it. Script and
 * GetNonTutorialScript share one iterator that differs only in the movement-key line.
 */
using System;
using System.Collections.Generic;

namespace MidBoss.GUI.TutorialMessages
{
	public class WelcomeMessage : TutorialMessage
	{
		public WelcomeMessage() : base(TutorialMsgType.Welcome, new DateTime(2016, 2, 1))
		{
		}

		public override bool CheckState()
		{
			return false;
		}

		public IEnumerable<string> GetNonTutorialScript()
		{
			return GetScript(false);
		}

		/// <summary>
		/// The movement line is yielded only when tutorial is true and experience is below
		/// Advanced, so GetNonTutorialScript always yields exactly the first three lines.
		/// </summary>
		private IEnumerable<string> GetScript(bool tutorial = true)
		{
			yield return "Mid; mood: normal; flip: false|Hey Boss! I'm getting kinda tired of being bullied by the other monsters, how about you?";
			yield return "mood: normal|With everyone distracted, we could finally show them who's boss, Boss!";
			yield return "mood: wicked|Let's start with possessing that rat over there!";
			if (tutorial && Engine.Experience < ExperienceLevel.Advanced)
			{
				// Each GetBindString call passes false as its third argument. The eight results
				// are concatenated into two four-key groups: the cardinal keys, then the diagonal
				// keys.
				yield return string.Format("mood: normal|First we gotta move over to it. Use the numpad, the mouse, or the {0}{1}{2}{3} and {4}{5}{6}{7} keys to move.", GetBindString(InputTypes.Up, true, false), GetBindString(InputTypes.Left, true, false), GetBindString(InputTypes.Down, true, false), GetBindString(InputTypes.Right, true, false), GetBindString(InputTypes.UpRight, true, false), GetBindString(InputTypes.UpLeft, true, false), GetBindString(InputTypes.DownLeft, true, false), GetBindString(InputTypes.DownRight, true, false));
			}
		}

		public override IEnumerable<string> Script => GetScript(true);
		public override ExperienceLevel Experience => ExperienceLevel.Advanced;
	}
}
