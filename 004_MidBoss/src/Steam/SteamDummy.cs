using Steamworks;
using System;
using System.Collections.Generic;

#if GALSAVEL_COMPATIBLE
namespace MidBoss.Steam
{
	/// <summary>
	/// A type for events on the Steam overlay.
	/// </summary>
	public class OverlayEvent : SteamEvent
	{
		/// <summary>
		/// An event handler for when the Steam overlay event is raised.
		/// </summary>
		/// <param name="e">The event being handled.</param>
		public delegate void Handler(OverlayEvent e);

		/// <summary>
		/// Gets whether or not the overlay is active.
		/// </summary>
		public readonly bool Activated;

		/// <summary>
		/// Initializes a new instance of the OverlayEvent class.
		/// </summary>
		/// <param name="callback">The callback data from Steam.</param>
		public OverlayEvent(GameOverlayActivated_t callback) :
			this (callback.m_bActive != 0)
		{
		}

		/// <summary>
		/// Initializes a new instance of the OverlayEvent class.
		/// </summary>
		/// <param name="activated">Whether or not the overlay is active.</param>
		public OverlayEvent(bool activated)
		{
			Activated = activated;
		}
	}

	/// <summary>
	/// A dummy implementation of the Steam manager used when Steam is not
	/// detected and initialized first.
	/// </summary>
	public class SteamDummy : ISteamManager
	{
		/// <summary>
		/// Dummy inventory implementation.
		/// </summary>
		public class DummyInventory : ISteamInventory
		{
			public InventoryResult AddPromoItem(int id)
			{
				return null;
			}

			public InventoryResult TriggerItemDrop(int id)
			{
				return null;
			}

			public InventoryResult GetAllItems()
			{
				return null;
			}
		}

		/// <summary>
		/// Dummy stats and achievement implementation.
		/// </summary>
		public class DummyStats : ISteamStats
		{
			private AchievementProgressHandler progressHandlers;

			public event AchievementProgressHandler OnAchievementProgress
			{
				add
				{
					AchievementProgressHandler a = progressHandlers;
					AchievementProgressHandler b;
					do
					{
						b = a;
						AchievementProgressHandler c = (AchievementProgressHandler)
							Delegate.Combine(b, value);
						a = System.Threading.Interlocked.CompareExchange(ref progressHandlers, c, b);
					}
					while (a != b);
				}
				remove
				{
					AchievementProgressHandler a = progressHandlers;
					AchievementProgressHandler b;
					do
					{
						b = a;
						AchievementProgressHandler c = (AchievementProgressHandler)
							Delegate.Remove(b, value);
						a = System.Threading.Interlocked.CompareExchange(ref progressHandlers, c, b);
					}
					while (a != b);
				}
			}

			public void StoreStats()
			{
			}

			public Stat<int> AddIntStat(string name)
			{
				return new Stat<int>(name);
			}

			public Stat<float> AddFloatStat(string name)
			{
				return new Stat<float>(name);
			}

			public void AddAchievements(IEnumerable<Achievement> achievements)
			{
			}

			public void AddAchievement(Achievement achievement)
			{
			}

			public void Unlock(Achievement achievement)
			{
			}

			public void SetStat<T>(Stat<T> stat, T value) where T : struct
			{
				stat.Value = value;
			}
		}

		#region Event handling
		private OverlayEvent.Handler overlayHandlers;

		/// <summary>
		/// An event handler for when the Steam overlay event is raised.
		/// </summary>
		public event OverlayEvent.Handler OnOverlay
		{
			add
			{
				OverlayEvent.Handler a = overlayHandlers;
				OverlayEvent.Handler b;
				do
				{
					b = a;
					OverlayEvent.Handler c = (OverlayEvent.Handler)Delegate.Combine(b, value);
					a = System.Threading.Interlocked.CompareExchange(ref overlayHandlers, c, b);
				}
				while (a != b);
			}
			remove
			{
				OverlayEvent.Handler a = overlayHandlers;
				OverlayEvent.Handler b;
				do
				{
					b = a;
					OverlayEvent.Handler c = (OverlayEvent.Handler)Delegate.Remove(b, value);
					a = System.Threading.Interlocked.CompareExchange(ref overlayHandlers, c, b);
				}
				while (a != b);
			}
		}
		#endregion

