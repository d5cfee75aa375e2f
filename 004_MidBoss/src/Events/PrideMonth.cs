/*
 * Defines the pride event. It is active during June, except in one hard-coded year, when it uses a
 * fixed window spanning the end of June and most of July. While active it offers a pride death
 * card theme temporarily. The first share unlocks that theme permanently.
 */
using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.Audio;
using Galsavel.Framework.Xna.Input;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MidBoss.Graphics.DeathCard;
using MidBoss.GUI;
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Input;
using Newtonsoft.Json;

namespace MidBoss.Events
{
    public class PrideMonth : SpecialEvent
    {
        public override bool IsActive(DateTime date)
        {
            // In the hard-coded year only the special window counts and earlier June days do not;
            // in every other year all of June counts and July never does.
            if (date.Year == 2018)
            {
                if ((date.Month == 6 && date.Day >= 28) || (date.Month == 7 && date.Day <= 30))
                {
                    return true;
                }
            }
            else if (date.Month == 6)
            {
                return true;
            }
            return false;
        }

        public override bool SharedCard(SocialPlatform sharedTo)
        {
            // Returns true only when this call adds "Pride" to the unlocked themes; that path also
            // plays the blessing sound, if it loads, and shows a modal prompt. With null stats, or
            // with the theme already unlocked, it returns false.
            bool shouldUpdateAchievements = false;
            if (Engine.TotalsStats != null && !Engine.TotalsStats.UnlockedThemes.Contains("Pride"))
            {
                Engine.TotalsStats.UnlockedThemes.Add("Pride");
                var sound = Resources.GetSound("sound_blessing");
                sound?.Play();
                var prompt = new SimplePrompt("You have unlocked the Pride card border!", "OK", null);
                Engine.GUI.Add(prompt, null);
                prompt.ShowDialog(true);
                shouldUpdateAchievements = true;
            }
            return shouldUpdateAchievements;
        }

        public override CardTheme GetTemporaryCardTheme(ContentManagerEx content, out bool isCurrentTheme, out bool skipUnlock)
        {
            isCurrentTheme = true;
            skipUnlock = true;
            // Any failure loading cardthemes/pride under the content root is swallowed and null is
            // returned. On success the theme is marked unlocked, renamed to invite sharing, tied
            // to this event and given int.MinValue priority.
            try
            {
                var prideCard = CardTheme.TryLoad(content, System.IO.Path.Combine(content.RootDirectory, "cardthemes", "pride"));
                prideCard.UnlockMethod = null;
                prideCard.Name = "Pride (share to unlock permanently)";
                prideCard.Locked = false;
                prideCard.Priority = int.MinValue;
                prideCard.AssociatedEvent = this;
                return prideCard;
            }
            catch { }
            return null;
        }

        public override IEnumerable<ThemeInfo> AssociatedThemes
        {
            get
            {
                yield return new ThemeInfo("Pride", showFirst: false);
            }
        }

        public const int SteamItem = 200;
        public override List<string> ShareHashtags => new List<string>() { "#PrideMonth" };

        public static string Date => DateTime.UtcNow.Year == 2018 ? "June 28th through July 30th" : "throughout the month of June";
        /// <summary>
        /// Both bounds are rebuilt from DateTime.UtcNow on every read; outside the hard-coded year
        /// the end is the first moment of July, so the range covers exactly June.
        /// </summary>
        public override DateTime StartDate { get { var now = DateTime.UtcNow; return now.Year == 2018 ? new DateTime(2018, 6, 28, 0, 0, 0, DateTimeKind.Utc) : new DateTime(DateTime.UtcNow.Year, 6, 1, 0, 0, 0, DateTimeKind.Utc); } }
        public override DateTime EndDate { get { var now = DateTime.UtcNow; return now.Year == 2018 ? new DateTime(2018, 7, 30, 0, 0, 0, DateTimeKind.Utc) : new DateTime(DateTime.UtcNow.Year, 7, 1, 0, 0, 0, DateTimeKind.Utc); } }

        public override string ImagePath => System.IO.Path.Combine(base.ImagePath, "pride");

        public override string Title => "LGBT Pride";
        public override string Description => "To celebrate LGBT Pride Month we've created a pride death card theme that can be used when posting death cards. To unlock the new pride theme permanently, just share it to Twitter after you game over.";
    }
}
