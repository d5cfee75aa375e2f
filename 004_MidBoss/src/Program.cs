#region Using Statements
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Diagnostics;
using System.Reflection;
using System.Security.Cryptography;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Globalization;

using Galsavel.Framework;
using Galsavel.Framework.IO;
using Galsavel.Framework.Networking;
using Galsavel.Framework.Threading;
using Lock = Galsavel.Framework.Threading.Lock;
using MidBoss.Environments;
using MidBoss.Graphics;
using MidBoss.Graphics.DeathCard;
using MidBoss.MBClassic;
using MidBoss.PC;
using MidBoss.Steam;
#endregion

namespace MidBoss
{
	public static class Program
	{
		private static Manager game;
		private static volatile Lock exceptionLock; // Avoid race condition in excessively fast crash
		private static volatile bool handledException;
		private static string unhandledMessage;
		private static string unhandledTrace;
	
		private class CrashGame : Microsoft.Xna.Framework.Game
		{
			private Microsoft.Xna.Framework.Graphics.SpriteFont font;
			private Microsoft.Xna.Framework.Graphics.SpriteBatch batch;
			private string message;
			
			public CrashGame(string exception)
			{
				message = "The game done crashed! A log has been saved to...\n\n"+Path.Combine(Engine.GetLogPath(), "crash.log")+"\n\nYou can report crashes in the following ways:\n"+
					"- Email support@studio.example and attach the crash.log file\n"+
					"- Attach your save.zip file if the crash happens on reload\n"+
					"- Join Discord via studio.example/discord and post\n  details and crash.log in the #bugreports channel\n"+
					"- Post the exception message shown below from crash.log at\n  steamcommunity.com/app/561740/discussions/0/\n\n\n"+exception;
				new Microsoft.Xna.Framework.GraphicsDeviceManager(this);
				Window.Title = "Hey, uh, Boss...";
			}

			protected override void LoadContent()
			{
				batch = new Microsoft.Xna.Framework.Graphics.SpriteBatch(GraphicsDevice);
				font = Content.Load<Microsoft.Xna.Framework.Graphics.SpriteFont>("Content/screenshotfont");
				base.LoadContent();
			}
			
			protected override void UnloadContent()
			{
				batch.Dispose();
				batch = null;
				font = null;
				base.UnloadContent();
			}
			
			protected override void Update(Microsoft.Xna.Framework.GameTime gameTime)
			{
				var keyboard = Microsoft.Xna.Framework.Input.Keyboard.GetState();
				if (keyboard.IsKeyDown(Microsoft.Xna.Framework.Input.Keys.Escape))
				{
					Exit();
				}
			
				var gamepad = Microsoft.Xna.Framework.Input.GamePad.GetState(Microsoft.Xna.Framework.PlayerIndex.One);
				if (gamepad.IsButtonDown(Microsoft.Xna.Framework.Input.Buttons.Start))
				{
					Exit();
				}
				
				base.Update(gameTime);
			}
			
			protected override void Draw(Microsoft.Xna.Framework.GameTime gameTime)
			{
				GraphicsDevice.Clear(Microsoft.Xna.Framework.Color.Black);
				batch.Begin();
				batch.DrawString(font, message, Microsoft.Xna.Framework.Vector2.Zero, Microsoft.Xna.Framework.Color.White);
				batch.End();
				base.Draw(gameTime);
			}
		}

		[STAThread]
		public static void Main(string[] args)
		{
			Console.WriteLine("Starting");
		
			// Prevent weirdness with certain languages' grammar
			System.Threading.Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;

			// Catch all unhandled exceptions in the game. We normally close resources once the game has closed,
			// but we need to close the log the moment the exception is thrown, because closing inside CrashGame
			// can deadlock if the log is still open.
			AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
			exceptionLock = new Lock();
		
			var argList = CommandLineArguments.Parse(null);
			foreach (string arg in argList)
			{
				if (arg.ToLowerInvariant() == "-userpath")
				{
					int index = argList.IndexOf(arg) + 1;
					if (index < argList.Count)
					{
						string path = argList[index];
						Engine.UserFileOverridePath = path;
						break;
					}
				}
			}
			
			// Migrate old user files when no override path is given
			if (Engine.UserFileOverridePath == null)
			{
				try
				{
					Engine.MigrateUserFiles();
				}
				catch
				{
					// Can't migrate -- this can happen with a permissions error
				}
			}
			
			string amdVsyncDisableFlagFile = Path.Combine(Engine.GetOptionsPath(), "amd_disable_vsync.txt");
			bool amdVsyncCrashFlag = DetectAMDVsyncCrash() || File.Exists(amdVsyncDisableFlagFile);
			
			Log.WriteLine("MidBoss run log");
			Log.WriteLine(DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture));
			
