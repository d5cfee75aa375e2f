namespace MidBoss.Entities.Abilities
{
    [MidBoss.Attributes.Ability(ItemPrefix = "Overpowering")]
    public class Overpower : Ability
    {
        public Overpower(IMobile owner)
            : base(owner, name: "Overpower", iconAssetName: null, untargeted: true, passive: true, targeted: false, baseRange: 0, staCost: 0, manaCost: 0, requiresLoS: false, endTurn: false, npc: true, isAttack: false, pierce: true, consumeAP: true)
        {

        }

        public override void Equip(IMobile mobile)
        {
            base.Equip(mobile);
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
