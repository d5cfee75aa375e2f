/*
 * Defines the tutorial message about a form levelling up and teaching an ability. Both texts carry
 * a {0} slot that is filled with the text for the key bound to the forms window.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Galsavel;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.GUI;
using Galsavel.Framework.Xna.GUI.Widgets;
using Audio = Galsavel.Framework.Xna.Audio;
using Galsavel.Framework.Xna.Input;

namespace MidBoss.GUI.TutorialMessages {
	public class LearnedAbilityMessage : TutorialMessage {
		private const string title = "Abilities";
		private const string shortDesc = "Your form has leveled up and you learned one of its abilities. In the forms window ({0}) you can equip abilities and see which abilities you have learned so far (mouse over for descriptions).";
		private const string longDesc = "Your form has leveled up and you learned one of its abilities. In the forms window ({0}) you can equip abilities and see which abilities you have learned so far (mouse over for descriptions).\r\n\r\nAny form can only have three of its abilities available to it. To equip abilities click one of the empty slots to the right of the window and select an ability from the dropdown list. Note that innate abilities automatically apply while you're possessing a creature of that form and do not need to be equipped.";

		/// <summary>
		/// Always returns false: unlike the forms-window and innate-ability messages, no tutorial
		/// flag is consulted here.
		/// </summary>
		protected override bool CheckState() {
			return false;
		}

		/// <summary>
		/// Puts GetBindString's text for the forms-window input into {0}, so "window ({0})" shows
		/// the bound key's label; a placeholder index above 0 would make string.Format throw.
		/// </summary>
		protected override string GetShortDesc(string shortDescFormat) {
			return string.Format(shortDescFormat, GetBindString(InputTypes.FormsWindow));
		}
		/// <summary>
		/// Same substitution for the long text; its \r\n\r\n paragraph breaks pass through
		/// string.Format unchanged.
		/// </summary>
		protected override string GetLongDesc(string longDescFormat) {
			return string.Format(longDescFormat, GetBindString(InputTypes.FormsWindow));
		}
	}
}
