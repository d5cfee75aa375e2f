/*
 * Tutorial triggered when Tutorial.Detected is set. It warns that monsters have noticed the player
 * and describes stealth and perception in four fixed lines, with no reminder.
 */
using System;
using System.Collections.Generic;

namespace MidBoss.GUI.TutorialMessages
{
	public class StealthMessage : TutorialMessage
	{
		public StealthMessage() : base(TutorialMsgType.Stealth, new DateTime(2016, 2, 1))
		{
		}

		public override bool CheckState()
		{
			// Depends only on the Detected flag on Tutorial; no player state is read here.
			return Tutorial.Detected;
		}

		public override IEnumerable<string> Script
		{
			get
			{
				yield return "Mid; mood: oh|They're onto us!";
				yield return "mood: normal|The other dungeon monsters don't like us getting out of line and will attack if they notice us.";
				yield return "We can sneak past them if we're stealthy enough, but some monsters are more perceptive than others!";
				yield return "mood: kiss|Looks like we've got a fight on our hands... Welp! Good luck with that, Boss!";
			}
		}

		public override ExperienceLevel Experience => ExperienceLevel.Advanced;
	}
}
