using System;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.Audio;
using Galsavel.Framework.Xna.GUI;
using Microsoft.Xna.Framework.Graphics;
using MidBoss.Entities;
using MidBoss.Entities.Abilities;
using MidBoss.Entities.Masteries;
using MidBoss.Combat;
using MidBoss.Graphics.Sprites;
using MidBoss.GUI;
using Microsoft.Xna.Framework;

namespace MidBoss.Items
{
	/// <summary>
	/// An interface for all items
	/// </summary>
	public interface IItem : IEntity
	{
		/// <summary>
		/// The item's random number generator
		/// </summary>
		Random Random { get; }

		/// <summary>
		/// The sprite used to render the item in the inventory
		/// </summary>
		ISprite InventorySprite { get; set; }

		/// <summary>
		/// The label used to render the item to the player
		/// </summary>
		ItemLabel Label { get; }

		/// <summary>
		/// The sound item makes when dropped
		/// </summary>
		Sound DropSound { get; }

		void SetToolTip(ToolTip toolTip, bool isComparedItem, params IItem[] compareTo);
		void SetToolTip(ToolTip toolTip, bool hideCharges, bool isComparedItem, params IItem[] compareTo);

		void OnEquip(IMobile mobile);
		void OnUnequip(IMobile mobile);

		/// <summary>
		/// Fired when the item is used
		/// </summary>
		/// <param name="mobile">Owner of the item</param>
		/// <param name="onUsed">Should always call this when used to trigger a UI response</param>
		void OnUse(IMobile mobile, ItemUsedHandler onUsed);

		/// <summary>
		/// Fired when dropped
		/// </summary>
		void OnDropped();

		/// <summary>
		/// Fired when picked up
		/// </summary>
		/// <param name="mobile">The entity's owner</param>
		void OnPickedUp(IMobile mobile);

		/// <summary>
		/// Fired when thrown
		/// </summary>
		void OnThrown();

		/// <summary>
		/// The rarity of the item
		/// </summary>
		ItemRarity RarityCategory { get; set; }

		/// <summary>
		/// The "hazard" of the item, or how resistant the game tries to
		/// to make it when distributing loot (i.e. harder to get harder to get)
		/// </summary>
		int Hazard { get; set; }

		/// <summary>
		/// Renders a mini-version of the item to the given rectangle
		/// </summary>
		void RenderInventory(SpriteBatch batch, CenterOptions centerOptions, Rectangle rect, Color? color = null);

		/// <summary>
		/// Calculates the cost of the item given masteries against the item
		/// </summary>
		/// <param name="obfuscated">Tells the method to factor in or use obfuscated properties</param>
		int CalculateCost(bool obfuscated);

		/// <summary>
		/// Calculates the cost of the item, exluding the cost of it being cursed,
		/// given masteries against the item.
		/// </summary>
		/// <param name="obfuscated">Tells the method to factor in or use obfuscated properties</param>
		int CalculateNonCursedCost(bool obfuscated);

		bool HasMastery(ItemMastery mastery);

		/// <summary>
		/// If true, the item was bought in a store
		/// </summary>
		bool BoughtItem { get; set; }

		/// <summary>
		/// Fires when the item's owner changes
		/// </summary>
		/// <param name="oldOwner">The previous owner</param>
		/// <param name="newOwner">The new owner</param>
		void OnOwnerChanged(IMobile oldOwner, IMobile newOwner);

		/// <summary>
		/// Determines if the item has been favorited by the player
		/// </summary>
		bool Favorite { get; set; }

		/// <summary>
		/// Determines if the item can be sold or not (Use with discretion!)
		/// </summary>
		bool CanScrap { get; }

		/// <summary>
		/// Player preference to show or not show the item's label
		/// </summary>
		bool HideLabel { get; set; }

		ItemWeight Weight { get; }

		ItemType ItemType { get; }

		/// <summary>
		/// The slot the item is worn in
		/// </summary>
		EquipmentSlot EquipmentSlot { get; }

		/// <summary>
		/// The item's category in the statistics
		/// </summary>
		string StatsCategory { get; }

		/// <summary>
		/// Determines if the item has a unique throw effect
		/// </summary>
		bool SpecialThrowEffect { get; }

		/// <summary>
		/// Used to tell the game if throw damage should be seen in the inventory detail panel
		/// </summary>
		bool ShowThrowDamageDespiteSpecial { get; }

		/// <summary>
		/// Denotes if the item breaks when thrown
		/// </summary>
		bool BreaksOnThrow { get; }
		bool Returning { get; set; }

		/// <summary>
		/// Creates a wrapper that represents the item being thrown/used on a target
		/// </summary>
		BaseAttack CreateThrownAttack(IMobile source, IAttackable target, Func<IItem> item);

		/// <summary>
		/// Clones the item
		/// </summary>
		IItem Clone(bool randomizeSeed, bool callOnFinishLoad = true);
	}
}
