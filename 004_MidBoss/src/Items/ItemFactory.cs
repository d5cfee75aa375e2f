/*
 * Generates random equipment and spell tomes: for a given rarity and hazard it rolls stat,
 * ability, mastery and proc bonuses, may curse or hide each one, spawns the matching base entity,
 * attaches the bonuses, then builds a name and a three-part palette color. CreateEquipment
 * dispatches on the template's type to a Create* method, which calls its Create*Bonuses. That
 * method rolls a headline bonus, then one bonus per extra roll at each rarity Rarity.ShiftLeft
 * yields, adding the rarity gap to hazard. The static constructor fills the pools and tables these
 * read, and the static generator serves callers that pass a null random.
 */
using System;
using System.Reflection;
using System.Collections.Generic;
using System.Linq;
using Galsavel.Framework;
using Galsavel.Framework.Xna;
using MidBoss.Entities.Attributes;
using MidBoss.Items.Equipment;

namespace MidBoss.Items;

public static class ItemFactory {
    /// <summary>
    /// Fallback generator used when CreateTome(Random, int) or CreateEquipment(Random,
    /// IRandomEquipment, ...) receives a null random. It is a MersenneTwister, so the Seed reads in
    /// CreateWeaponBonus, CreateShieldBonuses and CreateArmorBonuses accept it. Being static, its
    /// state is shared by every call that falls back to it.
    /// </summary>
    private static Galsavel.Framework.Random.MersenneTwister random = new Galsavel.Framework.Random.MersenneTwister();
    /// <summary>
    /// Ability pools for Legendary weapon, shield, boots and armor rolls. Each is indexed by a
    /// uniform random.Next(Count), so a type listed twice would have doubled odds.
    /// </summary>
    private static List<Type> weaponAbilities;
    private static List<Type> shieldAbilities;
    private static List<Type> bootsAbilities;
    private static List<Type> armorAbilities;
    /// <summary>
    /// Maps each tome ability type to the lowest hazard at which CreateTome(Random, int) may pick
    /// it. CreateTome(Random, Type, int) also copies the value into Tome.Hazard, so a type missing
    /// from this table makes that Dictionary indexer throw KeyNotFoundException.
    /// </summary>
    private static Dictionary<Type, int> tomeAbilities;
    /// <summary>
    /// Per armor or boots class, the attributes a bonus of each rarity may raise. CreateArmorBonus
    /// and CreateBootsBonus read these with classBonuses[rarity], so any rarity that reaches a
    /// table lookup needs a key here, and a list's length sets how many outcomes random.Next spans.
    /// </summary>
    private static readonly Dictionary<ItemRarity, List<AttributeType>> plateArmorBonuses;
    private static readonly Dictionary<ItemRarity, List<AttributeType>> clothArmorBonuses;
    private static readonly Dictionary<ItemRarity, List<AttributeType>> leatherArmorBonuses;
    private static readonly Dictionary<ItemRarity, List<AttributeType>> heavyBootsBonuses;
    private static readonly Dictionary<ItemRarity, List<AttributeType>> lightBootsBonuses;

    /// <summary>
    /// Default per-bonus chance in RollUnidentified when the caller passes null. It is compared
    /// against NextDouble, so 0.25 hides about one bonus in four.
    /// </summary>
    private const double unidentifiedChance = 0.25;
    /// <summary>
    /// Default per-bonus chance in RollCursed. A caller passing -1 instead disables the roll, since
    /// System.Random.NextDouble never returns a negative value.
    /// </summary>
    private const double cursedChance = 0.15;
    /// <summary>
    /// Replaces unidentifiedChance for a bonus RollCursed has just cursed, but only when the caller
    /// left the unidentified chance null.
    /// </summary>
    private const double cursedUnidentifiedChance = 0.33;

    /// <summary>
    /// Fills every pool and table once, before the class is first used. After this, no method of
    /// the class reassigns or adds to any of them.
    /// </summary>
    static ItemFactory () {
        // Plate's Epic list has one entry, so an Epic plate bonus that falls through to the class
        // branch always raises Strength. Its Common bonus always raises Toughness.
        plateArmorBonuses = new() {
            { ItemRarity.Epic, new() { AttributeType.Strength } },
            { ItemRarity.Rare, new() { AttributeType.Focus, AttributeType.Force } },
            { ItemRarity.Uncommon, new() { AttributeType.Constitution } },
            { ItemRarity.Common, new() { AttributeType.Toughness } }
        };

        // Cloth uses Power at Epic, Spirit at Uncommon and Resistance at Common, and shares the
        // Rare Focus/Force pair with the other armor classes.
        clothArmorBonuses = new() {
            { ItemRarity.Epic, new() { AttributeType.Power } },
            { ItemRarity.Rare, new() { AttributeType.Focus, AttributeType.Force } },
            { ItemRarity.Uncommon, new() { AttributeType.Spirit } },
            { ItemRarity.Common, new() { AttributeType.Resistance } }
        };

        // Leather lists two attributes at Epic and at Common. Its Epic choice range in
        // CreateArmorBonus is therefore 3 + 2 = 5, and a Common leather bonus splits evenly
        // between Resistance and Toughness.
        leatherArmorBonuses = new() {
            { ItemRarity.Epic, new() { AttributeType.Strength, AttributeType.Power } },
            { ItemRarity.Rare, new() { AttributeType.Focus, AttributeType.Force } },
            { ItemRarity.Uncommon, new() { AttributeType.Endurance } },
            { ItemRarity.Common, new() { AttributeType.Resistance, AttributeType.Toughness } }
        };

        // The Epic lists are empty because the Epic branch of CreateBootsBonus never reads the
        // table. Rare and Uncommon each add two entries to their two fixed choices, which gives
        // four equally likely outcomes.
        heavyBootsBonuses = new() {
            { ItemRarity.Epic, new() },
            { ItemRarity.Rare, new() { AttributeType.Focus, AttributeType.Strength } },
            { ItemRarity.Uncommon, new() { AttributeType.Endurance, AttributeType.Constitution } },
            { ItemRarity.Common, new() { AttributeType.Toughness } }
        };

        // Light boots take Force/Power at Rare and Spirit/Resistance at Uncommon where heavy boots
        // take physical attributes. Common is Toughness for both classes.
        lightBootsBonuses = new() {
            { ItemRarity.Epic, new() },
            { ItemRarity.Rare, new() { AttributeType.Force, AttributeType.Power } },
            { ItemRarity.Uncommon, new() { AttributeType.Spirit, AttributeType.Resistance } },
            { ItemRarity.Common, new() { AttributeType.Toughness } }
        };

        // Thresholds are compared with <= hazard. Hazard 0 already offers the eleven level-0
        // abilities, and hazard 11 or more offers all 27 entries.
        tomeAbilities = new() {
            // Hazard 0
            { typeof(Entities.Abilities.MagicArrow), 0 },
            { typeof(Entities.Abilities.Zap), 0 },
            { typeof(Entities.Abilities.Fester), 0 },
            { typeof(Entities.Abilities.FlameStrike), 0 },
            { typeof(Entities.Abilities.AcidPuddle), 0 },
            { typeof(Entities.Abilities.Envenom), 0 },
            { typeof(Entities.Abilities.Scurry), 0 },
            { typeof(Entities.Abilities.LifeLeech), 0 },
            { typeof(Entities.Abilities.DiveAttack), 0 },
            { typeof(Entities.Abilities.BodySlam), 0 },
            { typeof(Entities.Abilities.Infection), 0 },
            // Hazard 1
            { typeof(Entities.Abilities.Rust), 1 },
            { typeof(Entities.Abilities.Gravelord), 1 },
            { typeof(Entities.Abilities.Fear), 1 },
            // Hazard 2
            { typeof(Entities.Abilities.HeartStrike), 2 },
            { typeof(Entities.Abilities.Ethereal), 2 },
            // Hazard 3
            { typeof(Entities.Abilities.Charge), 3 },
            { typeof(Entities.Abilities.MagicMissile), 3 },
            // Hazard 4
            { typeof(Entities.Abilities.Miasma), 4 },
            { typeof(Entities.Abilities.Fireball), 4 },
            // Hazard 5
            { typeof(Entities.Abilities.Explosion), 5 },
            // Hazard 6
            { typeof(Entities.Abilities.Blink), 6 },
            // Hazard 7
            { typeof(Entities.Abilities.Vomit), 7 },
            // Hazard 8
            { typeof(Entities.Abilities.BoneSpear), 8 },
            // Hazard 9
            { typeof(Entities.Abilities.AcidReflux), 9 },
            // Hazard 10
            { typeof(Entities.Abilities.ShockingGrasp), 10 },
            // Hazard 11
            { typeof(Entities.Abilities.Stomp), 11 },
        };

        // Legendary weapon abilities. CreateWeaponBonus copies this list and appends StaffMaster,
        // WeaponMaster or Swordplay depending on the weapon, and none of those three appear here.
        weaponAbilities = new() {
            typeof(Entities.Abilities.AcidReflux),
            typeof(Entities.Abilities.Blink),
            typeof(Entities.Abilities.BodySlam),
            typeof(Entities.Abilities.BoneSpear),
            typeof(Entities.Abilities.Charge),
            typeof(Entities.Abilities.DiveAttack),
            typeof(Entities.Abilities.Envenom),
            typeof(Entities.Abilities.Explosion),
            typeof(Entities.Abilities.Fear),
            typeof(Entities.Abilities.Fireball),
            typeof(Entities.Abilities.Gravelord),
            typeof(Entities.Abilities.Grim),
            typeof(Entities.Abilities.HeartStrike),
            typeof(Entities.Abilities.Horde),
            typeof(Entities.Abilities.Infection),
            typeof(Entities.Abilities.LifeLeech),
            typeof(Entities.Abilities.MagicMissile),
            typeof(Entities.Abilities.Paralytic),
            typeof(Entities.Abilities.Respiration),
            typeof(Entities.Abilities.Retaliation),
            typeof(Entities.Abilities.Rust),
            typeof(Entities.Abilities.Scythe),
            typeof(Entities.Abilities.Vomit),
            typeof(Entities.Abilities.Wicked),
            typeof(Entities.Abilities.ShockingGrasp),
            typeof(Entities.Abilities.Stomp),
            typeof(Entities.Abilities.Colossus),
            typeof(Entities.Abilities.Overpower),
            typeof(Entities.Abilities.Chill),
            typeof(Entities.Abilities.Guard),
            typeof(Entities.Abilities.Miasma)
        };

        // Drawn uniformly by CreateShieldBonus when a Legendary shield roll takes its ability
        // branch.
        shieldAbilities = new() {
            typeof(Entities.Abilities.BodySlam),
            typeof(Entities.Abilities.Charge),
            typeof(Entities.Abilities.DiveAttack),
            typeof(Entities.Abilities.WeaponMaster),
            typeof(Entities.Abilities.Ethereal),
            typeof(Entities.Abilities.HardTarget),
            typeof(Entities.Abilities.Retaliation),
            typeof(Entities.Abilities.Shambler),
            typeof(Entities.Abilities.Tough),
            typeof(Entities.Abilities.Inferno),
            typeof(Entities.Abilities.Volatile),
            typeof(Entities.Abilities.ManaShield),
            typeof(Entities.Abilities.Enrage),
            typeof(Entities.Abilities.Overpower),
            typeof(Entities.Abilities.Agony),
            typeof(Entities.Abilities.Guard),
            typeof(Entities.Abilities.Miasma)
        };

        // Drawn uniformly by CreateBootsBonus when a Legendary boots roll takes its ability
        // branch.
        bootsAbilities = new() {
            typeof(Entities.Abilities.Agile),
            typeof(Entities.Abilities.Blink),
            typeof(Entities.Abilities.Charge),
            typeof(Entities.Abilities.DiveAttack),
            typeof(Entities.Abilities.ArmorMaster),
            typeof(Entities.Abilities.HardTarget),
            typeof(Entities.Abilities.Innocuous),
            typeof(Entities.Abilities.Scurry),
            typeof(Entities.Abilities.Shambler),
            typeof(Entities.Abilities.Underfoot),
            typeof(Entities.Abilities.Stomp),
            typeof(Entities.Abilities.Overpower)
        };

        // Drawn uniformly by CreateArmorBonus when a Legendary armor roll takes its ability
        // branch.
        armorAbilities = new() {
            typeof(Entities.Abilities.Arcane),
            typeof(Entities.Abilities.Biohazard),
            typeof(Entities.Abilities.ArmorMaster),
            typeof(Entities.Abilities.Ethereal),
            typeof(Entities.Abilities.HardTarget),
            typeof(Entities.Abilities.NightmareFuel),
            typeof(Entities.Abilities.Reanimation),
            typeof(Entities.Abilities.Bloodlust),
            typeof(Entities.Abilities.Rot),
            typeof(Entities.Abilities.Tough),
            typeof(Entities.Abilities.Inferno),
            typeof(Entities.Abilities.Volatile),
            typeof(Entities.Abilities.ManaShield),
            typeof(Entities.Abilities.Respiration),
            typeof(Entities.Abilities.Horde),
            typeof(Entities.Abilities.Enrage),
            typeof(Entities.Abilities.Grim),
            typeof(Entities.Abilities.Carrion),
            typeof(Entities.Abilities.BroodMother),
            typeof(Entities.Abilities.Chill),
            typeof(Entities.Abilities.Agony),
            typeof(Entities.Abilities.Guard)
        };
    }

