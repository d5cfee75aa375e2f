/*
 * Keeps the game's registered achievements and int and float stats in step with Steam. Items are
 * registered through AddIntStat, AddFloatStat and AddAchievement. Update runs through
 * SteamManager.Update: it first requests the current stats, and once the received event marks them
 * valid, it tests each locked achievement's CheckUnlock and pushes pending stat values. The
 * requestedStats, statsValid and storeStats flags carry this progress across calls, while results
 * come back through the manager's events, which reload values into the registered objects or
 * report achievement progress.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Galsavel.Framework.IO;

namespace MidBoss.Steam
{
	public class SteamStats : ISteamStats
	{
		public event AchievementProgressHandler OnAchievementProgress;
		
		SteamManager parent;
		
		List< Achievement > achievements;
		List< Stat<int> > intStats;
		List< Stat<float> > floatStats;

		/// <summary>
		/// Set only by a successful received event; until then Update makes no unlock checks and no
		/// stores.
		/// </summary>
		bool statsValid = false;
		bool requestedStats = false;
		bool storeStats = false;
		
		public SteamStats( SteamManager parent )
		{
			this.parent = parent;
			
			achievements = new List<Achievement>();

			intStats = new List< Stat<int> >();
			floatStats = new List< Stat<float> >();
			
			Parent.OnUserStatsReceived += OnUserStatsReceived;
			Parent.OnUserStatsStored += OnUserStatsStored;
			Parent.OnUserAchievementStored += OnUserAchievementStored;
		}
		
		public void Update()
		{
			if ( !Parent.Initialized )
			{
				return;
			}
			
			if ( !requestedStats )
			{
				// Stays false whenever the request call returns false, so the request is retried
				// on the next Update.
				requestedStats = Steamworks.SteamUserStats.RequestCurrentStats();
			}
			
			if ( !statsValid )
			{
				return;	
			}

			foreach ( Achievement achievement in achievements )
			{
				// CheckUnlock is an optional predicate; an achievement without one unlocks only
				// through an explicit Unlock call.
				if ( !achievement.Unlocked && achievement.CheckUnlock != null && achievement.CheckUnlock( achievement ) )
				{
					Unlock( achievement );
				}
			}

			if ( storeStats )
			{
				foreach ( Stat<int> intStat in intStats )
				{
					Steamworks.SteamUserStats.SetStat( intStat.Name, intStat.Value );
				}

				foreach ( Stat<float> floatStat in floatStats )
				{
					Steamworks.SteamUserStats.SetStat( floatStat.Name, floatStat.Value );
				}
				
				// If StoreStats returns false the flag stays set, so every registered value is
				// sent again on the next Update.
				storeStats = !Steamworks.SteamUserStats.StoreStats();
			}
		}
		
		public void StoreStats()
		{
			storeStats = true;
		}
		
		public void SetStat<T>( Stat<T> stat, T value ) where T : struct
		{
			// Only stats created by AddIntStat or AddFloatStat pass; matching goes through the
			// Stat base type, so both lists are searched whatever T is. The new value reaches
			// Steam later, in Update, not here.
			if ( !intStats.Contains<Stat>( stat ) && !floatStats.Contains<Stat>( stat ) )
			{
				throw new Exception( "Unknown Steam stat '" + stat.Name + "'" );
			}
			
			stat.Value = value;
			storeStats = true;
		}
		
		void OnUserAchievementStored( UserAchievementStoredEvent e )
		{
			foreach ( Achievement achievement in achievements )
			{
				if ( achievement.IDString == e.AchievementName )
				{
					// True only on a locked-to-unlocked change, e.g. e.Unlocked true while
					// achievement.Unlocked is false; a repeated store of an already unlocked
					// achievement reports false.
					bool newAchievement = ( e.Unlocked && !achievement.Unlocked );
					achievement.Unlocked = e.Unlocked;

					if ( OnAchievementProgress != null )
					{
						OnAchievementProgress( achievement, e, newAchievement );
					}
					
					// Only the first achievement with a matching IDString is updated.
					break;
				}
			}
		}
		
		void OnUserStatsStored( UserStatsStoredEvent e )
		{
			if ( !e.Failed )
			{
				return;
			}

			// The reload works by passing a synthetic successful received event straight to
			// OnUserStatsReceived, which skips the manager's game ID check.
			if ( e.ValidationFailure )
			{
				Log.WriteLine( LogType.Warning, "StoreStats - some failed to validate" );

				// Fake up a callback here so that we re-load the values.
				Steamworks.UserStatsReceived_t callback = new Steamworks.UserStatsReceived_t();
				callback.m_eResult = Steamworks.EResult.k_EResultOK;
				callback.m_nGameID = (ulong)parent.GameID;

				OnUserStatsReceived( new UserStatsReceivedEvent( callback ) );
			}
			else
			{
				Log.WriteLine( LogType.Warning, "StoreStats - failed, " + e.Result );
			}
		}

		void OnUserStatsReceived( UserStatsReceivedEvent e )
		{
			if ( !e.Failed )
			{
				statsValid = true;
				
				// load achievements
				bool ret;
				foreach ( Achievement achievement in achievements )
				{
					// The out arguments write directly into the registered objects' fields. When
					// GetAchievement returns false, Name and Description keep whatever values they
					// had.
					ret = Steamworks.SteamUserStats.GetAchievement( achievement.IDString, out achievement.Unlocked );
					
					if ( ret )
					{
						achievement.Name = Steamworks.SteamUserStats.GetAchievementDisplayAttribute( achievement.IDString, "name" );
						achievement.Description = Steamworks.SteamUserStats.GetAchievementDisplayAttribute( achievement.IDString, "desc" );
					}
					else
					{
						Log.WriteLine( LogType.Warning, "SteamUserStats.GetAchievement failed for Achievement " + achievement.IDString + Environment.NewLine + "Is it registered in the Steam Partner site?" );
					}
				}
				
				// load stats
				foreach ( Stat<int> intStat in intStats )
				{
					Steamworks.SteamUserStats.GetStat( intStat.Name, out intStat.Value );
				}
				
				foreach ( Stat<float> floatStat in floatStats )
				{
					Steamworks.SteamUserStats.GetStat( floatStat.Name, out floatStat.Value );
				}
			}
			else
			{
				Log.WriteLine( LogType.Warning, "RequestStats - failed, " + e.Result );
			}
		}

		public Stat<int> AddIntStat( string name )
		{
			Stat<int> stat = new Stat<int>( name );
			
			intStats.Add( stat );
			return stat;
		}

		public Stat<float> AddFloatStat( string name )
		{
			Stat<float> stat = new Stat<float>( name );
			
			floatStats.Add( stat );
			return stat;
		}
		
		public void AddAchievements( IEnumerable< Achievement > achievements )
		{
			foreach ( Achievement achievement in achievements )
			{
				AddAchievement( achievement );
			}
		}
		
		public void AddAchievement( Achievement achievement )
		{
			achievements.Add( achievement );
		}
		
		/// <summary>
		/// Marks the achievement on Steam and flags a store; achievement.Unlocked changes only when
		/// the stored event reaches OnUserAchievementStored.
		/// </summary>
		public void Unlock( Achievement achievement )
		{
			Steamworks.SteamUserStats.SetAchievement( achievement.IDString );
			StoreStats();
		}
		
		public SteamManager Parent { get { return parent; } }
	}
}
