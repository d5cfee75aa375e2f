/*
 * Gathers the colors of the interface, the game log, item text, windows and the map into one
 * object of public, writable fields, so drawing code reads a color by field from whichever profile
 * is in use. Most fields get their value from their initializer, many by mixing white with a hue.
 * The constructor then derives the two item colors that depend on other fields and creates the
 * potion colors. GetLogColor chooses among three log colors by whether the player caused or
 * received an event.
 */
using Microsoft.Xna.Framework;
using Galsavel.Framework.Xna;
using MidBoss.Entities;

namespace MidBoss.Graphics
{
    /// <summary>
    /// The colors of the interface, the game log and the map. This is the standard profile;
    /// <see cref="Tritanopia"/> overrides it for colorblind players.
    /// </summary>
    public class ColorProfile
    {
        // Attribute widgets and their text
        public Color ViolenceWidget = new Color(224, 48, 48);
        public Color CrueltyWidget = new Color(232, 176, 32);
        public Color AdamancyWidget = new Color(48, 112, 232);
        public Color RelentlessWidget = new Color(48, 176, 64);
        /// <summary>
        /// Each text color lies between white and the given hue, and the last argument sets how far
        /// the blend goes, so text stays readable against the darker widgets.
        /// </summary>
        public Color ViolenceText = Color.White.Mix(new Color(255, 40, 40), .65f);
        public Color CrueltyText = Color.White.Mix(new Color(255, 200, 40), .65f);
        public Color AdamancyText = Color.White.Mix(new Color(64, 128, 255), .8f);
        public Color RelentlessText = Color.White.Mix(new Color(48, 200, 64), .8f);
        public Color StatusText = new Color(230, 220, 200);
        public Color IncreasedAttribute = new Color(96, 255, 96);
        public Color DecreasedAttribute = Color.White.Mix(new Color(255, 40, 40), .4f);
        public Color CursedColor = new Color(200, 40, 255);

        // Resource bars
        public Color Healthbar = new Color(200, 32, 32);
        public Color Staminabar = new Color(48, 176, 64);
        public Color Manabar = new Color(48, 96, 232);

        // Game log
        public Color DefaultLog = Color.White;
        public Color BeneficialLog = Color.White.Mix(new Color(64, 255, 64), .4f);
        public Color DetrimentalLog = Color.White.Mix(new Color(255, 40, 40), .6f);
        public Color LevelLog = Color.White.Mix(new Color(255, 220, 40), .4f);
        public Color MiscLog = new Color(200, 200, 200);
        public Color LogBackground = Color.Black;

        // Costs, damage and healing
        public Color ManaCost = Color.White.Mix(new Color(64, 128, 255), .8f);
        public Color StaminaCost = Color.White.Mix(new Color(48, 200, 64), .8f);
        public Color MagicDamage = Color.White.Mix(new Color(64, 128, 255), .8f);
        public Color PhysicalDamage = Color.White.Mix(new Color(255, 40, 40), .65f);
        public Color HealthDamage = Color.White.Mix(new Color(255, 40, 40), .65f);
        public Color FireDamage = new Color(255, 140, 32);
        public Color PoisonDamage = new Color(128, 224, 32);
        public Color ManaGain = Color.White.Mix(new Color(64, 128, 255), .8f);
        public Color Healing = Color.White.Mix(new Color(64, 255, 64), .7f);
        public Color ProcText = new Color(255, 200, 96);

        // Item rarities and item text
        public Color Common = Color.White;
        public Color Uncommon = Color.White.Mix(new Color(32, 255, 32), .9f);
        public Color Rare = Color.White.Mix(new Color(32, 128, 255), .9f);
        public Color Epic = Color.White.Mix(new Color(200, 0, 255), .7f);
        public Color Legendary = Color.White.Mix(new Color(255, 128, 0), .9f);
        public Color Unique = Color.White.Mix(new Color(255, 215, 0), .8f);
        /// <summary>
        /// ItemMastery and ItemSpecial have no initializer, so they stay default (all zero) until
        /// the constructor body sets them.
        /// </summary>
        public Color ItemMastery;
        public Color ItemSpecial;
        public Color ItemSlot = new Color(170, 170, 170);
        public Color Charges = new Color(160, 200, 255);
        public Color LoreText = new Color(190, 170, 140);

        // Windows and notifications
        public Color ToolTipBackground = Color.Black;
        public Color ConvoBackground = Color.Black;
        public Color StatusMenuBackground = new Color(24, 16, 16);
        public Color FormsMenuBackground = new Color(16, 16, 24);
        public Color ItemsMenuBackground = new Color(16, 24, 16);
        public Color MiscMenuBackground = new Color(16, 16, 16);
        public Color NotifyAbility = new Color(96, 192, 255);
        public Color NotifyForm = new Color(255, 160, 64);
        public Color NotifyLevel = new Color(255, 220, 40);
        public Color NotifyMisc = Color.White;
        public Color PlayerTurnFrame = Color.White.Mix(new Color(64, 255, 64), .6f);

        // Map
        public Color DarkTile = new Color(40, 36, 48);
        /// <summary>
        /// The fourth component is alpha, so 96 of 255 leaves the tile beneath visible through the
        /// highlight.
        /// </summary>
        public Color TileHighlight = new Color(255, 255, 255, 96);
        public Color TileAreaHighlight = new Color(255, 64, 64, 96);
        public Color PathDark = new Color(96, 96, 64);
        public Color PathBright = new Color(255, 255, 160);
        public Color MiniMapBlip = new Color(255, 64, 64);

        /// <summary>
        /// Created in the constructor, so it is null only while field initializers are still
        /// running.
        /// </summary>
        public PotionColorProfile PotionColors;

        public ColorProfile()
        {
            // Field initializers have already run here, so Rare and Epic hold their values. A
            // subclass that reassigns Rare or Epic in its own constructor body does so after this
            // line and must set these two again to match.
            ItemMastery = Rare.Mix(Color.White, .5f);
            ItemSpecial = Epic.Mix(Color.White, .25f);
            PotionColors = new PotionColorProfile();
        }

        /// <summary>
        /// The game log color of an event seen from the player's side.
        /// </summary>
        /// <param name="beneficial">True when the event is good for the source (a heal, a buff),
        /// false when it harms the target.</param>
        /// <param name="source">Who caused the event.</param>
        /// <param name="target">Who it was done to, if anyone.</param>
        public Color GetLogColor(bool beneficial, IEntity source, IEntity target = null)
        {
            // The target may be null, since it defaults to null for events that have no target.
            bool sourcePlayer = Entity.IsPlayerSource(source, null, true);
            bool targetPlayer = Entity.IsPlayerSource(target, null, true);
            // The order of the checks settles cases where the player is both source and target: a
            // beneficial event gives BeneficialLog, a harmful one gives DetrimentalLog.
            if (beneficial)
            {
                if (sourcePlayer)
                    return BeneficialLog;
                if (targetPlayer)
                    return DetrimentalLog;
            }
            else
            {
                // For example, an enemy striking the player gives DetrimentalLog, and the player
                // striking an enemy gives BeneficialLog.
                if (targetPlayer)
                    return DetrimentalLog;
                if (sourcePlayer)
                    return BeneficialLog;
            }
            // Reached when the player is neither source nor target, as when one enemy acts on
            // another.
            return MiscLog;
        }
    }
}
