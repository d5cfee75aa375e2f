/*
 * Attribute kinds: the nine core stats first, then meta values ending in min and max melee and
 * magic damage.
 */
namespace MidBoss.Items
{
    public enum AttributeType
    {
        //core
        Strength,
        Power,
        Focus,
        Force,
        Toughness,
        Resistance,
        Constitution,
        Endurance,
        Spirit,
        //meta
        Accuracy,
        Critical,
        Stealth,
        Evasion,
        Speed,
        Adamancy,
        Cruelty,
        Relentlessness,
        Violence,
        MaxMeleeDamage,
        MinMeleeDamage,
        MaxMagicDamage,
        MinMagicDamage,
    }

}
