/*
 * Tutorial explaining death cards, due while Tutorial.OnDeathCardScreen is set. IsTutorial only
 * changes the first script line, adding an introductory sentence in front of it.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Galsavel.Framework;
using Galsavel.Framework.Xna;

namespace MidBoss.GUI.TutorialMessages
{
	/// <summary>
	/// Tutorial message: death cards
	/// </summary>
	public class DeathCardMessage : TutorialMessage
	{
		public DeathCardMessage() : base(TutorialMsgType.DeathCard, new DateTime(2017, 5, 16)) { }

		public bool IsTutorial { get; set; }

		public override bool CheckState()
		{
			return Tutorial.OnDeathCardScreen;
		}

		public override IEnumerable<string> Script
		{
			get
			{
				// The first line carries a background colour built from the tooltip background
				// mixed with white by 0.15, passed as its packed integer value. When IsTutorial is
				// true, "This is a death card. " is prefixed to the body text; otherwise the body
				// starts directly.
				yield return String.Format("showplasma: true; background: {0}; opacity: 0.95|{1}Death cards are card images generated upon death. Embedded within these images is detailed information about the run that just ended, including your inventory, statistics, and forms.", Engine.Colors.ToolTipBackground.Mix(Color.White, 0.15f).PackedValue, IsTutorial ? "This is a death card. " : "");
				yield return "After a game over you will be taken to the death card screen, where you can customize your card with your name and additional unlocked themes. You can also share the card on social media, save it to your death cards gallery available from the title screen, or discard it.";
				yield return "Saved cards can be used once to start with an item from that card in a new game.";
				yield return "Cards also allow you to try again with the same seed and settings, either to improve your performance or show a friend who shared their card how it's done.";
				yield return "Cards can be imported from files or from images online. Drag and drop a card file onto the game to import it. To import from an image online simply right click the image and select copy image address/location, then focus the MidBoss game window.";
				yield return "If you beat the game you get a victory card with a gold border which functions identically to death cards, but allows you to replay that game with a new game+ mode where you start again with all your items, abilities, or both!";
				yield return "New game+ runs do not generate death cards when you die.";
			}
		}

		public override ExperienceLevel Experience { get { return ExperienceLevel.Advanced; } }
	}
}
