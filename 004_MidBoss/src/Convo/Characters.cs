/*
 * Builds the set of named conversation speakers once from loaded content and lets text look them
 * up by name. Init must run before FromString, since until then every tagged property is null and
 * each lookup returns null. FromString finds a speaker by reflecting over the public static
 * properties tagged with ConvoCharacter, and matches either the property name or the speaker's
 * display name.
 */
using System;
using System.Reflection;
using System.Linq;
using Galsavel.Framework.Xna;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using MidBoss.Attributes;

namespace MidBoss.Convo
{
    public static class Characters
    {
        /// <summary>
        /// Only properties with this attribute are searched by FromString, so a new speaker needs
        /// both the attribute and an assignment in Init.
        /// </summary>
        [ConvoCharacter]
        public static Character Mid { get; set; }
        [ConvoCharacter]
        public static Character CutsceneSkeleton { get; set; }
        [ConvoCharacter]
        public static Character CutsceneZombie { get; set; }
        [ConvoCharacter]
        public static Character CatMerchant { get; set; }
        [ConvoCharacter]
        public static Character CratefishKing { get; set; }
        [ConvoCharacter]
        public static Character TheFool { get; set; }
        [ConvoCharacter]
        public static Character TheGeneral { get; set; }
        [ConvoCharacter]
        public static Character TheMonarch { get; set; }
        [ConvoCharacter]
        public static Character HTLWarlock { get; set; }
        [ConvoCharacter]
        public static Character HTLMegataur { get; set; }
        [ConvoCharacter]
        public static Character Chimera { get; set; }

        /// <summary>
        /// Loads the portrait texture and assigns every tagged property; calling it again replaces
        /// the earlier Character instances.
        /// </summary>
        public static void Init(ContentManager content)
        {
            // Each portrait frame is a 131x137 cell of one sheet.
            Rectangle portraitCrop = new Rectangle(0, 0, 131, 137);
            var midPortrait = content.LoadTexture("textures\\mid_portrait").Texture;
            // The five frames are cut from a grid. The top row holds three cells at x = 0, 131 and
            // 262. The second row starts at y = 137 and holds two cells at x = 0 and 131. The
            // sixth slot is left null.
            Mid = new Character("Mid", new Color(255, 214, 90), new Portrait(
                new SourceTexture(midPortrait, new Rectangle(0, 0, portraitCrop.Width, portraitCrop.Height)),
                new SourceTexture(midPortrait, new Rectangle(portraitCrop.Width, 0, portraitCrop.Width, portraitCrop.Height)),
                new SourceTexture(midPortrait, new Rectangle(portraitCrop.Width * 2, 0, portraitCrop.Width, portraitCrop.Height)),
                new SourceTexture(midPortrait, new Rectangle(0, portraitCrop.Height, portraitCrop.Width, portraitCrop.Height)),
                new SourceTexture(midPortrait, new Rectangle(portraitCrop.Width, portraitCrop.Height, portraitCrop.Width, portraitCrop.Height)),
                null
            ));
            // These speakers have no portrait.
            CutsceneSkeleton = new Character("Skeleton", new Color(205, 187, 155), null);
            CutsceneZombie = new Character("Zombie", new Color(164, 158, 148), null);
            CatMerchant = new Character("Cat Merchant", new Color(214, 158, 83), null);
            // Cratefish King is the only speaker here with a non-default tail offset and AllCaps
            // turned on.
            CratefishKing = new Character("Cratefish King", new Color(125, 155, 209), null)
            {
                TailOffset = new Point(20, 8),
                AllCaps = true,
            };
            TheFool = new Character("The Fool", new Color(118, 255, 170), null);
            TheGeneral = new Character("The General", new Color(82, 133, 255), null);
            TheMonarch = new Character("The Monarch", new Color(255, 243, 127), null);
            HTLWarlock = new Character("Puny Warlock", new Color(255, 112, 112), null);
            HTLMegataur = new Character("Feeble Megataur", new Color(255, 192, 112), null);
            Chimera = new Character("The Boss", new Color(255, 150, 90), null);
        }

        /// <summary>
        /// The check for "none" ignores case and returns null on purpose. Other names are trimmed
        /// and matched without regard to case. For example, "catmerchant" matches the property
        /// name, and "cat merchant" matches the display name "Cat Merchant".
        /// </summary>
        public static Character FromString(string name)
        {
            if (name.ToLowerInvariant() == "none")
            {
                return null;
            }
            else
            {
                // Reflection does not promise any order of properties, so if two speakers match
                // the same text, FirstOrDefault returns whichever one comes first.
                PropertyInfo characterPropertyInfo = typeof(Characters).GetProperties(BindingFlags.Public | BindingFlags.Static).Where(
                    prop => prop.GetCustomAttributes(typeof(ConvoCharacterAttribute), true).Length > 0 &&
                        (string.Equals(prop.Name, name.Trim(), StringComparison.InvariantCultureIgnoreCase)
                        || PropCharacterIsName(prop, name))
                ).FirstOrDefault();

                if (characterPropertyInfo == null)
                    return null;
                
                // Static getters take no instance, so Invoke is given a null target.
                return characterPropertyInfo.GetGetMethod().Invoke(null, null) as Character;
            }
        }
        /// <summary>
        /// Reads the property's current value, so it only matches once Init has assigned it.
        /// </summary>
        private static bool PropCharacterIsName(PropertyInfo prop, string name)
        {
            if (prop == null)
                return false;
            
            var character = prop.GetGetMethod().Invoke(null, null) as Character;
            if (character == null)
                return false;

            return string.Equals(character.Name, name.Trim(), StringComparison.InvariantCultureIgnoreCase);
        }
    }
}
