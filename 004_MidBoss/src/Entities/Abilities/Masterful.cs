/*
 * Defines two passive abilities that share the "Masterful" item prefix. Instead of adding buffs,
 * each registers mastery objects in its Masteries list during construction. AccessoryMaster
 * registers ring, earring and amulet masteries. StaffMaster registers staff and wand masteries and
 * holds the melee damage share shown in its description.
 */
using System;
using MidBoss.Attributes;
using MidBoss.Entities.Masteries;
using MidBoss.Items;
using MidBoss.PC;

namespace MidBoss.Entities.Abilities
{
    [Ability(ItemPrefix = "Masterful")]
    public class AccessoryMaster : Ability
    {
        public AccessoryMaster(IMobile owner)
			: base(owner, "Accessory Master", null, false, true, false, 0, 0, 0, false, false, true, false, true, true)
		{
            Masteries.Add(new RingMastery());
            Masteries.Add(new EarringMastery());
            Masteries.Add(new AmuletMastery());
        }

        protected override string GetDesc()
        {
            // The text is joined with Environment.NewLine so each accessory gets its own indented
            // line.
            return "Accessories when equipped add extra rolls for mastery procs on other items, at half their usual proc chance:" +
                   Environment.NewLine + "  Rings: roll again for weapon procs"
                   + Environment.NewLine + "  Amulets: roll again for armor procs" + Environment.NewLine +
                   "  Earrings: roll again for staff procs";
        }
    }

    [Ability(ItemPrefix = "Masterful")]
    public class StaffMaster : Ability
    {
        /// <summary>
        /// GetDesc shows this as the share of staff and wand magic damage added to melee attacks;
        /// 0.3 is formatted as a percentage.
        /// </summary>
        public const double MeleeDamageIncrease = 0.3;

        public StaffMaster(IMobile owner)
            : base(owner, "Staff Master", null, false, true, false, 0, 0, 0, false, false, true, false, true, true)
        {
            Masteries.Add(new StaffMastery());
            Masteries.Add(new WandMastery());
        }

        protected override string GetDesc()
        {
            return "Staves and wands add " + MeleeDamageIncrease.ToPercentage(0) +
                   " of their magic damage to melee attacks." + Environment.NewLine +
                   "Staves and wands gain the following procs when equipped:" + Environment.NewLine +
                   "  Staves: " + (0.2).ToPercentage(0) + " on hit to increase damage" + Environment.NewLine +
                   "  Wands: " + (0.2).ToPercentage(0) + " on cast to reduce mana cost";
        }
    }
}