			// Dev runlog functions
			Dev.RegisterListener(Log.Logger);

			// AMD vsync crash
			if (amdVsyncCrashFlag)
			{
				// Create the flag file
				if (!File.Exists(amdVsyncDisableFlagFile))
				{
					Log.WriteLine("AMD vsync crash detected, creating "+amdVsyncDisableFlagFile);
					try
					{
						File.WriteAllText(amdVsyncDisableFlagFile, "This file is created because your GPU driver was naughty and said it supported adaptive vsync, but then crashed when we turned it on. As long as this file exists adaptive vsync will be disabled to prevent crashes.");
						Log.WriteLine("Succeeded");
					}
					catch
					{
						Log.WriteLine("Failed");
					}
				}
				
				Log.WriteLine("Disabling adaptive vsync (FNA_OPENGL_DISABLE_LATESWAPTEAR = 1)");
				Environment.SetEnvironmentVariable("FNA_OPENGL_DISABLE_LATESWAPTEAR", "1");
			}
			
			string version = "unknown";
			try
			{
				version = VersionInfo.FromFile(PathHelper.GetExecutableDirectory()+"version.txt").ToStringInvariant();
				if (version == VersionInfo.Zero.ToStringInvariant())
				{
					version = "unknown";
				}
			}
			catch {}
			
			string internalVersion = "unknown";
			try
			{
				internalVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToStringInvariant();
			}
			catch {}
			
			Log.WriteLine("Version "+version+" ("+internalVersion+" internal)");
			try
			{
				Log.WriteLine("Assembly location "+System.Reflection.Assembly.GetEntryAssembly().Location);
			}
			catch
			{
				Log.WriteLine(LogType.Error, "Could not determine entry assembly location.");
			}
			
			// Read command line arguments
			ReadArguments(args);
			
			// Steam connection
			var steam = new SteamDummy();
			MidBossSteam.AddStatsAndAchievements(steam);
			SteamInitResult res = steam.Initialize();
			switch (res)
			{
				case SteamInitResult.Failed:
					throw new Exception("Steam failed to initialize. Please see 'run.log' for additional details.");
				case SteamInitResult.RestartRequired:
					return;
			}
			
			Engine.Steam = steam;
			Log.WriteLine("Steam user: "+Engine.Steam.Username);
			
			if (Engine.SaveParallel)
			{
				Log.WriteLine("Save parallelization enabled");
			}
			else
			{
				Log.WriteLine("Save parallelization disabled");
			}
			
			if (Engine.NoSave)
			{
				Log.WriteLine("Saves disabled");
			}
			
			if (Engine.NoStats)
			{
				Log.WriteLine("Statistics saving disabled");
			}
			
