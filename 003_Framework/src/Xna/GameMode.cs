using System;
using Galsavel.Framework.Xna.Input;
using Galsavel.Framework.Xna.GUI;
using System.Threading;
using Galsavel.Framework.IO;
using System.IO;
using Galsavel.Framework.Xml;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using System.Runtime.InteropServices;
using SDL2;

#if XNA5
namespace Galsavel.Framework.Xna
#else
namespace Galsavel.Framework.Xna
#endif
{
	public class GameMode
	{
		protected internal InputHandler inputHandler;

		protected GameManager manager;
		protected String screenshotName = "screenshot";
		protected bool screenshot = false;
		/// <summary> Current sprite batch. </summary>
		private SpriteBatch spriteBatch;
		protected bool screenshotPng = false;
		private ContentManagerEx customContent = null;

		protected String lastScreenshotPath = null;
		internal bool rebindKeys;

		public GameMode(GameManager manager)
		{
			this.manager = manager;
			spriteBatch = new SpriteBatch(manager.GraphicsDevice);

			inputHandler = new InputHandler(manager.DoubleClickTime);
		}

		public virtual void Start(TimeSpan totalGameTime)
		{
			inputHandler.Viewport = manager.Viewport;
		}

		public virtual void Stop()
		{
		}

		protected void Quit()
		{
			Manager.Quit();
		}

		public void RebindKeys()
		{
			this.rebindKeys = true;
		}

		public virtual void BindKeys()
		{
			InputHandler inputHandler = this.inputHandler;
			inputHandler.ClearBinds();
			foreach (Keys key in Manager.ScreenshotKeys)
			{
				inputHandler.Bind(key, 0, KeyboardEvent.TAP_DOWN, new InputCallback(this.TakeScreenshot), false, false, null);
			}
		}

		public virtual void LoadContent(TimeSpan totalGameTime)
		{
		}

		public virtual void UnloadContent()
		{
		}

		public virtual void Update(TimeSpan totalGameTime)
		{
		}

		public virtual void Draw(TimeSpan totalGameTime)
		{
			Viewport viewport = GraphicsDevice.Viewport;
			if (viewport.Bounds != Viewport.Bounds)
			{
				GraphicsDevice.SetViewport(Viewport);
			}
			if (screenshot)
			{
				Manager.GraphicsDevice.SetDefaultTarget(Manager.DefaultTarget);

				string screenshotName = this.screenshotName + " " + DateTime.Now.ToString("yyyyMMddHHmmssffff");
				if (screenshotPng)
					screenshotName += ".png";
				else
					screenshotName += ".jpg";

				IntPtr pixelData = Manager.ScreenshotTarget.ToBitmap();
				Thread thread = new Thread(new ParameterizedThreadStart(SaveTexture));
				thread.Start(new object[] { pixelData, screenshotName, screenshotPng });
				spriteBatch.Begin();
				spriteBatch.Draw(
					Manager.ScreenshotTarget,
					new Rectangle(
						0,
						0,
						GraphicsDevice.Viewport.Width,
						GraphicsDevice.Viewport.Height
						),
					Microsoft.Xna.Framework.Color.White
				);
				spriteBatch.End();
				screenshot = false;
				lastScreenshotPath = Path.Combine(Path.GetFullPath(screenshotName));
				OnScreenshotSaved(lastScreenshotPath);
			}
		}

		protected virtual void OnScreenshotSaved(string screenshot)
		{
		}

		public virtual void ResolutionChanged()
		{
			this.inputHandler.Viewport = this.manager.Viewport;
		}

		internal void TakeScreenshot(TimeSpan totalGameTime, InputCombination input, object info, Enum eventType)
		{
			TakeScreenshot();
		}

		public void TakeScreenshot()
		{
			this.screenshot = true;
			Manager.GraphicsDevice.SetDefaultTarget(Manager.ScreenshotTarget);
		}

		private unsafe void SaveTexture(object data)
		{
			object[] arr = (object[])data;
			string path = (string)arr[1];
			bool png = (bool)arr[2];
			string directory = Path.GetDirectoryName(path);
			if (!String.IsNullOrEmpty(directory))
				Directory.CreateDirectory(directory);
			IntPtr pixelData = (IntPtr)arr[0];
			if (png)
				SDL_image.IMG_SavePNG(pixelData, path);
			else
			{
				SDL.SDL_Surface surface = *((SDL.SDL_Surface*)pixelData);
				TinyJpeg.tje_encode_to_file(path, surface.w, surface.h, 4, surface.pixels);
			}
			SDL.SDL_FreeSurface(pixelData);
		}

		public GraphicsDevice GraphicsDevice
		{
			get { return this.manager.GraphicsDevice; }
		}

		public GUIManager GUI
		{
			get { return this.manager.GUI; }
		}

		public ContentManagerEx Content
		{
			get { return this.customContent ?? this.manager.Content; }
			set { this.customContent = value; }
		}

		public bool IsActive
		{
			get { return this.manager.IsActive; }
		}

		/// <summary>
		/// The manager running this. 
		/// </summary>
		public GameManager Manager
		{
			get { return this.manager; }
		}

		public bool IsFullscreen
		{
			get { return this.manager.IsFullscreen; }
		}

		public Viewport Viewport
		{
			get { return this.manager.Viewport; }
		}

		public bool PngScreenshots
		{
			get { return this.screenshotPng; }
			set { this.screenshotPng = value; }
		}
	}
}
