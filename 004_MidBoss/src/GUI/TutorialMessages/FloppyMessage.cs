/*
 * Tutorial about the floppy disk. CheckState always returns false, so Check never reports it due
 * and it has to be shown by other means. Marking it seen also runs an optional callback.
 */
using System;
using System.Collections.Generic;

namespace MidBoss.GUI.TutorialMessages
{
	/// <summary>
	/// Tutorial message: floppy disk
	/// </summary>
	public class FloppyMessage : TutorialMessage
	{
		public Action Callback = null;

		public FloppyMessage() : base(TutorialMsgType.FloppyDisk, new DateTime(2017, 10, 11)) { }

		public override bool CheckState()
		{
			return false;
		}

		public override void Seen()
		{
			// lastSeen is updated before Callback runs, so the message already counts as seen when
			// the callback executes, and a null Callback is skipped.
			base.Seen();
			if (Callback != null)
			{
				Callback();
			}
		}

		public override IEnumerable<string> Script
		{
			get
			{
				yield return "Mid; mood: oh|Ohh what's this? Looks like a save icon!";
				yield return "mood: normal|I guess that means it has something to do with computers, huh Boss?";
				yield return "mood: wink|Since I'm a literal ball of flame, maybe I can fire it up!";
				yield return "mood: normal|Let's try it, Boss!";
			}
		}

		public override ExperienceLevel Experience { get { return ExperienceLevel.Advanced; } }
	}
}
