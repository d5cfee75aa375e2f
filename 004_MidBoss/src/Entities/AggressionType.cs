/*
 * Hostility values used by IAttackable.AggroType and mobile descriptors.
 */
namespace MidBoss.Entities
{
    public enum AggressionType
    {
        Hostile,
        Neutral,
        Friendly,
    }
}
