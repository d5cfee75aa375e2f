/*
 * Equipment kinds: weapons, including two-handed and fist variants, plus shield, armor, boots and
 * accessory.
 */
using Galsavel.Framework.Xml;

namespace MidBoss.Items
{
    public enum EquipmentType
    {
        Sword,
        TwoHandedSword,
        Dagger,
        Axe,
        TwoHandedAxe,
        Wand,
        Staff,
        Shield,
        Armor,
        Boots,
        Accessory,
        FistWeapon
    }
}
