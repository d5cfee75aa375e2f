/*
 * Makes a consumable that carries one Ability and acts as that ability's owner, paying no mana or
 * stamina for it. Use runs in two phases. OnUse points the ability at the user, keeps the
 * completion callback and raises the static OnUseTome event. Later, Deactivate, unless canceled,
 * hands that kept callback to FinishUse. Drop, pickup and owner-change hooks keep the ability's
 * owner in step with whoever holds the tome. Saving writes the ability's internal name and owner
 * ID, and loading rebuilds the ability but waits until OnFinishLoad to look the owner up among
 * loaded entities.
 */
using System;
using System.Xml.Linq;

using Microsoft.Xna.Framework;

using Galsavel;
using Galsavel.Framework;
using Galsavel.Framework.IO;
using Galsavel.Framework.Xml;

using TextureFontLib;

using MidBoss.Combat;
using MidBoss.Entities;
using MidBoss.Entities.Abilities;
using MidBoss.Entities.StatusEffects;
using MidBoss.Events;
using MidBoss.GUI;

namespace MidBoss.Items.Tomes {
	[Spawnable("Tome")]
	public class Tome : Consumable, IAbilityOwner {
		/// <summary>
		/// Assign through the Ability property, not this field, when the item's name should follow
		/// the ability.
		/// </summary>
		private Ability ability;
		/// <summary>
		/// Kept from OnUse until Deactivate, because completion happens in a later call than the
		/// use request.
		/// </summary>
		private ItemUsedHandler onUsed;
		/// <summary>
		/// Owner ID read by LoadFromXml, resolved in OnFinishLoad and cleared there whether or not
		/// the lookup succeeds.
		/// </summary>
		private long? abilityOwnerID;
		private bool active;

		public override string DropSoundResource {
			get {
				return "sound_drop_scroll";
			}
		}

		public override string GraphicsResource {
			get {
				return "item_map_tome";
			}
		}

		public override ItemRarity BaseRarity {
			get {
				return ItemRarity.Uncommon;
			}
		}

		public override string InventoryGraphicsResource {
			get {
				return "item_inv_tome";
			}
		}

		public override bool TakeTurnOnUse {
			get {
				return false;
			}
		}

		public override string ToolTipInfo {
			get {
				return null;
			}
		}

		public override string StatsCategory {
			get {
				return "Tome";
			}
		}

		/// <summary>
		/// Virtual, so a subclass can return false and keep its tomes from stacking through the
		/// player's TomesStack flag in IsStack.
		/// </summary>
		public virtual bool StacksWithPocketLibrary {
			get {
				return true;
			}
		}

		public override ItemWeight Weight {
			get {
				return ItemWeight.Medium;
			}
		}

		public Tome(long? id = null) 
			: base(id) {
		}

		protected override void _SetToolTip(Galsavel.Framework.Xna.GUI.ToolTip toolTip, bool hideCharges, bool isComparedItem, IItem[] compareTo, ref string title, ref string text) {
			base._SetToolTip(toolTip, hideCharges, isComparedItem, compareTo, ref title, ref text);

			// The ability is re-pointed at the player's mobile, or null with no player, before its
			// tooltip text is asked for.
			Ability.Owner = (Engine.Player != null) ? Engine.Player.Mobile : null;
			if (!hideCharges) {
				// With charges shown, this assignment replaces the text produced by the base call.
				text = ControlCode.FromColor(Engine.Colors.Charges) + "Charges: " + Math.Max(0, Charges) + ControlCode.FromColor(null);
			}
			// A throwing ability tooltip is caught and its message is appended, so the tooltip
			// still shows.
			try {
				if (!text.IsNullOrEmpty()) {
					text += Environment.NewLine;
				}
				text += Ability.GetToolTipText(this);
			}
			catch (Exception e) {
				if (!text.IsNullOrEmpty()) {
					text += Environment.NewLine;
				}
				text += "Error retrieving tooltip: " + e.Message;
			}
		}
		
		/// <summary>
		/// Nothing is consumed here. The subscribers of OnUseTome drive the ability, and the kept
		/// callback only runs once Deactivate(false) is called.
		/// </summary>
		public override void OnUse(IMobile mobile, ItemUsedHandler onUsed) {
			Ability.Owner = mobile;
			this.onUsed = onUsed;
			if (OnUseTome != null) {
				OnUseTome(Ability, this);
			}
		}
		/// <summary>
		/// Static, so one handler serves every tome.
		/// </summary>
		public static UseAbilityEventHandler OnUseTome;

		/// <summary>
		/// Cost is Charges times (rarity category value + 1) times 5. For example, 3 charges with
		/// category value 1 gives 3 * 2 * 5 = 30, and 0 charges gives 0.
		/// </summary>
		public override int CalculateCost(bool obfuscated) {
			return Charges * ((int)RarityCategory + 1) * 5;
		}
		public override int CalculateNonCursedCost(bool obfuscated) {
			return CalculateCost(obfuscated);
		}

