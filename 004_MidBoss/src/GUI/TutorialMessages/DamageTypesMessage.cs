/*
 * Advanced-level tutorial message that explains damage types; its CheckState reports
 * Tutorial.DamageTypes. The script is an iterator, so the coloured names are built each time the
 * sequence is enumerated. Each damage type name is wrapped in colour control codes once and then
 * reused across the lines in a capitalised and a lowercase form.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using TextureFontLib;

namespace MidBoss.GUI.TutorialMessages {
	public class DamageTypesMessage : TutorialMessage {
		public DamageTypesMessage()
			: base(TutorialMsgType.DamageTypes, new DateTime(2017, 05, 25)) {
		}
		public override bool CheckState() {
			return Tutorial.DamageTypes;
		}

		public override IEnumerable<string> Script {
			get {
				// Each name is bracketed by its damage colour code and a FromColor(null) code. The
				// U form keeps the capital letter for use at the start of a sentence.
				string physU = ControlCode.FromColor(Engine.Colors.PhysicalDamage) + "Physical" + ControlCode.FromColor(null);
				// ToLowerInvariant runs over the control codes as well as the word. The L form is
				// for use mid-sentence, for example "physical".
				string physL = physU.ToLowerInvariant();
				string magU = ControlCode.FromColor(Engine.Colors.MagicDamage) + "Magical" + ControlCode.FromColor(null);
				string magL = magU.ToLowerInvariant();
				string poisonU = ControlCode.FromColor(Engine.Colors.PoisonDamage) + "Poison" + ControlCode.FromColor(null);
				string poisonL = poisonU.ToLowerInvariant();
				string fireU = ControlCode.FromColor(Engine.Colors.FireDamage) + "Fire" + ControlCode.FromColor(null);
				string fireL = fireU.ToLowerInvariant();
				// Lines use a header|text layout. Here the header names the speaker and sets the
				// mood, while later lines carry only text.
				yield return "Mid; mood: oh|Hey Boss! We just learned a magic attack!";
				yield return string.Format("mood: normal|There are various damage types such as {0}, {1}, {2} and {3}.",
					physL, magL, poisonL, fireL);
				yield return string.Format("{0} damage is dealt through melee attacks and attacks that use stamina.", physU);
				// The stat names are passed as plain format arguments, so unlike the damage names
				// they get no colour.
				yield return string.Format("It increases with {0}, and is reduced by the target's {1}.", "Strength", "Toughness");
				yield return string.Format("{0} damage is dealt through using magic attacks, which use mana.", magU);
				yield return string.Format("Because mana is harder to come by, {0} attacks tends to have a higher minimum damage than {1} attacks.",
					magL, physL);
				yield return string.Format("{0} damage increases with {1}, and is reduced by the target's {2}.", magU, "Sorcery", "Resistance");
				// {0} appears twice, so both mentions use the same lowercase coloured name.
				yield return string.Format("Keep in mind that a weapon with {0} damage doesn't add that damage unless we're using {0} damage abilities. They don't affect regular melee attacks.",
					magL);
				yield return string.Format("{0} and {1} damage is mostly dealt through status effects, and is called condition damage.", poisonU, fireL);
				yield return string.Format("Condition damage increases with {0} and isn't reduced by anything.", "Affliction");
			}
		}

		public override ExperienceLevel Experience {
			get {
				return ExperienceLevel.Advanced;
			}
		}
	}
}
