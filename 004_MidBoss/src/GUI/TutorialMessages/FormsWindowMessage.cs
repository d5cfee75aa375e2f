/*
 * Defines a tutorial message about equipping up to three abilities per form, whose condition is
 * the tutorial flag recording that the forms window has been opened.
 */
using Microsoft.Xna.Framework;
using Galsavel;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.GUI;
using Galsavel.Framework.Xna.GUI.Widgets;
using Audio = Galsavel.Framework.Xna.Audio;
using Galsavel.Framework.Xna.Input;

namespace MidBoss.GUI.TutorialMessages {
	public class FormsWindowMessage : TutorialMessage {
		private const string title = "Forms & Abilities";
		private const string shortDesc = "Each form can have up to 3 of its abilities available at any time. You can change which abilities are equipped to a form in this window.";
		private const string longDesc = "Each form can have up to 3 of its abilities available at any time. You can change which abilities are equipped to a form in this window. The next ability you will unlock is Underfoot; kill more creatures while you're a plague rat to fill up the bar and unlock it.";

		/// <summary>
		/// Returns the flag directly, so the condition is true once Tutorial.OpenedFormsWindow is
		/// set and false otherwise.
		/// </summary>
		protected override bool CheckState() {
			return Tutorial.OpenedFormsWindow;
		}
	}
}
