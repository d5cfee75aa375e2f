using Galsavel.Framework;
using Galsavel.Framework.Random;
using Galsavel.Framework.Xml;
using Galsavel.Framework.Xna.Audio;
using Galsavel.Framework.Xna.GUI;
using Galsavel.Framework.Xna;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using System.Xml.Linq;
using MidBoss.Combat;
using MidBoss.Entities.Masteries;
using MidBoss.Entities;
using MidBoss.Environments;
using MidBoss.Graphics.Sprites;
using MidBoss.Graphics;
using MidBoss.GUI;
using System;
using TextureFontLib;

namespace MidBoss.Items
{
	/// <summary>
	/// Represents an item.
	/// </summary>
	[Saved]
	public abstract class Item : Entity, IItem, ILoot, ICloneable
	{
		/// <summary>
		/// Gets the path to the resource containing the item's inventory graphics, or null if there is none.
		/// </summary>
		public abstract string InventoryGraphicsResource { get; }
		/// <summary>
		/// Gets the item type.
		/// </summary>
		public abstract ItemType ItemType { get; }
		/// <summary>
		/// Gets the base (unmodified) weight of the item.
		/// </summary>
		public abstract ItemWeight Weight { get; }
		/// <summary>
		/// Gets the description of the item's category for stats purposes.
		/// </summary>
		public abstract string StatsCategory { get; }

		/// <summary>
		/// Unsaved fields are either rebuilt in the constructor or written by hand in SaveToXml and
		/// LoadFromXml.
		/// </summary>
		[Unsaved]
		private ItemLabel label;

		[Unsaved]
		private ISprite inventorySprite;

		/// <summary>
		/// Gets the calculated value of this item.
		/// </summary>
		/// <param name="obfuscated">True if the item's unidentified and cursed-ness, if any, should be accounted for.</param>
		/// <returns>The calculated value of the item.</returns>
		public abstract int CalculateCost(bool obfuscated);
		/// <summary>
		/// Gets the cost of this item as if it were uncursed.
		/// </summary>
		/// <param name="obfuscated">True if the item's unidentified-ness, if any, should be accounted for.</param>
		/// <returns>The uncursed cost of the item.</returns>
		public abstract int CalculateNonCursedCost(bool obfuscated);

		[Unsaved]
		private ISprite _sprite;

		/// <summary>
		/// Gets whether or not this entity will be palettized if its graphics resource is loaded as a sprite.
		/// </summary>
		public override bool Palettized
		{
			get { return true; }
		}
		/// <summary>
		/// Gets whether or not this entity will be subject to the fog of war.
		/// </summary>
		public override bool FogOfWar
		{
			get { return false; }
		}

		/// <summary>
		/// Gets the region of the mobile that wearing this item would occupy.
		/// </summary>
		public virtual EquipmentSlot EquipmentSlot
		{
			get { return EquipmentSlot.MainHand; }
		}
		/// <summary>
		/// Gets the resource for the sound played when this item is dropped.
		/// </summary>
		public virtual string DropSoundResource
		{
			get { return null; }
		}

		/// <summary>
		/// Should return some tool tip text describing some information about this item, or null to not
		/// display any additional information.
		/// </summary>
		public virtual string ToolTipInfo
		{
			get { return null; }
		}
		/// <summary>
		/// Gets the base item rarity for this item. This is used to set the default value for the rarity
		/// for a new instance of this item.
		/// </summary>
		public virtual ItemRarity BaseRarity
		{
			get { return ItemRarity.Common; }
		}
		/// <summary>
		/// Gets whether or not to apply a particle/light effect around the item depending on its rarity category.
		/// </summary>
		public virtual bool Glows
		{
			get { return true; }
		}
		/// <summary>
		/// Gets whether or not this item can be scrapped for materials. Defaults to false.
		/// </summary>
		public virtual bool CanScrap
		{
			get { return false; }
		}

		/// <summary>
		/// Gets whether or not the item has a special effect when thrown at a monster.
		/// </summary>
		public virtual bool SpecialThrowEffect
		{
			get { return false; }
		}
		/// <summary>
		/// Gets whether or not to show the item's throw damage when the special effect is triggered.
		/// </summary>
		public virtual bool ShowThrowDamageDespiteSpecial
		{
			get { return false; }
		}
		/// <summary>
		/// Gets whether or not the item will break when thrown/launched.
		/// </summary>
		public virtual bool BreaksOnThrow
		{
			get { return false; }
		}

