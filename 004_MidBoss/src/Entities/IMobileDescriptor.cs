/*
 * Extends IDescriptor with base data for a mobile: moves and speed, size, creature type, base
 * violence, cruelty, relentlessness and adamancy, attribute multipliers, cast and detection rates,
 * accuracy, evasion and stealth, default aggression, drop chance, flight flags, lock state and
 * possession rules.
 */
using System;

namespace MidBoss.Entities
{
    public interface IMobileDescriptor : IDescriptor
    {
        Int32 BaseMovesPerTurn { get; }
        Int32 BaseSpeed { get; }
        EntitySize BaseSize { get; }

        CreatureType Type { get; }

        Int32 BaseViolence { get; }
        Int32 BaseCruelty { get; }
        Int32 BaseRelentlessness { get; }
        Int32 BaseAdamancy { get; }

        /// <summary>
        /// One multiplier per core attribute, in the same order as the first nine AttributeType
        /// values.
        /// </summary>
        Double StrengthMultiplier { get; }
        Double PowerMultiplier { get; }
        Double FocusMultiplier { get; }
        Double ForceMultiplier { get; }
        Double ToughnessMultiplier { get; }
        Double ResistanceMultiplier { get; }
        Double ConstitutionMultiplier { get; }
        Double EnduranceMultiplier { get; }
        Double SpiritMultiplier { get; }

		Double CastChance { get; }

		Double DefensiveCastChance { get; }

		Double DetectionRate { get; }

		Int32 BaseAccuracy { get; }
		Int32 BaseEvasion { get; }
		Int32 BaseStealth { get; }

        AggressionType BaseAggression { get; }

        Double DropChance { get; }

        Boolean Winged { get; }
        Boolean Flies { get; }

        /// <summary>
        /// BaseLocked and Locked are separate properties; LockMessage goes with the locked state.
        /// </summary>
        Boolean BaseLocked { get; }
        Boolean Locked { get; }
        String LockMessage { get; }

        Boolean CanPossess { get; }

        string CannotPossessMessage { get; }

        Boolean Obscured { get; }
    }
}
