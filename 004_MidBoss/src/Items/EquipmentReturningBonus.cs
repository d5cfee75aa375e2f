/*
 * A property bonus that sets equipment's Returning flag on add and clears it on remove. It is
 * named with a "Returning" prefix and merges only with another returning bonus.
 */
namespace MidBoss.Items
{
	public class EquipmentReturningBonus : EquipmentPropertyBonus
	{
		public EquipmentReturningBonus()
        {
			prefix = "Returning";
		}

		protected override void SetDisplayName()
        {
			displayName = "Returns when thrown";
		}

        protected override void AddProperty(IEquippable equip) => equip.Returning = true;

        protected override void RemoveProperty(IEquippable equip) => equip.Returning = false;

		protected override bool CanMergeWith(EquipmentPropertyBonus bonus)
        {
			return bonus is EquipmentReturningBonus;
		}

		protected override void MergeWith(EquipmentPropertyBonus bonus)
        {
			//Doesn't do anything important here
        }
	}
}