		/// <summary>
		/// Constructs a new item with the specified ID.
		/// </summary>
		/// <param name="id">The item's ID. If null, a new one will be randomly generated.</param>
		public Item(long? id = null)
			: base(id)
		{
			// With a given ID, the generator seed comes from Engine.Seed and the ID, so the same
			// game seed and ID always give the same random sequence. Without an ID, a new
			// generator is seeded by Xorshift's own default.
			if (id.HasValue)
				Random = new Xorshift(SeedGenerator.GetSeed(Engine.Seed, id.Value));
			else
				Random = new Xorshift();

			// These virtual properties are read during base construction, before a subclass
			// constructor body runs. Overrides must therefore return values that do not depend on
			// anything set there.
			if (!InventoryGraphicsResource.IsNullOrEmpty())
				inventorySprite = Resources.GetSprite(InventoryGraphicsResource);

			// An Equippable item whose EquipmentSlot is null fails here, at construction, rather
			// than later when it is equipped.
			if (ItemType == ItemType.Equippable && EquipmentSlot == null)
				throw new NullReferenceException("EquipmentSlot property cannot be null on item " + this.ToStringInvariant() + " with ItemType " + ItemType);

			// In the mob tool no label is created, so Label returns null there.
			if (!Engine.IsMobTool)
				label = new ItemLabel(this);
			// The backing field is set directly rather than through RarityCategory, so
			// ReloadGraphics does not run during construction.
			rarity = BaseRarity;
		}

		/// <summary>
		/// Called when the item is thrown/launched by a mobile.
		/// </summary>
		public virtual void OnThrown()
		{
			if (BreaksOnThrow)
				Break();
		}
		/// <summary>
		/// Called when the item is broken.
		/// </summary>
		protected virtual void Break()
		{
			if (World != null)
				World.RemoveEntity(this);
			GameLog.Write(DisplayName + " broke!");
		}
		/// <summary>
		/// Creates an attack using the item as the thrown asset.
		/// </summary>
		/// <param name="source">The mobile throwing the item.</param>
		/// <param name="target">The attack target.</param>
		/// <param name="item">The item to throw.</param>
		/// <returns>The created attack.</returns>
		public virtual BaseAttack CreateThrownAttack(IMobile source, IAttackable target, Func<IItem> item)
		{
			return new ThrowAttack(source, target, item);
		}
		/// <summary>
		/// Called when the item is dropped.
		/// </summary>
		public virtual void OnDropped()
		{

		}
		/// <summary>
		/// Called when the item is picked up.
		/// </summary>
		/// <param name="mobile">The mobile that picked up the item.</param>
		public virtual void OnPickedUp(IMobile mobile)
		{

		}
		/// <summary>
		/// Called when the item's owner changes.
		/// </summary>
		/// <param name="oldOwner">The previous owner of the item, if any.</param>
		/// <param name="newOwner">The new owner of the item, if any.</param>
		public virtual void OnOwnerChanged(IMobile oldOwner, IMobile newOwner)
		{

		}
		/// <summary>
		/// Iterates through all graphics resources and nullifies the textures, so that when they are required later, they'll be reloaded.
		/// Experimental.
		/// </summary>
		public override void ReloadGraphics()
		{
			base.ReloadGraphics();

			// Emitters tagged with this item are removed first, so repeated reloads never stack
			// glows.
			if (Engine.ParticleSystem != null)
				Engine.ParticleSystem.RemoveByTag(this);

			// Only items of Legendary rarity or higher glow, and only while they are in a world.
			if (RarityCategory >= ItemRarity.Legendary && Glows && World != null)
			{
				// The scale is the larger portrait side divided by 12.5, with a floor of 1.25. A
				// 24x16 portrait gives 1.92, a 12x12 portrait gives 0.96 which becomes 1.25, and
				// no sprite gives 1 which also becomes 1.25.
				float scale = Sprite == null ? 1 : Math.Max(Sprite.Portrait.Width, Sprite.Portrait.Height) / 12.5f;
				RareItemEmitter glow = new RareItemEmitter(this, Rarity.GetColor(RarityCategory), Math.Max(1.25f, scale));
				glow.Start();
			}
		}
		/// <summary>
		/// Renders the item's inventory sprite into the specified rectangle. If color is null, the item will use its color applied with current emitters.
		/// </summary>
		public virtual void RenderInventory(SpriteBatch batch, CenterOptions centerOptions, Rectangle rect, Color? color = null)
		{
			Color c = color ?? Color;

			if (Alpha != 1)
			{
				// For palettized sprites only the A channel is scaled and RGB is left as is. At
				// Alpha 0.5, an A of 255 becomes about 128.
				if (Palettized)
					c.A = (byte)Calc.Round(c.A * Alpha);
				else
					c *= Alpha;
			}

			batch.DrawCentered(centerOptions, InventorySprite.Portrait, rect, c);
		}
		/// <summary>
		/// Gets whether or not the player has achieved the specified mastery with the item.
		/// </summary>
		/// <param name="mastery">The level of mastery to check.</param>
		/// <returns>True if the specified mastery has been achieved, otherwise false.</returns>
		public virtual bool HasMastery(ItemMastery mastery)
		{
			return false;
		}

