/*
 * Adds a StealthPenalty buff to the user of this harmful potion, logs the Stealth reduction for
 * the player only, and returns BasePotion.OnUse's result. Its description prefixes the penalty's
 * own BuffDesc to a fixed 15-turn note.
 */
using Microsoft.Xna.Framework;
using MidBoss.Entities;
using MidBoss.Entities.Attributes;
using MidBoss.Entities.StatusEffects;
using MidBoss.GUI;

namespace MidBoss.Items.Potions
{
	[MidBoss.Spawnable("Marking Potion")]
    public class MarkingPotion : BasePotion
    {
        public override PotionType PotionType
        {
            get { return PotionType.Marking; }
        }

		public override string PotionDesc
		{
			get { return StealthPenalty.BuffDesc + " Lasts " + 15 + " turns."; }
		}

		public override string OnscreenText
		{
			get { return "Marked"; }
		}

        /// <summary>
        /// Initializes a new instance of the <see cref="MarkingPotion"/> class.
        /// </summary>
        /// <param name="id">The id.</param>
        public MarkingPotion(long? id = null)
            : base(id)
        {
        }

        public override bool OnUse(IMobile mobile)
        {
            // The penalty is built with default arguments, so the 15 turns quoted in PotionDesc is
            // not passed to the buff; a new one is added on each use.
            mobile.Buffs.Add(new StealthPenalty());
            if (mobile.IsPlayer)
                GameLog.Write(Engine.Colors.DetrimentalLog, string.Format("Potion reduces Stealth."));

            return base.OnUse(mobile);
        }
    }
}