		private DummyInventory inventory;
		private DummyStats stats;

		/// <summary>
		/// Initializes a new instance of the SteamDummy class.
		/// </summary>
		public SteamDummy()
		{
			inventory = new DummyInventory();
			stats = new DummyStats();
		}

		private bool initialized;

		/// <summary>
		/// Marks the dummy manager as initialized.
		/// </summary>
		public SteamInitResult Initialize()
		{
			initialized = true;
			return SteamInitResult.OK;
		}

		public void Shutdown()
		{
		}

		/// <summary>
		/// Does nothing, as there are no callbacks to invoke.
		/// </summary>
		public void RunCallbacks()
		{
		}

		public void Update()
		{
		}

		/// <summary>
		/// Gets the current Steam user's username.
		/// </summary>
		public string Username
		{
			get
			{
				return "N/A (Steam not enabled)";
			}
		}
		/// <summary>
		/// Gets whether or not the dummy manager has been initialized.
		/// </summary>
		public bool Initialized
		{
			get
			{
				return initialized;
			}
		}

		public ISteamInventory Inventory
		{
			get
			{
				return inventory;
			}
		}

		public ISteamStats Stats
		{
			get
			{
				return stats;
			}
		}
	}

	/// <summary>
	/// A wrapper class around the Steam inventory API.
	/// </summary>
	public class SteamInventoryWrapper : ISteamInventory
	{
		private SteamManager parent;
		private List<InventoryResult> pendingResults;

		/// <summary>
		/// Initializes a new instance of the SteamInventoryWrapper
		/// class.
		/// </summary>
		/// <param name="parent">The parent of this inventory.</param>
		public SteamInventoryWrapper(SteamManager parent)
		{
			this.parent = parent;
			pendingResults = new List<InventoryResult>();
		}

		/// <summary>
		/// Registers a promotional item for a user to receive.
		/// </summary>
		/// <param name="id">The promotional item ID.</param>
		public InventoryResult AddPromoItem(int id)
		{
			SteamInventoryResult_t result;

			if (Parent.Initialized &&
				SteamInventory.AddPromoItem(out result, (SteamItemDef_t)id))
			{
				if (result != SteamInventoryResult_t.Invalid)
				{
					var res = new InventoryResult(result);
					pendingResults.Add(res);
					return res;
				}
			}

			return null;
		}

		/// <summary>
		/// Prompts Steam to trigger an item drop.
		/// </summary>
		/// <param name="id">The ID of the item to drop.</param>
		/// <returns>An inventory result for the item drop request.</returns>
		public InventoryResult TriggerItemDrop(int id)
		{
			SteamInventoryResult_t result;

			if (Parent.Initialized &&
				SteamInventory.TriggerItemDrop(out result, (SteamItemDef_t)id))
			{
				if (result != SteamInventoryResult_t.Invalid)
				{
					var res = new InventoryResult(result);
					pendingResults.Add(res);
					return res;
				}
			}

			return null;
		}

		/// <summary>
		/// Retrieves the user's current inventory.
		/// </summary>
		/// <returns>An inventory result for the inventory request.</returns>
		public InventoryResult GetAllItems()
		{
			SteamInventoryResult_t result;

			if (Parent.Initialized && SteamInventory.GetAllItems(out result))
			{
				if (result != SteamInventoryResult_t.Invalid)
				{
					var res = new InventoryResult(result);
					pendingResults.Add(res);
					return res;
				}
			}

			return null;
		}

		/// <summary>
		/// Processes pending inventory results.
		/// </summary>
		public void ProcessInventoryResults()
		{
			if (Parent.Initialized)
			{
				for (int i = pendingResults.Count - 1; i >= 0; i--)
				{
					var res = pendingResults[i];

					if (!res.HasEvents)
					{
						// No one is listening for the event, so it can just
						// be discarded.
						pendingResults.RemoveAt(i);
					}
					else
					{
						switch (res.Status)
						{
							case EResult.k_EResultOK:
							case EResult.k_EResultPending:
								if (res.Succeeded)
								{
									res.GetItems();
									pendingResults.RemoveAt(i);
								}
								break;
							default:
								pendingResults.RemoveAt(i);
								break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Gets the parent manager of this inventory.
		/// </summary>
		public SteamManager Parent
		{
			get
			{
				return parent;
			}
		}
	}
}
#endif