    /// <summary>
    /// Picks an ability allowed at this hazard and builds a tome for it through the Type overload,
    /// with that overload's charge roll.
    /// </summary>
    public static Tomes.Tome CreateTome (Random random, int hazard) {
        // This is what makes a null random usable: the Type overload has no fallback of its own.
        random ??= ItemFactory.random;
        // Candidates keep the dictionary's enumeration order, and Weighted's result indexes into
        // that order. A hazard below 0 leaves the list empty.
        var all = tomeAbilities.Where(kvp => kvp.Value <= hazard).Select(kvp => kvp.Key).ToList();
        // Weighted receives the candidate count and a second argument of 1 up to hazard 5, or 2
        // above that. With no candidates, the first entry the table enumerates is used, whatever
        // the hazard.
        Type use = all.Count > 0 ? all[random.Weighted(all.Count, hazard <= 5 ? 1 : 2, true)] : tomeAbilities.First().Key;
        return CreateTome(random, use);
    }

    /// <summary>
    /// Spawns a Tome entity and fills it from abilityType. random must be non-null, and abilityType
    /// must be a key of tomeAbilities. A positive charges value is kept as given, while zero or a
    /// negative value means charges are rolled.
    /// </summary>
    public static Tomes.Tome CreateTome (Random random, Type abilityType, int charges = 0) {
        var tome = MidBoss.Entities.Spawner.SpawnEntity("Tome") as Tomes.Tome;
        // The tome's Seed is taken before the charge roll, so it is the first value this method
        // draws from random.
        tome.Seed = random.Next();
        var name = abilityType.Name;
        // An AbilityAttribute with a non-empty Name replaces the CLR type name as the key passed
        // to Ability.CreateAbility.
        var attr = abilityType.GetCustomAttribute(typeof(Attributes.AbilityAttribute)) as Attributes.AbilityAttribute;
        if (attr != null && !attr.Name.IsNullOrEmpty()) {
            name = attr.Name;
        }
        tome.Ability = MidBoss.Entities.Abilities.Ability.CreateAbility(name);
        // Next(1, 4) has an exclusive upper bound, so rolled tomes hold 1 to 3 charges.
        tome.Charges = charges > 0 ? charges : random.Next(1, 4);
        // Hazard comes from the table, not from the hazard that chose the ability. A tome picked
        // at hazard 7 for Zap therefore records 0.
        tome.Hazard = tomeAbilities[abilityType];
        // The color generator is seeded from the hash of tome.AbilityType rather than from random.
        // Its color takes nothing from the random stream, and tomes whose AbilityType values hash
        // equal get identical colors.
        var abilityRandom = new Galsavel.Framework.Random.MersenneTwister(tome.AbilityType.GetHashCode());
        // Three successive draws become the three colors handed to the palette, in that order.
        tome.Color = Engine.Palette.GetPaletteColor(ColorFromHash(abilityRandom.Next()), ColorFromHash(abilityRandom.Next()), ColorFromHash(abilityRandom.Next()));
        return tome;
    }

    /// <summary>
    /// Takes the low three bytes of the value as red, green and blue, and ignores the top byte. For
    /// 0x00ABCDEF, red is 0xEF, green 0xCD and blue 0xAB. Masking before shifting keeps negative
    /// inputs within 0 to 255 as well.
    /// </summary>
    static Microsoft.Xna.Framework.Color ColorFromHash (int hashCode) {
        return new Microsoft.Xna.Framework.Color(hashCode & 0xFF, (hashCode & 0xFF00) >> 8, (hashCode & 0xFF0000) >> 16);
    }

    /// <summary>
    /// Builds a display name from the base name plus the identified bonuses. Uncursed prefixes go
    /// in front, the first suffix goes after "of", and curse prefixes are put outermost while fewer
    /// than three prefix entries are recorded.
    /// </summary>
    public static string GenerateGenericName (IEquippable item) {
        var spawnable = item.Spawnable;
        // Prefers the spawnable's DisplayName, then its Name. Without a spawnable, the item's own
        // Name comes before its DisplayName.
        var generic = spawnable != null ? (spawnable.DisplayName ?? spawnable.Name) : (item.Name ?? item.DisplayName);
        bool suffix = false;
        var prefix = "";
        var latePrefix = "";
        HashSet<string> prefixes = new();
        var curses = new List<Tuple<CurseSeverity, string>>();
        foreach (var bonus in item.Bonuses) {
            // Bonuses whose raw unidentified flag is set add no prefix, suffix or curse to the
            // name.
            if (bonus.GetRawUnidentified()) continue;
            if (bonus.Curse == CurseSeverity.None) {
                // A bonus with a prefix never supplies a suffix, because the suffix test sits on
                // the else branch. Prefixes stop being taken once the set holds two entries.
                if (!bonus.Prefix.IsNullOrEmpty() && prefixes.Count < 2) {
                    if (!prefixes.Contains(bonus.Prefix)) {
                        if (bonus.LatePrefix) {
                            // Late prefixes are put in front of earlier late ones, while ordinary
                            // prefixes are appended after earlier ones.
                            latePrefix = $"{bonus.Prefix}{(latePrefix != "" ? " " : "")}{latePrefix}";
                        } else {
                            prefix = $"{prefix}{(prefix != "" ? " " : "")}{bonus.Prefix}";
                        }
                        prefixes.Add(prefix);
                    }
                } else if (!bonus.Suffix.IsNullOrEmpty() && !suffix) {
                    // Only the first suffix counts: base "Sword" and suffix "Speed" give "Sword of
                    // Speed".
                    generic = $"{generic} of {bonus.Suffix}";
                    suffix = true;
                }
            } else {
                // Cursed bonuses are held back with their severity so they can be placed after all
                // uncursed parts.
                curses.Add(new(bonus.Curse, bonus.Prefix));
            }
        }
        // The late prefix is attached first, so the ordinary prefix lands in front of it.
        if (!latePrefix.IsNullOrEmpty())
            generic = $"{latePrefix} {generic}";
        // Prefix "Sharp", late prefix "Flaming" and "Sword of Speed" yield "Sharp Flaming Sword of
        // Speed".
        if (!prefix.IsNullOrEmpty())
            generic = $"{prefix} {generic}";
        // Curse prefixes are sorted most severe first and deduplicated, then each is put in front.
        // The most severe curse ends nearest the rest of the name and the mildest outermost.
        var remaining = curses.OrderByDescending(tup => tup.Item1).Select(tup => tup.Item2).Distinct().ToList();
        // Curses added here also count toward the limit of three. With two uncursed prefixes
        // recorded, at most one curse prefix is shown.
        while (prefixes.Count < 3 && remaining.Count > 0) {
            generic = $"{remaining[0]} {generic}";
            prefixes.Add(remaining[0]);
            remaining.RemoveAt(0);
        }
        return generic;
    }

    /// <summary>
    /// Instantiates equipmentType through its parameterless constructor only to use it as a
    /// template. Activator throws if no such constructor exists, and a type that is not
    /// IRandomEquipment gets the ArgumentException below.
    /// </summary>
    public static IEquippable CreateEquipment (Random random, Type equipmentType, int hazard, bool unidentified = true, bool cursed = true) {
        var equipment = Activator.CreateInstance(equipmentType) as IRandomEquipment;
        if (equipment == null)
            throw new ArgumentException("Type did not implement IRandomEquipment", "equipmentType");
        return CreateEquipment(random, equipment, hazard, unidentified, cursed);
    }

    /// <summary>
    /// Turns a rarity template into a finished item. It rolls and attaches bonuses, then sets seed,
    /// hazard, rarity, name and color, in that order.
    /// </summary>
    public static IEquippable CreateEquipment (Random random, IRandomEquipment equipment, int hazard, bool unidentified = true, bool cursed = true) {
        EquipmentType type = equipment.Type;
        ItemRarity rarity = equipment.RarityCategory;
        random ??= ItemFactory.random;
        // The seed is drawn before any bonus roll, so it is the first value this item takes from
        // random. It is stored on the item only after generation.
        int seed = random.Next();
        IEquippable item;
        switch (type) {
            case EquipmentType.Accessory:
                var accEq = equipment as IRandomAccessory;
                // A template that is not an IRandomAccessory, or whose subtype is Other, passes
                // null so CreateAccessory chooses the subtype itself. The armor and boots cases
                // below work the same way.
                var accType = accEq?.AccessoryType ?? Equipment.AccessoryType.Other;
                item = CreateAccessory(random, rarity, hazard, unidentified, cursed, accType != Equipment.AccessoryType.Other ? accType : null);
                break;
            case EquipmentType.Armor:
                var armorEq = equipment as IRandomArmor;
                var armorType = armorEq?.ArmorType ?? Equipment.ArmorType.Other;
                item = CreateArmor(random, rarity, hazard, unidentified, cursed, armorType != Equipment.ArmorType.Other ? armorType : null);
                break;
            case EquipmentType.Boots:
                var bootsEq = equipment as IRandomBoots;
                var bootsType = bootsEq?.BootsType ?? Equipment.BootsType.Other;
                item = CreateBoots(random, rarity, hazard, unidentified, cursed, bootsType != Equipment.BootsType.Other ? bootsType : null);
                break;
            case EquipmentType.Shield:
                item = CreateShield(random, rarity, hazard, unidentified, cursed);
                break;
            // Every type not matched above is built as a weapon. CreateWeaponInstance spawns a
            // sword for types it does not list.
            default:
                item = CreateWeapon(random, type, rarity, hazard, unidentified, cursed);
                break;
        }
        // The bonuses were built from random's stream directly, not from this stored seed.
        item.Seed = seed;
        // Bonuses are collapsed before naming and coloring, so both see the collapsed set.
        item.CollapseBonuses();
        item.Hazard = hazard;
        // Rarity and hazard are copied onto the item after it is built. SetItemColor reads
        // RarityCategory, so these assignments must come before it.
        item.RarityCategory = rarity;
        // Only items flagged as generic get a built name; all others keep their own name.
        if (item.IsGenericName)
            item.CustomName = GenerateGenericName(item);
        // Coloring comes last and takes further draws from random, after every bonus roll.
        SetItemColor(random, item);
        return item;
    }