		#region IAbilityOwner Members

		/// <summary>
		/// The setter also renames the item to DisplayName + " of " + the ability's name, so a null
		/// value throws when its Name is read.
		/// </summary>
		public Ability Ability {
			get {
				return ability;
			}
			set {
				ability = value;
				CustomName = DisplayName + " of " + ability.Name;
			}
		}
		public string AbilityType {
			get {
				if (Ability == null) return null;
				return Ability.InternalName;
			}
		}
		/// <summary>
		/// Every cost query returns 0, so casting from a tome never spends the user's mana or
		/// stamina.
		/// </summary>
		public int GetStaminaCost(Ability ability) {
			return 0;
		}
		public int GetManaCost(Ability ability) {
			return 0;
		}
		public int GetExtraManaCost(Ability ability, Point targetPos) {
			return 0;
		}
		public int GetExtraManaCost(Ability ability, IAttackable target) {
			return 0;
		}
		public int GetExtraStaminaCost(Ability ability, Point targetPos) {
			return 0;
		}
		public int GetExtraStaminaCost(Ability ability, IAttackable target) {
			return 0;
		}
		public override void OnDropped() {
			base.OnDropped();
			if (ability != null) {
				ability.Owner = null;
			}
		}
		public override void OnPickedUp(IMobile mobile) {
			base.OnPickedUp(mobile);
			if (ability != null) {
				ability.Owner = mobile;
			}
		}
		public override void OnOwnerChanged(IMobile oldOwner, IMobile newOwner) {
			base.OnOwnerChanged(oldOwner, newOwner);
			if (ability != null) {
				ability.Owner = newOwner;
			}
		}
		/// <summary>
		/// Only another Tome whose Ability compares equal with == stacks, and any other item never
		/// does.
		/// </summary>
		public override bool CanStackWith(IItem item) {
			Tome tome = item as Tome;
			return (tome != null && tome.Ability == Ability);
		}
		public override bool IsStack {
			get {
				// Stacks when the base flag is set, or when the player has TomesStack and this
				// tome allows it.
				return base.IsStack || (Engine.Player != null && Engine.Player.TomesStack && StacksWithPocketLibrary);
			}
			set {
				base.IsStack = value;
			}
		}
		public void Activate() {
			active = true;
		}
		/// <summary>
		/// A canceled use only clears the active flag. Otherwise FinishUse gets the kept callback,
		/// and a tome left at zero or fewer charges is reported in the log.
		/// </summary>
		public void Deactivate(bool canceled) {
			active = false;
			if (!canceled) {
				FinishUse(onUsed, false);
				if (Charges <= 0) {
					GameLog.Write(Engine.Colors.DetrimentalLog, DisplayName + " used up.");
				}
			}
		}
		public bool Active {
			get {
				return active;
			}
		}
		bool IAbilityOwner.IsItem {
			get {
				return true;
			}
		}
		#endregion

		protected override void SaveToXml(XElement xml) {
			xml.Add(IntegralToXml.ToXml(AbilityType, "ability"));
			// The owner ID is written only for an owner with a nonzero ID, and load treats 0 as
			// "no owner".
			if (Ability.Owner != null && Ability.Owner.ID != 0) {
				xml.Add(IntegralToXml.ToXml(Ability.Owner.ID, "ownerID"));
			}
			base.SaveToXml(xml);
		}

		protected override void LoadFromXml(XElement xml) {
			string abilityType = XElementToIntegral.ToCulturedString(xml.ElementByName("ability"));
			if (!abilityType.IsNullOrEmpty()) {
				// Created with a null owner, since other entities may not be loaded yet.
				Ability = Ability.CreateAbility(abilityType, null);
			}
			long ownerID = XElementToIntegral.ToLong(xml.ElementByName("ownerID"), 0);
			if (ownerID != 0) {
				abilityOwnerID = ownerID;
			}
			base.LoadFromXml(xml);
		}

		public override void OnFinishLoad() {
			base.OnFinishLoad();
			if (abilityOwnerID.HasValue) {
				try {
					// The indexer lookup and the cast may fail, and the warning records whether
					// the ID was present.
					ability.Owner = EntityReferences.Entities[abilityOwnerID.Value] as IMobile;
				}
				catch (Exception e) {
					MidBoss.Log.WriteLine(LogType.Warning, "Error setting tome ability owner for tome " + DisplayName + " with ID " + abilityOwnerID.Value + ": " + (EntityReferences.Entities.ContainsKey(abilityOwnerID.Value) ? "EntityReferences did contain ID" : "EntityReferences did not contain ID") + " (message was " + e.Message + ")");
				}
				abilityOwnerID = null;
			}
		}
	}
}
