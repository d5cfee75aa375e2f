using Galsavel.Framework.Xml;
using Galsavel.Framework;
using Galsavel.Framework.Xna.Audio;
using Galsavel.Framework.Xna.GUI;
using Galsavel.Framework.Xna;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;
using System.Xml.Linq;
using MidBoss.Entities;
using MidBoss.GUI;
using System;
using TextureFontLib;

namespace MidBoss.Items
{
	/// <summary>
	/// Represents an item that can be consumed, possibly affecting the item.
	/// </summary>
	[Saved]
	public abstract class Consumable : Item
	{
		/// <summary>
		/// Gets the item type.
		/// </summary>
		public override ItemType ItemType
		{
			// Reporting Consumable is what sets this class apart from plain items such as
			// GoldenTicket, whose ItemType is None.
			get { return ItemType.Consumable; }
		}
		/// <summary>
		/// True to take a turn on use; otherwise false. Defaults to true;
		/// </summary>
		public virtual bool TakeTurnOnUse
		{
			get { return true; }
		}
		/// <summary>
		/// True if mobiles can use this item; otherwise false. Defaults to true;
		/// </summary>
		public virtual bool MobCanUse
		{
			get { return true; }
		}

		private bool stack;
		private int charges = 1;

		/// <summary>
		/// Constructs a new item with the specified ID.
		/// </summary>
		/// <param name="id">The item's ID. If null, a new one will be randomly generated.</param>
		public Consumable(long? id = null)
			: base(id)
		{
			
		}
		
		/// <summary>
		/// Called when the item is used.
		/// </summary>
		public override void OnUse(IMobile mobile, ItemUsedHandler onUsed)
		{
			FinishUse(onUsed);
		}
		/// <summary>
		/// Finishes the on-use process.
		/// </summary>
		public virtual void FinishUse(ItemUsedHandler onUsed, bool canceled = false)
		{
			// A canceled use spends no charge, plays no sound and records no stats, but onUsed is
			// still called below so the caller always hears back.
			if (!canceled)
			{
				// Nothing stops Charges going below zero. An item that starts at 0 ends at -1
				// after one use, and that still counts as used up below.
				Charges--;

				if (DropSound != null)
					DropSound.Play();

				if (Engine.Player != null && Engine.Player.Stats != null)
				{
					Engine.Player.Stats.IncrementConsumablesUsed(1);
					Engine.Player.Stats.IncrementConsumableTypesUsed(StatsCategory, 1);
				}
			}

			// The second argument is true once Charges is zero or less. The third argument is
			// false for a canceled use or when TakeTurnOnUse is false.
			if (onUsed != null)
				onUsed(this, Charges <= 0, !canceled && TakeTurnOnUse);
		}
		/// <summary>
		/// Returns true if the two items can be stacked together.
		/// Only call this when mobile inventories are not being enumerated.
		/// </summary>
		public virtual bool CanStackWith(IItem item)
		{
			// Stacking needs the exact same runtime type, so a subclass never stacks with its base
			// class. Charges and IsStack are not compared.
			return item != null && GetType() == item.GetType();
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

			// The use prompt appears only while charges remain and the caller has not asked to
			// hide charges.
			if (charges > 0 && !hideCharges)
			{
				if (!text.IsNullOrEmpty())
					text += Environment.NewLine;
				text += ControlCode.FromColor(Engine.Colors.ItemSlot) + "Double or right click to use" + ControlCode.FromColor();
			}
		}

		/// <summary>
		/// Gets or sets the number of uses this item can have before it breaks/is destroyed/disappears.
		/// </summary>
		public int Charges
		{
			get { return charges; }
			set { charges = value; }
		}
		/// <summary>
		/// Gets whether this item is a stack. If this is true, Charges defines the number of physical items in the stack.
		/// </summary>
		public virtual bool IsStack
		{
			get { return stack; }
			set { stack = value; }
		}

		/// <summary>
		/// Saves the item to a compound XElement.
		/// </summary>
		protected override void SaveToXml(XElement xml)
		{

			base.SaveToXml(xml);
		}
		/// <summary>
		/// Loads the item from a compound XElement.
		/// </summary>
		protected override void LoadFromXml(XElement xml)
		{

			base.LoadFromXml(xml);
		}

		public override XElement ToAutoXml(XElement xml = null)
		{
			if (xml == null)
				xml = new XElement("Consumable");

			if (charges != null)
				xml.Add(charges.ToXml("charges"));
			else
				xml.Add(new XElement("Null", new XAttribute("name", "charges")));

			if (stack != null)
				xml.Add(stack.ToXml("stack"));
			else
				xml.Add(new XElement("Null", new XAttribute("name", "stack")));

			// The base class adds its elements after this class's charges and stack elements.
			base.ToAutoXml(xml);

			return xml;
		}
		public override void FromAutoXml(System.Xml.Linq.XElement xml)
		{
			// Elements without a name attribute, or with an unknown name, are skipped. A "Null"
			// element resets the field to 0 or false.
			foreach (XElement el in xml.Elements())
			{
				string n = el.GetNameAttribute();
				if (!string.IsNullOrEmpty(n))
				{
					switch (n)
					{
						case "charges":
							if (el.Name.ToString().ToLowerInvariant() != "null")
								this.charges = XElementToIntegral.FromXml(0, el);
							else
								this.charges = default(int);
							break;
						case "stack":
							if (el.Name.ToString().ToLowerInvariant() != "null")
								this.stack = XElementToIntegral.FromXml(false, el);
							else
								this.stack = default(bool);
							break;
						default:
							break;
					}
				}
			}

			// The base class reads the same element list after this class has taken its own
			// fields.
			base.FromAutoXml(xml);
		}
	}
}
