/*
 * Defines the tutorial message for unlocking a new form, whose short and long texts name the
 * forms-window key through a {0} placeholder; its state check always returns false.
 */
using Microsoft.Xna.Framework;
using Galsavel;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.GUI;
using Galsavel.Framework.Xna.GUI.Widgets;
using Audio = Galsavel.Framework.Xna.Audio;
using Galsavel.Framework.Xna.Input;

namespace MidBoss.GUI.TutorialMessages {
	public class LearnedFormMessage : TutorialMessage {
		private const string title = "Forms";
		private const string shortDesc = "You've unlocked a new form. Gain form points by defeating enemies while in this form to learn its abilities. Open the forms window ({0}) for detailed information on all unlocked forms.";
		private const string longDesc = "You've unlocked a new form. Gain form points by defeating enemies while in this form to learn its abilities. Open the forms window ({0}) for detailed information on all unlocked forms.\r\n\r\nYour meta attributes (Violence, Cruelty, Relentlessness and Adamancy) are multiplied by this new form's multiplier's to determine your core attributes' base values (Strength, Power, etc).";

		/// <summary>
		/// Constant false, so no game state is read for this message.
		/// </summary>
		protected override bool CheckState() {
			return false;
		}

		/// <summary>
		/// Fills {0} with the forms-window binding text; any literal brace in the format would need
		/// doubling to get through string.Format.
		/// </summary>
		protected override string GetShortDesc(string shortDescFormat) {
			return string.Format(shortDescFormat, GetBindString(InputTypes.FormsWindow));
		}
		protected override string GetLongDesc(string longDescFormat) {
			return string.Format(longDescFormat, GetBindString(InputTypes.FormsWindow));
		}
	}
}
