/*
 * Advanced-level tutorial message about grave goods whose CheckState always returns false. The
 * first script line sets plasma, opacity and a background colour derived from the tooltip colour.
 */
using System;
using System.Collections.Generic;
using TextureFontLib;
using Microsoft.Xna.Framework;
using Galsavel.Framework.Xna;

namespace MidBoss.GUI.TutorialMessages {
	public class GraveGoodsMessage : TutorialMessage {
		public GraveGoodsMessage()
			: base(TutorialMsgType.GraveGoods, new DateTime(2017, 05, 16)) {
		}
		public override bool CheckState() {
			return false;
		}
		public override IEnumerable<string> Script {
			get {
				// The background is the tooltip colour mixed with white by 0.15, passed as its
				// packed value.
				yield return string.Format("showplasma: true; background: {0}; opacity: 0.95|When you save a death card, that card can be used once to select grave goods.",
					Engine.Colors.ToolTipBackground.Mix(Color.White, 0.15f).PackedValue);
				yield return "Using a card in this way lets you pick one of the items in the card's inventory to start with.";
				// The limit is read from GraveGoodsWindow.MaxGraveGoods, and {0} fills both the
				// card count and the item count.
				yield return string.Format("You can use up to {0} cards for grave goods, for a total of {0} items. Once a card is used for grave goods it can't be used to select items again.",
					GraveGoodsWindow.MaxGraveGoods);
			}
		}
		public override ExperienceLevel Experience {
			get {
				return ExperienceLevel.Advanced;
			}
		}
	}
}