    /// <summary>
    /// Builds three HSL colors whose saturation and lightness ranges widen with the rarity value,
    /// then tints them toward the colors of any attack procs the item carries.
    /// </summary>
    public static void SetItemColor (Random random, MidBoss.Items.IItem item) {
        // With rarity value r, the middle saturation is max(0, r - 1) / 3 and the minimum is 0.2
        // below it, floored at 0. r = 0 or 1 gives saturation 0 (gray), and r = 4 gives saturation
        // between 0.8 and 1.
        float saturationMid = (1f / 3f) * Math.Max(0, (int)item.RarityCategory - 1);
        float saturationMin = Math.Max(0, saturationMid - 0.2f);
        // Lightness spans 0.5 plus or minus max(0.1, r / 8). r = 0 gives 0.4 to 0.6, and r = 4
        // gives the full 0 to 1.
        float baseLightnessBetween = Math.Max(0.1f, 0.125f * (float)item.RarityCategory);
        float lightnessMin = 0.5f - baseLightnessBetween;
        float lightnessMax = 0.5f + baseLightnessBetween;
        // The third color's saturation lies between max(0.2, mid - 0.2) and max(0.2, 0.75 /
        // (max(0, 5 - r) + 1)). r = 0 pins it at 0.2. At r = 4 the bounds are 0.8 and 0.375, and
        // the interpolation below still lands between reversed bounds.
        float cursedPart = Math.Max(0.2f, (1.0f / (Math.Max(0, 5 - (int)item.RarityCategory) + 1)) * 0.75f);
        float cursedMinS = Math.Max(0.2f, saturationMid - 0.2f);
        // The draw order fixes the colors for a given random state: hue 1, hue 2 (only when r >
        // 0), the third hue, then saturation and lightness for each color in turn. At r = 0 the
        // second color reuses the first and takes no draws.
        float huePart1 = (float)random.NextDouble();
        float huePart2 = (int)item.RarityCategory > 0 ? (float)random.NextDouble() : huePart1;
        float hueCursed = (float)random.NextDouble();
        var color1 = Galsavel.Framework.Xna.ColorHelper.HSLToColor(new(huePart1, (float)random.NextDouble() * (saturationMid - saturationMin) + saturationMin, (float)random.NextDouble() * (lightnessMax - lightnessMin) + lightnessMin));
        var color2 = (int)item.RarityCategory > 0 ? Galsavel.Framework.Xna.ColorHelper.HSLToColor(new(huePart2, (float)random.NextDouble() * (saturationMid - saturationMin) + saturationMin, (float)random.NextDouble() * (lightnessMax - lightnessMin) + lightnessMin)) : color1;
        var color3 = Galsavel.Framework.Xna.ColorHelper.HSLToColor(new(hueCursed, (float)random.NextDouble() * (cursedPart - cursedMinS) + cursedMinS, (float)random.NextDouble() * (lightnessMax - lightnessMin) + lightnessMin));
        // Only equippable items are tinted by procs; any other item keeps its rolled colors.
        if (item is IEquippable equipment) {
            var procs = new List<EquipmentAttackProcBonus.ProcInfo>();
            foreach (var bonus in equipment.Bonuses) {
                // A proc bonus whose name is not in the Procs table is ignored.
                if (bonus is EquipmentAttackProcBonus proc && EquipmentAttackProcBonus.Procs.TryGetValue(proc.ProcName, out var info)) {
                    procs.Add(info);
                }
            }
            // Ascending strength order applies the strongest procs last. A Greater proc therefore
            // sets the first color to its own color, overriding whatever weaker procs mixed in
            // before it.
            foreach (var info in procs.OrderBy(p => p.Strength)) {
                switch (info.Strength) {
                    // Any strength other than Normal or Greater mixes only the first color, at
                    // weight 0.33.
                    default:
                        color1 = color1.Mix(info.Color, 0.33f);
                        break;
                    case EquipmentAttackProcBonus.ProcStrength.Normal:
                        color1 = color1.Mix(info.Color, 0.67f);
                        color2 = color2.Mix(info.Color, 0.33f);
                        break;
                    case EquipmentAttackProcBonus.ProcStrength.Greater:
                        color1 = info.Color;
                        color2 = color2.Mix(info.Color, 0.67f);
                        color3 = color3.Mix(info.Color, 0.25f);
                        break;
                }
            }
        }
        // The palette combines all three colors into the item's stored color.
        item.Color = Engine.Palette.GetPaletteColor(color1, color2, color3);
    }

    /// <summary>
    /// Stamps each bonus with the item's ID before adding it, so the item must already be spawned.
    /// Bonuses are added in the collection's enumeration order.
    /// </summary>
    public static void SetBonuses (IEnumerable<IEquipmentBonus> bonuses, IEquippable item) {
        foreach (var bonus in bonuses) {
            bonus.SourceID = item.ID;
            item.AddBonus(bonus);
        }
    }

    /// <summary>
    /// All bonus draws happen before the base weapon is spawned. The entity only receives the
    /// finished collection.
    /// </summary>
    public static IEquippable CreateWeapon (Random random, EquipmentType type, ItemRarity rarity, int hazard, bool unidentified, bool cursed) {
        var bonuses = CreateWeaponBonuses(random, type, rarity, hazard, unidentified, cursed);
        var weapon = CreateWeaponInstance(type);
        SetBonuses(bonuses, weapon);
        return weapon;
    }

    /// <summary>
    /// A weapon rolls its headline bonus only above Common. It then takes maxRolls - 1 further
    /// bonuses, and finally always adds unnamed base damage at Common. A Common weapon therefore
    /// has only base damage, and an Uncommon one a single rolled bonus.
    /// </summary>
    public static ItemBonusCollection CreateWeaponBonuses (Random random, EquipmentType type, ItemRarity rarity, int hazard, bool unidentified, bool cursed) {
        var magical = GetDamageType(type) == Combat.DamageType.Magical;
        // Staves count as two-handed, so their rolled bonuses are doubled like those of two-handed
        // swords and axes.
        var twoHanded = type == EquipmentType.TwoHandedAxe || type == EquipmentType.TwoHandedSword || type == EquipmentType.Staff;
        var bonuses = new ItemBonusCollection();
        // A chance of -1 disables that roll, because NextDouble is never negative, while null
        // keeps the default chances. Passing the collection lets CreateWeaponBonus see bonuses
        // already chosen.
        if (rarity != ItemRarity.Common) bonuses.AddRange(rarity, RollUnidentCursed(random, CreateWeaponBonus(random, type, rarity, hazard, magical, twoHanded, bonuses), unidentified ? null : -1, cursed ? null : -1));

        // nextRarity starts one ShiftLeft step from the item's rarity and moves one further step
        // per iteration.
        var nextRarity = Rarity.ShiftLeft(rarity);
        var maxRolls = GetMaxRolls(rarity);
        // A Legendary weapon gets 1 + 3 rolled bonuses and an Epic one 1 + 2.
        for (int i = 0; i < maxRolls - 1; i++) {
            var thisRarity = nextRarity;
            nextRarity = Rarity.ShiftLeft(nextRarity);
            var bonusHazard = Math.Max(0, (int)rarity - (int)thisRarity);
            // bonusHazard is the gap between the item's rarity value and this roll's, floored at
            // 0. A roll at value 1 on a value-3 item is sized with hazard + 2.
            bonuses.AddRange(thisRarity, RollUnidentCursed(random, CreateWeaponBonus(random, type, thisRarity, hazard + bonusHazard, magical, twoHanded, bonuses), unidentified ? null : -1, cursed ? null : -1));
        }

        // Base damage is sized at hazard plus the rarity value, with at most 4 added. Hazard 3 at
        // rarity value 2 calls DmgBoost with 5.
        var possiblePlusStat = Math.Min(4, (int)rarity);
        // The weapon type sets the base damage shape. Daggers double one minimum roll, axes double
        // one maximum, and two-handed axes triple it. Two-handed swords and staves double both
        // rolls, while swords, wands and other types keep them. Types that draw one DmgBoost
        // instead of two leave random one step earlier for the coloring that follows.
        if (type == EquipmentType.Dagger) {
            var min = DmgBoost(random, hazard + possiblePlusStat, rarity);
            bonuses.Add(ItemRarity.Common, new EquipmentAttributeBonus(AttributeType.MinMeleeDamage, new ItemAttributeModifier(Entities.Attributes.ModifierType.Final, min * 2)) { Named = false });
        } else if (type == EquipmentType.Sword) {
            var min = DmgBoost(random, hazard + possiblePlusStat, rarity);
            var max = DmgBoost(random, hazard + possiblePlusStat, rarity);
            bonuses.Add(ItemRarity.Common, new EquipmentAttributeBonus(AttributeType.MinMeleeDamage, new ItemAttributeModifier(Entities.Attributes.ModifierType.Final, min)) { Named = false });
            bonuses.Add(ItemRarity.Common, new EquipmentAttributeBonus(AttributeType.MaxMeleeDamage, new ItemAttributeModifier(Entities.Attributes.ModifierType.Final, max)) { Named = false });
        } else if (type == EquipmentType.TwoHandedSword) {
            var min = DmgBoost(random, hazard + possiblePlusStat, rarity);
            var max = DmgBoost(random, hazard + possiblePlusStat, rarity);
            bonuses.Add(ItemRarity.Common, new EquipmentAttributeBonus(AttributeType.MinMeleeDamage, new ItemAttributeModifier(Entities.Attributes.ModifierType.Final, min * 2)) { Named = false });
            bonuses.Add(ItemRarity.Common, new EquipmentAttributeBonus(AttributeType.MaxMeleeDamage, new ItemAttributeModifier(Entities.Attributes.ModifierType.Final, max * 2)) { Named = false });
        } else if (type == EquipmentType.Axe) {
            var max = DmgBoost(random, hazard + possiblePlusStat, rarity);
            bonuses.Add(ItemRarity.Common, new EquipmentAttributeBonus(AttributeType.MaxMeleeDamage, new ItemAttributeModifier(Entities.Attributes.ModifierType.Final, max * 2)) { Named = false });
        } else if (type == EquipmentType.TwoHandedAxe) {
            var max = DmgBoost(random, hazard + possiblePlusStat, rarity);
            bonuses.Add(ItemRarity.Common, new EquipmentAttributeBonus(AttributeType.MaxMeleeDamage, new ItemAttributeModifier(Entities.Attributes.ModifierType.Final, max * 3)) { Named = false });
        } else if (type == EquipmentType.Wand) {
            var min = DmgBoost(random, hazard + possiblePlusStat, rarity);
            var max = DmgBoost(random, hazard + possiblePlusStat, rarity);
            bonuses.Add(ItemRarity.Common, new EquipmentAttributeBonus(AttributeType.MinMagicDamage, new ItemAttributeModifier(Entities.Attributes.ModifierType.Final, min)) { Named = false });
            bonuses.Add(ItemRarity.Common, new EquipmentAttributeBonus(AttributeType.MaxMagicDamage, new ItemAttributeModifier(Entities.Attributes.ModifierType.Final, max)) { Named = false });
        } else if (type == EquipmentType.Staff) {
            var min = DmgBoost(random, hazard + possiblePlusStat, rarity);
            var max = DmgBoost(random, hazard + possiblePlusStat, rarity);
            bonuses.Add(ItemRarity.Common, new EquipmentAttributeBonus(AttributeType.MinMagicDamage, new ItemAttributeModifier(Entities.Attributes.ModifierType.Final, min * 2)) { Named = false });
            bonuses.Add(ItemRarity.Common, new EquipmentAttributeBonus(AttributeType.MaxMagicDamage, new ItemAttributeModifier(Entities.Attributes.ModifierType.Final, max * 2)) { Named = false });
        } else {
            // Types not listed above get sword-style melee damage.
            var min = DmgBoost(random, hazard + possiblePlusStat, rarity);
            var max = DmgBoost(random, hazard + possiblePlusStat, rarity);
            bonuses.Add(ItemRarity.Common, new EquipmentAttributeBonus(AttributeType.MinMeleeDamage, new ItemAttributeModifier(Entities.Attributes.ModifierType.Final, min)) { Named = false });
            bonuses.Add(ItemRarity.Common, new EquipmentAttributeBonus(AttributeType.MaxMeleeDamage, new ItemAttributeModifier(Entities.Attributes.ModifierType.Final, max)) { Named = false });
        }

        return bonuses;
    }

