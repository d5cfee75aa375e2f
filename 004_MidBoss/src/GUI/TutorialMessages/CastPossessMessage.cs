/*
 * Tutorial step that becomes due once Tutorial.Moved is set and explains how to cast possession on
 * the rat. Its last line lists the current main and alt key bindings for Possess.
 */
using System;
using System.Collections.Generic;
using Galsavel.Framework;

namespace MidBoss.GUI.TutorialMessages
{
	/// <summary>
	/// Tutorial message: Hey remember possess?
	/// </summary>
	public class CastPossessMessage : TutorialMessage
	{
		public CastPossessMessage() : base(TutorialMsgType.Possess, new DateTime(2016, 2, 1)) { }

		public override bool CheckState()
		{
			return Tutorial.Moved;
		}

		public override IEnumerable<string> Script
		{
			get
			{
				// confirm takes the main ConfirmTarget binding and appends the main Confirm
				// binding after " or " when both exist. If only one is bound, that one is used
				// alone.
				string confirm = "";
				if (!GetBindString(InputTypes.ConfirmTarget, true, false).IsNullOrEmpty())
				{
					confirm = GetBindString(InputTypes.ConfirmTarget, true, false);
				}
				if (!GetBindString(InputTypes.Confirm, true, false).IsNullOrEmpty())
				{
					if (confirm.IsNullOrEmpty())
					{
						confirm = GetBindString(InputTypes.Confirm, true, false);
					}
					else
					{
						confirm += " or " + GetBindString(InputTypes.Confirm, true, false);
					}
				}
				yield return "Mid; mood: wicked|Now it's time to kill that rat!";
				yield return "mood: oh|Oh wait no, first we have to cast possession on it, that's right!";
				yield return "mood: normal; pos: default|Your abilities are at the top of the screen here.";
				// Both the main and alt Possess bindings are requested, so this reads, for
				// example, "(P, Q)". It reads "()" when neither is bound.
				yield return String.Format("Just select the ability using the keyboard ({0}) or by clicking it, then click on the rat to target it.", GetBindString(InputTypes.Possess, true, true));
			}
		}

		public override ExperienceLevel Experience { get { return ExperienceLevel.Advanced; } }
	}
}
