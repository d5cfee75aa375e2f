/*
 * Defines the generic cloth robe, a spawnable armor that is extremely light and listed under light
 * armor stats.
 */
using MidBoss.Entities;
using Galsavel.Framework;

namespace MidBoss.Items.Equipment
{
    [GenericName]
    [Spawnable("BaseClothArmor", DisplayName = "Robes")]
    public class BaseClothArmor : BaseArmor
    {
        public override string StatsCategory
        {
            get
            {
                return "Light armor";
            }
        }

        public override ItemWeight Weight
        {
            get
            {
                return ItemWeight.ExtremelyLight;
            }
        }

        /// <summary>
        /// Returning Cloth makes the BaseArmor getters pick the cloth map and inventory art instead
        /// of plate.
        /// </summary>
        public override ArmorType ArmorType
        {
            get
            {
                return ArmorType.Cloth;
            }
        }

        public BaseClothArmor(long? id = null) : base(id)
        {
        }
    }
}
