/*
 * Builds a shareable web page for a death card image and cleans up the files such pages leave
 * behind. TwitterShare turns the texture into a PNG data URI through ToBase64. It fills a local
 * HTML template with the caption, the image and file URIs for its stylesheet and script, writes
 * the page into the engine's share folder, and opens it with the system's default handler.
 * ClearTemporaryFiles later deletes those pages from the same folder, recognising them by a marker
 * meta tag rather than by their names.
 */
using System;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework.Graphics;
using System.IO;
using Galsavel.Framework;
using Galsavel.Framework.IO;
using System.Diagnostics;
using MidBoss.Steam;
using System.Collections.Generic;

namespace MidBoss.Graphics.DeathCard
{
	public static class CardShare
	{
		public static void ClearTemporaryFiles()
		{
			try
			{
				var entries = Directory.EnumerateFiles(Engine.GetSharePath()).ToList();

				foreach (var entry in entries)
				{
					// Each file has its own try, so a locked or unreadable file is logged and
					// skipped while the sweep goes on.
					try
					{
						if (Path.GetExtension(entry).ToLowerInvariant() == ".html")
						{
							if (File.ReadAllText(entry).Contains("<meta name=\"KG_GeneratedBy\" content=\"MidBoss\"/>"))
								File.Delete(entry);
						}
						else if (Path.GetExtension(entry) == "" && Path.GetFileName(entry).StartsWith("download"))
							File.Delete(entry);
					}
					catch (Exception ex)
					{
						Log.WriteLine(LogType.Debug, "Exception occurred while trying to clear temporary share file '" + entry + "'.");
						Log.WriteException(LogType.Debug, ex, true);
					}
				}
			}
			catch (Exception ex)
			{
				Log.WriteLine(LogType.Debug, "Exception occurred while trying to clear temporary share files.");
				Log.WriteException(LogType.Debug, ex, true);
			}
		}

		public static void TwitterShare(Texture2D texture, string deathReason, List<string> hashtags = null)
		{
			if (hashtags == null) hashtags = new List<string>();

			// The guard is needed because Substring(0, 1) throws on an empty string; "killed by a
			// slime" becomes "Killed by a slime".
			if (deathReason.Length > 0)
				deathReason = deathReason.Substring(0, 1).ToUpperInvariant() + deathReason.Substring(1);

			var url = "https://share.example/share/twitter/";
			var text = deathReason + " #LikeAMidBoss";
			// The fixed tag is always present, and Distinct makes each extra hashtag appear only
			// once.
			foreach (var ht in hashtags.Distinct())
				text += " " + ht;
			var image = ToBase64(texture, true, false);
			// A GUID with its dashes removed gives each page its own name, so repeated shares do
			// not overwrite each other.
			var outputPath = Path.Combine(Engine.GetSharePath(), "twitter" + Guid.NewGuid().ToStringInvariant().Replace("-", "") + ".html");
			var cssPath = GetAbsoluteFileUri(Path.Combine("share", "twitter.css"));
			var jsPath = GetAbsoluteFileUri(Path.Combine("share", "twitter.js"));
			var template = File.ReadAllText(Path.Combine("share", "twitter_template.html"));
			// The template is a String.Format pattern with slots {0} to {4} for URL, caption,
			// image, stylesheet and script, so any literal braces in it must be doubled.
			File.WriteAllText(outputPath, String.Format(template, url, text, image, cssPath, jsPath));

			Process.Start(outputPath);

			Engine.Steam.Stats.Unlock(MidBossSteam.Achievements[AchievementType.ACH_SHARE_CARD]);
		}

		public static string GetAbsoluteFileUri(string path)
		{
			return new Uri(Path.GetFullPath(path), UriKind.Absolute).AbsoluteUri;
		}

		public static string EncodeLongDataString(string data)
		{
			var sb = new StringBuilder(data.Length);
			var chunkSize = 16384;
			var chunkIndex = 0;
			// Escapes the string in slices of at most 16384 characters, so a 40000-character input
			// goes through as 16384, 16384 and 7232.
			while (chunkIndex < data.Length)
			{
				var length = Math.Min(data.Length - chunkIndex, chunkSize);
				sb.Append(Uri.EscapeDataString(data.Substring(chunkIndex, length)));
				chunkIndex += length;
			}
			return sb.ToString();
		}

		public static string ToBase64(Texture2D texture, bool prependHeader, bool isDataString)
		{
			byte[] imageBytes;
			using (var ms = new MemoryStream())
			{
				texture.SaveAsPng(ms, texture.Width, texture.Height);
				imageBytes = ms.ToArray();
			}
			var base64 = Convert.ToBase64String(imageBytes, Base64FormattingOptions.None);
			if (prependHeader)
				base64 = String.Format("data:image/png;base64,{0}", base64);
			if (isDataString)
				return EncodeLongDataString(base64);
			else
				return base64;
		}
	}
}
