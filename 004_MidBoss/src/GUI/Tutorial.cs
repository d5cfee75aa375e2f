using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Galsavel.Framework;
using Galsavel.Framework.IO;
using Galsavel.Framework.Xml;
using Galsavel.Framework.Xna.GUI;
using MidBoss.Convo;
using MidBoss.PC;

namespace MidBoss.GUI
{
	/// <summary>
	/// Mid's tutorial: one instance of every <see cref="TutorialMessage"/>, the facts about the
	/// current game their conditions read, and which messages the player has seen, kept in
	/// tutorial.xml between runs.
	/// </summary>
	public static class Tutorial
	{
		public const string FileName = "tutorial.xml";

		private static readonly Dictionary<Type, TutorialMessage> messages = new Dictionary<Type, TutorialMessage>();

		public static GUIManager GUI { get; set; }

		/// <summary>Whether tutorial messages and hints are shown (the "Tutorial messages" option).</summary>
		public static bool Enabled { get; set; } = true;

		/// <summary>The player of the current game.</summary>
		public static Player Player { get; set; }

		public static IEnumerable<TutorialMessage> Messages
		{
			get { return messages.Values; }
		}

		/// <summary>How many forms the player knows.</summary>
		public static int KnownForms
		{
			get { return Player == null ? 0 : Player.Forms.Count(); }
		}

		#region Facts about the current game

		public static bool Moved { get; set; }
		public static bool CastPossession { get; set; }
		public static bool Possessed { get; set; }
		public static bool Detected { get; set; }
		public static bool ZombieVisible { get; set; }
		public static bool MobsVisible { get; set; }
		public static bool LearnedForm { get; set; }
		public static bool LearnedAbility { get; set; }
		public static bool LearnedInnateAbility { get; set; }
		public static bool MasteredForm { get; set; }
		public static bool LeveledUp { get; set; }
		public static bool DamageTypes { get; set; }
		public static bool OpenedFormsWindow { get; set; }
		public static bool SoulFatigue { get; set; }
		public static bool SoulFatigueReminder { get; set; }
		public static bool LootDropped { get; set; }
		public static bool RareLoot { get; set; }
		public static bool FirstDropRareLoot { get; set; }
		public static bool ReachedSecondFloor { get; set; }
		public static bool OnDeathCardScreen { get; set; }
		public static int ReminderCount { get; set; }

		/// <summary>
		/// Forgets the facts about the previous game (a new game starts).
		/// </summary>
		public static void Reset()
		{
			Moved = CastPossession = Possessed = Detected = ZombieVisible = MobsVisible = false;
			LearnedForm = LearnedAbility = LearnedInnateAbility = MasteredForm = LeveledUp = false;
			DamageTypes = OpenedFormsWindow = SoulFatigue = SoulFatigueReminder = false;
			LootDropped = RareLoot = FirstDropRareLoot = ReachedSecondFloor = OnDeathCardScreen = false;
			ReminderCount = 0;
			Player = null;
		}

		#endregion

		#region Messages

		/// <summary>
		/// Creates one of each tutorial message and reads which were seen from tutorial.xml.
		/// </summary>
		public static void AddMessages()
		{
			messages.Clear();
			foreach (var type in typeof(TutorialMessage).Assembly.GetTypes())
			{
				if (typeof(TutorialMessage).IsAssignableFrom(type) && !type.IsAbstract && type.GetConstructor(Type.EmptyTypes) != null)
				{
					messages[type] = (TutorialMessage)Activator.CreateInstance(type);
				}
			}
			LoadFromXml();
		}

		public static T GetMessage<T>() where T : TutorialMessage
		{
			return (T)messages[typeof(T)];
		}

		/// <summary>
		/// Has Mid tell a message now, and marks it seen when the player has gone through it.
		/// </summary>
		public static void ShowMessage(TutorialMessage message)
		{
			Conversation.Start(message.Script, convo => message.Seen());
		}

		/// <summary>
		/// Shows the first unseen message whose moment has come, unless a conversation is running
		/// or the message is meant for less experienced players.
		/// </summary>
		public static void CheckMessages()
		{
			if (!Enabled || Conversation.IsActive)
			{
				return;
			}
			foreach (var message in messages.Values.OrderBy(m => (int)m.Type))
			{
				if (message.Experience >= Engine.Experience && message.Check())
				{
					ShowMessage(message);
					return;
				}
			}
		}

		#endregion

		#region Saving

		private static string FilePath
		{
			get { return Path.Combine(Engine.GetTutorialPath(), FileName); }
		}

		/// <summary>
		/// Writes when each message was last seen to tutorial.xml.
		/// </summary>
		public static void SaveToXml()
		{
			try
			{
				var root = new XElement("Tutorial");
				foreach (var message in messages.Values)
				{
					root.Add(message.ToXml());
				}
				XmlFile.SaveToFile(FilePath, root);
			}
			catch (Exception ex)
			{
				Log.WriteLine(LogType.Error, "Could not save " + FileName + ": " + ex.Message);
			}
		}

		private static void LoadFromXml()
		{
			if (!File.Exists(FilePath))
			{
				return;
			}
			try
			{
				XElement root = XmlFile.LoadFromFile(FilePath).Element("Tutorial");
				foreach (var element in root.Elements())
				{
					TutorialMessage loaded = messages.Values.First().FromXml(element);
					if (loaded != null && messages.TryGetValue(loaded.GetType(), out TutorialMessage message))
					{
						message.LastSeen = loaded.LastSeen;
						message.Loaded();
					}
				}
			}
			catch (Exception ex)
			{
				Log.WriteLine(LogType.Error, "Could not read " + FileName + ", tutorial starts over: " + ex.Message);
			}
		}

		#endregion
	}
}
