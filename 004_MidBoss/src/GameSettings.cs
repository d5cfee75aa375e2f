/*
 * Holds the options for one game run: map and room sizes, experience scaling, item, trap and
 * possession rules, respawn rules and a rare-drop table. Fixed presets live in static fields, and
 * CreateSettings clones a size preset and then applies the mode flags on top of it. ToXml writes
 * either every field (for custom settings) or only the style, and FromXml reverses that,
 * rebuilding non-custom settings from the presets. MatchesDefaultSettings uses reflection over the
 * properties tagged with DefaultSettingAttribute to tell whether an instance equals any of five
 * presets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Galsavel.Framework;
using Galsavel.Framework.Networking;
using Galsavel.Framework.Xml;
using MidBoss.Environments;
using MidBoss.GUI;
using MidBoss.Items;

namespace MidBoss
{
    public class GameSettings : IXSerializable<GameSettings>, ICloneable
    {
        /// <summary>
        /// Marker read only by IsMatch through reflection: tagging a property makes it part of the
        /// preset comparison, and untagged ones such as Style, Lives or CanRespawn are ignored
        /// there.
        /// </summary>
        public class DefaultSettingAttribute : Attribute { }

        /// <summary>
        /// Presets are built once and shared. CreateSettings clones one before changing it, but
        /// FromXml hands out Default, QuickPlay and Event as these same objects. Each preset passes
        /// a positive experience multiplier, so none of them enters the constructor's auto-scale
        /// branch, which reads Default.
        /// </summary>
        static readonly GameSettings _default = new GameSettings(GameStyle.Default, countsTowardsGlobalStats: true) { };
        static readonly GameSettings quickPlay = new GameSettings(GameStyle.QuickPlay, 4, 9, expMultiplier: 3, countsTowardsGlobalStats: true) { Rarity = Rarity.QuickPlay };
        /// <summary>
        /// Event is the only preset here left out of global stats, and EnumDefaultSettings omits
        /// it, so it never counts as a default match.
        /// </summary>
        static readonly GameSettings _event = new GameSettings(GameStyle.Event, 3, 9, expMultiplier: 4.25) { Rarity = Rarity.Event };

        static readonly GameSettings extended = new GameSettings(GameStyle.Extended, countsTowardsGlobalStats: true) { };
        static readonly GameSettings quick = new GameSettings(GameStyle.Quick, 4, 9, expMultiplier: 3, countsTowardsGlobalStats: true) { Rarity = Rarity.QuickPlay };
        static readonly GameSettings standard = new GameSettings(GameStyle.Standard, 5, 10, expMultiplier: 2, countsTowardsGlobalStats: true) { Rarity = Rarity.RaresSlightlyCommon };

        public static CustomGameWindow CustomGameWindow { get; set; }

        public GameStyle Style { get; set; }
        [DefaultSetting]
        public int LevelSize { get; set; }
        [DefaultSetting]
        public int RoomSize { get; set; }
        [DefaultSetting]
        public double ExpMultiplier { get; set; }
        [DefaultSetting]
        public bool AllowCheats { get; set; }
        [DefaultSetting]
        public Rarity Rarity { get; set; }
        [DefaultSetting]
        public int Floor1Size { get; set; }
        [DefaultSetting]
        public bool GuaranteedSpawns { get; set; }
        [DefaultSetting]
        public bool UnidentifiedItems { get; set; }
        [DefaultSetting]
        public bool CursedItems { get; set; }
        [DefaultSetting]
        public bool Traps { get; set; }
        [DefaultSetting]
        public bool PossessionNeedsLos { get; set; }
        [DefaultSetting]
        public bool AllInnatesAsImp { get; set; }
        public bool IrremovableCursedItems { get; set; }
        public bool MaggotCarrion { get; set; }
        public int? Seed { get; set; }
        public VersionInfo? GeneratorVersion { get; set; }
        public bool CountsTowardsGlobalStats { get; set; }
        public string TextSeed { get; set; }
        public bool CanRespawn { get; set; }
        public int Lives { get; set; }
        public bool NarrativeBuffs { get; set; }

        public GameSettings(GameStyle style, int levelSize = 7, int roomSize = 11, double expMultiplier = 1.0, bool allowCheats = false, int floor1Size = 0,
            bool guaranteedSpawns = true, bool unidentifiedItems = true, bool cursedItems = true, 
            bool irremovableCursedItems = false, bool countsTowardsGlobalStats = false, bool traps = true, 
            bool possessionNeedsLos = true, bool allInnatesAsImp = false, bool maggotCarrion = false, 
            bool canRespawn = false, int lives = 4, bool narrativeBuffs = false)
        {
            Style = style;
            LevelSize = levelSize;
            RoomSize = roomSize;
            ExpMultiplier = expMultiplier;
            AllowCheats = allowCheats;
            GuaranteedSpawns = guaranteedSpawns;
            UnidentifiedItems = unidentifiedItems;
            CursedItems = cursedItems;
            IrremovableCursedItems = irremovableCursedItems;
            CountsTowardsGlobalStats = countsTowardsGlobalStats;
            Traps = traps;
            PossessionNeedsLos = possessionNeedsLos;
            AllInnatesAsImp = allInnatesAsImp;
            MaggotCarrion = maggotCarrion;
            CanRespawn = canRespawn;
            Lives = lives;
            NarrativeBuffs = narrativeBuffs;
            // Every instance starts with this fixed table. Presets replace it through their object
            // initializers, which run after the constructor body.
            Rarity = new Rarity(225, 675, 900, 4275, 15300, 23850);
            // When no floor-one size is given, it is derived with integer division: levelSize 7
            // gives 7 - (4 / 2) = 5, levelSize 4 gives 4 - (1 / 2) = 4, and levelSize 3 gives 3.
            if (floor1Size <= 0)
                Floor1Size = levelSize - ((levelSize - 3) / 2);
            else
                Floor1Size = floor1Size;
            if (ExpMultiplier <= 0) // Auto-scale exp multiplier
            {
                // Level size 5 is pinned to 2. Other sizes scale by the ratio of map areas against
                // Default (level size 7, multiplier 1.0), so level size 4 gives 49 / 16 * 1.0 =
                // 3.0625.
                if (LevelSize == 5)
                    ExpMultiplier = 2;
                else
                    ExpMultiplier = (double)(Default.LevelSize * Default.LevelSize) / (LevelSize * LevelSize) * Default.ExpMultiplier;
            }
        }

        #region Settings

        public static GameSettings Default
        {
            get { return _default; }
        }

        public static GameSettings QuickPlay
        {
            get { return quickPlay; }
        }

        public static GameSettings Event
        {
            get { return _event; }
        }

        #endregion

        #region Game styles

        public static GameSettings Extended
        {
            get { return extended; }
        }

        public static GameSettings Quick
        {
            get { return quick; }
        }

        public static GameSettings Standard
        {
            get { return standard; }
        }

        /// <summary>
        /// Turns a flag combination into settings. The style needs at least one mode flag
        /// (Hardcore, OneUP, Narrative) and at least one size flag (Quick, Standard, Extended), or
        /// an Exception is thrown. When several size flags are set, Quick wins over Standard, which
        /// wins over Extended.
        /// </summary>
        public static GameSettings CreateSettings(GameStyle style)
        {
            if (!style.HasFlag(GameStyle.Hardcore) && !style.HasFlag(GameStyle.OneUP) && !style.HasFlag(GameStyle.Narrative))
                throw new Exception("GameStyle did not have one of flags: Hardcore, OneUP, Narrative.");
            if (!style.HasFlag(GameStyle.Quick) && !style.HasFlag(GameStyle.Standard) && !style.HasFlag(GameStyle.Extended))
                throw new Exception("GameStyle did not have one of flags: Quick, Standard, Extended.");

            GameSettings settings;
            if (style.HasFlag(GameStyle.Quick))
                settings = GameSettings.Quick;
            else if (style.HasFlag(GameStyle.Standard))
                settings = GameSettings.Standard;
            else
                settings = GameSettings.Extended;
            // The clone keeps the lines below from changing the shared preset. Style then holds
            // the full combined flags rather than the preset's plain size style.
            settings = settings.Clone();
            settings.Style = style;
            // OneUP is checked first, so a style carrying both OneUP and Narrative only gains
            // respawning and keeps the preset's lives. Hardcore adds nothing, leaving CanRespawn
            // false and Lives as in the preset.
            if (style.HasFlag(GameStyle.OneUP))
                settings.CanRespawn = true;
            else if (style.HasFlag(GameStyle.Narrative))
            {
                settings.CanRespawn = true;
                settings.Lives = -1;
                settings.NarrativeBuffs = true;
            }

            return settings;
        }

        #endregion

        /// <summary>
        /// Yields label and value pairs for display, each value formatted with the invariant
        /// culture. The method is lazy, so the properties are read when the sequence is enumerated,
        /// not when it is called.
        /// </summary>
        public IEnumerable<KeyValuePair<string, string>> GetSettingsDesc()
        {
            yield return new KeyValuePair<string, string>("Game style", Style.ToStringInvariant());
            yield return new KeyValuePair<string, string>("Level size", LevelSize.ToStringInvariant());
            yield return new KeyValuePair<string, string>("Room size", RoomSize.ToStringInvariant());
            yield return new KeyValuePair<string, string>("Experience multiplier", ExpMultiplier.ToStringInvariant());
            yield return new KeyValuePair<string, string>("Rare item drop rate", Rarity.ToStringInvariant());
            yield return new KeyValuePair<string, string>("Allow cheats", AllowCheats.ToStringInvariant());
            yield return new KeyValuePair<string, string>("Floor 2 size", Floor1Size.ToStringInvariant());
            yield return new KeyValuePair<string, string>("Guaranteed spawns", GuaranteedSpawns.ToStringInvariant());
            yield return new KeyValuePair<string, string>("Unidentified items", UnidentifiedItems.ToStringInvariant());
            yield return new KeyValuePair<string, string>("Cursed items", CursedItems.ToStringInvariant());
            yield return new KeyValuePair<string, string>("Irremovable cursed items", IrremovableCursedItems.ToStringInvariant());
            yield return new KeyValuePair<string, string>("Traps enabled", Traps.ToStringInvariant());
            yield return new KeyValuePair<string, string>("Possess needs line of sight", PossessionNeedsLos.ToStringInvariant());
            yield return new KeyValuePair<string, string>("All innates for free as imp", AllInnatesAsImp.ToStringInvariant());
            yield return new KeyValuePair<string, string>("Rot maggots are carrion", MaggotCarrion.ToStringInvariant());
            yield return new KeyValuePair<string, string>("Counts towards global stats", CountsTowardsGlobalStats.ToStringInvariant());
            yield return new KeyValuePair<string, string>("Can respawn", CanRespawn.ToStringInvariant());
            yield return new KeyValuePair<string, string>("Extra lives", Lives.ToStringInvariant());
            yield return new KeyValuePair<string, string>("Narrative mode buffs", NarrativeBuffs.ToStringInvariant());
        }
        
        /// <summary>
        /// Custom settings are stored field by field together with the Rarity table; any other
        /// style stores only its style. A non-custom instance therefore comes back from FromXml as
        /// the preset for that style, and per-field changes made to it are not kept. The custom
        /// attribute lets FromXml pick the branch without inferring it.
        /// </summary>
        public XElement ToXml(string name = null)
        {
            var settings = new XElement("Settings");
            XmlHelper.AddNameTo(settings, name);
            if (Style == GameStyle.Custom)
            {
                settings.Add(new XAttribute("custom", true));
                settings.Add(IntegralToXml.ToXml(LevelSize, "levelSize"));
                settings.Add(IntegralToXml.ToXml(RoomSize, "roomSize"));
                settings.Add(IntegralToXml.ToXml(ExpMultiplier, "expMultiplier"));
                settings.Add(IntegralToXml.ToXml(AllowCheats, "allowCheats"));
                settings.Add(IntegralToXml.ToXml(Floor1Size, "floor1Size"));
                settings.Add(IntegralToXml.ToXml(GuaranteedSpawns, "guaranteedSpawns"));
                settings.Add(IntegralToXml.ToXml(UnidentifiedItems, "unidentifiedItems"));
                settings.Add(IntegralToXml.ToXml(CursedItems, "cursedItems"));
                settings.Add(IntegralToXml.ToXml(IrremovableCursedItems, "irremovableCursedItems"));
                settings.Add(IntegralToXml.ToXml(CountsTowardsGlobalStats, "countsTowardsGlobalStats"));
                settings.Add(IntegralToXml.ToXml(Traps, "traps"));
                settings.Add(IntegralToXml.ToXml(PossessionNeedsLos, "possessionNeedsLos"));
                settings.Add(IntegralToXml.ToXml(AllInnatesAsImp, "allInnatesAsImp"));
                settings.Add(IntegralToXml.ToXml(MaggotCarrion, "maggotCarrion"));
                settings.Add(IntegralToXml.ToXml(CanRespawn, "canRespawn"));
                settings.Add(IntegralToXml.ToXml(Lives, "lives"));
                settings.Add(IntegralToXml.ToXml(NarrativeBuffs, "narrativeBuffs"));
                settings.Add(Rarity.ToXml());
            }
            else
            {
                settings.Add(new XAttribute("custom", false));
                settings.Add(IntegralToXml.ToXml(Style, "style"));
            }
            
            return settings;
        }

        object ICloneable.Clone()
        {
            return this.Clone();
        }

        /// <summary>
        /// Builds through the constructor with only Style, then overwrites the properties listed,
        /// which replaces the constructor's derived Floor1Size and default Rarity. Rarity goes
        /// through its own Clone call instead of sharing the source's reference.
        /// </summary>
        public GameSettings Clone()
        {
            return new GameSettings(Style) { LevelSize = LevelSize, RoomSize = RoomSize, ExpMultiplier = ExpMultiplier, AllowCheats = AllowCheats,
                Rarity = Rarity.Clone(), Floor1Size = Floor1Size, GuaranteedSpawns = GuaranteedSpawns, UnidentifiedItems = UnidentifiedItems,
                CursedItems = CursedItems, Traps = Traps, PossessionNeedsLos = PossessionNeedsLos, AllInnatesAsImp = AllInnatesAsImp,
                IrremovableCursedItems = IrremovableCursedItems, MaggotCarrion = MaggotCarrion, Seed = Seed, GeneratorVersion = GeneratorVersion,
                CountsTowardsGlobalStats = CountsTowardsGlobalStats, TextSeed = TextSeed, CanRespawn = CanRespawn, Lives = Lives,
                NarrativeBuffs = NarrativeBuffs };
        }

        /// <summary>
        /// Ignores the current instance and returns a new or preset object. XML without the custom
        /// attribute is classified by its style element, or as custom when it has a Rarity element
        /// and the five named size and rule elements; otherwise a SaveCorruptionException is
        /// thrown.
        /// </summary>
        public GameSettings FromXml(XElement xml) // To be in line with other IXSerializables
        {
            bool? custom = xml.AttributeToBool("custom");

            if (!custom.HasValue)
            {
                if (xml.ElementByName("style") != null)
                {
                    var style = xml.ElementByName("style").ToEnum<GameStyle>();
                    if (style == GameStyle.Custom)
                        custom = true;
                    else
                        custom = false;
                }
                else if (xml.Element("Rarity") != null && xml.HasNamedElements("levelSize", "roomSize", "expMultiplier", "allowCheats", "floor1Size"))
                    custom = true;
                else
                    throw new SaveCorruptionException("Could not determine whether saved game settings were custom or not");
            }

            if (custom.Value)
            {
                // Starts from the constructor defaults and passes each current value as the
                // fallback argument to the reader. Rarity is read through the default table's
                // FromXml.
                GameSettings settings = new GameSettings(GameStyle.Custom);
                settings.LevelSize = xml.ElementByName("levelSize").ToInt(settings.LevelSize);
                settings.RoomSize = xml.ElementByName("roomSize").ToInt(settings.RoomSize);
                settings.ExpMultiplier = xml.ElementByName("expMultiplier").ToDouble(settings.ExpMultiplier);
                settings.AllowCheats = xml.ElementByName("allowCheats").ToBool(settings.AllowCheats);
                settings.Floor1Size = xml.ElementByName("floor1Size").ToInt(settings.Floor1Size);
                settings.GuaranteedSpawns = xml.ElementByName("guaranteedSpawns").ToBool(settings.GuaranteedSpawns);
                settings.UnidentifiedItems = xml.ElementByName("unidentifiedItems").ToBool(settings.UnidentifiedItems);
                settings.CursedItems = xml.ElementByName("cursedItems").ToBool(settings.CursedItems);
                settings.IrremovableCursedItems = xml.ElementByName("irremovableCursedItems").ToBool(settings.IrremovableCursedItems);
                settings.CountsTowardsGlobalStats = xml.ElementByName("countsTowardsGlobalStats").ToBool(settings.CountsTowardsGlobalStats);
                settings.Traps = xml.ElementByName("traps").ToBool(settings.Traps);
                settings.PossessionNeedsLos = xml.ElementByName("possessionNeedsLos").ToBool(settings.PossessionNeedsLos);
                settings.AllInnatesAsImp = xml.ElementByName("allInnatesAsImp").ToBool(settings.AllInnatesAsImp);
                settings.MaggotCarrion = xml.ElementByName("maggotCarrion").ToBool(settings.MaggotCarrion);
                settings.CanRespawn = xml.ElementByName("canRespawn").ToBool(settings.CanRespawn);
                settings.Lives = xml.ElementByName("lives").ToInt(settings.Lives);
                settings.NarrativeBuffs = xml.ElementByName("narrativeBuffs").ToBool(settings.NarrativeBuffs);
                settings.Rarity = settings.Rarity.FromXml(xml.Element("Rarity"));
                return settings;
            }
            else
            {
                GameStyle style = xml.ElementByName("style").ToEnum<GameStyle>();
                switch (style)
                {
                    // Default, QuickPlay and Event return the shared static objects themselves, so
                    // changing a field on the result changes that preset for every later user. The
                    // mode and size combinations go through CreateSettings and come back as fresh
                    // clones.
                    case GameStyle.Default:
                        return GameSettings.Default;
                    case GameStyle.QuickPlay:
                        return GameSettings.QuickPlay;
                    case GameStyle.Event:
                        return GameSettings.Event;
                    case GameStyle.Hardcore | GameStyle.Quick:
                        return GameSettings.CreateSettings(GameStyle.Hardcore | GameStyle.Quick);
                    case GameStyle.Hardcore | GameStyle.Standard:
                        return GameSettings.CreateSettings(GameStyle.Hardcore | GameStyle.Standard);
                    case GameStyle.Hardcore | GameStyle.Extended:
                        return GameSettings.CreateSettings(GameStyle.Hardcore | GameStyle.Extended);
                    case GameStyle.OneUP | GameStyle.Quick:
                        return GameSettings.CreateSettings(GameStyle.OneUP | GameStyle.Quick);
                    case GameStyle.OneUP | GameStyle.Standard:
                        return GameSettings.CreateSettings(GameStyle.OneUP | GameStyle.Standard);
                    case GameStyle.OneUP | GameStyle.Extended:
                        return GameSettings.CreateSettings(GameStyle.OneUP | GameStyle.Extended);
                    case GameStyle.Narrative | GameStyle.Quick:
                        return GameSettings.CreateSettings(GameStyle.Narrative | GameStyle.Quick);
                    case GameStyle.Narrative | GameStyle.Standard:
                        return GameSettings.CreateSettings(GameStyle.Narrative | GameStyle.Standard);
                    case GameStyle.Narrative | GameStyle.Extended:
                        return GameSettings.CreateSettings(GameStyle.Narrative | GameStyle.Extended);
                    // Any other style value is treated as corrupt save data.
                    default:
                        throw new SaveCorruptionException($"Invalid or unknown non-custom game style {style.ToStringInvariant()}");
                }
            }
        }

        /// <summary>
        /// Object-typed entry point that forwards to FromXml, so it also ignores this instance's
        /// state.
        /// </summary>
        public object FillFromXml(XElement xml)
        {
            return FromXml (xml);
        }

        /// <summary>
        /// Compares this instance with a preset over the public instance properties tagged with
        /// DefaultSettingAttribute and stops at the first difference. Doubles are compared after
        /// Calc.RoundF with 2. Other values go through Equals on the boxed values, so for Rarity
        /// the result depends on how that type defines equality.
        /// </summary>
        private bool IsMatch(GameSettings settings)
        {
            bool differenceFound = false;

            foreach (var property in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                var attributes = property.GetCustomAttributes(typeof(DefaultSettingAttribute), true);
                var hasAttribute = attributes.FirstOrDefault() != null;

                if (hasAttribute)
                {
                    var value1 = property.GetValue(this, null);
                    var value2 = property.GetValue(settings, null);

                    if (property.PropertyType == typeof(double))
                    {
                        var doubleValue1 = (double) value1;
                        var doubleValue2 = (double) value2;

                        if (Calc.RoundF(doubleValue1, 2) != Calc.RoundF(doubleValue2, 2))
                        {
                            differenceFound = true;
                            break;
                        }
                    }
                    else if (!value1.Equals(value2))
                    {
                        differenceFound = true;
                        break;
                    }
                }
            }

            return !differenceFound;
        }

        /// <summary>
        /// Lists the five presets that count as defaults; Event is not among them.
        /// </summary>
        private IEnumerable<GameSettings> EnumDefaultSettings()
        {
            yield return _default;
            yield return quickPlay;
            yield return quick;
            yield return standard;
            yield return extended;
        }

        /// <summary>
        /// True when this instance matches at least one of those presets on every tagged property,
        /// whatever its Style, Lives, respawn setting or other untagged fields.
        /// </summary>
        public bool MatchesDefaultSettings
        {
            get
            {
                foreach (var settings in EnumDefaultSettings())
                {
                    if (IsMatch(settings))
                        return true;
                }
                return false;
            }
        }
    }
}
