/*
 * Defines a stackable collectible that is consumed as soon as it is picked up. Pickup raises the
 * player's shamrock count, takes the item out of the inventory, announces progress out of 25 and
 * plays a sound. At 25 or more it unlocks the "Shamrock" card theme. It has a fixed cost, cannot
 * be scrapped, and using it does nothing.
 */
using MidBoss.Entities;
using MidBoss.GUI;
using Microsoft.Xna.Framework;
using Galsavel.Framework;
using Galsavel.Framework.Xna.GUI;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.Audio;

namespace MidBoss.Items
{
    [SpawnableAttribute("Shamrock")]
    public class Shamrock : Consumable
    {
        public Shamrock(long? id = null) : base(id)
        {
            IsStack = true;
        }

        #region Properties

        public override string GraphicsResource => "item_map_shamrock";

        public override string InventoryGraphicsResource => "item_inv_shamrock";

        public override string DropSoundResource => "sound_drop_scroll";

        public override string StatsCategory => null;

        public override string ToolTipInfo => "Collect 25 to unlock the Saint Patrick's Day card border!";

        public override bool CanScrap => false;

        public override ItemWeight Weight => ItemWeight.None;

        public override bool BreaksOnThrow => false;

        public override ItemRarity BaseRarity => ItemRarity.Unique;

        #endregion

        #region Methods

        public override void OnPickedUp(IMobile mobile)
        {
            base.OnPickedUp(mobile);
            if (Engine.Player != null) {
                // Stays at -1 when the player has no Stats object, in which case the message shows
                // -1 and nothing is unlocked.
                int shamrocks = -1;
                if (Engine.Player.Stats != null) {
                    Engine.Player.Stats.IncrementShamrocks(1);
                    // The count is read from the engine's totals after the increment on the
                    // player's stats, so progress carries across runs through TotalsStats.
                    shamrocks = Engine.TotalsStats.Shamrocks;
                }
                // Taken out of the inventory straight away, so a shamrock never stays held after
                // base pickup handling.
                Engine.Player.Inventory.Remove(this);
                string text = string.Format("Shamrock {0} of 25 collected!", System.Math.Min(25, shamrocks).ToStringInvariant());
                Notifications.Add(text, Engine.Colors.NotifyMisc);
                Sound blessingSound = Resources.GetSound("sound_blessing");
                if (blessingSound != null) {
                    blessingSound.Play();
                }
                GameLog.Write(new Color(154, 225, 124), text);
                // The notification and log repeat on every pickup at or beyond 25, but the
                // Contains check keeps the theme from being added twice.
                if (shamrocks >= 25) {
                    if (Engine.TotalsStats != null && !Engine.TotalsStats.UnlockedThemes.Contains("Shamrock")) {
                        Engine.TotalsStats.UnlockedThemes.Add("Shamrock");
                    }
                    Notifications.Add("Saint Patrick's Day card border unlocked!", Engine.Colors.NotifyMisc);
                    GameLog.Write(new Color(154, 225, 124), "Saint Patrick's Day card border unlocked!");
                }
            }
        }

        public override int CalculateCost(bool obfuscated)
        {
            return 50;
        }

        public override int CalculateNonCursedCost(bool obfuscated)
        {
            return 50;
        }

        public override void OnUse(IMobile mobile, ItemUsedHandler onUsed)
        {
        }

        protected override void _SetToolTip(ToolTip toolTip, bool hideCharges, bool isComparedItem, IItem[] compareTo, ref string title, ref string text)
        {
            base._SetToolTip(toolTip, hideCharges, isComparedItem, compareTo, ref title, ref text);
            // Keeps the title from the base method but replaces the whole body text with the
            // collection hint.
            text = ToolTipInfo;
        }

        #endregion
    }
}
