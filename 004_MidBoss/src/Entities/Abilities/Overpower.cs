/*
 * Passive ability that gives its holder the Overpower status effect while equipped. Equipping adds
 * a new instance to the mobile's buffs, unequipping removes one, and the tooltip text is taken
 * from that effect.
 */
namespace MidBoss.Entities.Abilities
{
    [MidBoss.Attributes.Ability(ItemPrefix = "Overpowering")]
    public class Overpower : Ability
    {
        public Overpower(IMobile owner)
            : base(owner, name: "Overpower", image: null, innate: false, passive: true, targeted: false, range: 0, staCost: 0, manaCost: 0, endTurn: false, npcCanUse: true, isAttack: false, piercingDamage: true)
        {

        }

        public override void Equip(IMobile mobile)
        {
            base.Equip(mobile);
            // Each equip adds its own instance, and Unequip removes one to match.
            mobile.Buffs.Add(new StatusEffects.Overpower());
        }

        public override void Unequip(IMobile mobile)
        {
            base.Unequip(mobile);
            mobile.Buffs.Remove(new StatusEffects.Overpower());
        }

        protected override string GetDesc()
        {
            return StatusEffects.Overpower.BuffDesc;
        }
    }
}
