/*
 * Lets the player pick one cursed piece of equipment and uncurse it, or, when thrown, shatters
 * into a HolyWaterAttack. If an EquipWindow is open and visible, the choice is made through its
 * slot selection with the bless pointer; otherwise a modal drop-down of cursed inventory and
 * equipment items is centred on screen. In both paths FinishUse runs only after a cursed item is
 * actually chosen and uncursed.
 */
using System;
using Galsavel.Framework.Xna.Audio;
using MidBoss.Combat;
using MidBoss.Entities;
using MidBoss.GUI;
using Galsavel.Framework.Xna.GUI;
using MidBoss.Items.Equipment;
using Microsoft.Xna.Framework;

namespace MidBoss.Items {
    [Spawnable("Holy Water")]
    public class HolyWater : Consumable {
        public override string GraphicsResource => "item_map_holy_water";
        public override string InventoryGraphicsResource => "item_inv_holy_water";
        public override string DropSoundResource => "sound_drop_potion";

        public override ItemRarity BaseRarity => ItemRarity.Rare;

        public override string ToolTipInfo => "Turns all cursed penalties into normal bonuses for a single piece of equipment.";
        public override string StatsCategory => "Holy water";
        public override ItemWeight Weight => ItemWeight.Light;
        public override bool SpecialThrowEffect => true;
        public override bool ShowThrowDamageDespiteSpecial => true;
        public override bool BreaksOnThrow => true;

        public HolyWater(long? id = null) : base(id) {
        }

        protected override void Break() {
            // This item uses the glass shatter sound on break
            base.Break();

            // Runs after base.Break, and the null-conditional Play skips the shatter sound if the
            // resource lookup returns null.
            Sound sound = Resources.GetSound("sound_shatter_glass");

            sound?.Play();
        }

        public override BaseAttack CreateThrownAttack(IMobile source, IAttackable target, Func<IItem> item)
            => new HolyWaterAttack(source, target, item);

        public override void OnUse(IMobile mobile, ItemUsedHandler onUsed) {
            // Non-player users and a missing callback return before any selection UI opens, so
            // FinishUse is never reached.
            if (!mobile.IsPlayer || onUsed == null) {
                return;
            }

            EquipWindow equipWindow = GetEquipWindow();
            if (equipWindow == null || !equipWindow.Visible) {                
                ItemDropDown itemSelect = new ItemDropDown(Engine.Player.Inventory, Engine.Player.Equipment, Engine.GUI.DefaultFont, false, fontColor: null, filter: IsCursedItem);
                // Centres the list: a 200-pixel-wide drop-down on an 800-pixel screen gets x =
                // (800 - 200) / 2 = 300.
                itemSelect.SetPosition((Engine.GUI.ScreenWidth - itemSelect.Width) / 2, (Engine.GUI.ScreenHeight - itemSelect.Height) / 2);
                // Closing without a selection leaves SelectedItem null, so the use is not
                // finished.
                itemSelect.OnHide += (Widget w, ref bool c) => {
                    if (itemSelect.SelectedItem != null) {
                        Engine.Player.Uncurse(itemSelect.SelectedItem, immediate: false);
                        FinishUse(onUsed);
                    }
                };
                itemSelect.Modal = true;
                itemSelect.SetGuiManager(Engine.GUI);
                itemSelect.Show();
                itemSelect.SetFocus();
                return;
            }

            Action<ItemSlot> action = slot => {
                // Checks the slot, its item and the curse again because the callback may receive
                // an empty or non-cursed slot.
                if (slot != null && slot.Item != null && IsCursedItem(slot.Item)) {
                    Engine.Player.Uncurse(slot.Item, immediate: false);
                    FinishUse(onUsed);
                }
            };
            // The last predicate limits selectable slots to those holding cursed items.
            equipWindow.SelectItem(MousePointer.Bless, action, null, true, true, slot => IsCursedItem(slot.Item));
        }

        private EquipWindow GetEquipWindow() {
            // Returns the first EquipWindow among the GUI widgets, or null when there is none.
            foreach (var widget in Engine.GUI.Widgets) {
                if (widget is EquipWindow ew) {
                    return ew;
                }
            }

            return null;
        }

        public override int CalculateCost(bool obfuscated) => 100;
        public override int CalculateNonCursedCost(bool obfuscated) => 100;

        /// <summary>
        /// Items that do not implement IEquippable are never counted as cursed.
        /// </summary>
        public static bool IsCursedItem(IItem item) => item is IEquippable eq && eq.IsCursed(true);
    }
}
