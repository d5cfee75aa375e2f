/*
 * Polls for a death-card image from two sources. One is an http or https URL containing ".png"
 * newly copied to the clipboard, which is downloaded on a background thread into the share path.
 * The other is a drag-and-drop file path. DetectCard is called repeatedly, and a finished download
 * is handed over through downloadedFile under downloadedFileLock; it takes precedence over a
 * dropped file. The chosen file must be at most 900000 bytes and start with a PNG header before
 * Card loads it and reads its encoded data. Any failure is logged and yields null.
 */
using System;
using System.Threading;
using System.IO;
using System.Globalization;
using System.Linq;
using System.Net;
using Galsavel.Framework;
using Galsavel.Framework.Imaging;
using Galsavel.Framework.Xna;
using MidBoss.Graphics.DeathCard;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SDL2;

namespace MidBoss
{
	public static class CardDetection
	{
		class WebDownload : WebClient
		{
			public int Timeout {get;set;}
			
			public WebDownload(int timeout)
			{
				Timeout = timeout;
			}
			
			/// <summary>
			/// This applies the configured timeout, in milliseconds, to every request WebClient
			/// creates.
			/// </summary>
			protected override WebRequest GetWebRequest (Uri address)
			{
				var response = base.GetWebRequest (address);
				if (response != null)
					response.Timeout = Timeout;
				return response;
			}
		}
		
		static string lastClipboardText;
		static object downloadedFileLock = new object ();
		static bool downloadingFile;
		static string downloadedFile;
		public static bool TryDetectUrl = true;
		
		static void DownloadFile (object data)
		{
			downloadingFile = true;
			TryDownloadFile (data);
			downloadingFile = false;
		}
		
		static void TryDownloadFile (object data)
		{
			try {
				var args = (Tuple<string,string>) data;
				var url = args.Item1;
				var path = args.Item2;
				
				var request = WebRequest.Create (url);
				request.Timeout = 10000;
				// A HEAD request checks the size first. A missing or unparsable Content-Length, or
				// one over 900000 bytes, ends the attempt before anything is downloaded.
				request.Method = "HEAD";
				using (var response = request.GetResponse ()) {
					int contentLength;
					if (int.TryParse (response.Headers.Get ("Content-Length"), out contentLength)) {
						if (contentLength > 900000)
							return;
					} else
						return;
				}
				
				using (var webClient = new WebDownload(10000)) {
					webClient.DownloadFile (url, path);
				}
				
				// Publishing the path only after DownloadFile returns means DetectCard never sees
				// a partly written file.
				lock (downloadedFileLock) {
					downloadedFile = path;
				}
			} catch (Exception ex) {
				Log.WriteLine ("Exception while downloading file from url: " + ex.Message);
			}
		}
		
		/// <summary>
		/// Detects a card by first inspecting the clipboard for a url then
		/// inspecting the given file
		/// </summary>
		/// <returns>The card.</returns>
		/// <param name="graphicsDevice">Graphics device.</param>
		/// <param name="dragDropFile">Drag drop file.</param>
		public static SourceTexture DetectCard (GraphicsDevice graphicsDevice, string dragDropFile)
		{
			string path = null;
			
			// Download from url if it exists
			if (TryDetectUrl) {
				string clipText = SDL.SDL_GetClipboardText();
				// Only clipboard text that has changed since the last call is examined, so the
				// same URL is not downloaded on every poll.
				if (clipText != lastClipboardText) {
					lastClipboardText = clipText;

					// Only the first 32 characters are trimmed and lowercased, which is enough to
					// test for the scheme.
					string lower = (clipText == null) ? null : clipText.Substring(0, Math.Min(clipText.Length, 32)).Trim().ToLowerInvariant();

					if (lower != null && (lower.StartsWith("http://") || lower.StartsWith("https://")))
					{
						string url = clipText.Trim();
						
						if (CultureInfo.InvariantCulture.CompareInfo.IndexOf(url, ".png", CompareOptions.IgnoreCase) >= 0)
						{
							// A new download thread starts only when none is running. A URL copied
							// during a download is remembered as seen and is not retried.
							if (!downloadingFile) {
								// A GUID with its dashes removed gives each download a distinct
								// file name in the share path.
								string path2 = Path.Combine (Engine.GetSharePath (), "download" + Guid.NewGuid().ToString ().Replace ("-", ""));
								Thread thread = new Thread(DownloadFile);
								thread.Start(new Tuple<string,string>(url, path2));
							}
						}
					}
				}
			}

			if (dragDropFile != null) {
				Log.WriteLine ("Drag and drop file detected: " + dragDropFile);
				path = dragDropFile;
				dragDropFile = null;
			}
			
			string urlFile = null;
			lock (downloadedFileLock) {
				if (downloadedFile != null) {
					urlFile = string.Copy (downloadedFile);
					downloadedFile = null;
				}
			}

			// Url detection will override drag and drop detection
			if (urlFile != null) {
				Log.WriteLine ("Url file detected: " + urlFile);
				path = urlFile;
			}
			
			if (path == null) {
				// No card yet!
				return null;
			}

			// Validate path
			try {
				// The same 900000-byte limit is checked here, because drag-and-drop files never
				// went through the HEAD check.
				if (new FileInfo (path).Length > 900000) {
					Log.WriteLine("Detected file too large");
					return null;
				}
				if (!ImageHelper.HasPngHeader(path)) {
					Log.WriteLine("Detected file is not a PNG file");
					return null;
				}
			} catch (Exception ex) {
				Log.WriteLine ("Error while detecting file size or PNG header presence: " + ex.Message);
				return null;
			}
			
			// Load the texture
			SourceTexture texture = null;
			try {
				texture = Card.LoadCardTexture (path);
				MidBoss.Graphics.DeathCard.Card.ReadEncodedData (texture);
			}
			catch (Exception ex) {
				Log.WriteLine ("Error while loading texture or reading encoded data: " + ex.Message);
				// Unload the texture if we just made it
				if (texture != null) {
					try {
						texture.Dispose();
					} catch { }
				}
				return null;
			}
			
			// Mutate clipboard a little bit so invalid text won't be re-detected as card
			if (urlFile != null) {
				// Clearing the clipboard after a URL card loads means the next copy of the same
				// URL counts as a change again.
				SDL.SDL_SetClipboardText(string.Empty);
			}
			
			return texture;
		}
	}
}
