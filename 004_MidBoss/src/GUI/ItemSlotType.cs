/*
 * Distinguishes inventory slots from equipment slots.
 */
namespace MidBoss.GUI
{
    public enum ItemSlotType
    {
        Inventory,
        Equipment,
    }

}