    /// <summary>
    /// Maps a weapon type to its base entity name. The default label sits with Sword, so any
    /// unlisted type spawns a sword. The as cast gives null if the spawned entity is not
    /// IEquippable.
    /// </summary>
    static IEquippable CreateWeaponInstance (EquipmentType type) {
        switch (type) {
            default:
            case EquipmentType.Sword:
                return MidBoss.Entities.Spawner.SpawnEntity("BaseSword") as IEquippable;
            case EquipmentType.Axe:
                return MidBoss.Entities.Spawner.SpawnEntity("BaseAxe") as IEquippable;
            case EquipmentType.Dagger:
                return MidBoss.Entities.Spawner.SpawnEntity("BaseDagger") as IEquippable;
            case EquipmentType.Wand:
                return MidBoss.Entities.Spawner.SpawnEntity("BaseWand") as IEquippable;
            case EquipmentType.TwoHandedSword:
                return MidBoss.Entities.Spawner.SpawnEntity("BaseTwoHandedSword") as IEquippable;
            case EquipmentType.TwoHandedAxe:
                return MidBoss.Entities.Spawner.SpawnEntity("BaseTwoHandedAxe") as IEquippable;
            case EquipmentType.Staff:
                return MidBoss.Entities.Spawner.SpawnEntity("BaseStaff") as IEquippable;
        }
    }

    /// <summary>
    /// Returns the bonuses for one weapon roll at the given rarity. The proc chances, the returning
    /// chance and proc contents use classRandom, while the choice among ordinary bonuses and their
    /// sizes use random.
    /// </summary>
    public static List<IEquipmentBonus> CreateWeaponBonus (Random random, EquipmentType type, ItemRarity rarity, int hazard, bool magical, bool twoHanded, ItemBonusCollection currentBonuses) {
        // random must be a MersenneTwister or a Xorshift: for any other type the as cast yields
        // null and reading Seed throws. classRandom's sequence depends only on the Seed value read
        // here, and its draws do not advance random.
        var rSeed = random is Galsavel.Framework.Random.MersenneTwister mt ? (int)mt.Seed : (random as Galsavel.Framework.Random.Xorshift).Seed;
        var classRandom = new Galsavel.Framework.Random.MersenneTwister(rSeed);
        // A null collection makes the lifted comparison false. Once the item has a proc, every
        // later roll skips the proc chances.
        var hasProc = currentBonuses?.Where(b => b is EquipmentAttackProcBonus).Take(1).Count() > 0;
        switch (rarity) {
            case ItemRarity.Legendary:
                // A Legendary roll without a proc has a 20% chance of a Greater proc. Otherwise a
                // coin flip on random picks a meta attribute or an ability.
                if (!hasProc && classRandom.NextDouble() < 0.2)
                    return new() { EquipmentAttackProcBonus.RandomBonus(classRandom, EquipmentAttackProcBonus.ProcStrength.Greater) };
                var which = random.Next(2);
                if (which == 0) {
                    var metaBoost = MetaBoost(random, hazard);
                    // Flat boosts double on two-handed weapons.
                    if (twoHanded)
                        metaBoost *= 2;
                    return new() { new EquipmentAttributeBonus(RandomMeta(random), new(Entities.Attributes.ModifierType.Final, metaBoost)) };
                } else {
                    // The pool is copied so the class-specific additions never reach the shared
                    // weaponAbilities list.
                    var abilities = new List<Type>(weaponAbilities);
                    if (magical)
                        abilities.Add(typeof(Entities.Abilities.StaffMaster));
                    else {
                        abilities.Add(typeof(Entities.Abilities.WeaponMaster));
                        // Swordplay joins the pool only for swords, two-handed swords and daggers.
                        // Magical weapons get StaffMaster in place of WeaponMaster.
                        if (type == EquipmentType.Sword || type == EquipmentType.TwoHandedSword || type == EquipmentType.Dagger)
                            abilities.Add(typeof(Entities.Abilities.Swordplay));
                    }
                    // With count at 1, the list holds a single ability, drawn uniformly from the
                    // copied pool.
                    int count = 1;
                    var list = new List<IEquipmentBonus>(count);
                    for (int i = 0; i < count; i++) {
                        var next = random.Next(abilities.Count);
                        list.Add(new EquipmentAbilityBonus(abilities[next]));
                    }
                    return list;
                }
            case ItemRarity.Epic:
                // epicChoices sets the proc and returning odds (1 in epicChoices) and the size of
                // the fallback choice. Melee types get 4 with returning possible, wands, staves
                // and shields get 4 without it, and anything else gets 3.
                int epicChoices;
                bool canReturn;
                switch (type) {
                    default:
                        epicChoices = 3;
                        canReturn = false;
                        break;
                    case EquipmentType.Sword:
                    case EquipmentType.TwoHandedSword:
                    case EquipmentType.Dagger:
                    case EquipmentType.Axe:
                    case EquipmentType.TwoHandedAxe:
                        epicChoices = 4;
                        canReturn = true;
                        break;
                    case EquipmentType.Wand:
                    case EquipmentType.Staff:
                    case EquipmentType.Shield:
                        epicChoices = 4;
                        canReturn = false;
                        break;
                }
                if (!hasProc && classRandom.NextDouble() < (1.0 / epicChoices))
                    return new() { EquipmentAttackProcBonus.RandomBonus(classRandom, EquipmentAttackProcBonus.ProcStrength.Normal) };
                // For a sword without a proc, the proc chance is 1/4. Returning then takes 1/4 of
                // the remaining 3/4, and evasion, stealth and mastery split the rest evenly.
                if (canReturn && classRandom.NextDouble() < 1.0 / epicChoices)
                    return new() { new EquipmentReturningBonus() };
                // Next(epicChoices - 1) yields 0 to 2 when epicChoices is 4, which can reach the
                // mastery branch. With 3 it yields only 0 or 1, so types on the default path never
                // reach the throwing default below.
                var which2 = random.Next(epicChoices - 1);
                if (which2 == 0) {
                    var evasion = EvasionBoost(random, hazard);
                    if (twoHanded)
                        evasion *= 2;
                    return new() { new EquipmentAttributeBonus(AttributeType.Evasion, new(Entities.Attributes.ModifierType.Base, evasion)) };
                } else if (which2 == 1) {
                    var stealth = StealthBoost(random, hazard);
                    if (twoHanded)
                        stealth *= 2;
                    return new() { new EquipmentAttributeBonus(AttributeType.Stealth, new(Entities.Attributes.ModifierType.Final, stealth)) };
                } else {
                    switch (type) {
                        default:
                            throw new NotImplementedException("Unknown weapon equipment type " + type);
                        case EquipmentType.Sword:
                            return new() { new EquipmentMasteryBonus(typeof(Entities.Masteries.SwordMastery)) };
                        case EquipmentType.Axe:
                            return new() { new EquipmentMasteryBonus(typeof(Entities.Masteries.AxeMastery)) };
                        case EquipmentType.TwoHandedSword:
                            return new() { new EquipmentMasteryBonus(typeof(Entities.Masteries.TwoHandedSwordMastery)) };
                        case EquipmentType.TwoHandedAxe:
                            return new() { new EquipmentMasteryBonus(typeof(Entities.Masteries.TwoHandedAxeMastery)) };
                        case EquipmentType.Dagger:
                            return new() { new EquipmentMasteryBonus(typeof(Entities.Masteries.DaggerMastery)) };
                        // Shields arrive here only through direct calls, since CreateEquipment
                        // sends shields to CreateShield.
                        case EquipmentType.Shield:
                            return new() { new EquipmentMasteryBonus(typeof(Entities.Masteries.ShieldMastery)) };
                        case EquipmentType.Staff:
                            return new() { new EquipmentMasteryBonus(typeof(Entities.Masteries.StaffMastery)) };
                        case EquipmentType.Wand:
                            return new() { new EquipmentMasteryBonus(typeof(Entities.Masteries.WandMastery)) };
                    }
                }
            case ItemRarity.Rare:
                // A Rare roll gets a Lesser proc 1 time in 7 when the item has none yet. Otherwise
                // it takes one of six equally likely outcomes.
                if (!hasProc && classRandom.NextDouble() < 1.0 / 7)
                    return new() { EquipmentAttackProcBonus.RandomBonus(classRandom, EquipmentAttackProcBonus.ProcStrength.Lesser) };
                // At Rare, non-magical weapons may roll magic damage, Resistance or Spirit.
                // Magical weapons may instead roll melee damage, Toughness or Endurance. Accuracy,
                // Critical and Constitution are open to both.
                if (!magical) {
                    var which3 = random.Next(6);
                    if (which3 == 0) {
                        var accBoost = AccBoost(random, hazard);
                        if (twoHanded)
                            accBoost *= 2;
                        return new() { new EquipmentAttributeBonus(AttributeType.Accuracy, new(Entities.Attributes.ModifierType.Base, accBoost)) };
                    } else if (which3 == 1) {
                        var critBoost = CritBoost(random, hazard);
                        if (twoHanded)
                            critBoost *= 2;
                        return new() { new EquipmentAttributeBonus(AttributeType.Critical, new(Entities.Attributes.ModifierType.Base, critBoost)) };
                    } else if (which3 == 2) {
                        var min = DmgBoost(random, hazard);
                        var max = DmgBoost(random, hazard);
                        if (twoHanded) {
                            // Two-handed damage grows by half with integer division: 3 becomes 4
                            // and 1 stays 1.
                            min = min * 3 / 2;
                            max = max * 3 / 2;
                        }
                        return new() { new EquipmentAttributeBonus(AttributeType.MinMagicDamage, new(Entities.Attributes.ModifierType.Final, min)), new EquipmentAttributeBonus(AttributeType.MaxMagicDamage, new(Entities.Attributes.ModifierType.Final, max)) };
                    } else if (which3 == 3) {
                        var boost = StatBoost(random, hazard);
                        if (twoHanded)
                            boost *= 2;
                        return new() { new EquipmentAttributeBonus(AttributeType.Resistance, new(Entities.Attributes.ModifierType.Final, boost)) };
                    } else if (which3 == 4) {
                        var boost = StatBoost(random, hazard);
                        if (twoHanded)
                            boost *= 2;
                        return new() { new EquipmentAttributeBonus(AttributeType.Constitution, new(Entities.Attributes.ModifierType.Final, boost)) };
                    } else {
                        var boost = StatBoost(random, hazard);
                        if (twoHanded)
                            boost *= 2;
                        return new() { new EquipmentAttributeBonus(AttributeType.Spirit, new(Entities.Attributes.ModifierType.Final, boost)) };
                    }
                } else {
                    var which3 = random.Next(6);
                    if (which3 == 0) {
                        var accBoost = AccBoost(random, hazard);
                        if (twoHanded)
                            accBoost *= 2;
                        return new() { new EquipmentAttributeBonus(AttributeType.Accuracy, new(Entities.Attributes.ModifierType.Base, accBoost)) };
                    } else if (which3 == 1) {
                        var critBoost = CritBoost(random, hazard);
                        if (twoHanded)
                            critBoost *= 2;
                        return new() { new EquipmentAttributeBonus(AttributeType.Critical, new(Entities.Attributes.ModifierType.Base, critBoost)) };
                    } else if (which3 == 2) {
                        var min = DmgBoost(random, hazard);
                        var max = DmgBoost(random, hazard);
                        if (twoHanded) {
                            min = min * 3 / 2;
                            max = max * 3 / 2;
                        }
                        return new() { new EquipmentAttributeBonus(AttributeType.MinMeleeDamage, new(Entities.Attributes.ModifierType.Final, min)), new EquipmentAttributeBonus(AttributeType.MaxMeleeDamage, new(Entities.Attributes.ModifierType.Final, max)) };
                    } else if (which3 == 3) {
                        var boost = StatBoost(random, hazard);
                        if (twoHanded)
                            boost *= 2;
                        return new() { new EquipmentAttributeBonus(AttributeType.Toughness, new(Entities.Attributes.ModifierType.Final, boost)) };
                    } else if (which3 == 4) {
                        var boost = StatBoost(random, hazard);
                        if (twoHanded)
                            boost *= 2;
                        return new() { new EquipmentAttributeBonus(AttributeType.Constitution, new(Entities.Attributes.ModifierType.Final, boost)) };
                    } else {
                        var boost = StatBoost(random, hazard);
                        if (twoHanded)
                            boost *= 2;
                        return new() { new EquipmentAttributeBonus(AttributeType.Endurance, new(Entities.Attributes.ModifierType.Final, boost)) };
                    }
                }
            // Common, Uncommon and any unmatched rarity take one of nine outcomes. Values 5 and 6
            // share one attribute, giving it 2/9 odds against 1/9 for each other outcome.
            default:
                // The non-magical set is melee damage, Power, Force, Toughness, Endurance,
                // Strength (double odds) or Focus.
                if (!magical) {
                    var which4 = random.Next(9);
                    if (which4 == 0) {
                        var min = DmgBoost(random, hazard);
                        var max = DmgBoost(random, hazard);
                        if (twoHanded) {
                            min = min * 3 / 2;
                            max = max * 3 / 2;
                        }
                        return new() { new EquipmentAttributeBonus(AttributeType.MinMeleeDamage, new(Entities.Attributes.ModifierType.Final, min)), new EquipmentAttributeBonus(AttributeType.MaxMeleeDamage, new(Entities.Attributes.ModifierType.Final, max)) };
                    } else if (which4 == 1) {
                        var boost = StatBoost(random, hazard);
                        if (twoHanded)
                            boost *= 2;
                        return new() { new EquipmentAttributeBonus(AttributeType.Power, new(Entities.Attributes.ModifierType.Final, boost)) };
                    } else if (which4 == 2) {
                        var boost = StatBoost(random, hazard);
                        if (twoHanded)
                            boost *= 2;
                        return new() { new EquipmentAttributeBonus(AttributeType.Force, new(Entities.Attributes.ModifierType.Final, boost)) };
                    } else if (which4 == 3) {
                        var boost = StatBoost(random, hazard);
                        if (twoHanded)
                            boost *= 2;
                        return new() { new EquipmentAttributeBonus(AttributeType.Toughness, new(Entities.Attributes.ModifierType.Final, boost)) };
                    } else if (which4 == 4) {
                        var boost = StatBoost(random, hazard);
                        if (twoHanded)
                            boost *= 2;
                        return new() { new EquipmentAttributeBonus(AttributeType.Endurance, new(Entities.Attributes.ModifierType.Final, boost)) };
                    } else if (which4 >= 5 && which4 <= 6) {
                        var boost = StatBoost(random, hazard);
                        if (twoHanded)
                            boost *= 2;
                        return new() { new EquipmentAttributeBonus(AttributeType.Strength, new(Entities.Attributes.ModifierType.Final, boost)) };
                    } else {
                        var boost = StatBoost(random, hazard);
                        if (twoHanded)
                            boost *= 2;
                        return new() { new EquipmentAttributeBonus(AttributeType.Focus, new(Entities.Attributes.ModifierType.Final, boost)) };
                    }
                } else {
                    // The magical set is magic damage, Strength, Focus, Resistance, Spirit, Power
                    // (double odds) or Force.
                    var which4 = random.Next(9);
                    if (which4 == 0) {
                        var min = DmgBoost(random, hazard);
                        var max = DmgBoost(random, hazard);
                        if (twoHanded) {
                            min = min * 3 / 2;
                            max = max * 3 / 2;
                        }
                        return new() { new EquipmentAttributeBonus(AttributeType.MinMagicDamage, new(Entities.Attributes.ModifierType.Final, min)), new EquipmentAttributeBonus(AttributeType.MaxMagicDamage, new(Entities.Attributes.ModifierType.Final, max)) };
                    } else if (which4 == 1) {
                        var boost = StatBoost(random, hazard);
                        if (twoHanded)
                            boost *= 2;
                        return new() { new EquipmentAttributeBonus(AttributeType.Strength, new(Entities.Attributes.ModifierType.Final, boost)) };
                    } else if (which4 == 2) {
                        var boost = StatBoost(random, hazard);
                        if (twoHanded)
                            boost *= 2;
                        return new() { new EquipmentAttributeBonus(AttributeType.Focus, new(Entities.Attributes.ModifierType.Final, boost)) };
                    } else if (which4 == 3) {
                        var boost = StatBoost(random, hazard);
                        if (twoHanded)
                            boost *= 2;
                        return new() { new EquipmentAttributeBonus(AttributeType.Resistance, new(Entities.Attributes.ModifierType.Final, boost)) };
                    } else if (which4 == 4) {
                        var boost = StatBoost(random, hazard);
                        if (twoHanded)
                            boost *= 2;
                        return new() { new EquipmentAttributeBonus(AttributeType.Spirit, new(Entities.Attributes.ModifierType.Final, boost)) };
                    } else if (which4 >= 5 && which4 <= 6) {
                        var boost = StatBoost(random, hazard);
                        if (twoHanded)
                            boost *= 2;
                        return new() { new EquipmentAttributeBonus(AttributeType.Power, new(Entities.Attributes.ModifierType.Final, boost)) };
                    } else {
                        var boost = StatBoost(random, hazard);
                        if (twoHanded)
                            boost *= 2;
                        return new() { new EquipmentAttributeBonus(AttributeType.Force, new(Entities.Attributes.ModifierType.Final, boost)) };
                    }
                }
        }
    }

