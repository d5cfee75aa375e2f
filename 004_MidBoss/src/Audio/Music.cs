/*
 * Bgm holds up to two looping Ogg Vorbis streams for one track: an ambient layer (Inactive) and an
 * action layer (Active) that play together and are mixed by volume. MusicEngine loads the title,
 * merchant, cratefish and game-over streams plus the per-floor Bgm entries when it is constructed.
 * Callers set Floor and call Update repeatedly. Update picks the floor's Bgm, switches tracks when
 * the choice changes, starts Excite or Mellow fades when the excite flag flips, advances the fades
 * and reapplies volumes. The PlayXMusic methods stop everything and play one stream, and
 * PlayByName also sets Locked so Update only refreshes volumes until StopAll clears it. Most
 * MusicEngine methods return at once when Engine.MusicEnabled is false, because the streams are
 * never created in that case.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Galsavel.Framework;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.Audio;
using Microsoft.Xna.Framework.Audio;

namespace MidBoss.Audio
{
	public class Bgm : IDisposable
	{
		/// <summary>
		/// Gets or sets the user-friendly name of the track
		/// </summary>
		/// <value>The name.</value>
		public string Name { get; set; }
		
		public VorbisStream Active;
		public VorbisStream Inactive;
		
		/// <summary>
		/// The {0} placeholder takes the bare file name, so "03-00-01-ambient" becomes
		/// Content/music/03-00-01-ambient.ogg with the platform's separator.
		/// </summary>
		public readonly string BgmFormat = "Content" + Path.DirectorySeparatorChar + "music" + Path.DirectorySeparatorChar + "{0}.ogg";
		
		/// <summary>
		/// The inactive (ambient) name comes before the active (action) name, and AddTrack passes
		/// its arguments in that order. Either name may be null, which leaves that layer's stream
		/// null.
		/// </summary>
		public Bgm(string name, string inactive, string active, 
		           TimeSpan? loopPoint = null,
		           string pathFormat = null)
		{
			pathFormat = pathFormat ?? BgmFormat;
			
			Name = name;
			if (active != null)
				Active = new VorbisStream (string.Format (pathFormat, active));
			if (inactive != null)
				Inactive = new VorbisStream (string.Format (pathFormat, inactive));
			
			// With a loop point, both layers loop back to the same position; without one they are
			// only flagged as looping.
			if (loopPoint != null) {
				if (Active != null) {
					Active.IsLooped = true;
					Active.LoopPoint = loopPoint.Value;
				}
				if (Inactive != null) {
					Inactive.IsLooped = true;
					Inactive.LoopPoint = loopPoint.Value;
				}
			} else {
				if (Active != null) Active.IsLooped = true;
				if (Inactive != null) Inactive.IsLooped = true;
			}
		}
		
		public void Seek()
		{
		}
		
		public void Stop()
		{
			StopStreams (Name, Active, Inactive);
		}
		
		public void Play()
		{
			Log.WriteLine ("Music Engine: Playing track '" + Name + "'");
			// Both layers are prepared before either Play call, so the two Play calls run back to
			// back.
			if (Active != null)
				Active.Prepare();
			if (Inactive != null)
				Inactive.Prepare();
			if (Active != null)
				Active.Play ();
			if (Inactive != null)
				Inactive.Play ();
		}
		
		public void SetVolume(float inactive, float active)
		{
			if (Inactive != null)
				Inactive.Volume = inactive;
			if (Active != null)
				Active.Volume = active;
		}

		/// <summary>
		/// Null entries are skipped, so single-layer tracks and unloaded streams can be passed as
		/// they are.
		/// </summary>
		public static void StopStreams(string name, params VorbisStream[] streams)
		{
			foreach(var stream in streams) 
				if (stream != null)
					stream.Stop ();
		}
		
		public bool IsLooped {
			get {
				return Active.IsLooped;
			}
			set {
				Active.IsLooped = value;
				Inactive.IsLooped = value;
			}
		}

		bool disposed;

		public void Dispose ()
		{
			Dispose (true);
			GC.SuppressFinalize (this);
		}

		/// <summary>
		/// The disposed flag makes repeated calls no-ops; this matters because MusicEngine.tracks
		/// maps several floors to the same Bgm. Each stream's Dispose is wrapped separately so that
		/// an exception from one does not skip the other. The finalizer passes false and so leaves
		/// the streams alone.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (disposed)
				return;

			if (disposing)
			{
				// Free other state (managed objects).
				try
				{
					if (Active != null)
						Active.Dispose ();
				}
				catch
				{
				}

				try
				{
					if (Inactive != null)
						Inactive.Dispose ();
				}
				catch
				{
				}
			}
			disposed = true;
		}
		
		~Bgm()
		{
			Dispose(false);
		}
	}
	
	public class MusicEngine
	{
		/// <summary>
		/// Target layer levels. An excited track has active 1 and inactive 0, and a mellow track
		/// has inactive 0.8 and active 0.
		/// </summary>
		const float highVolume = 1f;
		const float lowVolume = 0.8f;

		VorbisStream merchant;
		VorbisStream cratefish;
		VorbisStream titleMusic;
		VorbisStream gameOver;
		Dictionary<int, Bgm> tracks;
		Random random;
		
		/// <summary>
		/// Null means no state has been applied yet, so the next Update always starts an Excite or
		/// Mellow fade, whatever the flag is.
		/// </summary>
		bool? Excited;
		Bgm currentBgm;
		
		/// <summary>
		/// Gets or sets the state of the music, true being fully active and false being fully ambient
		/// </summary>
		/// <value><c>true</c> if active; otherwise, <c>false</c>.</value>
		public bool? Active { get; set; }
		
		TimeSpan fadeTime = TimeSpan.FromSeconds (0.66);
		/// <summary>
		/// Per-layer levels from 0 to 1, multiplied into the final volumes by UpdateVolume.
		/// generalVolume is an overall fade factor applied to every stream.
		/// </summary>
		float activeVolume;
		float volume = 1.0f;
		/// <summary>
		/// A value of -1 means no floor is selected. Update then calls StopAll on each call until
		/// Floor is set again.
		/// </summary>
		int floor = -1;
		float inactiveVolume = lowVolume;
		float generalVolume = 1.0f;
		
		bool locked = false;
		
		public MusicEngine ()
		{
			if (!Engine.MusicEnabled) {
				Log.WriteLine("Music Engine: Disabled by request");
				return;
			}
			
			// MixVolume is part of every volume product; with master and music volume at 1, a full
			// layer plays at 0.5.
			Engine.MusicManager.MixVolume = 0.5f;
			
			Log.WriteLine ("Music Engine: Initializing");
			
			Log.WriteLine ("Music Engine: Loading intro track");
			
			titleMusic = new VorbisStream("Content" + Path.DirectorySeparatorChar + "music" + Path.DirectorySeparatorChar + "title.ogg");

			Log.WriteLine ("Music Engine: Loading merchant track");
			merchant = new VorbisStream ("Content" + Path.DirectorySeparatorChar + "music" + Path.DirectorySeparatorChar + "snorri.ogg");
			merchant.IsLooped = true;
			merchant.LoopPoint = TimeSpan.FromMinutes(1) + TimeSpan.FromSeconds(33.913);
			
			Log.WriteLine ("Music Engine: Loading cratefish track");
			cratefish = new VorbisStream ("Content" + Path.DirectorySeparatorChar + "music" + Path.DirectorySeparatorChar + "cratefish.ogg");
			cratefish.IsLooped = true;
			cratefish.LoopPoint = TimeSpan.FromSeconds(53.333);
			
			Log.WriteLine ("Music Engine: Loading game over track");
			gameOver = new VorbisStream ("Content" + Path.DirectorySeparatorChar + "music" + Path.DirectorySeparatorChar + "gameover.ogg");

			tracks = new Dictionary<int, Bgm> ();

			
			Log.WriteLine ("Music Engine: Loading floor tracks");
			// Spawn
			AddTrack (0, "bgm00-01", "03-00-01-ambient", "04-00-01-action", TimeSpan.FromMinutes (1) + TimeSpan.FromSeconds(47.52));
			AddTrack (2, "bgm02-03", "05-02-03-ambient", "06-02-03-action", TimeSpan.FromMinutes (1) + TimeSpan.FromSeconds (44.00));
			// Tower of Agony
			AddTrack (4, "bgm04-05", "07-04-05-ambient", "08-04-05-action", TimeSpan.FromMinutes (2) + TimeSpan.FromSeconds (2.222));
			AddTrack (6, "bgm06-08", "09-06-08-ambient", "10-06-08-action", TimeSpan.FromMinutes (1) + TimeSpan.FromSeconds (59.172));
			// Domain of the Wicked
			AddTrack (9, "bgm09-11", "11-09-11-ambient", "12-09-11-action", TimeSpan.FromMinutes (1) + TimeSpan.FromSeconds (32.571));
			
			// Ascent
			
			AddTrack (12, "bgm12", "lichlords", null, TimeSpan.FromMinutes (3) + TimeSpan.FromSeconds (25.5));
			AddTrack (14, "bgm14", "chimera", null, TimeSpan.FromMinutes (2) + TimeSpan.FromSeconds (8.0));
			
			Bgm last = null;
			// This fills the gaps so that each floor from 0 to 14 maps to the nearest lower track.
			// For example, 1 gets floor 0's Bgm, 7 and 8 get floor 6's, and 13 gets floor 12's.
			// tracks.Count is therefore 15, and several keys share one Bgm instance.
			for (int i = 0; i <= 14; i++) {
				if(tracks.ContainsKey(i)) {
					last = tracks[i];
				} else {
					tracks[i] = last;
				}
			}
			
			random = new Galsavel.Framework.Random.MersenneTwister();
			
			Log.WriteLine ("Music Engine: Initialized");
		}

		/// <summary>
		/// Unrecognised names still stop everything and lock the engine with nothing playing. Each
		/// Play method calls StopAll again, which clears locked, so Locked is set afterwards.
		/// </summary>
		public void PlayByName (string name)
		{
			if (!Engine.MusicEnabled) {return;}
			
			StopAll ();
			
			switch (name) {
				case "title":
					PlayTitleMusic ();
					break;
				case "merchant":
					PlayMerchantMusic ();
					break;
				case "cratefish":
					PlayCratefishMusic ();
					break;
				case "death":
				case "gameover":
					PlayDeathMusic ();
					break;
			}
			
			Locked = true;
		}
		
		public void Exit ()
		{
			if (!Engine.MusicEnabled) {return;}
			
			Bgm.StopStreams ("title", titleMusic);
			titleMusic.Dispose ();
			
			Bgm.StopStreams ("merchant", merchant);
			merchant.Dispose ();
			
			Bgm.StopStreams ("cratefish", cratefish);
			cratefish.Dispose ();

			Bgm.StopStreams ("gameover", gameOver);
			gameOver.Dispose ();			
			
			// Shared Bgm entries are visited once per floor key; Bgm's disposed flag keeps the
			// repeats from disposing twice.
			foreach (var pair in tracks) {
				pair.Value.Stop ();
				pair.Value.Dispose ();
			}
		}
		
		void AddTrack (int index, string name, string ambient, string action, TimeSpan? loopPoint = null)
		{
			Log.WriteLine ("Music Engine: Loading bgm tracks '" + ambient + "' and '" + action + "' for floor " + index);
			tracks [index] = new Bgm (name, ambient, action, loopPoint);
		}
		
		/// <summary>
		/// Besides stopping every stream, this resets the selection state. Floor returns to -1, so
		/// callers must set Floor again before Update will pick a track. Excited becomes null, so
		/// the next track gets a fresh Excite or Mellow. Any general fade is cancelled and
		/// generalVolume is reset to full.
		/// </summary>
		public void StopAll ()
		{
			if (!Engine.MusicEnabled) {return;}
			
			locked = false;
			
			Log.WriteLine ("Music Engine: Stopping all tracks");
			
			foreach(var pair in tracks) {
				Log.WriteLine ("Music Engine: Stopping tracks for floor " + pair.Key);
				pair.Value.Stop ();
			}
			
			Log.WriteLine  ("Music Engine: Stopping title music");
			Bgm.StopStreams ("title", titleMusic);

			Log.WriteLine  ("Music Engine: Stopping merchant music");
			Bgm.StopStreams ("merchant", merchant);
			
			Log.WriteLine  ("Music Engine: Stopping cratefish music");
			Bgm.StopStreams ("cratefish", cratefish);
			
			Log.WriteLine ("Music Engine: Stopping gameover music");
			Bgm.StopStreams ("gameover", gameOver);
			
			Excited = null;
			volume = lowVolume;
			floor = -1;
			
			generalVolumeFade = null;
			generalVolume = 1.0f;
			
			currentBgm = null;
			
			Log.WriteLine ("Music Engine: All tracks stopped");
		}
		
		public void PlayDeathMusic ()
		{
			if (!Engine.MusicEnabled) {return;}
			
			StopAll();

			Log.WriteLine ("Music Engine: Playing game over music");
			// One-shot tracks use the mix without a layer factor: master × music × mix × general.
			gameOver.Volume = Galsavel.Framework.Xna.Audio.SoundManager.MasterVolume * Engine.MusicManager.Volume * Engine.MusicManager.MixVolume * generalVolume;
			gameOver.Play();
		}
		
		public void PlayTitleMusic ()
		{
			if (!Engine.MusicEnabled) {return;}
			
			StopAll();

			Log.WriteLine ("Music Engine: Playing title music");
			titleMusic.Volume = Galsavel.Framework.Xna.Audio.SoundManager.MasterVolume * Engine.MusicManager.Volume * Engine.MusicManager.MixVolume * generalVolume;
			titleMusic.Play();
		}
		
		public void PlayMerchantMusic ()
		{
			if (!Engine.MusicEnabled) {return;}
			
			StopAll();
			
			Log.WriteLine ("Music Engine: Playing merchant music");
			
			merchant.Volume = Galsavel.Framework.Xna.Audio.SoundManager.MasterVolume * Engine.MusicManager.Volume * Engine.MusicManager.MixVolume * generalVolume;
			merchant.Play();
		}
		
		public void PlayCratefishMusic ()
		{
			if (!Engine.MusicEnabled) {return;}
			
			StopAll();
			
			Log.WriteLine ("Music Engine: Playing cratefish music");
			
			cratefish.Volume = Galsavel.Framework.Xna.Audio.SoundManager.MasterVolume * Engine.MusicManager.Volume * Engine.MusicManager.MixVolume * generalVolume;
			cratefish.Play();
		}
		
		public void Update (bool excite)
		{
			if (!Engine.MusicEnabled) {return;}
			
			// While locked, the floor logic is skipped, but volume changes such as general fades
			// still apply to whatever is playing.
			if (locked) {
				// This gets called more than I want it to might as well just do it here
				UpdateVolume ();
				return;
			}
			
			
			if (Active != null)
				excite = Active.Value;
			
			if (floor == -1) {
				StopAll ();
			} else if (floor >= 0) {
				// The modulo wraps floors past 14. With 15 entries, floor 15 uses floor 0's track
				// and floor 16 uses floor 1's, which is also the bgm00-01 track.
				var bgm = tracks [floor % tracks.Count];
				
				// On floor 12, the track stays silent until the cutscene flag is set. Once the
				// lich lords are dead, a track that is not already playing stays off. The current
				// track gets a 5-second FadeOut, and after generalVolume reaches 0 it is dropped
				// and generalVolume is restored to full for later tracks.
				if (floor == 12) {
					if (!Engine.Player.Flags.Contains (PC.GameFlags.LichLordCutsceneStarted)) {
						bgm = null;
					} else if (Engine.Player.Flags.Contains (PC.GameFlags.LichLordsDead)) {
						if (bgm != currentBgm) {
							bgm = null;
						} else if (generalVolumeFade == null) {
							FadeOut (TimeSpan.FromSeconds (5));
						} else {
							if (generalVolume == 0) {
								bgm = null;
								generalVolume = 1.0f;
							}
						}
					}
				} else if (floor == 13) {
					// Floor 13 maps to floor 12's track in the table but is forced silent here.
					bgm = null;
				}
				
				if (bgm != currentBgm) {
					if (currentBgm != null)
						currentBgm.Stop ();
					
					if (bgm != null) {
						// This presets the new track's layer levels; UpdateVolume then applies the
						// full mixed values before Play starts it.
						if (excite) {
							SetBgmVolume (bgm, 0.0f, 1.0f);
						} else {
							SetBgmVolume (bgm, lowVolume, 0.0f);
						}
					}
					
					volume = (excite ? highVolume : lowVolume);
					currentBgm = bgm;
					
					if (currentBgm != null) {
						UpdateVolume ();
						currentBgm.Play ();
					}
				}
				
				// Fades start only when the flag actually changes. Excite and Mellow create fades
				// only if a track is current, so a flip while silent just records the new state.
				if (Excited != (bool?)excite) {
					Excited = excite;
					if (Excited.Value) {
						Excite (true);
					} else {
						Mellow (true);
					}
				}
			}
			
			// Fades are sampled and then dropped once real time passes their end; GetVolume
			// clamps, so the last sample equals the end volume.
			if (inactiveVolumeFade != null) {
				inactiveVolume = inactiveVolumeFade.Value.GetVolume ();
				if (Timing.RealTime >= inactiveVolumeFade.Value.EndTime)
					inactiveVolumeFade = null;
			}
			
			if (activeVolumeFade != null) {
				activeVolume = activeVolumeFade.Value.GetVolume ();
				if (Timing.RealTime >= activeVolumeFade.Value.EndTime)
					activeVolumeFade = null;
			}
			
			UpdateVolume ();
		}
		
		/// <summary>
		/// Only two-layer tracks get separate layer levels. Tracks with a single stream, such as
		/// floors 12 and 14 whose action name is null, ignore the passed levels and play at master
		/// × music × mix × general. Excite and Mellow therefore do not change their volume.
		/// </summary>
		void SetBgmVolume (Bgm bgm, float inactive, float active)
		{
			if (bgm.Active != null && bgm.Inactive != null) {
				bgm.SetVolume(inactive, active);
			} else {
				float volume = Galsavel.Framework.Xna.Audio.SoundManager.MasterVolume * Engine.MusicManager.Volume * Engine.MusicManager.MixVolume * 1.0f * generalVolume;
				bgm.SetVolume (volume, volume);
			}
		}
		
		public void UpdateVolume ()
		{
			if (!Engine.MusicEnabled) {return;}
			
			if (generalVolumeFade != null) {
				generalVolume = generalVolumeFade.Value.GetVolume ();
				
				if (Timing.RealTime >= generalVolumeFade.Value.EndTime)
					generalVolumeFade = null;
			}
			
			titleMusic.Volume = Galsavel.Framework.Xna.Audio.SoundManager.MasterVolume * Engine.MusicManager.Volume * Engine.MusicManager.MixVolume * generalVolume;
			
			merchant.Volume = Galsavel.Framework.Xna.Audio.SoundManager.MasterVolume * Engine.MusicManager.Volume * Engine.MusicManager.MixVolume * generalVolume;
			cratefish.Volume = Galsavel.Framework.Xna.Audio.SoundManager.MasterVolume * Engine.MusicManager.Volume * Engine.MusicManager.MixVolume * generalVolume;

			gameOver.Volume = Galsavel.Framework.Xna.Audio.SoundManager.MasterVolume * Engine.MusicManager.Volume * Engine.MusicManager.MixVolume * generalVolume;
			
			if (currentBgm != null) {
				// Example: with master 1, music 1, mix 0.5, inactiveVolume 0.8 and general 1, the
				// ambient layer gets 0.4.
				SetBgmVolume (currentBgm, 
				              Galsavel.Framework.Xna.Audio.SoundManager.MasterVolume * Engine.MusicManager.Volume * Engine.MusicManager.MixVolume * inactiveVolume * generalVolume, 
				              Galsavel.Framework.Xna.Audio.SoundManager.MasterVolume * Engine.MusicManager.Volume * Engine.MusicManager.MixVolume * activeVolume * generalVolume);
			}
		}
		
		/// <summary>
		/// Restores full general volume at once and cancels any running fade out or fade in.
		/// </summary>
		public void Zoned ()
		{
			if (!Engine.MusicEnabled) {return;}
			generalVolume = 1.0f;
			generalVolumeFade = null;
		}
		
		VolumeFade? activeVolumeFade;
		VolumeFade? inactiveVolumeFade;
		VolumeFade? generalVolumeFade;
		
		/// <summary>
		/// Excite the music by making the active layer appear and the inactive layer disappear
		/// </summary>
		public void Excite (bool fade = true)
		{
			if (!Engine.MusicEnabled) {return;}
			
			if (fade) {
				if (currentBgm != null) {
					// The fade into action is asymmetric: the ambient layer takes 2 s to fall to
					// 0, while the action layer takes 1 s to rise to 1.
					inactiveVolumeFade = new VolumeFade (TimeSpan.FromSeconds (2), inactiveVolume, 0f);
					activeVolumeFade = new VolumeFade (TimeSpan.FromSeconds (1), activeVolume, 1f);
				}
				volume = highVolume;
			} else {
				inactiveVolumeFade = activeVolumeFade = null;
				inactiveVolume = 0.0f;
				activeVolume = 1.0f;
			}
		}
		
		/// <summary>
		/// Mellow the music by making the active layer disappear and the inactive layer appear
		/// </summary>
		public void Mellow (bool fade = true)
		{
			if (!Engine.MusicEnabled) {return;}
			
			if (fade) {
				if (currentBgm != null) {
					// The ambient layer returns in 0.66 s, while the action layer takes 2 s to
					// fade to 0.
					inactiveVolumeFade = new VolumeFade (TimeSpan.FromSeconds (0.66), inactiveVolume, lowVolume);
					activeVolumeFade = new VolumeFade (TimeSpan.FromSeconds (2), activeVolume, 0.0f);
				}
				volume = lowVolume;
			} else {
				inactiveVolumeFade = activeVolumeFade = null;
				inactiveVolume = lowVolume;
				activeVolume = 0.0f;
			}
		}
		
		public void FadeOut(TimeSpan duration)
		{
			if (!Engine.MusicEnabled) {return;}
			
			// A zero duration is applied immediately rather than through a VolumeFade, whose
			// GetVolume would divide by a zero span.
			if (duration == TimeSpan.Zero) {
				generalVolumeFade = null;
				generalVolume = 0f;
			} else {
				generalVolumeFade = new VolumeFade (duration, generalVolume, 0f);
			}
		}
		
		public void FadeIn(TimeSpan duration)
		{
			if (!Engine.MusicEnabled) {return;}
			
			if (duration == TimeSpan.Zero) {
				generalVolumeFade = null;
				generalVolume = 1f;
			} else {
				generalVolumeFade = new VolumeFade (duration, generalVolume, 1f);
			}
		}
		
		public int Floor {
			get {
				return floor;
			}
			set {
				floor = value;
			}
		}

		public bool Locked {
			get {
				return locked;
			}
			set {
				locked = value;
			}
		}
		
		struct VolumeFade
		{
			public TimeSpan StartTime;
			public TimeSpan EndTime;
			public float StartVolume;
			public float EndVolume;
			
			public VolumeFade(TimeSpan duration, float startVolume, float endVolume)
			{
				StartTime = Timing.RealTime;
				EndTime = StartTime + duration;
				StartVolume = startVolume;
				EndVolume = endVolume;
			}
			
			/// <summary>
			/// This interpolates linearly over real time. For example, a fade from 0.8 to 0 over 2
			/// s gives 0.6 after 0.5 s and stays at 0 after 2 s.
			/// </summary>
			public float GetVolume()
			{
				return (float)Calc.Lerp (StartVolume, EndVolume, (float)Calc.Clamp ((Timing.RealTime.TotalSeconds - StartTime.TotalSeconds) / (EndTime - StartTime).TotalSeconds, 0, 1));
			}
			
		}
	}
}
