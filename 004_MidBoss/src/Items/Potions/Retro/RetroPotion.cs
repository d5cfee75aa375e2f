/*
 * Base for retro potions, whose use unlocks a named retro display mode. Each subclass supplies a
 * RetroMode string. Using the potion converts that string through Options, records it in the
 * totals stats when present, adds it to the options and gives a player a RetroModeBuff. The base
 * also fixes these potions as Custom, Legendary, unusable by mobs and excluded from pouch
 * stacking, and C64Potion is one concrete mode.
 */
using System;
using MidBoss.Entities;
using MidBoss.Entities.StatusEffects;
using Galsavel.Framework;
using Galsavel.Framework.Xml;
using MidBoss.GUI;
using TextureFontLib;

namespace MidBoss.Items.Potions.Retro
{
    public abstract class RetroPotion : BasePotion
    {
        #region Retro mode
        public abstract string RetroMode { get; }
        #endregion

        #region Properties
        public override string ToolTipInfo
        {
            get
            {
                // The tooltip gains a colored "Mode unlocked" line once Options reports the mode;
                // otherwise only the description shows.
                if (!Options.HasRetroMode(RetroMode))
                {
                    return PotionDesc;
                }
                return PotionDesc + System.Environment.NewLine + ControlCode.FromColor(Engine.Colors.ItemMastery) + "Mode unlocked" + ControlCode.FromColor();
            }
        }
        public override PotionType PotionType
        {
            get { return Items.PotionType.Custom; }
        }
        public override ItemRarity BaseRarity
        {
            get
            {
                return ItemRarity.Legendary;
            }
        }
        public override bool MobCanUse
        {
            get
            {
                return false;
            }
        }
        public override bool Glows
        {
            get
            {
                return false;
            }
        }
        public override bool StacksWithPotionPouch
        {
            get
            {
                return false;
            }
        }
        public override bool SpecialThrowEffect
        {
            get
            {
                return false;
            }
        }
        #endregion

        #region Constructors
        public RetroPotion(long? id = null) : base(id)
        {
            // Every retro potion starts with the same custom name.
            CustomName = "Odd Looking Potion";
        }
        #endregion

        #region Methods

        public override bool OnUse(IMobile mobile)
        {
            // The mode string is converted once, and the converted text is what the stats and
            // Options receive. The log message and notification appear only when AddRetroMode
            // returns true.
            string mode = Options.RetroTextFromMode(RetroMode);
            if (Engine.TotalsStats != null)
            {
                Engine.TotalsStats.UnlockRetroMode(mode);
            }
            if (Options.AddRetroMode(mode))
            {
                GameLog.Write("Retro mode " + mode + " unlocked!");
                Notifications.Add("Retro mode unlocked!", Engine.Colors.NotifyMisc);
            }
            // Only a player receives the buff, and it takes the raw RetroMode rather than the
            // converted text.
            if (mobile.IsPlayer)
            {
                mobile.Buffs.Add(new RetroModeBuff(RetroMode));
            }
            // The base use logic still runs afterward, and its result is returned.
            return base.OnUse(mobile);
        }
        #endregion

        #region Queries
        public override int CalculateCost(bool obfuscated)
        {
            return 40;
        }
        #endregion

        #region randomization
        /// <summary>
        /// Overridden to do nothing, so calls to Discover skip the base class's discovery logic.
        /// </summary>
        public override void Discover()
        {
        }
        #endregion
    }
    #region Retro C64 potion
    [Spawnable("C64 Potion")]
    public class C64Potion : RetroPotion
    {
        #region Constructors

        public C64Potion(long? id = null) : base(id) { }

        #endregion

        #region Properties

        public override string PotionDesc
        {
            get
            {
                return "Says 'C64' on the bottom.";
            }
        }
        public override string InventoryGraphicsResource
        {
            get { return "item_inv_retro_c64"; }
        }
        public override string GraphicsResource
        {
            get
            {
                return "item_map_retro_c64";
            }
        }
        public override string RetroMode
        {
            get { return "C64"; }
        }
        #endregion
    }
    #endregion
}
