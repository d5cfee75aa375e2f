/*
 * Wraps Steamworks.NET start-up, callback pumping and shutdown, and passes on Steam's overlay and
 * user-stats callbacks as its own events. Initialize runs its steps in order: restart-if-needed,
 * the Packsize and DllCheck tests, then SteamAPI.Init. After that it records the game ID and
 * registers four callbacks. From then on RunCallbacks must be called regularly so Steam dispatches
 * to the handlers here, which forward to subscribers such as the SteamStats built in the
 * constructor. The stats handlers drop callbacks whose game ID differs from this game's, and the
 * initialized flag gates pumping, the handlers and the stats work.
 */
using System;
using System.Collections.Generic;
using Galsavel.Framework.IO;

namespace MidBoss.Steam
{
	public class SteamManager : ISteamManager
	{
		const uint appID = 561740;
		
		/// <summary>
		/// Holds the Callback objects created in Initialize so they stay referenced for the
		/// manager's lifetime; nothing reads them back.
		/// </summary>
		List<object> callbacks = new List<object>();

		bool initialized;
		
		public event OverlayEvent.Handler OnOverlay;
		public event UserStatsReceivedEvent.Handler OnUserStatsReceived;
		public event UserStatsStoredEvent.Handler OnUserStatsStored;
		public event UserAchievementStoredEvent.Handler OnUserAchievementStored;

		SteamInventoryWrapper inventory;
		SteamStats stats;
		
		Steamworks.CGameID gameID;
		
		/// <summary>
		/// Both helpers receive this manager, and SteamStats subscribes to the stats events here,
		/// before Initialize, so it is already listening when the first callback can arrive.
		/// </summary>
		public SteamManager()
		{
			inventory = new SteamInventoryWrapper( this );
			stats = new SteamStats( this );
		}
		
		/// <summary>
		/// A repeated call after success returns OK without redoing anything. Each failure path
		/// logs and returns Failed while initialized stays false, so a later call starts over from
		/// the restart check.
		/// </summary>
		public SteamInitResult Initialize()
		{
			if ( initialized )
			{
				return SteamInitResult.OK;
			}
			
			try
			{
				// When this returns true, Steam is expected to relaunch the game through the
				// client, so the caller gets RestartRequired and nothing else is set up. A missing
				// native library first shows up on this call, which is why DllNotFoundException is
				// caught separately.
				if ( Steamworks.SteamAPI.RestartAppIfNecessary( new Steamworks.AppId_t( appID ) ) )
				{
					return SteamInitResult.RestartRequired;
				}
			}
			catch ( DllNotFoundException dnfE )
			{
				Log.WriteLine( LogType.Error, "Could not initialize Steam API: Could not load [lib]steam_api.dll/so/dylib. It's likely not in the correct location." );
				Log.WriteException( LogType.Error, dnfE, true );
			
				return SteamInitResult.Failed;
			}
			catch ( Exception e )
			{
				Log.WriteLine( LogType.Error, "Could not initialize Steam API: An exception occurred." );
				Log.WriteException( LogType.Error, e, true );
				
				return SteamInitResult.Failed;
			}
			
			// The two Steamworks.NET self-checks run before Init, so a mismatched wrapper or
			// native binary fails here rather than inside the Steam API.
			if ( !Steamworks.Packsize.Test() )
			{
				Log.WriteLine( LogType.Error, "Could not initialize Steam API: Packsize Test returned false, the wrong version of Steamworks.NET is being run in this platform." );
				return SteamInitResult.Failed;
			}

			if ( !Steamworks.DllCheck.Test() )
			{
				Log.WriteLine( LogType.Error, "Could not initialize Steam API: DllCheck Test returned false, One or more of the Steamworks binaries seems to be the wrong version." );
				return SteamInitResult.Failed;
			}
			
			try
			{
				if ( !Steamworks.SteamAPI.Init() )
				{
					Log.WriteLine( LogType.Error, "Could not initialize Steam API: SteamAPI.Init failed" );
					return SteamInitResult.Failed;
				}
			}
			catch ( DllNotFoundException dnfE )
			{
				Log.WriteLine( LogType.Error, "Could not initialize Steam API: Could not load [lib]steam_api.dll/so/dylib. It's likely not in the correct location." );
				Log.WriteException( LogType.Error, dnfE, true );
			
				return SteamInitResult.Failed;
			}
			catch ( Exception e )
			{
				Log.WriteLine( LogType.Error, "Could not initialize Steam API: An exception occurred." );
				Log.WriteException( LogType.Error, e, true );
				
				return SteamInitResult.Failed;
			}

			// Taken from Steam after Init rather than built from appID; the stats handlers compare
			// each incoming callback against it.
			gameID = new Steamworks.CGameID( Steamworks.SteamUtils.GetAppID() );
			
			callbacks.Add( Steamworks.Callback< Steamworks.GameOverlayActivated_t >.Create( HandleOverlay ) );
			callbacks.Add( Steamworks.Callback< Steamworks.UserStatsReceived_t >.Create( UserStatsReceived ) );
			callbacks.Add( Steamworks.Callback< Steamworks.UserStatsStored_t >.Create( UserStatsStored ) );
			callbacks.Add( Steamworks.Callback< Steamworks.UserAchievementStored_t >.Create( AchievementStored ) );
			
			initialized = true;
			
			return SteamInitResult.OK;
		}
		
