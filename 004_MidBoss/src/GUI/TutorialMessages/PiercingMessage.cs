/*
 * Explains piercing damage once the player has an ability that deals it, or carries a tome whose
 * ability does. Script repeats the same two checks to decide whether to call the source a tome or
 * an ability.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MidBoss.Items.Tomes;

namespace MidBoss.GUI.TutorialMessages
{
	public class PiercingMessage : TutorialMessage
	{
		public PiercingMessage() : base(TutorialMsgType.Piercing, new DateTime(2017, 7, 26))
		{
		}

		public override bool CheckState()
		{
			// Take(1).Count() > 0 stops at the first match. The tome test checks Ability for null
			// before reading PiercingDamage.
			bool hasPiercingAbl = Engine.Player != null && Engine.Player.AllAbilities != null && Engine.Player.AllAbilities.Where(abl => abl.PiercingDamage).Take(1).Count() > 0;
			bool hasPiercingTome = Engine.Player != null && Engine.Player.Inventory != null && Engine.Player.Inventory.Where(item => item is Tome && ((Tome)item).Ability != null && ((Tome)item).Ability.PiercingDamage).Take(1).Count() > 0;
			return hasPiercingAbl || hasPiercingTome;
		}

		public override IEnumerable<string> Script
		{
			get
			{
				bool hasPiercingAbl = Engine.Player != null && Engine.Player.AllAbilities != null && Engine.Player.AllAbilities.Where(abl => abl.PiercingDamage).Take(1).Count() > 0;
				bool hasPiercingTome = Engine.Player != null && Engine.Player.Inventory != null && Engine.Player.Inventory.Where(item => item is Tome && ((Tome)item).Ability != null && ((Tome)item).Ability.PiercingDamage).Take(1).Count() > 0;

				// The line says "tome" only when a tome is the sole piercing source; if an ability
				// deals piercing damage as well, "ability" is used.
				yield return string.Format("Mid; mood: oh|Hey Boss! This {0} deals piercing damage!", !hasPiercingAbl && hasPiercingTome ? "tome" : "ability");
				yield return "mood: normal|Piercing damage cuts the defense of the target in half, so it's very useful for things that are tough!";
				yield return "mood: normal|Critical hits have a similar effect which stacks with piercing damage.";
				yield return "mood: wink|So when you're fighting something tough, make sure to get those piercing crits in!";
			}
		}

		public override ExperienceLevel Experience => ExperienceLevel.Advanced;
	}
}
