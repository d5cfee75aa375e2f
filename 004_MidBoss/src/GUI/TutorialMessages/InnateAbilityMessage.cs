/*
 * Defines a tutorial message explaining that innate abilities apply without being equipped, with
 * its condition tied to the flag for having learned an innate ability.
 */
using Microsoft.Xna.Framework;
using Galsavel;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.GUI;
using Galsavel.Framework.Xna.GUI.Widgets;
using Audio = Galsavel.Framework.Xna.Audio;
using Galsavel.Framework.Xna.Input;

namespace MidBoss.GUI.TutorialMessages {
	public class InnateAbilityMessage : TutorialMessage {
		private const string title = "Innate Abilities";
		private const string shortDesc = "Innate abilities are innate to a form and automatically apply while in that form, even without being equipped.";
		private const string longDesc = "Innate abilities are innate to a form and automatically apply while in that form, even without being equipped. Innate abilities of mastered forms also apply when in imp form.";

		/// <summary>
		/// Reads Tutorial.LearnedInnateAbility as it stands; no other state feeds this condition.
		/// </summary>
		protected override bool CheckState() {
			return Tutorial.LearnedInnateAbility;
		}
	}
}
