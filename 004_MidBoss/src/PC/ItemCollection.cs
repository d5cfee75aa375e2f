using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Galsavel.Framework.Xml;
using MidBoss.Entities;
using MidBoss.Items;

namespace MidBoss.PC
{
	/// <summary>
	/// A fixed number of item slots, some empty (the inventory, the equipment, a merchant's wares).
	/// </summary>
	public class ItemCollection : IEnumerable<IItem>
	{
		protected IItem[] items;

		public ItemCollection(int capacity)
		{
			items = new IItem[capacity];
		}

		public IItem this[int index]
		{
			get { return items[index]; }
			set { items[index] = value; }
		}

		/// <summary>
		/// The number of slots.
		/// </summary>
		public int Length => items.Length;

		public bool Contains(IItem item)
		{
			return item != null && items.Contains(item);
		}

		/// <summary>
		/// The first slot holding the item, -1 when none does.
		/// </summary>
		public int IndexOf(IItem item)
		{
			return Array.IndexOf(items, item);
		}

		/// <summary>
		/// Whether an item of the type is held; with inherited, items of derived types count too.
		/// </summary>
		public bool ContainsType(Type type, bool inherited = false)
		{
			return items.Any(i => i != null && (inherited ? type.IsAssignableFrom(i.GetType()) : i.GetType() == type));
		}

		/// <summary>
		/// Empties every slot that holds the item; false when none did.
		/// </summary>
		public bool Remove(IItem item)
		{
			bool removed = false;
			for (int i = 0; i < items.Length; i++)
			{
				if (item != null && items[i] == item)
				{
					items[i] = null;
					removed = true;
				}
			}
			return removed;
		}

		/// <summary>
		/// Changes the number of slots, keeping the items that still fit.
		/// </summary>
		public void ChangeSize(int capacity)
		{
			Array.Resize(ref items, capacity);
		}

		/// <summary>
		/// Every slot in order, null for an empty one.
		/// </summary>
		public IEnumerator<IItem> GetEnumerator()
		{
			return ((IEnumerable<IItem>)items).GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		public XElement ToXml(string name = null)
		{
			var xml = new XElement("ItemCollection");
			XmlHelper.AddNameTo(xml, name);
			xml.Add(new XAttribute("capacity", items.Length));
			for (int i = 0; i < items.Length; i++)
			{
				if (items[i] == null)
					continue;
				var element = items[i].Save();
				element.Add(new XAttribute("slot", i));
				xml.Add(element);
			}
			return xml;
		}

		/// <summary>
		/// Replaces the items by the saved ones, growing to the saved number of slots if that is larger.
		/// </summary>
		public virtual ItemCollection FromXml(XElement xml)
		{
			int capacity = (int?)xml.Attribute("capacity") ?? items.Length;
			items = new IItem[Math.Max(capacity, items.Length)];
			foreach (var element in xml.Elements())
			{
				int slot = (int?)element.Attribute("slot") ?? -1;
				string type = (string)element.Attribute("type");
				long? id = (long?)element.Attribute("id");
				if (slot < 0 || slot >= items.Length || type == null || id == null)
					continue;
				items[slot] = Spawner.SpawnInventoryItemFromXml(element, type, id.Value);
			}
			return this;
		}
	}
}
