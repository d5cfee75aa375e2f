/*
 * Keeps one game save: a player, a cache of levels keyed by floor, and a header, all stored as XML
 * entries inside a zip file. StartSave copies the current zip to a uniquely named backup,
 * serializes every queued ISavable into a SavingFilesCollection and hands it to SaveToZip. Save
 * then polls that collection's Done flag. FinishSave loops Save until the write has finished. Load
 * tries the main file first and then backups in the backup save path, newest first; if a backup
 * was used, it is moved back into the main file's place. A static set of temporary file paths,
 * shared across instances, collects backups so that ClearTempFiles can delete them after a load or
 * a delete.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;
using Galsavel.Framework;
using Galsavel.Framework.IO;
using Galsavel.Framework.Xml;
using MidBoss.Entities;
using SDL2;
using MidBoss.PC;
using System.Diagnostics;
using System.IO.Compression;
using System.Runtime.ExceptionServices;
using System.Runtime.CompilerServices;
using System.Linq;

namespace MidBoss.Environments {
	public class SaveFile {
		private static string __tmpDirectory = "save_temp";
		public static string TmpDirectory {
			get => __tmpDirectory;
			set => __tmpDirectory = value;
		}

		/// <summary>
		/// Static, so once the Windows access-denied fallback in _StartSave turns it on, every
		/// later save from any instance uses the temp-file path.
		/// </summary>
		public static bool UseTempFolder = false;

		public bool DoNotSave { get; set; } = false;

		Player player;
		Dictionary<int, Level> levels;
		TimeSpan maxSaveTime;
		bool saving;
		volatile bool done;
		string filename;
		/// <summary>
		/// Items queued for the next StartSave; because this is a HashSet, queuing the same level
		/// twice stores it once.
		/// </summary>
		HashSet<ISavable> savingData;
		SavingFilesCollection savingFiles;
		SaveHeader header;

		public SaveFile(string filename, TimeSpan? maxSaveTime = null, bool newGamePlus = false) {
			if (maxSaveTime != null) {
				this.maxSaveTime = maxSaveTime.Value;
			} else {
				// With no value given, the limit defaults to one millisecond.
				this.maxSaveTime = TimeSpan.FromMilliseconds(1);
			}

			// A null name means "save.zip" in the save path, and for that case the branch below
			// also creates a fresh empty zip unless Engine.NoSave is set.
			this.filename = Path.Combine(Engine.GetSavePath(false), filename ?? "save.zip");
			player = new Player();
			levels = new Dictionary<int, Level>();
			savingData = new HashSet<ISavable>();
			header = new SaveHeader(player, newGamePlus);

			if (filename == null) {
				//Version of save file
				try {
					Assembly.GetExecutingAssembly().GetName().Version.ToStringInvariant();
				} catch {
				}
				if (!Engine.NoSave) {
					//Entirely new save file
					using (ZipStorer.Create(this.filename, "")) { }
				}
			}
		}

		public void Save() {
			if (this.DoNotSave) {
				return;
			}

			// Acts only while a save started by _StartSave is in flight and the collection reports
			// its work as finished.
			if (saving && !done && savingFiles.Done) {
				if (savingFiles.Exception != null) {
					//Exit save
					var e = savingFiles.Exception is RetryCountExceededException
						? savingFiles.Exception.InnerException
						: savingFiles.Exception;
					Log.WriteException(LogType.Error, e, false);
					if (!savingFiles.Trace.IsNullOrEmpty()) {
						Log.WriteLine("Stack trace:");
						Log.WriteLine(savingFiles.Trace);
					}
					done = true;

					if (savingFiles.Exception is RetryCountExceededException) {
						Log.WriteLine(LogType.Warning, "Error: save file retry count exceeded!");
						throw e;
					}
				} else {
					done = true;
				}
			}
			// Resetting here lets the next StartSave proceed, since _StartSave returns early while
			// saving is true and done is false.
			if (saving && done) {
				saving = false;
				savingData.Clear();
			}
		}

		//Floors are stored in cached memory (this.Levels) to save on file I/O. This function forces the game to save whatever floor you're on again.
		public void OverwriteCache(int floor) {
			// Throws KeyNotFoundException if that floor was never loaded into the cache.
			savingData.Add(levels[floor]);
		}

		//Performs CRITICAL high-performance operations before actually spawning a thread that performs low-performance backups.
		//High-performance operations are those that have to be perfectly done, such as moving files.
		//Low-performance operations are that that can go on the thread and process over time.
		public void StartSave() {
			if (Engine.Debug) {
				_StartSave();
				return;
			}
			try {
				_StartSave();
			} catch {
				DoNotSave = true; //So subsequent autosaves must manually reenable this, avoiding another crash for AV
				saving = false;
				done = true;
				throw;
			}

		}

		void _StartSave() {
			// Stats are written even when the save itself is skipped by the checks below.
			if (player.Stats.CountsTowardsGlobal && !Engine.NoStats) {
				Engine.SaveStats(false);
			}
			// A save request that arrives while another is still running is dropped rather than
			// queued.
			if (saving && !done) {
				return;
			}
			if (Engine.NoSave) {
				return;
			}

			string backupDir;
			string backupFilename;
			if (!UseTempFolder) {
				backupDir = Engine.GetSavePath(true);
				// For "save.zip", this produces "save" plus 32 hex digits plus "new.zip" in the
				// backup directory. That name matches the "save*.zip" pattern GetCandidates
				// searches.
				backupFilename = Path.Combine(backupDir, Path.GetFileNameWithoutExtension(filename) + Guid.NewGuid().ToStringInvariant().Replace("-", "") + "new" + Path.GetExtension(filename));
			} else {
				backupFilename = Engine.GetTempFileName(Engine.GetSavePath(true));
				backupDir = Path.GetDirectoryName(Path.GetFullPath(backupFilename));
			}
			saving = true;
			done = false;
			savingData.Add(header);
			savingData.Add(levels[player.Floor]);
			if (!Directory.Exists(backupDir)) {
				Directory.CreateDirectory(backupDir);
			}
			try {
				if (UseTempFolder) {
					//can't move memory-mapped files
					var bytes = File.ReadAllBytes(filename);
					using (var fs = File.OpenWrite(backupFilename)) {
						fs.Write(bytes, 0, bytes.Length);
					}
				} else {
					File.Copy(filename, backupFilename, true);
				}
			} catch (UnauthorizedAccessException) {
				// On platforms other than Windows the error propagates. On Windows it retries once
				// in temp-folder mode; the recursion ends there, because a second failure with
				// UseTempFolder already set rethrows.
				if (!SDL.SDL_GetPlatform().Equals("Windows")) {
					throw;
				}
				//didn't have access to save file
				if (UseTempFolder) {
					Log.WriteLine(LogType.Warning, "Could not write to temp save folder or temporary files. Temp file folder was " + Engine.GetSavePath(true));
					throw;
				}
				Log.WriteLine(LogType.Error, "AV may be messing with the save system! Switching to temp files folder");

				UseTempFolder = true;
				_StartSave();
				return;
			}

			savingFiles = new SavingFilesCollection();

			// Each item is serialized here on the calling thread and keyed by its save filename,
			// so two items with the same filename keep only the later one.
			foreach (var savedata in savingData) {
				if (savedata != null) {
					savingFiles[savedata.GetSaveFilename()] = savedata.Save();
				}
			}
			savingData.Clear();
			// The backup is registered as temporary, so it is deleted by the next ClearTempFiles
			// after a load or a delete.
			AddTemporaryFile(backupFilename);
			savingFiles.SaveToZip(backupFilename, filename);
		}

		//To prevent corruption of files, this function needs to be called, especially when exiting the game or going from one save or file to another.
		//In the main game loop, constantly call FinishSave() and constantly call Save() to allow a save file to be written.
		public void FinishSave() {
			// Blocks the caller, polling about every 17 ms. A RetryCountExceededException thrown
			// by Save propagates out of this loop.
			while (saving && !done) {
				Save();
				if (saving && !done) {
					Thread.Sleep(17);
				}
			}
		}

		public static List<string> GetCandidates(string filename) {
			// The requested file always comes first, so the list is never empty.
			List<string> candidates = new List<string>() { filename, };

			Dictionary<string, DateTime> fileaccess = new Dictionary<string, DateTime>();
			string dir = Engine.GetSavePath(true);
			if (Directory.Exists(dir)) {
				var temporaries = Directory.GetFiles(dir, Path.GetFileNameWithoutExtension(filename) + "*" + Path.GetExtension(filename));
				foreach (var file in temporaries) {
					fileaccess[file] = File.GetLastWriteTimeUtc(file);
				}
			}
			// Backups are ordered newest write time first. For "save.zip" the result is save.zip,
			// then the most recently written save*.zip in the backup directory, and so on.
			candidates.AddRange(fileaccess.OrderByDescending(f => f.Value).Select(f => f.Key));
			return candidates;
		}

		//Call this when the player has finished loading and entities are connected
		public void OnFinishLoad() {
			// Levels are notified before entities.
			foreach (var level in levels.Values) {
				level.OnFinishLoad();
			}
			foreach (var ent in EntityReferences.Entities.Values) {
				ent.OnFinishLoad();
			}
		}

		public void Load() {
			var candidates = GetCandidates(filename);
			Exception exception = null;
			bool loaded = false;
			string loadedfile = null;
			foreach (var candidate in candidates) {
				// In debug mode the first failure propagates immediately, and no backup is tried.
				if (Engine.Debug) {
					LoadSave(candidate);
					loadedfile = candidate;
					loaded = true;
					break;
				}
				try {
					LoadSave(candidate);
					loadedfile = candidate;
					loaded = true;
					break;
				} catch (Exception e) {
					// Only the first failure is kept; it is rethrown if no candidate loads.
					if (exception == null) {
						exception = e;
					}
					Log.WriteLine(LogType.Warning, "Error loading save file '" + candidate + "':");
					Log.WriteException(LogType.Warning, e, true);
				}
			}

			if (!loaded) {
				throw exception;
			}

			// Every file currently in the backup directory is marked temporary, so the
			// ClearTempFiles call at the end deletes them all.
			ScanTemporaryFiles();

			if (loadedfile != filename) {
				//Save corrupted
				int tries = 0;
				//Move corrupted save aside
				if (File.Exists(filename)) {
					var dir = Engine.GetSavePath(true);
					var backupfile = Path.Combine(dir, Path.GetFileNameWithoutExtension(filename) + Guid.NewGuid().ToStringInvariant().Replace("-", "") + "old" + Path.GetExtension(filename));
					// Up to 600 attempts about 16 ms apart, roughly ten seconds in total. The
					// moved-aside file is registered as temporary and removed at the end.
					while (tries < 10 * 60) {
						try {
							File.Move(filename, backupfile);
							AddTemporaryFile(backupfile);
						} catch {
							tries++;
							Thread.Sleep(16);
							continue;
						}
						break;
					}
					if (tries >= 10 * 60) {
						throw new SaveCorruptionException(
							"Save corruption detected in current save. Backup was loaded, but " + filename + " could not be moved and replaced with old save.");
					}
				}

				//try moving backup file to save file 
				try {
					File.Move(loadedfile, filename);
				} catch (Exception e) {
					tries = 0;
					// The retry allows up to 1200 attempts about 16 ms apart, roughly nineteen
					// seconds, before giving up with the first move's error as the reason.
					while (tries < 20 * 60) {
						try {
							File.Move(loadedfile, filename);
							break;
						} catch {
							tries++;
							Thread.Sleep(16);
						}
					}
					if (tries >= 20 * 60) {
						throw new SaveCorruptionException(
							"Save corruption detected in current save. Backup was loaded, but " + loadedfile + " could not be moved to " + filename + ". Reason: "
							+ e.Message, e);
					}
				}

			}

			ClearTempFiles();
		}

		XElement LoadFile(ZipStorer zip, List<ZipStorer.ZipFileEntry> dir, string file) {
			// GetEntry needs an exact name match and throws FileNotFoundException otherwise, which
			// makes Load skip to the next candidate.
			var entry = GetEntry(dir, file);
			using (MemoryStream ms = new MemoryStream()) {
				zip.ExtractFile(entry, ms);
				ms.Flush();
				// The stream is rewound so that XDocument reads from the start of the extracted
				// bytes.
				ms.Seek(0, SeekOrigin.Begin);
				return XDocument.Load(ms).Root;
			}
		}

		public ZipStorer.ZipFileEntry GetEntry(List<ZipStorer.ZipFileEntry> dir, string file) {
			foreach (var entry in dir) {
				if (file == entry.FilenameInZip) {
					return entry;
				}
			}
			throw new System.IO.FileNotFoundException("File '" + file + "' not found in zip file.");
		}
		void LoadSave(string saveFile) {
			using (ZipStorer zip = ZipStorer.Open(saveFile, System.IO.FileAccess.Read)) {
				var dir = zip.ReadCentralDir();

				// The header entry must be named after GetSaveFilename plus ".xml". Every entry
				// whose name starts with "floor" is then read as a level.
				header.Load(LoadFile(zip, dir, header.GetSaveFilename() + ".xml"));
				foreach (var fileentry in dir) {
					if (fileentry.FilenameInZip.StartsWith("floor")) {
						var root = LoadFile(zip, dir, fileentry.FilenameInZip);
						var index = root.AttributeToInt("index");
						Level level;
						// The stored index selects the subclass: 12 gives LichLevel, 14 gives
						// BossFloor, and anything else gives a plain Level. Each is built with -1
						// and keyed by the Floor value that Load sets.
						switch (index) {
							case 12:
								level = new LichLevel(-1);
								break;
							case 14:
								level = new BossFloor(-1);
								break;
							default:
								level = new Level(-1);
								break;
						}
						level.Load(root);
						levels[level.Floor] = level;
					}
				}
			}
			// Spawner receives this same dictionary, not a copy, so later changes to Levels are
			// visible there.
			Spawner.Levels = levels;
		}
		public void Delete() {
			FinishSave();
			// Up to 50 delete attempts, sleeping 100 ms after each failure.
			for (int i = 0; File.Exists(filename) && i < 50; i++) {
				if (File.Exists(filename)) {
					try {
						File.Delete(filename);
					} catch {
						Thread.Sleep(100);
					}
				}
			}
			ClearTempFiles();
		}

		private static HashSet<string> temporaryFiles = new HashSet<string>();
		private static object tmpFileLock = new object();
		public static void ScanTemporaryFiles() {
			// Any error here is swallowed, leaving the set as it was.
			try {
				var dir = Engine.GetSavePath(true);
				if (Directory.Exists(dir)) {
					foreach (var file in Directory.GetFiles(dir).ToList()) {
						temporaryFiles.Add(file);
					}
				}
			} catch {

			}
		}

		public static void AddTemporaryFile(string file) {
			lock (tmpFileLock) {
				temporaryFiles.Add(file);
			}

		}
		public static void ClearTempFiles() {
			try {
				lock (tmpFileLock) {
					foreach (var file in temporaryFiles.SafeEnumerate()) {
						try {
							// A file is removed from the set only when its delete succeeds, so
							// failed deletes are retried on the next call.
							File.Delete(file);
							temporaryFiles.Remove(file);
						} catch { }
					}
				}
			} catch (Exception e) {
				Log.WriteLine(LogType.Error, "ClearTempFiles failed: " + e.Message);
			}
		}

		public SaveHeader Header => header;
		public Player Player {
			get => player;
			set {
				player = value;
			}
		}

		public Dictionary<int, Level> Levels {
			get {
				return levels;
			}
		}
		public bool Saving {
			get {
				return saving;
			}
		}

	}
}
