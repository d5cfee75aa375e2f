/*
 * Tutorial explaining that form swaps made without leaving the menus add only one stack of soul
 * fatigue. It is due while Tutorial.SoulFatigueReminder is set.
 */
using System;
using System.Collections.Generic;

namespace MidBoss.GUI.TutorialMessages
{
	/// <summary>
	/// Tutorial message: soul fatigue and the menu
	/// </summary>
	public class SoulFatigueExperimentMessage : TutorialMessage
	{
		public SoulFatigueExperimentMessage() : base(TutorialMsgType.SoulFatigueExperiment, new DateTime(2017, 8, 1))
		{
			// Instant can only be set from a subclass, so every instance of this message is
			// flagged instant from construction on.
			Instant = true;
		}

		public override bool CheckState()
		{
			return Tutorial.SoulFatigueReminder;
		}

		public override IEnumerable<string> Script
		{
			get
			{
				yield return "Mid; mood: normal; pos: 0.5, 0.3|Hey Boss! Did you know that while you stay in your menus you can swap forms as much as you want without incurring extra stacks of soul fatigue?";
				yield return "This means you can experiment as much as you want so long as you don't close your menus!";
				yield return "Your choices aren't locked in until you exit the menu. Switching again after that will add another stack, though.";
				yield return "Also remember that no matter how many forms you change, you'll only gain one stack of soul fatigue.";
			}
		}

		public override ExperienceLevel Experience { get { return ExperienceLevel.Intermediate; } }
	}
}
