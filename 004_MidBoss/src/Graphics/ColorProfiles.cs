/*
 * Tritanopia sets up a colour scheme when it is built. Its constructor assigns every interface,
 * log, rarity and damage colour of the profile. Many of these reuse or mix colours assigned
 * earlier in the same constructor, so the order of the assignments matters. Building a profile
 * also replaces the global potion colour table, so constructing one has a side effect beyond the
 * profile object itself.
 */
using System.Collections.Generic;
using Galsavel.Framework;
using Galsavel.Framework.Xna;
using Microsoft.Xna.Framework;
using MidBoss.Items;
using Xna = Microsoft.Xna.Framework;

namespace MidBoss.Graphics
{
    public class Tritanopia : ColorProfile
    {
        public Tritanopia()
        {
            // The four attribute widget colours are set first because the text colours below and
            // several later entries are built from them or sit beside them.
            ViolenceWidget = new Color(255, 0, 130);
            CrueltyWidget = new Color(180, 103, 130);
            AdamancyWidget = new Color(0, 255, 255);
            RelentlessWidget = new Color(0, 102, 137);
            ViolenceText = Color.White.Mix(new Color(255, 0, 97), .65f);
            CrueltyText = Color.Black.Mix(new Color(208, 150, 150), .65f);
            AdamancyText = Color.White.Mix(new Color(76, 241, 255), .8f);
            // This line reads RelentlessWidget, which was assigned a few lines above. Moving it
            // before that assignment would mix with an unset colour.
            RelentlessText = Color.White.Mix(RelentlessWidget, .9f);
            Staminabar = Color.Gray.Mix(Color.White, .5f);
            IncreasedAttribute = new Color(100, 229, 255);
            DecreasedAttribute = Color.White.Mix(new Color(255, 0, 97), .4f);
            CursedColor = new Color(255, 0, 97);
            BeneficialLog = Color.White.Mix(Color.Blue, .4f);
            // The log, cost and damage entries reuse text colours that are already set, so they
            // must stay below those assignments.
            DetrimentalLog = ViolenceText;
            LevelLog = Color.White.Mix(new Color(255, 0, 97), .4f);
            MiscLog = CrueltyText;
            ManaCost = AdamancyText;
            StaminaCost = ViolenceText;
            MagicDamage = AdamancyText;
            PhysicalDamage = ViolenceText;
            // HealthDamage goes through PhysicalDamage, which is itself ViolenceText, so all three
            // end up the same colour.
            HealthDamage = PhysicalDamage;
            ManaGain = MagicDamage;
            Healing = Color.White.Mix(Color.DarkGray, .7f);
            PlayerTurnFrame = Color.White.Mix(new Color(255, 0, 97), .6f);
            Uncommon = Color.White.Mix(new Color(32, 32, 255), .9f);
            Rare = Color.White.Mix(new Color(32, 255, 255), .9f);
            Epic = Color.White.Mix(new Color(200, 0, 255), .7f);
            Legendary = Color.White.Mix(new Color(255, 0, 0), .9f);
            Unique = Color.White.Mix(new Color(128, 128, 128), .8f);
            // ItemMastery and ItemSpecial are derived from Rare and Epic, so those rarity colours
            // must be assigned first.
            ItemMastery = Rare.Mix(Color.White, .5f);
            ItemSpecial = Epic.Mix(Color.White, .25f);
            MiniMapBlip = new Color(0, 230, 250);

            // A new dictionary replaces PotionColors.Colors outright rather than merging into it,
            // so the last profile constructed decides every potion colour. Each entry comes from
            // Engine.Palette.GetPaletteColor given three candidate colours. The collection
            // initializer would throw on a repeated key, and all 16 potion types here are
            // distinct.
            PotionColors.Colors = new Dictionary<PotionType, Color>()
            {
                { PotionType.Health, Engine.Palette.GetPaletteColor(new Color(255, 128, 0), new Color(0, 128, 255), new Color(255, 0, 0)) },
                { PotionType.Stamina, Engine.Palette.GetPaletteColor(new Color(255, 128, 0), new Color(0, 128, 0), new Color(255, 0, 255)) },
                { PotionType.Mana, Engine.Palette.GetPaletteColor(new Color(255, 128, 0), new Color(0, 128, 0), new Color(0, 0, 255)) },
                { PotionType.Cure, Engine.Palette.GetPaletteColor(new Color(255, 128, 0), new Color(0, 0, 0), new Color(0, 128, 255)) },
                { PotionType.Stealth, Engine.Palette.GetPaletteColor(new Color(223, 223, 223), new Color(0, 0, 0), new Color(77, 77, 77)) },
                { PotionType.Critical, Engine.Palette.GetPaletteColor(new Color(223, 223, 223), new Color(0, 0, 0), new Color(223, 223, 223)) },
                { PotionType.Accurate, Engine.Palette.GetPaletteColor(new Color(223, 223, 223), new Color(0, 0, 0), new Color(32, 32, 32)) },
                { PotionType.Speed, Engine.Palette.GetPaletteColor(new Color(223, 223, 223), new Color(0, 0, 0), new Color(255, 128, 128)) },
                { PotionType.Damage, Engine.Palette.GetPaletteColor(new Color(0, 128, 255), new Color(0, 0, 0), new Color(255, 0, 0)) },
                { PotionType.Fatigue, Engine.Palette.GetPaletteColor(new Color(0, 128, 255), new Color(96, 128, 0), new Color(144, 0, 112)) },
                { PotionType.Draining, Engine.Palette.GetPaletteColor(new Color(0, 128, 255), new Color(255, 128, 0), new Color(0, 0, 255)) },
                { PotionType.Poison, Engine.Palette.GetPaletteColor(new Color(0, 128, 255), new Color(255, 0, 0), new Color(0, 128, 255)) },
                { PotionType.Marking, Engine.Palette.GetPaletteColor(new Color(77, 77, 77), new Color(44, 44, 44), new Color(135, 135, 135)) },
                { PotionType.Clumsy, Engine.Palette.GetPaletteColor(new Color(77, 77, 77), new Color(0, 0, 0), new Color(223, 223, 223)) },
                { PotionType.Blinding, Engine.Palette.GetPaletteColor(new Color(77, 77, 77), new Color(148, 148, 148), new Color(32, 32, 32)) },
                { PotionType.Slow, Engine.Palette.GetPaletteColor(new Color(77, 77, 77), new Color(0, 51, 51), new Color(255, 128, 128)) },
            };
        }
    }
}
