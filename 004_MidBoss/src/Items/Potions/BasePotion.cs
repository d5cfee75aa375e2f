/*
 * Defines the shared behaviour of potion items and three concrete potions that add a status effect
 * when drunk. A potion's type drives its colour, its cost, its tooltip and whether it has been
 * discovered. When identification is on, the name and description stay hidden until the type is
 * marked known or the player has Appraisal. Drinking runs discovery first, then the subclass
 * effect, then the base `OnUse`, which shows the onscreen text, and finally `Consumable` handling.
 * Sprites are rebuilt lazily when the label display setting changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using MidBoss.Entities;
using MidBoss.Entities.StatusEffects;
using MidBoss.Combat;
using MidBoss.Entities.Attributes;
using MidBoss.GUI;
using Galsavel.Framework;
using Galsavel.Framework.Xml;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.Audio;
using TextureFontLib;
using MidBoss.Graphics.Sprites;

namespace MidBoss.Items.Potions
{
    #region BasePotion
    /// <summary>
    /// Subclasses supply `PotionType` and `PotionDesc`. The base constructor reads `PotionType`, so
    /// overrides must return a value that does not depend on subclass fields set later in
    /// construction.
    /// </summary>
    public abstract class BasePotion : Consumable
    {
        #region Properties

        /// <summary>
        /// Gets the description of the potion type
        /// </summary>
        public abstract string PotionDesc { get; }

        /// <summary>
        /// Gets the potion type
        /// </summary>
        public abstract PotionType PotionType { get; }

        public override ItemWeight Weight
        {
            get { return ItemWeight.Light; }
        }

        /// <summary>
        /// Gets onscreen text to display when this is used.
        /// </summary>
        public virtual string OnscreenText { get { return null; } }

        /// <summary>
        /// Gets whether this potion type is beneficial, used to color the onscreen text if it exists.
        /// </summary>
        public virtual bool Beneficial { get { return false; } }

        /// <summary>
        /// Together with `BreaksOnThrow` and `CreateThrownAttack`, throwing a potion shatters it
        /// and delivers a `PotionAttack` rather than a plain thrown hit.
        /// </summary>
        public override bool SpecialThrowEffect { get { return true; } }

        public override string StatsCategory
        {
            get
            {
                return "Potion";
            }
        }

        /// <summary>
        /// Chooses the labelled or unlabelled map texture from the global setting; the `Sprite`
        /// getter checks the same setting to know when this resource must be reloaded.
        /// </summary>
        public override string GraphicsResource
        {
            get
            {
                if (!Engine.ShowPotionLabels)
                    return "item_map_potion";
                else
                    return "item_map_potion_lbl";
            }
        }

        /// <summary>
        /// With labels on, the inventory graphic is specific to the potion type; with labels off,
        /// every potion shares one generic graphic.
        /// </summary>
        public override string InventoryGraphicsResource
        {
            get
            {
                if (Engine.ShowPotionLabels)
                    return Potion.GetInventoryGraphicsResource(PotionType);
                else
                    return "item_inv_potion";
            }
        }

        public override string DropSoundResource
        {
            get
            {
                return "sound_drop_potion";
            }
        }

        /// <summary>
        /// Returning null hides the description. This happens only when discovery is enabled, the
        /// type is unknown, and the player lacks Appraisal; with discovery off the description
        /// always shows.
        /// </summary>
        public override string ToolTipInfo
        {
            get
            {
                if (Engine.PotionDiscovery)
                {
                    if (Engine.KnownPotions[PotionType] || Engine.Player.Appraisal)
                        return PotionDesc;
                    else return null;
                }
                else
                    return PotionDesc;
            }
        }

        /// <summary>
        /// Gets whether this stacks with potion pouches
        /// </summary>
        public virtual bool StacksWithPotionPouch { get { return true; } }

        public override bool BreaksOnThrow
        {
            get { return true; }
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Custom-flagged types keep whatever colour they are given instead of the per-type colour
        /// lookup.
        /// </summary>
        public BasePotion(long? id = null) : base(id)
        {
            if (!PotionType.HasFlag(PotionType.Custom))
                Color = Potion.GetColor(PotionType);
            // Both cache flags start equal to the current setting, so the first sprite reads do
            // not rebuild anything until the setting changes.
            labeled = invLabeled = Engine.ShowPotionLabels;
        }

        #endregion

        #region Methods

        protected override void Break()
        {
            base.Break();
            // A missing sound resource is tolerated; the null check skips playback instead of
            // throwing.
            Sound sound = Resources.GetSound("sound_shatter_glass");
            if (sound != null)
                sound.Play();
        }

        public override BaseAttack CreateThrownAttack(IMobile source, IAttackable target, Func<IItem> item)
        {
            return new PotionAttack(source, target, item);
        }

        /// <summary>
        /// Called when this item is used
        /// </summary>
        public virtual bool OnUse(IMobile mobile)
        {
            // Beneficial text goes through the normal particle path and detrimental text through
            // the status path, so the two are styled differently. Potions with no onscreen text
            // show nothing.
            if (!String.IsNullOrEmpty(OnscreenText))
            {
                if (Beneficial)
                    Engine.DamageParticles.Add(OnscreenText, mobile);
                else
                    Engine.DamageParticles.AddStatus(OnscreenText, mobile);
            }
            // Overrides in this file call this last, so the particle appears after their buff and
            // log lines and they return its result, which is always true.
            return true;
        }

        /// <summary>
        /// Called when this item is used basically
        /// </summary>
        /// <param name="mobile">The mobile who used it</param>
        /// <param name="onUsed">The action to process if the item is used up</param>
        public override void OnUse(IMobile mobile, ItemUsedHandler onUsed)
        {
            // Only a player's use reveals the potion type; a null or non-player mobile skips
            // discovery but still gets the effect.
            if (mobile != null && mobile.IsPlayer)
                Discover();

            // The boolean result of the effect is ignored here; `Consumable` handling always
            // follows.
            OnUse(mobile);
            base.OnUse(mobile, onUsed);
        }
        /// <summary>
        /// Called to discover this potion
        /// </summary>
        public virtual void Discover()
        {
            // Discovery is global per type, so every potion of this type becomes identified at
            // once, including in `CustomName` and `ToolTipInfo`.
            Engine.KnownPotions[PotionType] = true;
        }
        #endregion

        #region Queries

        /// <summary>
        /// Gets the cost of this item with random stats
        /// </summary>
        /// <param name="obfuscated">Whether this item is obfuscated</param>
        /// <returns></returns>
        protected virtual int CalculateCost(bool obfuscated, bool nonCursed)
        {
            // An unidentified potion always has a flat cost of 15, whatever its real type or
            // curse.
            if (obfuscated)
                return 15;
            else
            {
                // Clearing the top bit before the switch keeps that bit from stopping a type from
                // matching its case.
                PotionType tp = PotionType & (PotionType)Int32.MaxValue;
                int cost;
                switch (tp)
                {
                    case PotionType.Health:
                        cost = 40;
                        break;
                    case PotionType.Stamina:
                        cost = 25;
                        break;
                    case PotionType.Cure:
                        cost = 30;
                        break;
                    case PotionType.Mana:
                        cost = 30;
                        break;
                    case PotionType.Stealth:
                        cost = 15;
                        break;
                    case PotionType.Critical:
                        cost = 30;
                        break;
                    case PotionType.Accurate:
                        cost = 20;
                        break;
                    case PotionType.Speed:
                        cost = 35;
                        break;
                    default:
                        // Unlisted types are priced by rarity; for example, a `RarityCategory`
                        // whose integer value is 2 gives (2 + 1) * 5 = 15.
                        cost = ((int)RarityCategory + 1) * 5;
                        break;
                }
                // For the normal cost, a Harm-flagged type is negated, so a Harm potion whose base
                // cost works out to 40 is worth -40. The non-cursed cost skips this and stays
                // positive.
                if (!nonCursed)
                {
                    return PotionType.HasFlag(PotionType.Harm) ? -cost : cost;
                }
                else return cost;
            }
        }
        /// <summary>
        /// Both public cost queries share the helper and differ only in whether the Harm negation
        /// is applied.
        /// </summary>
        public override int CalculateCost(bool obfuscated)
        {
            return CalculateCost(obfuscated, false);
        }
        public override int CalculateNonCursedCost(bool obfuscated)
        {
            return CalculateCost(obfuscated, true);
        }

        #endregion

        #region Custom name

        public override string CustomName
        {
            get
            {
                // An explicit custom name always wins; the generic "Potion" name is only a
                // fallback when none is set.
                if (String.IsNullOrEmpty(base.CustomName))
                {
                    // With identification enabled and the type not yet known, the real name is
                    // hidden behind "Potion"; once `Discover` marks the type, the base name
                    // returns.
                    if (Engine.PotionDiscovery && !Engine.KnownPotions[PotionType])
                        return "Potion";
                }
                return base.CustomName;
            }
            set { base.CustomName = value; }
        }

        #endregion

        #region Sprite caching

        /// <summary>
        /// Lazily swaps the map sprite when the label setting has changed since the last read. For
        /// example, if labels are turned on, `labeled` is false and no longer matches, so it
        /// becomes true and the sprite is rebuilt from "item_map_potion_lbl".
        /// </summary>
        public override ISprite Sprite
        {
            get
            {
                if (labeled != Engine.ShowPotionLabels)
                {
                    labeled = Engine.ShowPotionLabels;
                    // The flag is updated before the resource check, so an empty resource name
                    // leaves the old sprite in place without retrying on every read.
                    if (!String.IsNullOrEmpty(GraphicsResource))
                        base.Sprite = new ItemSprite(Resources.GetTexture(GraphicsResource));
                }
                return base.Sprite;
            }
            set { base.Sprite = value; }
        }
        /// <summary>
        /// Works the same way as `Sprite` but with its own flag, so the map and inventory graphics
        /// each refresh independently on first access after a setting change.
        /// </summary>
        public override ISprite InventorySprite
        {
            get
            {
                if (invLabeled != Engine.ShowPotionLabels)
                {
                    invLabeled = Engine.ShowPotionLabels;
                    if (!String.IsNullOrEmpty(InventoryGraphicsResource))
                        base.InventorySprite = Resources.GetSprite(InventoryGraphicsResource);
                }
                return base.InventorySprite;
            }
            set { base.InventorySprite = value; }
        }

        #endregion

        #region Resource effects

        /// <summary>
        /// Gets the effect a potion should have on a resource
        /// </summary>
        /// <param name="attr">The resource attribute</param>
        /// <param name="value">The original value</param>
        /// <param name="percent">The percent</param>
        /// <param name="beneficial">Whether the effect is beneficial</param>
        /// <returns></returns>
        public static int GetResourceEffect(ResourceAttribute attr, int value, double percent, bool beneficial = true)
        {
            // The change is a fraction of the attribute maximum, rounded; for example, 0.25 of a
            // maximum of 30 is 7.5, which rounds through `Calc.Round`. Both branches add this
            // change to the given value.
            int change = Calc.Round(percent * attr.Max);
            return beneficial ? value + change : value + change;
        }

        #endregion

        #region Fields

        /// <summary>
        /// Whether the current inventory graphic is lableled
        /// </summary>
        private bool invLabeled;

        #endregion

        #region Sprite caching

        /// <summary>
        /// Whether the current sprite is lableled
        /// </summary>
        private bool labeled;

        #endregion

        /// <summary>
        /// Potions count as a stack when the base item already is one, or when the current player
        /// has `PotionsStack` and this type allows pouch stacking. Setting the property only
        /// changes the base value, so the pouch rule can still make the getter return true.
        /// </summary>
        public override bool IsStack
        {
            get
            {
                // The null check on `Engine.Player` keeps this getter usable when no player
                // exists; in that case only the base value counts.
                return base.IsStack ||
                    Engine.Player != null &&
                    Engine.Player.PotionsStack &&
                    StacksWithPotionPouch;
            }
            set
            {
                base.IsStack = value;
            }
        }
    }
    #endregion

    #region AccuratePotion

    /// <summary>
    /// Boosts accuracy
    /// </summary>
    [Spawnable("Accurate Potion")]
    public class AccuratePotion : BasePotion
    {
        #region Constructors

        public AccuratePotion(long? id = null) : base(id)
        {
        }

        #endregion

        #region Properties

        public override PotionType PotionType
        {
            get { return Items.PotionType.Accurate; }
        }
        public override string PotionDesc
        {
            get { return Entities.StatusEffects.AccuracyBoost.BuffDesc + " Lasts " + 12 + " turns. Also cures the blind debuff."; }
        }
        public override string OnscreenText
        {
            get { return "Accuracy"; }
        }
        public override bool Beneficial
        {
            get { return true; }
        }
        #endregion

        #region Method

        /// <summary>
        /// Applies a fresh `AccuracyBoost` each time; any stacking or refreshing is left to the
        /// buff collection. Messages are logged only for the player.
        /// </summary>
        public override bool OnUse(IMobile mobile)
        {
            mobile.Buffs.Add(new Entities.StatusEffects.AccuracyBoost());
            if (mobile.IsPlayer)
                GameLog.Write(Engine.Colors.BeneficialLog, "Potion boosts Accuracy.");
            // The blindness cure is extra to the boost and applies only when a "Blind" buff is
            // present, so drinking while not blind just boosts accuracy.
            if (mobile.Buffs.Contains("Blind"))
            {
                mobile.Buffs.Remove("Blind", false);
                if (mobile.IsPlayer)
                    GameLog.Write(Engine.Colors.BeneficialLog, "Potion cured blindness.");
            }
            return base.OnUse(mobile);
        }

        #endregion
    }
    #endregion

    #region ClumsyPotion

    /// <summary>
    /// Reduces crits
    /// </summary>
    [Spawnable("Clumsy Potion")]
    public class ClumsyPotion : BasePotion
    {
        #region Constructors

        public ClumsyPotion(long? id = null) : base(id)
        {
        }

        #endregion

        #region Properties

        public override PotionType PotionType
        {
            get { return Items.PotionType.Clumsy; }
        }
        public override string PotionDesc
        {
            get { return Entities.StatusEffects.CriticalPenalty.BuffDesc + " Lasts " + 10 + " turns."; }
        }
        public override string OnscreenText
        {
            get { return "Clumsy"; }
        }
        #endregion

        #region Method

        /// <summary>
        /// Adds a `CriticalPenalty` and logs it in the detrimental colour for the player. Because
        /// `Beneficial` stays false, its "Clumsy" text uses the status particle style.
        /// </summary>
        public override bool OnUse(IMobile mobile)
        {
            mobile.Buffs.Add(new Entities.StatusEffects.CriticalPenalty());
            if (mobile.IsPlayer)
                GameLog.Write(Engine.Colors.DetrimentalLog, "Potion reduces Critical.");
            return base.OnUse(mobile);
        }

        #endregion
    }
    #endregion

    #region BlindingPotion

    /// <summary>
    /// Reduces accuracy
    /// </summary>
    [Spawnable("Blinding Potion")]
    public class BlindingPotion : BasePotion
    {
        #region Constructors

        public BlindingPotion(long? id = null) : base(id)
        {
        }

        #endregion

        #region Properties

        public override PotionType PotionType
        {
            get { return Items.PotionType.Blinding; }
        }
        public override string PotionDesc
        {
            get { return Entities.StatusEffects.AccuracyPenalty.BuffDesc + " Lasts " + 12 + " turns."; }
        }
        public override string OnscreenText
        {
            get { return "Blind"; }
        }
        #endregion

        #region Method

        /// <summary>
        /// Mirrors `AccuratePotion` with the opposite effect: it adds an `AccuracyPenalty` with no
        /// cure step, and "Blind" shows as status text since the potion is not beneficial.
        /// </summary>
        public override bool OnUse(IMobile mobile)
        {
            mobile.Buffs.Add(new Entities.StatusEffects.AccuracyPenalty());
            if (mobile.IsPlayer)
                GameLog.Write(Engine.Colors.DetrimentalLog, "Potion reduces Accuracy.");
            return base.OnUse(mobile);
        }

        #endregion
    }
    #endregion
}