		/// <summary>
		/// Called when the item first spawns.
		/// </summary>
		protected override void SetInitialPosition()
		{
			// The display position is kept and restored around the base call, so the base
			// placement never overwrites a position that was already set.
			Vector2 pos = DisplayPosition;

			base.SetInitialPosition();

			DisplayPosition = pos;
		}
		/// <summary>
		/// Called when the item is equipped.
		/// </summary>
		/// <param name="mobile">The mobile that is equipping items.</param>
		public virtual void OnEquip(IMobile mobile)
		{

		}
		/// <summary>
		/// Called when the item is unequipped.
		/// </summary>
		/// <param name="mobile">Who owns the item.</param>
		public virtual void OnUnequip(IMobile mobile)
		{

		}
		/// <summary>
		/// Called when the item is used.
		/// </summary>
		public virtual void OnUse(IMobile mobile, ItemUsedHandler onUse)
		{

		}
		/// <summary>
		/// Returns a modified-string version of the item's name that changes color based on the item's rarity. Note that currently, if
		/// the item is unidentified, the returned string will have the rarity of placeholder item names.
		/// </summary>
		/// <param name="item">The item whose displayname to use.</param>
		/// <returns>The modified name of the item.</returns>
		public static string GetColoredName(IItem item)
		{
			return ControlCode.FromColor(Rarity.GetColor(item.RarityCategory)) + item.DisplayName + ControlCode.FromColor();
		}
		/// <summary>
		/// Sets the specified tool tip's title and text to this item's.
		/// </summary>
		/// <param name="toolTip">The tool tip to set.</param>
		/// <param name="isComparedItem">True if this item inside a tool tip being compared to another item's tool tip.</param>
		/// <param name="compareTo">The item to compare this item against, or null to not compare.</param>
		public void SetToolTip(ToolTip toolTip, bool isComparedItem, params IItem[] compareTo)
		{
			// Charges are shown by default through this overload.
			SetToolTip(toolTip, false, isComparedItem, compareTo);
		}
		/// <summary>
		/// Sets the specified tool tip's title and text to this item's.
		/// </summary>
		/// <param name="toolTip">The tool tip to set.</param>
		/// <param name="hideCharges">True to not acknowledge the number of charges.</param>
		/// <param name="isComparedItem">True if this item inside a tool tip being compared to another item's tool tip.</param>
		/// <param name="compareTo">The item to compare this item against, or null to not compare.</param>
		public void SetToolTip(ToolTip toolTip, bool hideCharges, bool isComparedItem, params IItem[] compareTo)
		{
			string title = DisplayName;
			string text = "";

			// Overrides append to title and text through the ref parameters. The base version adds
			// ToolTipInfo.
			_SetToolTip(toolTip, hideCharges, isComparedItem, compareTo, ref title, ref text);

			if (Engine.Player != null && Engine.Player.Appraisal)
				text += (!text.IsNullOrEmpty() ? Environment.NewLine : "") + ControlCode.FromColor(Engine.Colors.ItemSlot) + "Value: " + '\uE000' + CalculateCost(false).ToStringInvariant(true) + ControlCode.FromColor();

			// Empty strings become null, so the rarity colour codes are never wrapped around an
			// empty title.
			if (title == "") title = null;
			if (text == "") text = null;

			if (!title.IsNullOrEmpty())
				title = ControlCode.FromColor(Rarity.GetColor(rarity)) + title + ControlCode.FromColor();

			toolTip.Title = title;
			toolTip.Text = text;
		}
		/// <summary>
		/// Sets the specified tool tip's title and text to this item's.
		/// </summary>
		/// <param name="title">The existing title that was passed to the base method. Modify this to effect the tool tip.</param>
		/// <param name="text">The existing text that was passed to the base method. Modify this to effect the tool tip.</param>
		/// <param name="toolTip">The tool tip to set.</param>
		/// <param name="isComparedItem">True if this item is inside a tool tip being compared to another item's tool tip.</param>
		/// <param name="hideCharges">True to not acknowledge the number of charges.</param>
		/// <param name="compareTo">The item to compare this item against, or null to not compare.</param>
		protected virtual void _SetToolTip(ToolTip toolTip, bool hideCharges, bool isComparedItem, IItem[] compareTo, ref string title, ref string text)
		{
			if (!ToolTipInfo.IsNullOrEmpty())
				text += (!text.IsNullOrEmpty() ? Environment.NewLine : "") + ToolTipInfo;
		}