    /// <summary>
    /// Rolls the bonuses first, then spawns BaseShield and attaches them.
    /// </summary>
    public static IEquippable CreateShield (Random random, ItemRarity rarity, int hazard, bool unidentified, bool cursed) {
        var bonuses = CreateShieldBonuses(random, rarity, hazard, unidentified, cursed);
        var shield = MidBoss.Entities.Spawner.SpawnEntity("BaseShield") as IEquippable;
        SetBonuses(bonuses, shield);
        return shield;
    }

    /// <summary>
    /// Unlike weapons, shields roll a bonus at their own rarity even when Common, then take
    /// maxRolls further rolls.
    /// </summary>
    public static ItemBonusCollection CreateShieldBonuses (Random random, ItemRarity rarity, int hazard, bool unidentified, bool cursed) {
        var bonuses = new ItemBonusCollection();
        var bonus = CreateShieldBonus(random, rarity, hazard);
        // Bonuses at Common rarity are marked unnamed and skip the curse and identification rolls.
        // Others are rolled in place, and RollUnidentCursed's return value is not needed.
        if (rarity == ItemRarity.Common) {
            foreach (var b in bonus)
                b.Named = false;
        } else
            RollUnidentCursed(random, bonus, unidentified ? null : -1, cursed ? null : -1);
        bonuses.AddRange(rarity, bonus);

        var nextRarity = Rarity.ShiftLeft(rarity);
        var maxRolls = GetMaxRolls(rarity);
        // This is one roll more than a weapon gets: an Epic shield has 1 + 3 rolled bonuses plus
        // its DR bonus.
        for (int i = 0; i < maxRolls; i++) {
            var thisRarity = nextRarity;
            nextRarity = Rarity.ShiftLeft(nextRarity);
            var bonusHazard = Math.Max(0, (int)rarity - (int)thisRarity);
            var added = CreateShieldBonus(random, thisRarity, hazard + bonusHazard);
            if (thisRarity == ItemRarity.Common) {
                foreach (var b in added)
                    b.Named = false;
            } else
                RollUnidentCursed(random, added, unidentified ? null : -1, cursed ? null : -1);
            bonuses.AddRange(thisRarity, added);
        }

        // The damage-reduction pair comes from a separate generator rebuilt from random's Seed, so
        // it takes no values from random. random must be a MersenneTwister or a Xorshift.
        var rSeed = random is Galsavel.Framework.Random.MersenneTwister mt ? (int)mt.Seed : (random as Galsavel.Framework.Random.Xorshift).Seed;
        var shieldRandom = new Galsavel.Framework.Random.MersenneTwister(rSeed);
        EquipmentDRBonus drBonus = null;
        // The switch has only a default section, so every shield gets exactly one DR bonus.
        switch (rarity) {
            default:
                // With rarity value r, the total comes from Next(6 + min(2, (r + 1) / 2), 11 -
                // max(0, 2 - r)), upper bound exclusive. r = 0 gives 6 to 8, and r = 4 gives 8 to
                // 10.
                var otherBonus = Galsavel.Framework.Calc.Clamp(((int)rarity + 1) / 2, 0, 2);
                var overallBonus = Math.Abs(Galsavel.Framework.Calc.Clamp((int)rarity - 2, -2, 0));
                var r = shieldRandom.Next(6 + otherBonus, 11 - overallBonus);
                // The total is split at a uniform point, so the two values always sum to it. A
                // total of 7 can split anywhere from 0 and 7 to 7 and 0.
                var left = shieldRandom.Next(0, r + 1);
                var right = r - left;
                drBonus = new EquipmentDRBonus(left, right);
                // DR is stored at Common rarity, like weapon base damage.
                bonuses.Add(ItemRarity.Common, drBonus);
                break;
        }
        return bonuses;
    }

