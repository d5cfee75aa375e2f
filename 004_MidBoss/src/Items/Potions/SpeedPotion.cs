using Microsoft.Xna.Framework;
using MidBoss.Entities;
using MidBoss.Entities.Attributes;
using MidBoss.Entities.StatusEffects;
using MidBoss.GUI;

namespace MidBoss.Items.Potions
{
	/// <summary>
	/// Adds a SpeedBoost buff to the user of this beneficial potion, logs the boost for the player
	/// only, and returns BasePotion.OnUse's result. Its description joins SpeedBoost.BuffDesc with
	/// a fixed 8-turn note, the same wording SlowPotion uses for its penalty.
	/// </summary>
	[MidBoss.Spawnable("Speed Potion")]
    public class SpeedPotion : BasePotion
    {
        public override PotionType PotionType
        {
            get { return PotionType.Speed; }
        }

		public override string PotionDesc
		{
			get { return SpeedBoost.BuffDesc + " Lasts " + 8 + " turns."; }
		}

		public override string OnscreenText
		{
			get { return "Speed Up"; }
		}

		public override bool Beneficial
		{
			get { return true; }
		}

        /// <summary>
        /// Initializes a new instance of the <see cref="SpeedPotion"/> class.
        /// </summary>
        /// <param name="id">The id.</param>
        public SpeedPotion(long? id = null)
            : base(id)
        {
        }

        public override bool OnUse(IMobile mobile)
        {
            // The boost is built with default arguments, so the turn count in PotionDesc does not
            // reach it; repeated use adds another instance each time.
            mobile.Buffs.Add(new SpeedBoost());
            if (mobile.IsPlayer)
                GameLog.Write(Engine.Colors.BeneficialLog, string.Format("Potion boosts Speed."));

            return base.OnUse(mobile);
        }
    }
}
