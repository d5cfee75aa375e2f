/*
 * String-valued FlexEnum of seven equipment slots, with a Format helper that turns the four weapon
 * slots into display labels.
 */
using Galsavel.Framework;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Xml;

namespace MidBoss.Items {
    public class EquipmentSlot : FlexEnum<EquipmentSlot> {
        public static readonly EquipmentSlot MainHand = new EquipmentSlot("MainHand");
        public static readonly EquipmentSlot OffHand = new EquipmentSlot("OffHand");
        public static readonly EquipmentSlot TwoHanded = new EquipmentSlot("TwoHanded");
        public static readonly EquipmentSlot EitherHand = new EquipmentSlot("EitherHand");
        public static readonly EquipmentSlot Armor = new EquipmentSlot("Armor");
        public static readonly EquipmentSlot Boots = new EquipmentSlot("Boots");
        public static readonly EquipmentSlot Accessory = new EquipmentSlot("Accessory");
        /// <summary>
        /// The public parameterless form takes MainHand's value, so new EquipmentSlot() formats as
        /// "Main Hand Weapon".
        /// </summary>
        public EquipmentSlot() : base(MainHand.Value) {
        }
        private EquipmentSlot(string value) : base(value) {
        }

        /// <summary>
        /// Matches by Value string rather than by reference, so any instance carrying "OffHand"
        /// gives "Off-Hand Weapon"; Armor, Boots and Accessory fall through and return their raw
        /// value, e.g. "Boots". The slot must not be null.
        /// </summary>
        public static string Format(EquipmentSlot slot) {
            if (slot.Value == MainHand.Value) {
                return "Main Hand Weapon";
            } else if (slot.Value == OffHand.Value) {
                return "Off-Hand Weapon";
            } else if (slot.Value == TwoHanded.Value) {
                return "Two-Handed Weapon";
            } else if (slot.Value == EitherHand.Value) {
                return "Either Hand Weapon";
            }

            return slot.Value;
        }
    }
}