		/// <summary>
		/// Removes the item from the world. If the item is not in the world, this method does nothing.
		/// This item also disposes if the item is not in the world.
		/// </summary>
		public override void Despawn()
		{
			// An item in a world uses the normal despawn. Otherwise it is removed through Spawner
			// and disposed, and any exception from Dispose is swallowed.
			if (World != null)
				base.Despawn();
			else
			{
				Spawner.DespawnEntity(this);
				IDisposable disposable = this;
				if (disposable != null)
				{
					try
					{
						disposable.Dispose();
					}
					catch
					{
					}
				}
			}
		}
		/// <summary>
		/// Returns a string that represents the item's name and unique identifier.
		/// </summary>
		/// <returns>A string representing the entity.</returns>
		public override string ToString()
		{
			return DisplayName + " (" + base.ToString() + ")";
		}
		/// <summary>
		/// Makes a deep copy of this item, optionally with a randomized seed. Note that after cloning, there will be no items in the owner's inventory,
		/// but the item cloning the base item WILL have a reference to it. This may not be the desired outcome, so you may want to remove the item from the
		/// owner's inventory.
		/// </summary>
		/// <param name="randomizeSeed">True to randomize the seed.</param>
		/// <param name="callOnFinishLoad">True to call OnFinishLoad after cloning. Defaults to true.</param>
		/// <returns>The deep-copy.</returns>
		public virtual IItem Clone(bool randomizeSeed, bool callOnFinishLoad = true)
		{
			// The clone is a save-then-spawn round trip. The copy gets a new ID from
			// Spawner.GetID, so it never shares the original's ID.
			XElement xml = Save();
			string name = xml.Attribute("type").Value;
			IItem item = (IItem)Spawner.SpawnEntityFromXml(xml, name, null, Spawner.GetID());
			if (randomizeSeed)
			{
				// For a new seed, the item's own level is preferred, then the player's level, then
				// the shared CloneSeedGenerator.
				Level level = World ?? (Engine.Player != null && Engine.Player.Mobile != null && Engine.Player.Mobile.World != null ? Engine.Player.Mobile.World : null);
				if (level != null && level.EntitySeedGenerator != null)
					item.Seed = level.EntitySeedGenerator.Next();
				else
					item.Seed = CloneSeedGenerator.Next();
			}
			// Skipping OnFinishLoad lets a caller adjust the copy first, as long as it calls
			// OnFinishLoad itself later.
			if (callOnFinishLoad)
				item.OnFinishLoad();
			return item;
		}
		/// <summary>
		/// Creates a new item of this kind, its bonuses rolled for the hazard.
		/// </summary>
		public virtual IItem CreateItem(Random random, int hazard, bool unidentified, bool cursed)
		{
			return Loot.GenerateItem(random, GetType(), hazard, unidentified, cursed);
		}
		/// <summary>
		/// Gets a deep copy of this object.
		/// </summary>
		object ICloneable.Clone()
		{
			return Clone(false, true);
		}