    /// <summary>
    /// Picks one shield bonus, with every outcome within a rarity equally likely. Legendary gives a
    /// meta attribute or an ability, Epic gives stealth, crit, mastery or accuracy, Rare gives one
    /// of four stats, and lower rarities give one of three.
    /// </summary>
    public static List<IEquipmentBonus> CreateShieldBonus (Random random, ItemRarity rarity, int hazard) {
        switch (rarity) {
            case ItemRarity.Legendary:
                // which is declared here and reused by later case sections, because all sections
                // of a switch share one scope.
                var which = random.Next(2);
                if (which == 0) {
                    var metaBoost = MetaBoost(random, hazard);
                    return new() { new EquipmentAttributeBonus(RandomMeta(random), new(Entities.Attributes.ModifierType.Final, metaBoost)) };
                } else {
                    var ability = random.Next(shieldAbilities.Count);
                    return new() { new EquipmentAbilityBonus(shieldAbilities[ability]) };
                }
            case ItemRarity.Epic:
                which = random.Next(4);
                if (which == 0) {
                    var stealth = StealthBoost(random, hazard);
                    return new() { new EquipmentAttributeBonus(AttributeType.Stealth, new(Entities.Attributes.ModifierType.Final, stealth)) };
                } else if (which == 1) {
                    var crit = CritBoost(random, hazard);
                    return new() { new EquipmentAttributeBonus(AttributeType.Critical, new(Entities.Attributes.ModifierType.Base, crit)) };
                } else if (which == 2) {
                    return new() { new EquipmentMasteryBonus(typeof(Entities.Masteries.ShieldMastery)) };
                } else {
                    var acc = AccBoost(random, hazard);
                    return new() { new EquipmentAttributeBonus(AttributeType.Accuracy, new(Entities.Attributes.ModifierType.Base, acc)) };
                }
            case ItemRarity.Rare:
                which = random.Next(4);
                if (which == 0) {
                    var boost = StatBoost(random, hazard);
                    return new() { new EquipmentAttributeBonus(AttributeType.Power, new(Entities.Attributes.ModifierType.Final, boost)) };
                } else if (which == 1) {
                    var boost = StatBoost(random, hazard);
                    return new() { new EquipmentAttributeBonus(AttributeType.Force, new(Entities.Attributes.ModifierType.Final, boost)) };
                } else if (which == 2) {
                    var boost = StatBoost(random, hazard);
                    return new() { new EquipmentAttributeBonus(AttributeType.Endurance, new(Entities.Attributes.ModifierType.Final, boost)) };
                } else {
                    var boost = StatBoost(random, hazard);
                    return new() { new EquipmentAttributeBonus(AttributeType.Spirit, new(Entities.Attributes.ModifierType.Final, boost)) };
                }
            case ItemRarity.Uncommon:
                which = random.Next(3);
                if (which == 0) {
                    var boost = StatBoost(random, hazard);
                    return new() { new EquipmentAttributeBonus(AttributeType.Strength, new(Entities.Attributes.ModifierType.Final, boost)) };
                } else if (which == 1) {
                    var boost = StatBoost(random, hazard);
                    return new() { new EquipmentAttributeBonus(AttributeType.Focus, new(Entities.Attributes.ModifierType.Final, boost)) };
                } else {
                    var boost = StatBoost(random, hazard);
                    return new() { new EquipmentAttributeBonus(AttributeType.Constitution, new(Entities.Attributes.ModifierType.Final, boost)) };
                }
            // Every rarity not named above falls here, so Common shields get Toughness, Resistance
            // or Evasion.
            default:
                which = random.Next(3);
                if (which == 0) {
                    var boost = StatBoost(random, hazard);
                    return new() { new EquipmentAttributeBonus(AttributeType.Toughness, new(Entities.Attributes.ModifierType.Final, boost)) };
                } else if (which == 1) {
                    var boost = StatBoost(random, hazard);
                    return new() { new EquipmentAttributeBonus(AttributeType.Resistance, new(Entities.Attributes.ModifierType.Final, boost)) };
                } else {
                    var boost = EvasionBoost(random, hazard);
                    return new() { new EquipmentAttributeBonus(AttributeType.Evasion, new(Entities.Attributes.ModifierType.Base, boost)) };
                }
        }
    }

    public static IEquippable CreateBoots (Random random, ItemRarity rarity, int hazard, bool unidentified, bool cursed, Equipment.BootsType? type = null) {
        // A null type is chosen by random.Enum, which receives Other. Any value other than Light,
        // Other included, spawns heavy boots, but the chosen value itself goes on to the bonus
        // rolls.
        var bootsType = type ?? random.Enum(Equipment.BootsType.Other);
        string baseClass;
        switch (bootsType) {
            default:
            case Equipment.BootsType.Heavy:
                baseClass = "BaseHeavyBoots";
                break;
            case Equipment.BootsType.Light:
                baseClass = "BaseLightBoots";
                break;
        }
        var bonuses = CreateBootsBonuses(random, rarity, hazard, unidentified, cursed, bootsType);
        var boots = MidBoss.Entities.Spawner.SpawnEntity(baseClass) as IEquippable;
        SetBonuses(bonuses, boots);
        return boots;
    }

    /// <summary>
    /// Same roll structure as shields, without a DR bonus.
    /// </summary>
    public static ItemBonusCollection CreateBootsBonuses (Random random, ItemRarity rarity, int hazard, bool unidentified, bool cursed, Equipment.BootsType bootsType) {
        var bonuses = new ItemBonusCollection();
        var bonus = CreateBootsBonus(random, rarity, hazard, bootsType);
        if (rarity == ItemRarity.Common) {
            foreach (var b in bonus)
                b.Named = false;
        } else
            RollUnidentCursed(random, bonus, unidentified ? null : -1, cursed ? null : -1);
        bonuses.AddRange(rarity, bonus);

        var nextRarity = Rarity.ShiftLeft(rarity);
        var maxRolls = GetMaxRolls(rarity);
        for (int i = 0; i < maxRolls; i++) {
            var thisRarity = nextRarity;
            nextRarity = Rarity.ShiftLeft(nextRarity);
            var bonusHazard = Math.Max(0, (int)rarity - (int)thisRarity);
            var added = CreateBootsBonus(random, thisRarity, hazard + bonusHazard, bootsType);
            if (thisRarity == ItemRarity.Common) {
                foreach (var b in added)
                    b.Named = false;
            } else
                RollUnidentCursed(random, added, unidentified ? null : -1, cursed ? null : -1);
            bonuses.AddRange(thisRarity, added);
        }

        return bonuses;
    }

    public static List<IEquipmentBonus> CreateBootsBonus (Random random, ItemRarity rarity, int hazard, Equipment.BootsType type) {
        Dictionary<ItemRarity, List<AttributeType>> classBonuses;
        // Heavy and Light select their own table, while Other and any unknown type use the heavy
        // table.
        switch (type) {
            default:
            case Equipment.BootsType.Heavy:
                classBonuses = heavyBootsBonuses;
                break;
            case Equipment.BootsType.Light:
                classBonuses = lightBootsBonuses;
                break;
        }
        switch (rarity) {
            case ItemRarity.Legendary:
                var which = random.Next(2);
                if (which == 0) {
                    var metaBoost = MetaBoost(random, hazard);
                    return new() { new EquipmentAttributeBonus(RandomMeta(random), new(Entities.Attributes.ModifierType.Final, metaBoost)) };
                } else {
                    var ability = random.Next(bootsAbilities.Count);
                    return new() { new EquipmentAbilityBonus(bootsAbilities[ability]) };
                }
            case ItemRarity.Epic:
                // Epic boots get their class mastery on a 0 (1 in 3) unless the type is Other, and
                // a Speed bonus otherwise. SpeedBoost always returns 1.
                which = random.Next(3);
                if (which == 0 && type != Equipment.BootsType.Other) {
                    switch (type) {
                        default:
                        case Equipment.BootsType.Heavy:
                            return new() { new EquipmentMasteryBonus(typeof(Entities.Masteries.HeavyBootsMastery)) };
                        case Equipment.BootsType.Light:
                            return new() { new EquipmentMasteryBonus(typeof(Entities.Masteries.LightBootsMastery)) };
                    }
                } else {
                    var speed = SpeedBoost(random, hazard);
                    return new() { new EquipmentAttributeBonus(AttributeType.Speed, new(Entities.Attributes.ModifierType.Final, speed)) };
                }
            case ItemRarity.Rare:
                // Rare offers Critical and Accuracy plus each table attribute, all equally likely.
                // Heavy boots therefore have four outcomes, with Focus at 2 and Strength at 3.
                var choice = random.Next(2 + classBonuses[rarity].Count);
                if (choice == 0) {
                    var crit = CritBoost(random, hazard);
                    return new() { new EquipmentAttributeBonus(AttributeType.Critical, new(Entities.Attributes.ModifierType.Base, crit)) };
                } else if (choice == 1) {
                    var acc = AccBoost(random, hazard);
                    return new() { new EquipmentAttributeBonus(AttributeType.Accuracy, new(Entities.Attributes.ModifierType.Base, acc)) };
                } else {
                    var boost = StatBoost(random, hazard);
                    // Subtracting the two fixed choices turns choice into an index into the class
                    // list.
                    choice -= 2;
                    return new() { new EquipmentAttributeBonus(classBonuses[rarity][choice], new(Entities.Attributes.ModifierType.Final, boost)) };
                }
            case ItemRarity.Uncommon:
                // Uncommon works the same way, with Evasion and Stealth as the fixed choices.
                choice = random.Next(2 + classBonuses[rarity].Count);
                if (choice == 0) {
                    var evasion = EvasionBoost(random, hazard);
                    return new() { new EquipmentAttributeBonus(AttributeType.Evasion, new(Entities.Attributes.ModifierType.Base, evasion)) };
                } else if (choice == 1) {
                    var stealth = StealthBoost(random, hazard);
                    return new() { new EquipmentAttributeBonus(AttributeType.Stealth, new(Entities.Attributes.ModifierType.Final, stealth)) };
                } else {
                    choice -= 2;
                    var boost = StatBoost(random, hazard);
                    return new() { new EquipmentAttributeBonus(classBonuses[rarity][choice], new(Entities.Attributes.ModifierType.Final, boost)) };
                }
            // The remaining rarities pick from the table alone, so a Common bonus on either boots
            // class raises Toughness. Any rarity that reaches this branch must be a key of the
            // table.
            default:
                choice = random.Next(classBonuses[rarity].Count);
                var boost2 = StatBoost(random, hazard);
                return new() { new EquipmentAttributeBonus(classBonuses[rarity][choice], new(Entities.Attributes.ModifierType.Final, boost2)) };
        }
    }

    public static IEquippable CreateArmor (Random random, ItemRarity rarity, int hazard, bool unidentified, bool cursed, Equipment.ArmorType? type = null) {
        // Unmatched types, Other included, spawn plate armor. The chosen value still drives the
        // bonus rolls and the DR rolls.
        var armorType = type ?? random.Enum(Equipment.ArmorType.Other);
        string baseClass;
        switch (armorType) {
            default:
            case Equipment.ArmorType.Plate:
                baseClass = "BasePlateArmor";
                break;
            case Equipment.ArmorType.Leather:
                baseClass = "BaseLeatherArmor";
                break;
            case Equipment.ArmorType.Cloth:
                baseClass = "BaseClothArmor";
                break;
        }
        var bonuses = CreateArmorBonuses(random, rarity, hazard, unidentified, cursed, armorType);
        var armor = MidBoss.Entities.Spawner.SpawnEntity(baseClass) as IEquippable;
        SetBonuses(bonuses, armor);
        return armor;
    }

