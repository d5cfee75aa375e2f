using System;
using System.Collections.Generic;

using Galsavel.Framework;
using Steamworks;

#if GALSAVEL_COMPATIBLE
namespace MidBoss.Steam
{
	/// <summary>
	/// A type used for the result for asynchronous inventory updates.
	/// </summary>
	public class InventoryResult
	{
		/// <summary>
		/// Initializes a new instance of the InventoryResult class.
		/// </summary>
		/// <param name="result">The Steamworks result handle.</param>
		public InventoryResult(SteamInventoryResult_t result)
		{
			this.result = result;
		}

		private SteamInventoryResult_t result;
		private List<ItemDetails> items;

		private bool succeeded;

		private Action<InventoryResult> readyHandlers;

		/// <summary>
		/// An event handler called when the inventory has arrived from Steam.
		/// </summary>
		public event Action<InventoryResult> OnReady
		{
			add
			{
				Action<InventoryResult> a = readyHandlers;
				Action<InventoryResult> b;
				do
				{
					b = a;
					Action<InventoryResult> c = (Action<InventoryResult>)Delegate.Combine(b, value);
					a = System.Threading.Interlocked.CompareExchange(ref readyHandlers, c, b);
				}
				while (a != b);
			}
			remove
			{
				Action<InventoryResult> a = readyHandlers;
				Action<InventoryResult> b;
				do
				{
					b = a;
					Action<InventoryResult> c = (Action<InventoryResult>)Delegate.Remove(b, value);
					a = System.Threading.Interlocked.CompareExchange(ref readyHandlers, c, b);
				}
				while (a != b);
			}
		}

		/// <summary>
		/// Gets the details of the items that were retrieved.
		/// </summary>
		/// <returns>Whether or not the items were retrieved successfully.</returns>
		public bool GetItems()
		{
			if (!Succeeded)
			{
				throw new InvalidOperationException(
					"GetItems was called on a Steam InventoryResult that had not yet succeeded.");
			}

			SteamItemDetails_t[] details = new SteamItemDetails_t[1024];
			uint count = (uint)details.Length;

			if (SteamInventory.GetResultItems(result, details, ref count))
			{
				items = new List<ItemDetails>();
				for (int i = 0; i < count; i++)
				{
					items.Add(new ItemDetails(details[i]));
				}

				var a = readyHandlers;
				if (a != null)
				{
					a(this);
				}

				return true;
			}
			return false;
		}

		/// <summary>
		/// Gets whether or not this result was successful.
		/// </summary>
		public bool Succeeded
		{
			get
			{
				if (succeeded)
				{
					return succeeded;
				}

				if (Status == EResult.k_EResultOK)
				{
					succeeded = true;
					return true;
				}
				return false;
			}
		}

		/// <summary>
		/// Gets the result status of this inventory result.
		/// </summary>
		public EResult Status
		{
			get
			{
				return SteamInventory.GetResultStatus(result);
			}
		}

		/// <summary>
		/// Gets a list of retrieved items.
		/// </summary>
		public List<ItemDetails> Items
		{
			get
			{
				return items;
			}
		}

		/// <summary>
		/// Gets whether or not this result has event handlers backing it.
		/// </summary>
		public bool HasEvents
		{
			get
			{
				return readyHandlers != null;
			}
		}
	}

	/// <summary>
	/// A type for an item in a user's inventory.
	/// </summary>
	public class ItemDetails
	{
		/// <summary>
		/// Initializes a new instance of the ItemDetails class.
		/// </summary>
		/// <param name="details">The details retrieved from Steam.</param>
		public ItemDetails(SteamItemDetails_t details)
		{
			this.details = details;
		}

		private SteamItemDetails_t details;

		/// <summary>
		/// Gets the item ID.
		/// </summary>
		public int ID
		{
			get
			{
				return details.m_iDefinition.m_SteamItemDef;
			}
		}

		/// <summary>
		/// Gets the item flags.
		/// </summary>
		public int Flags
		{
			get
			{
				return details.m_unFlags;
			}
		}

		/// <summary>
		/// Gets the item quantity.
		/// </summary>
		public int Quantity
		{
			get
			{
				return details.m_unQuantity;
			}
		}
	}
}
#endif
