/*
 * Defines the abstract base for equippable items: they carry a list of stat bonuses plus named
 * abilities and masteries, and apply them to a mobile on equip. Every change to the bonus, ability
 * or mastery lists goes through an Add/Remove method that ends with UpdateCursed, and Update calls
 * it again each frame. This keeps two curse flags current: one for any curse, and one for a curse
 * the player can see. Those flags drive a pulsing second render pass, the "Cursed" label in the
 * tooltip, and cost, which depends on bonus visibility. The tooltip builder merges matching
 * min/max damage bonuses into one line, and save/load round-trips bonuses through XML by type
 * name.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MidBoss.Combat;
using MidBoss.Entities;
using MidBoss.Entities.Abilities;
using MidBoss.Entities.Masteries;
using MidBoss.Graphics;
using Galsavel.Framework;
using Galsavel.Framework.Xml;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.GUI;
using System;
using System.Reflection;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using TextureFontLib;

namespace MidBoss.Items
{
    public abstract class Equippable : Item, IEquippable
    {
        public override ItemType ItemType
        {
            get
            {
                return ItemType.Equippable;
            }
        }

        /// <summary>
        /// Whether this item counts as unarmed when a character has no other weapon.
        /// </summary>
        public virtual bool IsUnarmed
        {
            get
            {
                return false;
            }
        }
        
        public override bool CanScrap
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Live bonus list; change it only through AddBonus, RemoveBonus or CollapseBonuses, so
        /// bonus callbacks and UpdateCursed run.
        /// </summary>
        private List<IEquipmentBonus> bonuses;
        private List<Ability> abilities;
        /// <summary>
        /// Holds the names of requested abilities, even when Ability.CreateAbility returned null
        /// for a name, so this list can be longer than abilities.
        /// </summary>
        private List<string> abilityNames;
        private List<ItemMastery> masteries;
        private List<string> masteryNames;
        /// <summary>
        /// Captured on the first legendary Update, before the red channel is animated. SaveToXml
        /// writes this color instead of the animated one.
        /// </summary>
        private Color? baseColor;
        /// <summary>
        /// Per-item phase for the curse pulse and the legendary color wave, so items do not all
        /// pulse in step.
        /// </summary>
        private float colorShiftOffset;
        /// <summary>
        /// Indices of bonuses already printed as the partner of an earlier damage bonus in the
        /// tooltip; rebuilt on each tooltip call.
        /// </summary>
        private List<int> mutedBonuses;

        /// <summary>
        /// Peak alpha of the curse overlay pass; the pulse brightness scales it down toward zero.
        /// </summary>
        public const byte curseAlpha = 104;

        /// <summary>
        /// True when any bonus has a positive Curse. The field below it is true only when such a
        /// bonus is also identified; IsCursed picks between the two.
        /// </summary>
        private bool cursed;
        private bool cursedObfuscated;

        public Equippable(long? id = null) : base(id)
        {
            bonuses = new List<IEquipmentBonus>();
            abilities = new List<Ability>();
            abilityNames = new List<string>();
            masteries = new List<ItemMastery>();
            masteryNames = new List<string>();
            mutedBonuses = new List<int>();

            // Scales a random double from a generator seeded with this object's hash code by 2π to
            // give the item its own phase.
            colorShiftOffset = (float)(Math.PI * 2 * new Galsavel.Framework.Random.MersenneTwister(GetHashCode()).NextDouble());
        }

        /// <summary>
        /// A bonus adds its cost unless it is unidentified and the first argument is true, so
        /// hidden bonuses don't leak through the price. Example: bonuses costing 5 and 20 give
        /// 10+5+20=35, and a rarity whose integer value is 1 gives a multiplier of 2, for 70. If
        /// bonuses total -30, the sum of -20 is raised to the floor of 10 before multiplying.
        /// </summary>
        protected virtual int CalculateCost(bool obfuscated, bool nonCursed)
        {
            const int BASE_COST = 10;
            int cost = BASE_COST;
            foreach(IEquipmentBonus bonus in bonuses)
            {
                if (!bonus.Unidentified || !obfuscated)
                {
                    cost += nonCursed ? bonus.NonCursedCost : bonus.Cost;
                }
            }

            // The multiplier is the rarity's integer value plus one, capped at 4.
            return Math.Max(cost, BASE_COST) * Math.Min(4, (int)RarityCategory + 1);
        }

        public override int CalculateCost(bool obfuscated)
        {
            return CalculateCost(obfuscated, false);
        }

        public override int CalculateNonCursedCost(bool obfuscated)
        {
            return CalculateCost(obfuscated, true);
        }

        private static Color? _cursedColor;
        /// <summary>
        /// Computed once on first access and cached in _cursedColor for the rest of the process.
        /// </summary>
        public static Color CursedPaletteColor
        {
            get
            {
                if (_cursedColor != null)
                {
                    return _cursedColor.Value;
                }
                _cursedColor = Engine.Palette.GetPaletteColor(Engine.Colors.CursedColor, Engine.Colors.CursedColor, Engine.Colors.CursedColor, 1f);
                return _cursedColor.Value;
            }
        }

        /// <summary>
        /// Draws the item normally, then, if a visible curse is present, draws it a second time in
        /// the curse color with a pulsing alpha.
        /// </summary>
        public override void Render(SpriteBatch batch, Vector2 position, Color color, bool occludes, float z, SpriteRot rot)
        {
            base.Render(batch, position, color, occludes, z, rot);

            if (IsCursed(true))
            {
                // The wave is cubed, so the glow stays dim most of the cycle and peaks briefly.
                // The result is scaled by the item's Alpha and the incoming color's alpha, so a
                // faded item also fades its glow.
                float brightness = (float)Math.Pow(Calc.Wave(Timing.GameTime.TotalSeconds * 4 + colorShiftOffset), 3) * Alpha * (color.A / 255f);
                // For palettized items, the palette color is kept and only alpha is set. Otherwise
                // the whole cursed color is multiplied, which scales RGB and alpha together.
                if (Palettized)
                {
                    color = CursedPaletteColor;
                    color.A = (byte)(brightness * curseAlpha);
                }
                else
                {
                    color = Engine.Colors.CursedColor * brightness * (curseAlpha / 255f);
                }

                // Skips the extra draw call when the pulse has reached zero alpha.
                if (color.A > 0)
                {
                    base.Render(batch, position, color, occludes, z, rot);
                }
            }
        }

        /// <summary>
        /// Same curse overlay as Render, for inventory slots; it falls back to the item's own Color
        /// when the caller passes none.
        /// </summary>
        public override void RenderInventory(SpriteBatch batch, CenterOptions centerOptions, Rectangle rect, Color? color = default(Color?))
        {
            base.RenderInventory(batch, centerOptions, rect, color);

            if (IsCursed(true))
            {
                Color myColor = color ?? Color;
                float brightness = (float)Math.Pow(Calc.Wave(Timing.GameTime.TotalSeconds * 4 + colorShiftOffset), 3) * Alpha * (myColor.A / 255f);
                if (Palettized)
                {
                    myColor = CursedPaletteColor;
                    myColor.A = (byte)(brightness * curseAlpha);
                }
                else
                {
                    myColor = Engine.Colors.CursedColor * brightness * (curseAlpha / 255f);
                }

                if (myColor.A > 0)
                {
                    base.RenderInventory(batch, centerOptions, rect, myColor);
                }
            }
        }

        /// <summary>
        /// Iterates a snapshot backwards and passes the live list to each bonus's Merge, which may
        /// remove entries from it. The Contains check skips snapshot entries that are no longer in
        /// the live list.
        /// </summary>
        public void CollapseBonuses()
        {
            List<IEquipmentBonus> bonuses = new List<IEquipmentBonus>(this.bonuses);
            for(int i = bonuses.Count - 1; i >= 0; i--)
            {
                if (this.bonuses.Contains(bonuses[i]))
                {
                    bonuses[i].Merge(this.bonuses);
                }
            }

            UpdateCursed();
        }

        /// <summary>
        /// Adding a bonus already in the list is a no-op, apart from recomputing the curse flags.
        /// </summary>
        public void AddBonus(IEquipmentBonus bonus)
        {
            if (!bonuses.Contains(bonus))
            {
                bonuses.Add(bonus);
                // Notifies the bonus only after it is in the list.
                bonus.OnAddToItem(this);
            }

            UpdateCursed();
        }

        public void RemoveBonus(IEquipmentBonus bonus)
        {
            if (bonuses.Contains(bonus))
            {
                bonuses.Remove(bonus);
                bonus.OnRemoveFromItem(this);
            }

            UpdateCursed();
        }

        /// <summary>
        /// Abilities are stored by InternalName, and a fresh instance is created from that name;
        /// the passed instance itself is not kept.
        /// </summary>
        public void AddAbility(Ability ability)
        {
            AddAbility(ability.InternalName);
        }

        public void AddAbility(string name)
        {
            if (!abilityNames.Contains(name))
            {
                abilityNames.Add(name);

                // Created with a null owner; OnEquip sets Owner to the wearer.
                Ability ability = Ability.CreateAbility(name, null);
                // When creation fails, the name stays recorded but there is no Ability object.
                if (ability != null)
                {
                    abilities.Add(ability);
                    ability.Color = Color.DarkGray;
                }
            }

            UpdateCursed();
        }

        public void RemoveAbility(Ability ability)
        {
            RemoveAbility(ability.InternalName);
        }

        /// <summary>
        /// Removes the name and every ability instance with that InternalName.
        /// </summary>
        public void RemoveAbility(string name)
        {
            if (abilityNames.Contains(name))
            {
                abilityNames.Remove(name);

                for (int i = abilities.Count - 1; i >= 0; i--)
                {
                    if (abilities[i].InternalName == name)
                    {
                        abilities.RemoveAt(i);
                    }
                }
            }

            UpdateCursed();
        }

        public void AddMastery(ItemMastery mastery)
        {
            AddMastery(mastery.InternalName);
        }

        /// <summary>
        /// Mirrors AddAbility: deduplicated by name, and the instance comes from
        /// ItemMastery.CreateMastery.
        /// </summary>
        public void AddMastery(string name)
        {
            if (!masteryNames.Contains(name))
            {
                masteryNames.Add(name);

                ItemMastery mastery = ItemMastery.CreateMastery(name);
                if (mastery != null)
                {
                    masteries.Add(mastery);
                }
            }

            UpdateCursed();
        }

        public void RemoveMastery(ItemMastery mastery)
        {
            RemoveMastery(mastery.InternalName);
        }

        public void RemoveMastery(string name)
        {
            if (masteryNames.Contains(name))
            {
                masteryNames.Remove(name);

                for (int i = masteries.Count - 1; i >= 0; i--)
                {
                    if (masteries[i].InternalName == name)
                    {
                        masteries.RemoveAt(i);
                    }
                }
            }

            UpdateCursed();
        }

        /// <summary>
        /// Uses the list's equality test on instances, not InternalName as the add/remove methods
        /// do.
        /// </summary>
        public override bool HasMastery(ItemMastery mastery)
        {
            return masteries.Contains(mastery);
        }

        /// <summary>
        /// Applies every bonus and sets this item's abilities' Owner to the mobile before the base
        /// equip logic runs.
        /// </summary>
        public override void OnEquip(IMobile mobile)
        {
            foreach(IEquipmentBonus bonus in bonuses)
            {
                bonus.ApplyTo(mobile);
            }

            foreach(Ability ability in abilities)
            {
                ability.Owner = mobile;
            }

            base.OnEquip(mobile);
        }

        /// <summary>
        /// Removes the bonuses in the reverse direction of OnEquip; ability Owner values are left
        /// as they were.
        /// </summary>
        public override void OnUnequip(IMobile mobile)
        {
            foreach (IEquipmentBonus bonus in bonuses)
            {
                bonus.RemoveFrom(mobile);
            }

            base.OnUnequip(mobile);
        }

        /// <summary>
        /// Maps a comparison result to a color control code: negative means worse, so the decreased
        /// color; positive means the increased color; zero means an empty string, so the text keeps
        /// its current color.
        /// </summary>
        public static string ColorFromComparison(int compared)
        {
            if (compared < 0)
            {
                ControlCode color = ControlCode.FromColor(Engine.Colors.DecreasedAttribute);
                return color.ToString();
            }
            else if (compared > 0)
            {
                return ControlCode.FromColor(Engine.Colors.IncreasedAttribute).ToString();
            }
            return "";
        }

        /// <summary>
        /// Cursed bonuses get the decreased-attribute color; null or uncursed bonuses get no code.
        /// </summary>
        private string ColorFromBonus(EquipmentAttributeBonus bonus)
        {
            if (bonus == null || bonus.Curse == 0)
            {
                return "";
            }

            return ControlCode.FromColor(Engine.Colors.DecreasedAttribute).ToString();
        }

        /// <summary>
        /// Builds one tooltip line per bonus in list order. Lines after the first start with a
        /// newline, and unidentified bonuses show as a placeholder. Mastery, slot and rarity lines
        /// follow, and then the base tooltip text is added.
        /// </summary>
        protected override void _SetToolTip(ToolTip toolTip, bool hideCharges, bool isComparedItem, IItem[] compareTo, ref string title, ref string text)
        {
            mutedBonuses.Clear();
            List<ItemMastery> masteriesSatisfied = new List<ItemMastery>();

            for (int i = 0; i < bonuses.Count; i++)
            {
                if (!mutedBonuses.Contains(i))
                {
                    if (bonuses[i].Unidentified)
                    {
                        text += (i > 0 ? Environment.NewLine : "") + "??? (Unidentified)";
                    }
                    else
                    {
                        EquipmentAttributeBonus attrBonus = bonuses[i] as EquipmentAttributeBonus;
                        EquipmentDRBonus drBonus = bonuses[i] as EquipmentDRBonus;
                        string colorCode = attrBonus != null ? ColorFromBonus(attrBonus) : "";

                        // A visible mastery bonus marks the matching mastery on this item as
                        // satisfied, so its description is listed below even if the player's own
                        // check fails.
                        EquipmentMasteryBonus mastryBonus = bonuses[i] as EquipmentMasteryBonus;

                        if (mastryBonus != null && !mastryBonus.Unidentified)
                        {
                            ItemMastery itemMastery = masteries.Where(m => m.InternalName == mastryBonus.MasteryName).FirstOrDefault();
                            if (itemMastery != null)
                            {
                                masteriesSatisfied.Add(itemMastery);
                            }
                        }

                        // Damage targets look like "Min…Damage" or "Max…Damage". Substring(3, 5)
                        // takes the five characters after the three-letter prefix, e.g.
                        // "MinMagicDamage" gives "Magic".
                        if (attrBonus != null && attrBonus.Target.EndsWith("Damage"))
                        {
                            bool minDamage = attrBonus.Target.StartsWith("Min");
                            string damageType = attrBonus.Target.Substring(3, 5);

                            bool skipped = false;

                            // look for complement damage bonus
                            for (int j = i; j < bonuses.Count; j++)
                            {
                                EquipmentAttributeBonus compBonus = bonuses[j] as EquipmentAttributeBonus;
                                if (compBonus != null && compBonus.Target.EndsWith("Damage") && !compBonus.Unidentified && attrBonus.Curse.IsCursed() == compBonus.Curse.IsCursed())
                                {
                                    bool comparingMax = compBonus.Target.StartsWith("Max");

                                    if (comparingMax == minDamage && damageType == compBonus.Target.Substring(3, 5))
                                    {
                                        // The pair prints as one "Damage: min / max (type)" line,
                                        // with each side colored by its own comparison against
                                        // compareTo.
                                        text += (i > 0 ? Environment.NewLine : "") + colorCode + "Damage" + ControlCode.FromColor() + ": ";

                                        if (minDamage)
                                        {
                                            string minSign = attrBonus.Modifier.BaseValue >= 0 ? "+" : "";
                                            string maxSign = compBonus.Modifier.BaseValue >= 0 ? "+" : "";
                                            string compareMin = ColorFromComparison(attrBonus.CompareTo(compareTo));
                                            string compareMax = ColorFromComparison(compBonus.CompareTo(compareTo));
                                            text += compareMin + minSign + attrBonus.Modifier.ToString() + ControlCode.FromColor() + " / " + compareMax + maxSign + compBonus.Modifier.ToString() + ControlCode.FromColor();
                                        }
                                        else
                                        {
                                            string minSign = compBonus.Modifier.BaseValue >= 0 ? "+" : "";
                                            string maxSign = attrBonus.Modifier.BaseValue >= 0 ? "+" : "";
                                            string compareMin = ColorFromComparison(compBonus.CompareTo(compareTo));
                                            string compareMax = ColorFromComparison(attrBonus.CompareTo(compareTo));
                                            text += compareMin + minSign + compBonus.Modifier.ToString() + ControlCode.FromColor() + " / " + compareMax + maxSign + attrBonus.Modifier.ToString() + ControlCode.FromColor();
                                        }

                                        text += " (" + ControlCode.FromColor(damageType == "Magic" ? Engine.Colors.MagicDamage : Engine.Colors.PhysicalDamage) + damageType + ControlCode.FromColor() + ")";
                                        // Marks the partner's index so the outer loop prints
                                        // nothing for it.
                                        mutedBonuses.Add(j);
                                        skipped = true;
                                        break;
                                    }
                                }
                            }

                            // With no partner, the missing side prints as "--", e.g. "+3 / --" for
                            // a lone minimum bonus.
                            if (!skipped)
                            {
                                text += (i > 0 ? Environment.NewLine : "") + colorCode + "Damage" + ControlCode.FromColor() + ": ";
                                if (minDamage)
                                {
                                    string compare = ColorFromComparison(attrBonus.CompareTo(compareTo));
                                    string sign = attrBonus.Modifier.BaseValue >= 0 ? "+" : "";
                                    text += compare + sign + attrBonus.Modifier.ToString() + ControlCode.FromColor() + " / --";
                                }
                                else
                                {
                                    string compare = ColorFromComparison(attrBonus.CompareTo(compareTo));
                                    string sign = attrBonus.Modifier.BaseValue >= 0 ? "+" : "";
                                    text += "-- / " + compare + sign + attrBonus.Modifier.ToString() + ControlCode.FromColor();
                                }
                                text += " (" + ControlCode.FromColor(damageType == "Magic" ? Engine.Colors.MagicDamage : Engine.Colors.PhysicalDamage) + damageType + ControlCode.FromColor() + ")";
                            }
                        }
                        else if (drBonus != null)
                        {
                            text += (i > 0 ? Environment.NewLine : "") + "Dmg Reduction: ";
                            // Each half appears only when its reduction is above zero, shown as a
                            // percentage of the stored value over 100; the " / " separator appears
                            // only when both halves are present.
                            string physDmg = drBonus.PhysDR > 0 ? ColorFromComparison(drBonus.CompareTo(true, false, compareTo)) + (drBonus.PhysDR / 100d).ToPercentage() + ControlCode.FromColor() + " " + BaseAttack.DamageTypeToString(DamageType.Physical) : "";
                            string magDmg = drBonus.MagDR > 0 ? ColorFromComparison(drBonus.CompareTo(false, true, compareTo)) + (drBonus.MagDR / 100d).ToPercentage() + ControlCode.FromColor() + " " + BaseAttack.DamageTypeToString(DamageType.Magical) : "";
                            text += physDmg + (physDmg != "" && magDmg != "" ? " / " : "") + magDmg;
                        }
                        else
                        {
                            EquipmentUniqueBonus uniqueBonus = bonuses[i] as EquipmentUniqueBonus;

                            if (uniqueBonus != null)
                            {
                                text += (i > 0 ? Environment.NewLine : "") + ControlCode.FromColor(Engine.Colors.ItemSpecial) + bonuses[i] + ControlCode.FromColor();
                            }
                            else
                            {
                                string compare = ColorFromComparison(bonuses[i].CompareTo(compareTo));
                                string bstr = bonuses[i].ToString();
                                // Splits at the first space: the first word takes the curse color
                                // and the rest takes the comparison color. For example, "A B C"
                                // becomes "A" and "B C". A string with no space is printed whole
                                // in the comparison color.
                                string[] split = bstr.Split(new char[] { ' ' }, 2);
                                if (split.Length > 1)
                                {
                                    text += (i > 0 ? Environment.NewLine : "") + colorCode + split[0] + ControlCode.FromColor() + " " + compare + split[1] + ControlCode.FromColor();
                                }
                                else
                                {
                                    text += (i > 0 ? Environment.NewLine : "") + compare + bstr + ControlCode.FromColor();
                                }
                            }
                        }
                    }
                }
            }

            if (Engine.Player != null)
            {
                // Lists the player's masteries that this item passes, plus masteries satisfied by
                // this item's own bonuses.
                foreach (ItemMastery mastery in Engine.Player.Masteries.Concat(masteriesSatisfied))
                {
                    if (mastery.CheckMastery(this) || masteriesSatisfied.Contains(mastery))
                    {
                        text += (Environment.NewLine + GetMasteryDescription(this, mastery, Engine.Colors.ItemMastery));
                    }
                }
            }

            // The compared item, the one already worn, is labeled with its slot. Otherwise the
            // label shows the "Cursed " prefix (only for a curse the player can see), the rarity
            // and the slot.
            if (isComparedItem)
            {
                text += (Environment.NewLine + ControlCode.FromColor(Engine.Colors.ItemSlot) + "Equipped " + EquipmentSlot.Format(EquipmentSlot) + ControlCode.FromColor());
            }
            else
            {
                text += (Environment.NewLine + ControlCode.FromColor(Engine.Colors.ItemSlot) + (IsCursed(true) ? "Cursed " : "") + RarityCategory + " " + EquipmentSlot.Format(EquipmentSlot) + ControlCode.FromColor());
            }

            base._SetToolTip(toolTip, hideCharges, isComparedItem, compareTo, ref title, ref text);
        }

        /// <summary>
        /// When a color is given, the description is wrapped in it, and every argument-less
        /// ControlCode.FromColor() inside is swapped for that color's code, so the whole text keeps
        /// the mastery color.
        /// </summary>
        public static string GetMasteryDescription(IEquippable equip, ItemMastery mastery, Color? color = default(Color?))
        {
            string s = "Mastery: " + mastery.GetDescription(equip);
            if (color.HasValue)
            {
                return ControlCode.FromColor(color.Value) + s.Replace(ControlCode.FromColor(), ControlCode.FromColor(color.Value)) + ControlCode.FromColor();
            }
            else
            {
                return s;
            }
        }

        /// <summary>
        /// Recomputes both curse flags from scratch, so a removed cursed bonus clears them.
        /// </summary>
        private void UpdateCursed()
        {
            cursed = false;
            cursedObfuscated = false;
            foreach (IEquipmentBonus bonus in bonuses)
            {
                if (bonus.Curse > 0)
                {
                    cursed = true;
                    if (!bonus.Unidentified)
                    {
                        cursedObfuscated = true;
                    }
                }
            }
        }

        /// <summary>
        /// Refreshes the curse flags each frame, then, for legendary items, animates only the red
        /// channel of Color around the captured base color.
        /// </summary>
        public override void Update(TimeSpan totalGameTime)
        {
            UpdateCursed();

            if (RarityCategory == ItemRarity.Legendary)
            {
                // Color animation

                if (baseColor == null)
                {
                    baseColor = Color;
                }
                Color baseClr = baseColor.Value;

                // A base red of 252 or higher swings between 252 and 255, so the byte cast cannot
                // overflow. Sin(3t) gives a period of about 2.1 seconds.
                if (baseClr.R >= 252)
                {
                    Color clr = Color;
                    clr.R = (byte)Calc.Round(((Math.Sin(totalGameTime.TotalSeconds * 3 + colorShiftOffset) / 2 + 0.5) * 3) + 252);
                    Color = clr;
                }
                else
                {
                    Color clr = Color;
                    // Otherwise red steps through five bands 36 apart and keeps its remainder mod
                    // 36. Example: a base red of 100 has remainder 28 and gives 64, 100, 136, 172
                    // or 208 as the wave's rounded step goes from 0 to 4.
                    clr.R = (byte)(((baseColor.Value.R % 36) + Calc.Round(((Math.Sin(totalGameTime.TotalSeconds * 3 + colorShiftOffset) / 2) + .5) * 4) * 36) + 36);
                    Color = clr;
                }
            }

            base.Update(totalGameTime);
        }

        /// <summary>
        /// True selects the curse flag the player can see, which needs an identified cursed bonus;
        /// false reports any curse.
        /// </summary>
        public bool IsCursed(bool obfuscated)
        {
            if (!obfuscated) return cursed;
            return cursedObfuscated;
        }

        /// <summary>
        /// True checks each bonus's raw unidentified state; false uses the Unidentified property.
        /// The result is true if any bonus matches.
        /// </summary>
        public bool IsUnidentified(bool raw)
        {
            if (raw)
            {
                return bonuses.Where(b => b.GetRawUnidentified()).FirstOrDefault() != null;
            }
            else
            {
                return bonuses.Where(b => b.Unidentified).FirstOrDefault() != null;
            }
        }

        /// <summary>
        /// Null means no trail; weapon subclasses override this to supply one.
        /// </summary>
        public virtual IWeaponEmitter CreateWeaponTrailEmitter(IEntity source, IEntity target)
        {
            return null;
        }

        protected override void SaveToXml(XElement xml)
        {
            // Each bonus serializes itself into a shared Bonuses element, written before the base
            // item data.
            XElement bonusesElem = new XElement("Bonuses");
            xml.Add(bonusesElem);

            foreach (IEquipmentBonus bonus in bonuses)
            {
                bonusesElem.Add(bonus.ToXml(null));
            }

            base.SaveToXml(xml);

            // Replaces the color element that the base wrote, which holds the animated red, with
            // the captured base color, so reloading does not store a mid-animation value.
            if (RarityCategory == ItemRarity.Legendary && baseColor.HasValue)
            {
                var oldSlot = xml.ElementByName("color");
                if (oldSlot != null)
                {
                    oldSlot.Remove();
                }
                xml.Add(baseColor.ToXml("color"));
            }
        }

        /// <summary>
        /// Expects the Bonuses element that SaveToXml writes. The list is cleared without remove
        /// callbacks, and each EquipmentBonus child is rebuilt from its type name.
        /// </summary>
        protected override void LoadFromXml(XElement xml)
        {
            XElement bonusesElem = xml.Element("Bonuses");

            bonuses.Clear();

            foreach (XElement bonusElem in bonusesElem.Elements())
            {
                if (bonusElem.Name == "EquipmentBonus")
                {
                    string type = bonusElem.GetAssemblyQualifiedName();
                    // An entry whose type can't be created, or that isn't an IEquipmentBonus,
                    // yields null and is skipped.
                    IEquipmentBonus bonus = TypeHelper.CreateInstance(type) as IEquipmentBonus;

                    if (bonus != null)
                    {
                        bonus.FillFromXml(bonusElem);
                        // Goes through AddBonus, so each loaded bonus gets OnAddToItem and the
                        // curse flags are refreshed.
                        AddBonus(bonus);
                    }
                }
            }

            base.LoadFromXml(xml);
        }
        private bool? genericName;
        /// <summary>
        /// Checks once, by reflection on the runtime type, whether a GenericNameAttribute is
        /// present, and caches the answer.
        /// </summary>
        public bool IsGenericName
        {
            get
            {
                if (genericName != null)
                {
                    return genericName.Value;
                }

                genericName = GetType().GetCustomAttribute(typeof(GenericNameAttribute)) != null;
                return genericName.Value;
            }
        }

        /// <summary>
        /// Exposes the live list, so enumeration sees later changes. Modify it through AddBonus and
        /// RemoveBonus so callbacks and curse flags stay in sync.
        /// </summary>
        public IEnumerable<IEquipmentBonus> Bonuses
        {
            get
            {
                return bonuses;
            }
        }

        /// <summary>
        /// Holds only the abilities that were created successfully; requested names whose creation
        /// failed are not included.
        /// </summary>
        public IEnumerable<Ability> Abilities
        {
            get
            {
                return abilities;
            }
        }

        public IEnumerable<ItemMastery> Masteries
        {
            get
            {
                return masteries;
            }
        }
    }
}