    /// <summary>
    /// Same shape as the shield version: a bonus at the armor's rarity, then maxRolls more at
    /// shifted rarities, then one DR bonus. The DR values come from a generator rebuilt from
    /// random's Seed, so random must be a MersenneTwister or a Xorshift.
    /// </summary>
    public static ItemBonusCollection CreateArmorBonuses (Random random, ItemRarity rarity, int hazard, bool unidentified, bool cursed, Equipment.ArmorType armorType) {
        var bonuses = new ItemBonusCollection();
        var bonus = CreateArmorBonus(random, rarity, hazard, armorType);
        if (rarity == ItemRarity.Common) {
            foreach (var b in bonus)
                b.Named = false;
        } else
            RollUnidentCursed(random, bonus, unidentified ? null : -1, cursed ? null : -1);
        bonuses.AddRange(rarity, bonus);

        var nextRarity = Rarity.ShiftLeft(rarity);
        var maxRolls = GetMaxRolls(rarity);
        for (int i = 0; i < maxRolls; i++) {
            var thisRarity = nextRarity;
            nextRarity = Rarity.ShiftLeft(nextRarity);
            var bonusHazard = Math.Max(0, (int)rarity - (int)thisRarity);
            var added = CreateArmorBonus(random, thisRarity, hazard + bonusHazard, armorType);
            if (thisRarity == ItemRarity.Common) {
                foreach (var b in added)
                    b.Named = false;
            } else
                RollUnidentCursed(random, added, unidentified ? null : -1, cursed ? null : -1);
            bonuses.AddRange(thisRarity, added);
        }

        var rSeed = random is Galsavel.Framework.Random.MersenneTwister mt ? (int)mt.Seed : (random as Galsavel.Framework.Random.Xorshift).Seed;
        var armorRandom = new Galsavel.Framework.Random.MersenneTwister(rSeed);
        // otherBonus is the rarity value less 1, kept within 0 to 3, and overallBonus is 2 less
        // the rarity value, floored at 0. r = 0 gives 0 and 2, and r = 4 gives 3 and 0.
        var otherBonus = Galsavel.Framework.Calc.Clamp((int)rarity - 1, 0, 3);
        var overallBonus = Math.Abs(Galsavel.Framework.Calc.Clamp((int)rarity - 2, -2, 0));
        EquipmentDRBonus drBonus;
        switch (armorType) {
            // Leather and any other type take two rolls from the same middle range, with
            // otherBonus reduced by one. r = 0 gives each value 5 to 8, and r = 4 gives 7 to 10.
            default:
                otherBonus = Math.Max(otherBonus - 1, 0);
                drBonus = new EquipmentDRBonus(armorRandom.Next(5 + otherBonus, 11 - overallBonus), armorRandom.Next(5 + otherBonus, 11 - overallBonus));
                break;
            // Plate's first value runs high and its second runs low: r = 0 gives 10 to 13 and 0 to
            // 3, and r = 4 gives 13 to 15 and 1 to 5. Cloth swaps the two ranges. Arguments are
            // evaluated left to right, so the first value is drawn first.
            case Equipment.ArmorType.Plate:
                drBonus = new EquipmentDRBonus(armorRandom.Next(10 + otherBonus, 16 - overallBonus), armorRandom.Next(Math.Max(otherBonus - 2, 0), 6 - overallBonus));
                break;
            case Equipment.ArmorType.Cloth:
                 drBonus = new EquipmentDRBonus(armorRandom.Next(Math.Max(otherBonus - 2, 0), 6 - overallBonus), armorRandom.Next(10 + otherBonus, 16 - overallBonus));
                break;
        }
        // Exactly one DR bonus is added, at Common, after all rolled bonuses.
        bonuses.Add(ItemRarity.Common, drBonus);

        return bonuses;
    }

    public static List<IEquipmentBonus> CreateArmorBonus (Random random, ItemRarity rarity, int hazard, Equipment.ArmorType type) {
        Dictionary<ItemRarity, List<AttributeType>> classBonuses;
        // Plate and any unknown type read the plate table.
        switch (type) {
            default:
            case Equipment.ArmorType.Plate:
                classBonuses = plateArmorBonuses;
                break;
            case Equipment.ArmorType.Leather:
                classBonuses = leatherArmorBonuses;
                break;
            case Equipment.ArmorType.Cloth:
                classBonuses = clothArmorBonuses;
                break;
        }
        switch (rarity) {
            case ItemRarity.Legendary:
                var which = random.Next(2);
                if (which == 0) {
                    var metaBoost = MetaBoost(random, hazard);
                    return new() { new EquipmentAttributeBonus(RandomMeta(random), new(Entities.Attributes.ModifierType.Final, metaBoost)) };
                } else {
                    var ability = random.Next(armorAbilities.Count);
                    return new() { new EquipmentAbilityBonus(armorAbilities[ability]) };
                }
            case ItemRarity.Epic:
                // Epic offers Critical, Accuracy and class mastery plus each table attribute, all
                // equally likely. Plate therefore has four outcomes and leather five.
                var choice = random.Next(3 + classBonuses[rarity].Count);
                if (choice == 0) {
                    var crit = CritBoost(random, hazard);
                    return new() { new EquipmentAttributeBonus(AttributeType.Critical, new(Entities.Attributes.ModifierType.Base, crit)) };
                } else if (choice == 1) {
                    var acc = AccBoost(random, hazard);
                    return new() { new EquipmentAttributeBonus(AttributeType.Accuracy, new(Entities.Attributes.ModifierType.Base, acc)) };
                } else if (choice == 2 && type != Equipment.ArmorType.Other) {
                    switch (type) {
                        default:
                        case Equipment.ArmorType.Plate:
                            return new() { new EquipmentMasteryBonus(typeof(Entities.Masteries.PlateArmorMastery)) };
                        case Equipment.ArmorType.Leather:
                            return new() { new EquipmentMasteryBonus(typeof(Entities.Masteries.LeatherArmorMastery)) };
                        case Equipment.ArmorType.Cloth:
                            return new() { new EquipmentMasteryBonus(typeof(Entities.Masteries.ClothArmorMastery)) };
                    }
                } else {
                    // Subtracting the three fixed choices indexes the table, so for plate, choice
                    // 3 maps to Strength.
                    choice -= 3;
                    var boost = StatBoost(random, hazard);
                    return new() { new EquipmentAttributeBonus(classBonuses[rarity][choice], new(Entities.Attributes.ModifierType.Final, boost)) };
                }
            case ItemRarity.Rare:
                // Rare uses Evasion and Stealth as the fixed choices. Every class's Rare list is
                // Focus and Force, so each of the four outcomes has a 1 in 4 chance.
                choice = random.Next(2 + classBonuses[rarity].Count);
                if (choice == 0) {
                    var evasion = EvasionBoost(random, hazard);
                    return new() { new EquipmentAttributeBonus(AttributeType.Evasion, new(Entities.Attributes.ModifierType.Base, evasion)) };
                } else if (choice == 1) {
                    var stealth = StealthBoost(random, hazard);
                    return new() { new EquipmentAttributeBonus(AttributeType.Stealth, new(Entities.Attributes.ModifierType.Final, stealth)) };
                } else {
                    choice -= 2;
                    var boost = StatBoost(random, hazard);
                    return new() { new EquipmentAttributeBonus(classBonuses[rarity][choice], new(Entities.Attributes.ModifierType.Final, boost)) };
                }
            case ItemRarity.Uncommon:
                // Uncommon and Common draw from the table alone, sized by StatBoost.
                choice = random.Next(classBonuses[rarity].Count);
                var boost1 = StatBoost(random, hazard);
                return new() { new EquipmentAttributeBonus(classBonuses[rarity][choice], new(Entities.Attributes.ModifierType.Final, boost1)) };
            default:
                choice = random.Next(classBonuses[rarity].Count);
                var boost2 = StatBoost(random, hazard);
                return new() { new EquipmentAttributeBonus(classBonuses[rarity][choice], new(Entities.Attributes.ModifierType.Final, boost2)) };
        }
    }

    public static IEquippable CreateAccessory (Random random, ItemRarity rarity, int hazard, bool unidentified, bool cursed, Equipment.AccessoryType? type = null) {
        // Unmatched types, Other included, spawn a ring. The chosen value decides whether an Epic
        // roll can give a mastery.
        var accessoryType = type ?? random.Enum(Equipment.AccessoryType.Other);
        string baseClass;
        switch (accessoryType) {
            default:
            case Equipment.AccessoryType.Ring:
                baseClass = "BaseRing";
                break;
            case Equipment.AccessoryType.Amulet:
                baseClass = "BaseAmulet";
                break;
            case Equipment.AccessoryType.Earring:
                baseClass = "BaseEarring";
                break;
        }
        var bonuses = CreateAccessoryBonuses(random, rarity, hazard, unidentified, cursed, accessoryType);
        var accessory = MidBoss.Entities.Spawner.SpawnEntity(baseClass) as IEquippable;
        SetBonuses(bonuses, accessory);
        return accessory;
    }

    /// <summary>
    /// Accessories roll curse and identification on every bonus, including the one at Common
    /// rarity, and take maxRolls extra rolls after the headline one.
    /// </summary>
    public static ItemBonusCollection CreateAccessoryBonuses (Random random, ItemRarity rarity, int hazard, bool unidentified, bool cursed, Equipment.AccessoryType accessoryType) {
        var bonuses = new ItemBonusCollection();
        bonuses.AddRange(rarity, RollUnidentCursed(random, CreateAccessoryBonus(random, accessoryType, rarity, hazard), unidentified ? null : -1, cursed ? null : -1));

        var nextRarity = Rarity.ShiftLeft(rarity);
        var maxRolls = GetMaxRolls(rarity);
        for (int i = 0; i < maxRolls; i++) {
            var thisRarity = nextRarity;
            nextRarity = Rarity.ShiftLeft(nextRarity);
            var bonusHazard = Math.Max(0, (int)rarity - (int)thisRarity);
            bonuses.AddRange(thisRarity, RollUnidentCursed(random, CreateAccessoryBonus(random, accessoryType, thisRarity, hazard + bonusHazard), unidentified ? null : -1, cursed ? null : -1));
        }

        return bonuses;
    }

    /// <summary>
    /// Legendary gives a meta attribute or Speed, each half the time, and Speed always amounts to
    /// 1. Rare gives Critical or Stealth with equal odds.
    /// </summary>
    public static List<IEquipmentBonus> CreateAccessoryBonus (Random random, Equipment.AccessoryType type, ItemRarity rarity, int hazard) {
        switch (rarity) {
            case ItemRarity.Legendary:
                var which = random.Next(2);
                if (which == 0) {
                    var metaBoost = MetaBoost(random, hazard);
                    return new() { new EquipmentAttributeBonus(RandomMeta(random), new(Entities.Attributes.ModifierType.Final, metaBoost)) };
                } else {
                    var speed = SpeedBoost(random, hazard);
                    return new() { new EquipmentAttributeBonus(AttributeType.Speed, new(Entities.Attributes.ModifierType.Final, speed)) };
                }
            case ItemRarity.Epic:
                // Other accessories have two Epic outcomes, accuracy or evasion. Rings, earrings
                // and amulets add their own mastery as a third.
                var which2 = random.Next(2 + (type == Equipment.AccessoryType.Other ? 0 : 1));
                if (which2 == 0) {
                    var acc = AccBoost(random, hazard);
                    return new() { new EquipmentAttributeBonus(AttributeType.Accuracy, new(Entities.Attributes.ModifierType.Base, acc)) };
                } else if (which2 == 1 || type == Equipment.AccessoryType.Other) {
                    var evasion = EvasionBoost(random, hazard);
                    return new() { new EquipmentAttributeBonus(AttributeType.Evasion, new(Entities.Attributes.ModifierType.Base, evasion)) };
                } else {
                    switch (type) {
                        default:
                        case Equipment.AccessoryType.Ring:
                            return new() { new EquipmentMasteryBonus(typeof(Entities.Masteries.RingMastery)) };
                        case Equipment.AccessoryType.Earring:
                            return new() { new EquipmentMasteryBonus(typeof(Entities.Masteries.EarringMastery)) };
                        case Equipment.AccessoryType.Amulet:
                            return new() { new EquipmentMasteryBonus(typeof(Entities.Masteries.AmuletMastery)) };
                    }
                }
            case ItemRarity.Rare:
                var which3 = random.Next(2);
                if (which3 == 0) {
                    var crit = CritBoost(random, hazard);
                    return new() { new EquipmentAttributeBonus(AttributeType.Critical, new(Entities.Attributes.ModifierType.Base, crit)) };
                } else {
                    var stealth = StealthBoost(random, hazard);
                    return new() { new EquipmentAttributeBonus(AttributeType.Stealth, new(Entities.Attributes.ModifierType.Final, stealth)) };
                }
            // Uncommon and Common pick one of nine attributes with equal odds, sized by StatBoost.
            default:
                which3 = random.Next(9);
                if (which3 == 0) {
                    var s = StatBoost(random, hazard);
                    return new() { new EquipmentAttributeBonus(AttributeType.Strength, new(Entities.Attributes.ModifierType.Final, s)) };
                } else if (which3 == 1) {
                    var s = StatBoost(random, hazard);
                    return new() { new EquipmentAttributeBonus(AttributeType.Power, new(Entities.Attributes.ModifierType.Final, s)) };
                } else if (which3 == 2) {
                    var s = StatBoost(random, hazard);
                    return new() { new EquipmentAttributeBonus(AttributeType.Focus, new(Entities.Attributes.ModifierType.Final, s)) };
                } else if (which3 == 3) {
                    var s = StatBoost(random, hazard);
                    return new() { new EquipmentAttributeBonus(AttributeType.Force, new(Entities.Attributes.ModifierType.Final, s)) };
                } else if (which3 == 4) {
                    var s = StatBoost(random, hazard);
                    return new() { new EquipmentAttributeBonus(AttributeType.Toughness, new(Entities.Attributes.ModifierType.Final, s)) };
                } else if (which3 == 5) {
                    var s = StatBoost(random, hazard);
                    return new() { new EquipmentAttributeBonus(AttributeType.Resistance, new(Entities.Attributes.ModifierType.Final, s)) };
                } else if (which3 == 6) {
                    var s = StatBoost(random, hazard);
                    return new() { new EquipmentAttributeBonus(AttributeType.Constitution, new(Entities.Attributes.ModifierType.Final, s)) };
                } else if (which3 == 7) {
                    var s = StatBoost(random, hazard);
                    return new() { new EquipmentAttributeBonus(AttributeType.Endurance, new(Entities.Attributes.ModifierType.Final, s)) };
                } else {
                    var s = StatBoost(random, hazard);
                    return new() { new EquipmentAttributeBonus(AttributeType.Spirit, new(Entities.Attributes.ModifierType.Final, s)) };
                }
        }
    }

