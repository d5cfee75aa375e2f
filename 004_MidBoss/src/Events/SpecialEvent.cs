/*
 * Base for seasonal events, plus a static registry of them. The static constructor, which runs on
 * first use of the type, keeps only the built-in events active at that moment and loads the
 * seen-notification records from the events file. NotifyingEvents compares those records with each
 * event's current StartDate. SeenEventNotification rewrites an event's record and saves it, so the
 * event notifies again once its StartDate moves past the stored one. Subclasses supply dates,
 * text, themes and share behaviour.
 */
using Galsavel.Framework;
using Galsavel.Framework.IO;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.Audio;
using Microsoft.Xna.Framework.Content;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using MidBoss.Graphics.DeathCard;
using MidBoss.GUI;
using MidBoss.Items;
using MidBoss.PC;

namespace MidBoss.Events
{
    public abstract class SpecialEvent
    {
        public const string EventsFile = "events.json";

        public struct ThemeInfo
        {
            public readonly string Name;
            public readonly bool ShowFirst;

            public ThemeInfo(string name, bool showFirst)
            {
                this.Name = name;
                this.ShowFirst = showFirst;
            }
        }

        /// <summary>
        /// Filled once, from UtcNow, in the static constructor; an event whose window opens while
        /// the game runs is not added.
        /// </summary>
        public static List<SpecialEvent> Events;
        public static EventsJson EventInfo;

        static SpecialEvent()
        {
            Events = new List<SpecialEvent>();
            var now = DateTime.UtcNow;

            var prideMonth = new PrideMonth();
            if (prideMonth.IsActive(now)) Events.Add(prideMonth);

            var stPatickDay = new StPatrick();
            if (stPatickDay.IsActive(now)) Events.Add(stPatickDay);

            var eventsPath = Path.Combine(Engine.GetEventsPath(), EventsFile);
            // A missing file, a read or parse failure, or JSON that deserialises to null each
            // leave EventInfo with an empty Events list; only the failure cases are logged.
            if (File.Exists(eventsPath))
            {
                try
                {
                    var eventsFile = JsonConvert.DeserializeObject<EventsJson>(File.ReadAllText(eventsPath));
                    if (eventsFile == null)
                        throw new Exception("EventInfo was null");
                    EventInfo = eventsFile;
                }
                catch (Exception e)
                {
                    Log.WriteLine(LogType.Warning, "Events json failed to load, may be corrupted.");
                    Log.WriteException(LogType.Warning, e);
                    EventInfo = new EventsJson() { Events = new List<EventsJson.Event>() };
                }
            }
            else
            {
                EventInfo = new EventsJson() { Events = new List<EventsJson.Event>() };
            }
        }

        public static void Save()
        {
            // Write errors are logged and swallowed, leaving only the in-memory record updated.
            try
            {
                var eventsPath = Path.Combine(Engine.GetEventsPath(), EventsFile);
                File.WriteAllText(eventsPath, JsonConvert.SerializeObject(EventInfo));
            }
            catch (Exception e)
            {
                Log.WriteLine(LogType.Warning, "Events json failed to save to disk.");
                Log.WriteException(LogType.Warning, e);
            }
        }

        public static IEnumerable<SpecialEvent> OrderedEvents => Events.OrderByDescending(e => e.StartDate);
        public static IEnumerable<SpecialEvent> NotifyingEvents
        {
            get
            {
                foreach (var evt in OrderedEvents)
                {
                    // Records are matched by the event's runtime class name, and the latest one
                    // counts. Example: a record holding last year's StartDate is earlier than this
                    // year's StartDate, so the event is yielded again.
                    var lastSeenEvent = EventInfo.Events.Where(e => e.Name == evt.GetType().Name).OrderByDescending(e => e.StartTime).FirstOrDefault();
                    if (lastSeenEvent == null || lastSeenEvent.StartTime < evt.StartDate)
                    {
                        yield return evt;
                    }
                }
            }
        }

        public static void SeenEventNotification(SpecialEvent e)
        {
            if (e == null) return;

            // Every existing record for this class is removed before the new one is added, so the
            // event ends with a single record holding its current StartDate.
            foreach (var _e in EventInfo.Events.Where(_e => _e.Name == e.GetType().Name).ToList())
            {
                EventInfo.Events.Remove(_e);
            }

            EventInfo.Events.Add(new EventsJson.Event()
            {
                Name = e.GetType().Name,
                StartTime = e.StartDate
            });
            Save();
        }

        public abstract bool IsActive(DateTime date);

        public abstract List<string> ShareHashtags { get; }
        public abstract DateTime StartDate { get; }
        public abstract DateTime EndDate { get; }

        public abstract string Title { get; }
        public abstract string Description { get; }

        public abstract IEnumerable<ThemeInfo> AssociatedThemes { get; }

        public abstract CardTheme GetTemporaryCardTheme(ContentManagerEx content, out bool isCurrentTheme, out bool skipUnlock);

        public abstract bool SharedCard(SocialPlatform sharedTo);

        public virtual string ImagePath => "events";
        public Texture2D GetImage(ContentManagerEx content)
        {
            try
            {
                // Strips any extension from ImagePath while keeping its directory, so "x/y.png"
                // becomes "x/y"; any exception yields null.
                var path = Path.Combine(Path.GetDirectoryName(this.ImagePath), Path.GetFileNameWithoutExtension(this.ImagePath));
                return this.LoadXnbOrPng(content, path);
            }
            catch { }
            return null;
        }
        private Texture2D LoadXnbOrPng(ContentManagerEx content, string pathWithoutExt)
        {
            // A .png under the content root wins and is read straight from disk; otherwise a .xnb
            // is loaded through the content manager by its content-relative path; with neither
            // file, null is returned.
            var finalPath = Path.Combine(content.RootDirectory, pathWithoutExt);
            if (File.Exists(finalPath + ".png"))
            {
                var path = finalPath + ".png";
                using (var stream = File.OpenRead(path))
                {
                    return Texture2D.FromStream(content.GetGraphicsDevice(), stream);
                }
            }
            if (File.Exists(finalPath + ".xnb"))
            {
                return content.Load<Texture2D>(pathWithoutExt);
            }
            return null;
        }

        public virtual IEnumerable<Statistic> GetStatistics(Statistics stats) { yield break; }
        public virtual IEnumerable<IItem> GenerateMobLoot() { yield break; }
    }
}