		/// <summary>
		/// Saves the item to a compound XElement.
		/// </summary>
		protected override void SaveToXml(XElement xml)
		{
			// The display position is saved only while the item is in a world.
			if (World != null)
				xml.Add(DisplayPosition.ToXml("displayPosition"));

			// Values equal to their defaults are left out. LoadFromXml uses the same defaults
			// (BaseRarity, 0 and false), so the two methods must change together.
			if (rarity != BaseRarity)
				xml.Add(rarity.ToXml("rarity"));

			if (hazard != 0)
				xml.Add(new XAttribute("hazard", hazard));

			if (boughtItem)
				xml.Add(new XAttribute("boughtItem", boughtItem));

			if (favorite)
				xml.Add(new XAttribute("favorite", favorite));

			if (returning)
				xml.Add(new XAttribute("returning", returning));

			base.SaveToXml(xml);
		}
		/// <summary>
		/// Loads the item from a compound XElement.
		/// </summary>
		protected override void LoadFromXml(XElement xml)
		{
			XElement el;

			el = xml.ElementByName("displayPosition");
			if (el != null)
				DisplayPosition = el.ToVector2(Vector2.Zero);

			el = xml.ElementByName("rarity");
			if (el != null)
				rarity = el.ToEnum<ItemRarity>(true);
			else
				rarity = BaseRarity;

			hazard = xml.AttributeToInt("hazard", 0);
			boughtItem = xml.AttributeToBool("boughtItem", false);
			favorite = xml.AttributeToBool("favorite", false);
			returning = xml.AttributeToBool("returning", false);

			base.LoadFromXml(xml);
		}

		/// <summary>
		/// Gets or sets the item's inventory sprite, if it uses different artwork for the main-game map and the inventory.
		/// </summary>
		public virtual ISprite InventorySprite
		{
			get { return inventorySprite; }
			set { inventorySprite = value; }
		}
		/// <summary>
		/// Gets the sprite used to render this item.
		/// </summary>
		public override ISprite Sprite
		{
			get
			{
				// The sprite is built lazily. It stays null, and is tried again on each access,
				// while GraphicsResource is empty.
				if (_sprite == null && !GraphicsResource.IsNullOrEmpty())
					_sprite = new ItemSprite(Resources.GetTexture(GraphicsResource));
				return _sprite;
			}
			set { _sprite = value; }
		}
		/// <summary>
		/// Gets the item labels.
		/// </summary>
		public ItemLabel Label { get { return label; } }
		/// <summary>
		/// Gets the sound played when this item is dropped.
		/// </summary>
		public Sound DropSound
		{
			get
			{
				// The sound is looked up on every access and not cached.
				if (!DropSoundResource.IsNullOrEmpty())
					return Resources.GetSound(DropSoundResource);
				else
					return null;
			}
		}

		[Unsaved]
		private ItemRarity rarity;
		/// <summary>
		/// Gets or sets the item's rarity category.
		/// </summary>
		public ItemRarity RarityCategory
		{
			get { return rarity; }
			set
			{
				rarity = value;
				// Changing the rarity rebuilds the glow so it matches the new category.
				ReloadGraphics();
			}
		}
		[Unsaved]
		private int hazard;
		/// <summary>
		/// Gets or sets the player's hazard level at the time the item was generated.
		/// </summary>
		public int Hazard
		{
			get { return hazard; }
			set { hazard = value; }
		}
		[Unsaved]
		private bool boughtItem;
		/// <summary>
		/// Gets or sets whether or not the item was bought.
		/// </summary>
		public bool BoughtItem
		{
			get { return boughtItem; }
			set { boughtItem = value; }
		}
		[Unsaved]
		private bool favorite;
		/// <summary>
		/// Gets or sets whether or not the item is marked as a favorite.
		/// </summary>
		public bool Favorite
		{
			get { return favorite; }
			set { favorite = value; }
		}
		/// <summary>
		/// Gets or sets whether or not to hide the item's label.
		/// </summary>
		public bool HideLabel { get; set; }

		[Unsaved]
		private bool returning;
		/// <summary>
		/// Gets or sets whether or not the item's just been returned by the ThrowAttack class.
		/// </summary>
		public bool Returning { get { return returning; } set { returning = value; } }

