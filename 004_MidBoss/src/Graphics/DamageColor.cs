/*
 * Three color categories: health, mana gain and healing.
 */
namespace MidBoss.Graphics
{
    public enum DamageColor
    {
        Health,
        ManaGain,
        Healing,
    }

}
