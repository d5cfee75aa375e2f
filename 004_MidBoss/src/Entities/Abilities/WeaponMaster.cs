/*
 * Passive ability that registers six weapon and shield masteries in its Masteries collection and
 * describes their proc chances in a hand-written list. The procs belong to the mastery classes, so
 * changing a chance means editing both the mastery and GetDesc.
 */
using System;

using MidBoss.Combat;
using MidBoss.Attributes;
using MidBoss.Entities.Masteries;
using MidBoss.Entities.StatusEffects;

namespace MidBoss.Entities.Abilities
{
    [Ability(ItemPrefix ="Masterful")]
    public class WeaponMaster : Ability
    {
        public WeaponMaster(IMobile owner)
            : base(owner, "Weapon Master", null, false, true, false, 0, 0, 0, false, false, true, false, true, true, 0)
        {
            // Each mastery added here should have a matching line in GetDesc, because that text is
            // not built from this list.
            this.Masteries.Add(new SwordMastery());
            this.Masteries.Add(new AxeMastery());
            this.Masteries.Add(new TwoHandedSwordMastery());
            this.Masteries.Add(new TwoHandedAxeMastery());
            this.Masteries.Add(new DaggerMastery());
            this.Masteries.Add(new ShieldMastery());
        }

        protected override string GetDesc()
        {
            // Fractions such as 0.5 are formatted by ToPercentage for display only.
            return "Weapons gain the following procs when equipped:" + Environment.NewLine +
                    "  1H swords: " + (0.1).ToPercentage() + " when hit to counter attack" + Environment.NewLine +
                    "  1H axes: " + (0.15).ToPercentage() + " on hit to pierce defense" + Environment.NewLine +
                    "  2H swords: " + (0.5).ToPercentage() + " on hit to cleave" + Environment.NewLine +
                    "  2H axes: " + (0.2).ToPercentage() + " on hit to stun for 1 round" + Environment.NewLine +
                    "  Dagger: " + (0.1).ToPercentage() + " on hit to double attack" + Environment.NewLine +
                    "  Shield: " + (0.15).ToPercentage() + " when damaged to guard";
        }
    }
}