    public static List<IEquipmentBonus> RollUnidentCursed (Random random, List<IEquipmentBonus> bonuses, double? uChance = null, double? cChance = null) {
        // Each bonus is rolled in list order, and the same list is returned changed in place, so
        // the call can be nested inside AddRange.
        foreach (var bonus in bonuses)
            RollUnidentCursed(random, bonus, uChance, cChance);
        return bonuses;
    }

    /// <summary>
    /// The curse is rolled first because a cursed bonus with a null uChance switches to the 0.33
    /// chance. An explicit uChance, -1 included, is used exactly as given.
    /// </summary>
    public static IEquipmentBonus RollUnidentCursed (Random random, IEquipmentBonus bonus, double? uChance = null, double? cChance = null) {
        RollCursed(random, bonus, cChance);
        if (bonus.Curse.IsCursed() && uChance == null)
            uChance = cursedUnidentifiedChance;
        RollUnidentified(random, bonus, uChance);
        return bonus;
    }

    public static List<IEquipmentBonus> RollUnidentified (Random random, List<IEquipmentBonus> bonuses, double? chance = null) {
        foreach (var bonus in bonuses)
            RollUnidentified(random, bonus, chance);
        return bonuses;
    }

    /// <summary>
    /// A draw below the chance sets Unidentified. A miss leaves the flag as it was and never clears
    /// it.
    /// </summary>
    public static IEquipmentBonus RollUnidentified (Random random, IEquipmentBonus bonus, double? chance = null) {
        if (random.NextDouble() < (chance ?? unidentifiedChance))
            bonus.Unidentified = true;
        return bonus;
    }

    public static List<IEquipmentBonus> RollCursed (Random random, List<IEquipmentBonus> bonuses, double? chance = null) {
        foreach (var bonus in bonuses)
            RollCursed(random, bonus, chance);
        return bonuses;
    }

    /// <summary>
    /// A hit replaces the curse with the value bonus.Curse.Random(random) returns. A miss leaves
    /// the curse unchanged.
    /// </summary>
    public static IEquipmentBonus RollCursed (Random random, IEquipmentBonus bonus, double? chance = null) {
        if (random.NextDouble() < (chance ?? cursedChance))
            bonus.SetCurse(bonus.Curse.Random(random), null, false);
        return bonus;
    }

    /// <summary>
    /// The centre stays at 6 up to hazard 8, then adds two thirds of the excess, floored. random
    /// adds -1, 0 or +1, and the result is kept at least 1. Hazard 14 gives 6 + 3 = 9 and a result
    /// of 8 to 10. A null random returns the centre.
    /// </summary>
    public static int MetaBoost (Random random, int hazard) {
        var boost = 6 + Galsavel.Framework.Calc.Floor(Math.Max(0, hazard - 8) * 0.66);
        var otherHalf = 2;
        if (random != null)
            return Math.Max(1, boost + random.Next(otherHalf + 1) - otherHalf / 2);
        else
            return boost;
    }

    /// <summary>
    /// Speed bonuses are always 1, whatever the hazard, and random is not used.
    /// </summary>
    public static int SpeedBoost (Random random, int hazard) {
        return 1;
    }

    /// <summary>
    /// The centre is 3 plus hazard × 1.25, rounded. The spread each side is a quarter of the
    /// centre, at least 1 above hazard 0. Hazard 0 gives exactly 3, since 3 / 4 is 0; hazard 4
    /// gives centre 8 and a result of 6 to 10.
    /// </summary>
    public static int EvasionBoost (Random random, int hazard) {
        var boost = 3 + Galsavel.Framework.Calc.Round(hazard * 1.25);
        var otherHalf = Math.Max(hazard == 0 ? 0 : 1, boost / 4) * 2;
        if (random != null)
            return Math.Max(1, boost + random.Next(otherHalf + 1) - otherHalf / 2);
        else
            return boost;
    }

    /// <summary>
    /// The centre is 5 plus hazard × 1.5, rounded, spread as in EvasionBoost. Because 5 / 4 is
    /// already 1, even hazard 0 varies, giving 4 to 6. Hazard 4 gives 9 to 13.
    /// </summary>
    public static int StealthBoost (Random random, int hazard) {
        var boost = 5 + Galsavel.Framework.Calc.Round(hazard * 1.5);
        var otherHalf = Math.Max(hazard == 0 ? 0 : 1, boost / 4) * 2;
        if (random != null)
            return Math.Max(1, boost + random.Next(otherHalf + 1) - otherHalf / 2);
        else
            return boost;
    }

    /// <summary>
    /// Same formula as EvasionBoost and AccBoost, so all three give equal sizes for a hazard.
    /// Hazard 8 gives centre 13, spread 3, and a result of 10 to 16.
    /// </summary>
    public static int CritBoost (Random random, int hazard) {
        var boost = 3 + Galsavel.Framework.Calc.Round(hazard * 1.25);
        var otherHalf = Math.Max(hazard == 0 ? 0 : 1, boost / 4) * 2;
        if (random != null)
            return Math.Max(1, boost + random.Next(otherHalf + 1) - otherHalf / 2);
        else
            return boost;
    }

    /// <summary>
    /// Same numbers as EvasionBoost. Hazard 1 gives centre 3 + 1 = 4 and spread 1, so a result of 3
    /// to 5.
    /// </summary>
    public static int AccBoost (Random random, int hazard) {
        var boost = 3 + Galsavel.Framework.Calc.Round(hazard * 1.25);
        var otherHalf = Math.Max(hazard == 0 ? 0 : 1, boost / 4) * 2;
        if (random != null)
            return Math.Max(1, boost + random.Next(otherHalf + 1) - otherHalf / 2);
        else
            return boost;
    }

    /// <summary>
    /// Sizes weapon base damage. The centre is hazard × 0.66, rounded and at least 1, and the
    /// spread is a sixth of the centre, at least 1 above hazard 0. Hazard 5 at rarity value 2 gives
    /// centre 3 and 2 to 4 before scaling; × 1.1 and rounding still give 2 to 4. A null random
    /// returns the unscaled centre.
    /// </summary>
    public static int DmgBoost (Random random, int hazard, ItemRarity rarity) {
        var mid = Math.Max(1, Galsavel.Framework.Calc.Round(hazard * 0.66));
        var otherHalf = Math.Max(hazard == 0 ? 0 : 1, mid / 6) * 2;
        if (random != null) {
            // At hazard 0 the spread is 0 and the centre of 1 is used unchanged.
            var range = otherHalf > 0 ? Math.Max(1, mid + random.Next(otherHalf + 1) - otherHalf / 2) : Math.Max(1, mid);
            // Rarity value 0 scales by 0.9, and value 3 or more by 1.2. The final Max keeps every
            // result at least 1.
            var rangeBonus = 0.9 + (Math.Min(3, (int)rarity) * 0.1);
            return Math.Max(1, Galsavel.Framework.Calc.Round(range * rangeBonus));
        } else
            return mid;
    }

    /// <summary>
    /// Smaller variant used by rolled damage bonuses. The centre is half the hazard, rounded and at
    /// least 1. Hazard 12 gives centre 6 and a result of 5 to 7, and hazard 0 gives exactly 1.
    /// </summary>
    public static int DmgBoost (Random random, int hazard) {
        var mid = Math.Max(1, Galsavel.Framework.Calc.Round(hazard * 0.5));
        var otherHalf = Math.Max(hazard == 0 ? 0 : 1, mid / 6) * 2;
        if (random != null)
            return otherHalf > 0 ? Math.Max(1, mid + random.Next(otherHalf + 1) - otherHalf / 2) : Math.Max(1, mid);
        else
            return mid;
    }

    /// <summary>
    /// With base = 1 + hazard × 1.25 rounded, draws between base / 2 and twice that half, at least
    /// 1. Hazard 4 gives base 6 and a result of 3 to 6. Hazard 3 gives base 5 and a result of 2 to
    /// 4. A null random returns base itself, the top of that range or one above it.
    /// </summary>
    public static int StatBoost (Random random, int hazard) {
        var boost = 1 + Galsavel.Framework.Calc.Round(hazard * 1.25);
        if (random != null)
            return Math.Max(1, boost / 2 + random.Next((boost / 2) + 1));
        else
            return boost;
    }

    /// <summary>
    /// Each of the four meta attributes has a 1 in 4 chance, and roll 0 lands on the default label.
    /// </summary>
    public static AttributeType RandomMeta (Random random) {
        var roll = random.Next(4);
        switch (roll) {
            default:
                return AttributeType.Violence;
            case 1:
                return AttributeType.Cruelty;
            case 2:
                return AttributeType.Adamancy;
            case 3:
                return AttributeType.Relentlessness;
        }
    }

    /// <summary>
    /// Adds a draw below Engine.Rarity.Common to the value of the rarity one ShiftRight step from
    /// maxRarity. Rarity.GetCategory then maps the sum back to a rarity.
    /// </summary>
    public static ItemRarity RollRarity (Random random, ItemRarity maxRarity) {
        var maxValue = Rarity.GetValue(Rarity.ShiftRight(maxRarity));
        var value = random.Next(Engine.Rarity.Common);
        var sum = value + maxValue;
        return Rarity.GetCategory(sum);
    }

    /// <summary>
    /// The number of extra bonus rolls after the headline one, rising by one per step from Common
    /// to Legendary. Unknown values fall to Common's 0. CreateWeaponBonuses takes one roll fewer
    /// than this.
    /// </summary>
    public static int GetMaxRolls (ItemRarity rarity) {
        switch (rarity) {
            default:
            case ItemRarity.Common:
                return 0;
            case ItemRarity.Uncommon:
                return 1;
            case ItemRarity.Rare:
                return 2;
            case ItemRarity.Epic:
                return 3;
            case ItemRarity.Legendary:
                return 4;
        }
    }

    /// <summary>
    /// Only wands and staves are magical. This decides which damage attributes and stat sets a
    /// weapon's rolls use.
    /// </summary>
    public static Combat.DamageType GetDamageType (EquipmentType type) {
        switch (type) {
            case EquipmentType.Wand:
            case EquipmentType.Staff:
                return Combat.DamageType.Magical;
            default:
                return Combat.DamageType.Physical;
        }
    }

    /// <summary>
    /// Returns the shared list itself, not a copy, so changes made through it alter the pool that
    /// later Legendary weapon rolls copy from.
    /// </summary>
    public static List<Type> WeaponAbilities => weaponAbilities;
}
