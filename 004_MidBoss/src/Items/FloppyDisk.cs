using MidBoss.Convo;
using MidBoss.Entities;
using MidBoss.GUI.TutorialMessages;
using MidBoss.GUI;
using System;
using System.Collections.Generic;
using Galsavel.Framework;
using Galsavel.Framework.Xna.GUI;
using Galsavel.Framework.Xml;
using Galsavel.Framework.Xna.Audio;
using Galsavel.Framework.Xna;
using TextureFontLib;

namespace MidBoss.Items
{
	/// <summary>
	/// Represents a consumable that allows Boss to play Mid's Backup Save, unlocking the MidBoss Classic card border.
	/// </summary>
	[Spawnable("Floppy Disk")]
	public class FloppyDisk : Consumable
	{
		/// <summary>
		/// Gets the item's base rarity.
		/// </summary>
		public override ItemRarity BaseRarity
		{
			get { return ItemRarity.Unique; }
		}
		/// <summary>
		/// Gets the path to the resource containing the item's graphics.
		/// </summary>
		public override string GraphicsResource
		{
			get { return "item_map_floppy"; }
		}
		/// <summary>
		/// Gets the path to the resource containing the item's inventory graphics, or null if there is none.
		/// </summary>
		public override string InventoryGraphicsResource
		{
			get { return "item_inv_floppy"; }
		}
		/// <summary>
		/// Gets the resource for the sound to play when this item is dropped.
		/// </summary>
		public override string DropSoundResource
		{
			get { return "sound_drop_scroll"; }
		}
		/// <summary>
		/// Gets the description of the item's category for stats purposes.
		/// </summary>
		public override string StatsCategory
		{
			get { return "Floppy disk"; }
		}
		/// <summary>
		/// Retrieves information on using the item.
		/// </summary>
		public override string ToolTipInfo
		{
			get { return "A weird gray rectangular object."; }
		}
		/// <summary>
		/// True if the item takes a turn on use; otherwise false.
		/// </summary>
		public override bool TakeTurnOnUse
		{
			get { return false; }
		}
		/// <summary>
		/// True if mobiles can use this item; otherwise false.
		/// </summary>
		public override bool MobCanUse
		{
			get { return false; }
		}
		/// <summary>
		/// Gets the item weight.
		/// </summary>
		public override ItemWeight Weight
		{
			get { return ItemWeight.ExtremelyLight; }
		}

		/// <summary>
		/// Constructs a new item with the specified ID.
		/// </summary>
		/// <param name="id">The item's ID. If null, a new one will be randomly generated.</param>
		public FloppyDisk(long? id = null)
			: base(id)
		{
			// With zero charges, the base tooltip leaves out the use prompt (it needs charges >
			// 0), so _SetToolTip below adds it unconditionally.
			Charges = 0;
		}

		/// <summary>
		/// Called when the item is used.
		/// </summary>
		public override void OnUse(IMobile mobile, ItemUsedHandler onUsed)
		{
			// The unlock happens only on the first use that finds it missing. If TotalsStats is
			// null, the unlock is skipped but the dialog below still opens.
			if (Engine.TotalsStats != null && !Engine.TotalsStats.UnlockedThemes.Contains("MidBoss Classic"))
			{
				Notifications.Add("Unlocked MidBoss Classic card border!", Engine.Colors.NotifyMisc);
				Engine.TotalsStats.UnlockedThemes.Add("MidBoss Classic");
				var sound = Resources.GetSound("sound_blessing");
				if (sound != null)
					sound.Play();
				GameLog.Write("You have unlocked the MidBoss Classic card border!");
			}

			// The lambda captures this local. It is set to true before Tutorial.ShowMessage, so
			// the deferred callback sees the tutorial state when it finally runs.
			bool isTutorial = false;
			Action show = () =>
				{
					// This is a fixed 640x480 box centred on screen. On a 1280x720 screen its
					// top-left corner is (320, 120).
					MBClassicContainer container = new MBClassicContainer(new Microsoft.Xna.Framework.Rectangle((Engine.GUI.ScreenWidth - 640) / 2, (Engine.GUI.ScreenHeight - 480) / 2, 640, 480));
					container.Show(false);
					Engine.GUI.Add(container);
					container.ShowDialog(false);
					// Keyboard input is paused only after the dialog has been added and shown.
					Engine.KeyboardInputPaused = true;
					// The tutorial path opens a conversation. The normal path closes menus
					// instead.
					if (isTutorial)
					{
						Conversation.StartConvo(new List<string>()
						{
							"Mid; mood: oh; pause: 0.5|",
							"pos: " + (Engine.GuiMargin + 128) + ", 1.0-" + (Engine.GuiMargin + 48) + "|Wow, I can't believe that actually worked!",
							"mood: wink|I suggest you try not too think too hard about how, Boss.",
							"mood: normal|This looks like some pretty old stuff. Good luck figuring it out!",
						});
					}
					else
						Conversation.Game.CloseMenus(false);
				};
			FloppyMessage msg = Tutorial.GetMessage<FloppyMessage>();
			// The tutorial message runs only when it has changed since it was last seen. In that
			// case show becomes its callback instead of running straight away.
			if (msg != null && msg.LastSeen < msg.Modified)
			{
				msg.Callback = show;
				isTutorial = true;
				Tutorial.ShowMessage(msg);
			}
			else
				show();
		}

		/// <summary>
		/// Sets the specified tool tip's title and text to this item's.
		/// </summary>
		/// <param name="title">The existing title that was passed to the base method. Modify this to effect the tool tip.</param>
		/// <param name="text">The existing text that was passed to the base method. Modify this to effect the tool tip.</param>
		/// <param name="toolTip">The tool tip to set.</param>
		/// <param name="isComparedItem">True if this item is inside a tool tip being compared to another item's tool tip.</param>
		/// <param name="compareTo">The item to compare this item against, or null to not compare.</param>
		protected override void _SetToolTip(ToolTip toolTip, bool hideCharges, bool isComparedItem, IItem[] compareTo, ref string title, ref string text)
		{
			base._SetToolTip(toolTip, hideCharges, isComparedItem, compareTo, ref title, ref text);
			if (!text.IsNullOrEmpty())
				text += Environment.NewLine;
			text += ControlCode.FromColor(Engine.Colors.ItemSlot) + "Double or right click to use" + ControlCode.FromColor();
		}

		/// <summary>
		/// Calculates the cost of this item.
		/// </summary>
		/// <param name="obfuscated">True if the item's unidentified and cursed-ness, if any, should be accounted for.</param>
		/// <returns>The calculated cost.</returns>
		public override int CalculateCost(bool obfuscated)
		{
			return 150;
		}

		/// <summary>
		/// Gets the cost of this item as if it were uncursed.
		/// </summary>
		/// <param name="obfuscated">True if the item's unidentified-ness, if any, should be accounted for.</param>
		/// <returns>The uncursed cost of the item.</returns>
		public override int CalculateNonCursedCost(bool obfuscated)
		{
			// This must stay equal to CalculateCost.
			return 150;
		}
	}
}
