/*
 * Identifies tutorial messages by explicit values from 0 to 30, with Unknown as 0.
 */
using MidBoss.PC;

namespace MidBoss.GUI
{
    public enum TutorialMsgType
    {
        /// <summary>
        /// Values are explicit, so each name keeps its number whatever the member order; a new
        /// member needs its own unused number, or it will share a value with an existing name.
        /// </summary>
        Unknown = 0,
        LowMana = 1,
        Possess = 2,
        PossessedForm = 3,
        Welcome = 4,
        Stealth = 5,
        LearnedForm = 6,
        LearnedAbility = 7,
        MasteredForm = 8,
        EquipForm = 9,
        LevelUp = 10,
        LowHealth = 11,
        AttackMessage = 12,
        InnateAbility = 13,
        FormsWindow = 14,
        SoulFatigue = 15,
        Loot = 16,
        DropItems = 17,
        Zombie = 18,
        Rarity = 19,
        DeathCard = 20,
        GraveGoods = 21,
        Rest = 22,
        Reminders = 23,
        Map = 24,
        TurnOrder = 25,
        DamageTypes = 26,
        Bookshelves = 27,
        Piercing = 28,
        SoulFatigueExperiment = 29,
        FloppyDisk = 30,
    }
}
