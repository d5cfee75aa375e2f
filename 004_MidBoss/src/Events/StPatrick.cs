/*
 * Defines the Saint Patrick's event, active in a 15-day window computed in the current UTC year.
 * It has no temporary card theme and no share reward. Instead, mobs get a chance to drop a
 * shamrock until the player's total reaches 25.
 */
using Galsavel.Framework.Random;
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
using MidBoss.Items;
using MidBoss.PC;

namespace MidBoss.Events
{
    public class StPatrick : SpecialEvent
    {
        MersenneTwister random = new MersenneTwister();

        public override bool IsActive(DateTime date)
        {
            // The window is half-open: StartDate counts but EndDate does not. Both bounds use the
            // current UTC year rather than date's year, so a date in another year is tested
            // against this year's window.
            return date >= this.StartDate && date < this.EndDate;
        }

        public override bool SharedCard(SocialPlatform sharedTo)
        {
            return false;
        }

        public override CardTheme GetTemporaryCardTheme(ContentManagerEx content, out bool isCurrentTheme, out bool skipUnlock)
        {
            isCurrentTheme = false;
            skipUnlock = false;
            return null;
        }

        public override IEnumerable<ThemeInfo> AssociatedThemes
        {
            get
            {
                yield return new ThemeInfo("Shamrock", showFirst: true);
            }
        }

        public const int SteamItem = 300;
        public override List<string> ShareHashtags => new List<string>() { "#StPatricksDay" };

        public static string Date => "March 16th through March 30st";
        public override DateTime StartDate => new DateTime(DateTime.UtcNow.Year, 3, 16, 0, 0, 0, DateTimeKind.Utc);
        public override DateTime EndDate => new DateTime(DateTime.UtcNow.Year, 3, 31, 0, 0, 0, DateTimeKind.Utc);

        public override string ImagePath => System.IO.Path.Combine(base.ImagePath, "stpatrick");

        public override string Title => "Saint Patrick's Day";
        /// <summary>
        /// Reads Engine.TotalsStats.Shamrocks every time the text is requested; the progress line
        /// appears only after at least one shamrock is collected.
        /// </summary>
        public override string Description => "Collect 25 shamrocks which drop from random monsters to unlock the Shamrock card theme and celebrate Saint Patrick's Day!" + Environment.NewLine + Environment.NewLine + "Check the statistics menu or click events from the titlescreen to see your progress." + Environment.NewLine + Environment.NewLine + ((Engine.TotalsStats.Shamrocks > 0 ) ? $"So far you've collected {Engine.TotalsStats.Shamrocks} of 25 shamrocks." : "");

        public override IEnumerable<Statistic> GetStatistics(Statistics stats)
        {
            yield return new Statistic("Shamrocks collected", stats.Shamrocks);
        }

        /// <summary>
        /// As a lazy iterator, it rolls only when enumerated and rolls again on each enumeration;
        /// with null stats the cap of 25 is not checked.
        /// </summary>
        public override IEnumerable<IItem> GenerateMobLoot()
        {
            // 25% chance each mob drops a shamrock
            // once shamrocks reach 25, no more can be dropped
            if (Engine.TotalsStats == null || Engine.TotalsStats.Shamrocks < 25)
            {
                // NextDouble() <= 0.25 passes about a quarter of the time and yields one Shamrock
                // made with this event's own generator.
                if (this.random.NextDouble() <= 0.25)
                {
                    yield return Loot.GenerateItem(this.random, typeof(Shamrock), 1);
                }
            }
        }
        }
}