		[Unsaved]
		private static MersenneTwister _cloneSeedGenerator;
		/// <summary>
		/// Gets a random number generator that is NOT set.
		/// </summary>
		public static Random CloneSeedGenerator
		{
			get
			{
				// This generator is created lazily, unseeded, and shared by all clones that have
				// no level generator.
				if (_cloneSeedGenerator != null)
					return _cloneSeedGenerator;
				_cloneSeedGenerator = new MersenneTwister();
				return _cloneSeedGenerator;
			}
		}

		// Item static definitions.

		/// <summary>
		/// Drops the specified item, if possible.
		/// </summary>
		public static void DropItem(IItem item, bool animate = true, bool playDropSound = true, bool playItemSound = true, float dropDistanceScalar = 1)
		{
			Level level = item.World;
			// Dropping needs a level, because the neighbouring tiles decide the spread.
			if (level == null)
				throw new Exception("Could not drop item, World property was null.");

			// Get the bounds surrounding the item.
			float xMin = item.X + 0.5f + -Math.Min(dropDistanceScalar * 0.5f, level[item.X - 1, item.Y].IsWalkable ? 0.5f : 0.2f);
			// Each bound reaches from the tile centre toward one neighbour. It goes 0.5 if that
			// neighbour is walkable and 0.2 if not, capped at dropDistanceScalar * 0.5. At (3,4)
			// with scalar 1, a walkable left tile and a wall on the right, x ranges from 3.0 to
			// 3.7.
			float xMax = item.X + 0.5f + Math.Min(dropDistanceScalar * 0.5f, level[item.X + 1, item.Y].IsWalkable ? 0.5f : 0.2f);
			float yMin = item.Y + 0.5f + -Math.Min(dropDistanceScalar * 0.5f, level[item.X, item.Y - 1].IsWalkable ? 0.5f : 0.2f);
			float yMax = item.Y + 0.5f + Math.Min(dropDistanceScalar * 0.5f, level[item.X, item.Y + 1].IsWalkable ? 0.5f : 0.2f);

			// The item's own generator is used, so the drop spot follows the item's seed.
			Random rand = item.Random;

			item.DisplayPosition = new Vector2((float)rand.NextDouble() * (xMax - xMin) + xMin, (float)rand.NextDouble() * (yMax - yMin) + yMin);

			// The facing is a 50/50 draw, made after the two position draws.
			item.Direction = item.Random.NextDouble() < 0.5 ? Direction.Left : Direction.Right;

			if (animate)
			{
				// With animations on, both sound flags go to DropAnimation. Otherwise only the
				// item sound can play, and only when animate is true.
				if (Engine.OtherAnimations)
				{
					item.Animation = new DropAnimation(item, 1.5) { PlayDropSound = playDropSound, PlayItemSound = playItemSound };
					item.Animation.Start();
				}
				else if (playItemSound && item.DropSound != null)
					item.DropSound.Play();
			}
			// OnDropped is always called, whether or not the drop was animated.
			item.OnDropped();
		}
		/// <summary>
		/// Multiplies the item's cost by the specified scalar.
		/// </summary>
		/// <param name="item">The base item to multiply the cost of.</param>
		/// <param name="obfuscated">True if the item's unidentified and cursed-ness, if any, should be accounted for.</param>
		/// <param name="scalar">The value to multiply the cost by.</param>
		/// <returns>The product of the items cost and the scalar.</returns>
		public static int ScaleCost(IItem item, bool obfuscated, double scalar)
		{
			// A scalar of 1 skips rounding. A cost of 150 scaled by 0.5 gives 75.
			if (scalar != 1)
				return Calc.Round(item.CalculateCost(obfuscated) * scalar);
			return item.CalculateCost(obfuscated);
		}

		public override XElement ToAutoXml(XElement xml = null)
		{
			if (xml == null)
				xml = new XElement("Item");

			// Item adds no auto fields of its own, so the base class writes everything.
			base.ToAutoXml(xml);

			return xml;
		}
		public override void FromAutoXml(System.Xml.Linq.XElement xml)
		{
			// There are no cases yet, so every element is left for the base class to read.
			foreach (XElement el in xml.Elements())
			{
				string n = el.GetNameAttribute();
				if (!string.IsNullOrEmpty(n))
				{
					switch (n)
					{
						default:
							break;
					}
				}
			}

			base.FromAutoXml(xml);
		}
	}
}
