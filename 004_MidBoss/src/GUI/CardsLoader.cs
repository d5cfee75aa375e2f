/*
 * Reads a list of card image files into CardInfo records as a resumable load. Start loads each
 * file's texture, reads the player name, date and flags from it, and appends a record to the
 * caller's list. Any file that throws along the way is skipped with no record, but it still counts
 * toward progress.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Galsavel.Framework;
using Galsavel.Framework.Xna;
using MidBoss.Graphics.DeathCard;
using Newtonsoft.Json;

namespace MidBoss.GUI
{
	public class CardInfo
	{
		public readonly SourceTexture Texture;
		public readonly string PlayerName;
		public readonly DateTime Date;
		public readonly string DateString;
		public readonly string File;
		public readonly bool GraveGoodsCharge;
		public readonly bool Victory;

		public CardInfo(string file, SourceTexture texture, string playerName, DateTime date, string dateString, bool graveGoodsCharge, bool victory)
		{
			this.File = file;
			this.Texture = texture;
			this.PlayerName = playerName;
			this.Date = date;
			this.DateString = dateString;
			this.GraveGoodsCharge = graveGoodsCharge;
			this.Victory = victory;
		}
	}

	public class CardsLoader : IResumable
	{
		private List<string> files;
		private List<CardInfo> outCards;

		public CardsLoader(List<string> files, List<CardInfo> outCards)
		{
			this.files = files;
			this.outCards = outCards;
			if (outCards == null)
				throw new ArgumentNullException("outCards");
		}

		public IEnumerable<int> Start()
		{
			var cur = 0;
			foreach (var file in files)
			{
				cur++;
				try
				{
					var texture = Card.LoadCardTexture(file);
					string playerName, dateString;
					DateTime dateTime;
					bool gggCharge, victory; Galsavel.Framework.Networking.VersionInfo version;
					string cause;
					// The cause and version values are read here but not kept in the record.
					DeathCardsWindow.GetNameDateTimeCauseVersionCharge("Unknown", texture, out playerName, out dateTime, out dateString, out cause, out victory, out version, out gggCharge);
					outCards.Add(new CardInfo(Path.GetFileName(file), texture, playerName, dateTime, dateString, gggCharge, victory));
				}
				catch { }
				// Integer percent done after each file: with 3 files it yields 33, then 66, then
				// 100. An empty list yields nothing.
				yield return (cur * 100) / files.Count;
			}
		}
	}
}
