/*
 * Two-line warning triggered when Tutorial.ZombieVisible is true; the script contains no key
 * bindings or branches.
 */
using System;
using System.Collections.Generic;

namespace MidBoss.GUI.TutorialMessages
{
	public class ZombieMessage : TutorialMessage
	{
		public ZombieMessage() : base(TutorialMsgType.Zombie, new DateTime(2016, 2, 1))
		{
		}

		public override bool CheckState()
		{
			return Tutorial.ZombieVisible;
		}

		public override IEnumerable<string> Script
		{
			get
			{
				yield return "Mid; mood: oh|It's a zombie! Watch your step, Boss.";
				yield return "mood: wicked|Zombies are tough, but slow. If we use our speed and abilities, we can kill it!";
			}
		}

		public override ExperienceLevel Experience => ExperienceLevel.Advanced;
	}
}
