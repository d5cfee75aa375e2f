using Microsoft.Xna.Framework;
using MidBoss.Entities;
using MidBoss.Entities.Attributes;
using MidBoss.Entities.StatusEffects;
using MidBoss.GUI;

namespace MidBoss.Items.Potions
{
	/// <summary>
	/// Adds a SpeedPenalty buff to the user of this harmful potion, logs the Speed reduction for
	/// the player only, and returns BasePotion.OnUse's result. PotionDesc joins the penalty's
	/// BuffDesc with a fixed 8-turn note.
	/// </summary>
	[MidBoss.Spawnable("Slow Potion")]
    public class SlowPotion : BasePotion
    {
        public override PotionType PotionType
        {
            get { return PotionType.Slow; }
        }

		public override string PotionDesc
		{
			get { return SpeedPenalty.BuffDesc + " Lasts " + 8 + " turns."; }
		}

		public override string OnscreenText
		{
			get { return "Slowed"; }
		}

        /// <summary>
        /// Initializes a new instance of the <see cref="SlowPotion"/> class.
        /// </summary>
        /// <param name="id">The id.</param>
        public SlowPotion(long? id = null)
            : base(id)
        {
        }

        public override bool OnUse(IMobile mobile)
        {
            // A new SpeedPenalty with default arguments is added on each use; the 8 turns in
            // PotionDesc is not passed to it.
            mobile.Buffs.Add(new SpeedPenalty());
            if (mobile.IsPlayer)
                GameLog.Write(Engine.Colors.DetrimentalLog, string.Format("Potion reduces Speed."));

            return base.OnUse(mobile);
        }
    }
}