			if (Engine.Debug || System.Diagnostics.Debugger.IsAttached)
			{
				Log.WriteLine("Running in debug mode (this is not advisable for end users!)");
				using (game = new Manager())
				{
					game.Run();
				}
			}
			else
			{
				try
				{
					using (game = new Manager())
					{
						game.Run();
					}
				}
				catch (Exception exception)
				{
					handledException = true;
					try
					{
						Log.WriteLine(exception.ToString());
						Log.Logger.Close();
						File.Copy(Log.FilePath, Path.Combine(Engine.GetLogPath(), "crash.log"), true); // Overwrite if possible
					}
					catch (Exception exception2)
					{
						// Copying the run log failed, write what we can instead
						try
						{
							using (var fs = new FileStream(Path.Combine(Engine.GetLogPath(), "crash.log"), FileMode.Create))
							{
								// Write the new crash log
								using (var sw = new StreamWriter(fs))
								{
									sw.WriteLine("IO error while trying to copy run.log:");
									sw.WriteLine(exception2.ToString());
									sw.WriteLine("");
									sw.WriteLine("Original exception follows:");
									sw.WriteLine(exception.ToString());
								}
							}
						}
						catch
						{
							// Can't do anything
							handledException = false;
							try
							{
								using (exceptionLock.Enter())
								{
									unhandledMessage = exception.Message;
									unhandledTrace = exception.StackTrace;
								}
							}
							catch {}
						}
					}
					
					// MonoGame deletes a disposed game's GL context in the next game's run loop, after SDL_Quit closed
					// the display it was made on (a segfault): drop it, the display took it along.
					((System.Collections.IList)typeof(Microsoft.Xna.Framework.Graphics.GraphicsDevice).GetField("_disposeContexts", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();

					// Print message to console and try to display a game
					using (var crash = new Program.CrashGame(exception.ToString()))
					{
						crash.Run();
					}
					
					throw exception;
				}
			}

			SavingFilesCollection.Stop();
			Engine.Steam.Shutdown();
			CardShare.ClearTemporaryFiles();
			Engine.SaveStats(true);
			Statistics.Stop();
			DatabaseInstance.Quitting = true;
		}
		
		/// <summary>
		/// Hands the command line switches (-debug, -nomusic, ...) to the Engine settings they turn on or off.
		/// </summary>
		public static void ReadArguments(string[] args)
		{
			foreach (string arg in args)
			{
				if (arg.ToLowerInvariant() == "-debug")
				{
					Engine.Debug = true;
				}
				else if (arg.ToLowerInvariant() == "-noupdate")
				{
					Engine.CheckVersion = false;
				}
				else if (arg.ToLowerInvariant() == "-nomusic")
				{
					Engine.MusicEnabled = false;
				}
				else if (arg.ToLowerInvariant() == "-allowcheats")
				{
					Engine.AllowCheatsGlobal = true;
				}
				else if (arg.ToLowerInvariant() == "-debugloot")
				{
					Engine.DebugLoot = true;
				}
				else if (arg.ToLowerInvariant() == "-nothreadsave")
				{
					Engine.SaveParallel = false;
				}
				else if (arg.ToLowerInvariant() == "-debugstatics")
				{
					Engine.DebugStatics = true;
				}
				else if (arg.ToLowerInvariant() == "-timecontrols")
				{
					Engine.TimeControlsEnabled = true;
				}
				else if (arg.ToLowerInvariant() == "-nosave")
				{
					Engine.NoSave = true;
				}
				else if (arg.ToLowerInvariant() == "-nostats")
				{
					Engine.NoStats = true;
				}
				else if (arg.ToLowerInvariant() == "-novsync")
				{
					Engine.NoVsync = true;
				}
				else if (arg.ToLowerInvariant() == "-lowlatency")
				{
					Engine.LowLatencyGC = true;
				}
			}
		}
		
		private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs args)
		{
			if (!handledException)
			{
				try
				{
					using (exceptionLock.Enter())
					{
						using (var fs = new FileStream(Path.Combine(Engine.GetLogPath(), "crash_unhandled.log"), FileMode.Create))
						{
							using (var sw = new StreamWriter(fs))
							{
								sw.WriteLine("An unhandled exception occurred in AppDomain:");
								var exception = ((Exception)args.ExceptionObject);
								if (!unhandledMessage.IsNullOrEmpty() && !unhandledTrace.IsNullOrEmpty())
								{
									// Message was copied before run.log closed
									sw.WriteLine("{0}: {1}"+Environment.NewLine+"{2}", exception.GetType().ToString(), unhandledMessage, unhandledTrace);
								}
								else
								{
									// Assuming we can still write
									sw.WriteLine(exception.ToString());
								}
							}
						}
					}
				}
				catch
				{
					// Can't do anything
				}
			}
		}

		/// <summary>
		/// Some AMD drivers crash when adaptive vsync is enabled. The crash happens at a fixed point, so a
		/// previous run log that ends on that point shows we need to work around it.
		/// </summary>
		private static bool DetectAMDVsyncCrash()
		{
			string runLogPath = Path.Combine(Engine.GetUserFilesDir(), "run.log");
			try
			{
				if (File.Exists(runLogPath))
				{
					// The last non-empty line of the previous run log tells whether it stopped at this point
					string[] lines = File.ReadAllLines(runLogPath);
					for (int i = lines.Length - 1; i >= 0; i--)
					{
						string line = lines[i];
						if (!line.Trim().IsNullOrEmpty())
						{
							if (line.Trim() == "Prepping conversation system")
							{
								return true;
							}
							else
							{
								break;
							}
						}
					}
				}
			}
			catch
			{
				// A read error is treated as no crash detected
			}
			return false;
		}
		
		private static bool ValidateCert(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
		{
			switch (sslPolicyErrors)
			{
				
				case SslPolicyErrors.None: // No errors
				{
					// All right
					return true;
				}
				case SslPolicyErrors.RemoteCertificateChainErrors:
				{
					// Only allow partial chains
					if (sslPolicyErrors == SslPolicyErrors.RemoteCertificateChainErrors)
					{
						foreach (X509ChainStatus status in chain.ChainStatus)
						{
							if (status.Status != X509ChainStatusFlags.PartialChain)
							{
								Console.WriteLine("CHAIN STATUS ERROR: " + status.StatusInformation);
								return false;
							}
						}
					}
					return true;
				}
				default:
				{
					Console.WriteLine("SSL POLICY ERROR: " + sslPolicyErrors.ToString());
					return false;
				}
			}
		}
	}
}
