/*
 * Tutorial step that tells the player to attack by bumping into the target. It becomes due while
 * Tutorial.CastPossession is set, and it stays seen until its fixed modified date is raised.
 */
using System;
using System.Collections.Generic;

namespace MidBoss.GUI.TutorialMessages
{
	/// <summary>
	/// Tutorial message: Attack with possess
	/// </summary>
	public class AttackMessage : TutorialMessage
	{
		public AttackMessage() : base(TutorialMsgType.AttackMessage, new DateTime(2016, 2, 1)) { }

		public override bool CheckState()
		{
			return Tutorial.CastPossession;
		}

		public override IEnumerable<string> Script
		{
			get
			{
				yield return "Mid; mood: wicked|Right, NOW we can kill it! Just attack by bumping into it.";
				yield return "mood: wink|Remember: always prep your prey using possess!";
			}
		}

		public override ExperienceLevel Experience { get { return ExperienceLevel.Advanced; } }
	}
}
