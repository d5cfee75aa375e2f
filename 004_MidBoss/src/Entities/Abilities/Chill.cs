 /*
  * Gives the holder a Chill status effect while this ability is equipped, and takes it away on
  * unequip. The ability's description and the range value passed to the base constructor both come
  * from the Chill status effect class, so the ability and its buff stay in step.
  */
 using Galsavel.Framework;
 using Galsavel.Framework.Xna;
 using Galsavel.Framework.Xna.Audio;
 using Microsoft.Xna.Framework;
 using Microsoft.Xna.Framework.Graphics;
 using System.Collections.Generic;
 using MidBoss.Combat;
 using MidBoss.Attributes;
 using MidBoss.Graphics;
using MidBoss.Entities.StatusEffects;

namespace MidBoss.Entities.Abilities {
	[Ability(ItemPrefix = "Chilling")] 
	public class Chill : Ability {

		#region Fields

		#endregion

		#region Properties

		#endregion

		#region Constructors
        public Chill(IMobile owner)
            : base(owner, "Chill", null, false, true, false, 0, 0, 0, false, false, true, false, true, true, StatusEffects.Chill.BuffAuraRange, false, false, true) {
        }
		#endregion

		#region Methods
        public override void Equip(IMobile mobile) {
            base.Equip(mobile);
            mobile.Buffs.Add(new StatusEffects.Chill());
        }

        public override void Unequip(IMobile mobile) {
            base.Unequip(mobile);
            // Remove is given a new Chill instance rather than the one added in Equip, so which
            // buff gets removed depends on how the buff list matches entries.
            mobile.Buffs.Remove(new StatusEffects.Chill());
        }

        protected override string GetDesc() { return StatusEffects.Chill.BuffDesc; }

		#endregion
	}
}
