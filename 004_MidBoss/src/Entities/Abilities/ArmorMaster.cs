/*
 * Passive ability that bundles five armor and boot masteries into one unit: the constructor fills
 * the inherited Masteries collection, and the description lists the proc chance for each item
 * kind. The procs themselves are not implemented here; they are only registered through the
 * mastery objects.
 */
using System;

using MidBoss.Combat;
using MidBoss.Attributes;
using MidBoss.Entities.Masteries;
using MidBoss.Entities.StatusEffects;

namespace MidBoss.Entities.Abilities
{
    [Ability(ItemPrefix = "Masterful")]
    public class ArmorMaster : Ability
    {
        public ArmorMaster(IMobile owner)
            : base(owner, "Armor Master", null, false, true, false, 0, 0, 0, false, false, true, false, true, true, 0)
        {
            // Each mastery here should have a matching line in GetDesc, because that text is
            // written by hand and not built from this list.
            this.Masteries.Add(new HeavyBootsMastery());
            this.Masteries.Add(new LightBootsMastery());
            this.Masteries.Add(new ClothArmorMastery());
            this.Masteries.Add(new LeatherArmorMastery());
            this.Masteries.Add(new PlateArmorMastery());
        }

        protected override string GetDesc()
        {
            // The chances are fractions formatted by ToPercentage for display only, so changing a
            // mastery's real chance means updating this text as well.
            return "Boots and armor gain the following procs when equipped:" + Environment.NewLine +
                   "  Plate armor: " + (0.15).ToPercentage() + " when damaged to" + Environment.NewLine +
                   "      absorb/reflect damage" + Environment.NewLine +
                   "  Leather armor: " + (0.15).ToPercentage() + " when damaged to absorb" + Environment.NewLine +
                   "      damage as stamina" + Environment.NewLine +
                   "  Robes: " + (0.15).ToPercentage() + " when damaged to absorb damage" + Environment.NewLine +
                   "      as mana" + Environment.NewLine +
                   "  Heavy boots: " + (0.1).ToPercentage() + " on hit for extra kick attack" + Environment.NewLine +
                   "  Light boots: " + (0.1).ToPercentage() + " on move to haste";
        }
    }
}