		/// <summary>
		/// Does nothing until Initialize succeeds. Inventory results are processed right after
		/// Steam's dispatch, within the same call.
		/// </summary>
		public void RunCallbacks()
		{
			if ( initialized )
			{
				Steamworks.SteamAPI.RunCallbacks();
				inventory.ProcessInventoryResults();
			}
		}
		
		/// <summary>
		/// Not gated here; SteamStats.Update checks Initialized itself.
		/// </summary>
		public void Update()
		{
			stats.Update();
		}
		
		public void Shutdown()
		{
			if ( initialized )
			{
				try
				{
					Steamworks.SteamAPI.Shutdown();
				}
				catch ( Exception e )
				{
					Log.WriteLine( LogType.Warning, "An exception occurred while shutting down the Steam API." );
					Log.WriteException( LogType.Warning, e, true );
				}
			}
		}
		
		
		
		void HandleOverlay( Steamworks.GameOverlayActivated_t callback )
		{
			if ( OnOverlay != null )
			{
				OverlayEvent e = new OverlayEvent( callback );
				OnOverlay( e );
			}
		}
		
		void UserStatsReceived( Steamworks.UserStatsReceived_t callback )
		{
			if ( !initialized )
			{
				return;
			}
			
			// Callbacks for another game are dropped: any callback whose m_nGameID differs from
			// (ulong)gameID never reaches subscribers.
			if ( callback.m_nGameID != (ulong)gameID )
			{
				return;
			}
			
			if ( OnUserStatsReceived != null )
			{
				UserStatsReceivedEvent e = new UserStatsReceivedEvent( callback );
				OnUserStatsReceived( e );
			}
		}
		
		void UserStatsStored( Steamworks.UserStatsStored_t callback )
		{
			if ( !initialized )
			{
				return;
			}
			
			if ( callback.m_nGameID != (ulong)gameID )
			{
				return;
			}
			
			if ( OnUserStatsStored != null )
			{
				UserStatsStoredEvent e = new UserStatsStoredEvent( callback );
				OnUserStatsStored( e );
			}
		}
		
		void AchievementStored( Steamworks.UserAchievementStored_t callback )
		{
			if ( !initialized )
			{
				return;
			}
			
			if ( callback.m_nGameID != (ulong)gameID )
			{
				return;
			}
			
			if ( OnUserAchievementStored != null )
			{
				UserAchievementStoredEvent e = new UserAchievementStoredEvent( callback );
				OnUserAchievementStored( e );
			}
		}
		
		
		
		/// <summary>
		/// Asks Steam for the persona name on every access; nothing is cached.
		/// </summary>
		public string Username
		{
			get { return Steamworks.SteamFriends.GetPersonaName(); }
		}
		
		public ISteamInventory Inventory { get { return inventory; } }
		public ISteamStats Stats { get { return stats; } }
		
		public bool Initialized { get { return initialized; } }
		public uint AppID { get { return appID; } }
		public Steamworks.CGameID GameID { get { return gameID; } }
	}
}
