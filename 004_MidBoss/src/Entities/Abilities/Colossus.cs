 /*
  * Passive ability that ties the Colossus status effect to its holder. Equip runs the base equip
  * and then adds a new StatusEffects.Colossus to the mobile's buffs. Unequip runs the base unequip
  * and removes one, and the description is the buff's own BuffDesc.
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
	[Ability(ItemPrefix = "Colossal")] 
	public class Colossus : Ability {

		#region Fields

		#endregion

		#region Properties

		#endregion

		#region Constructors

        public Colossus(IMobile owner)
            : base(owner, "Colossus", null, false, true, false, 0, 0, 0, false, false, true, false, true, true, 0) {
        }

		#endregion

		#region Methods

        public override void Equip(IMobile mobile) {
            base.Equip(mobile);
            mobile.Buffs.Add(new StatusEffects.Colossus());
        }

        public override void Unequip(IMobile mobile) {
            base.Unequip(mobile);
            // Removal hands over a fresh instance, so it depends on how Buffs.Remove matches
            // existing effects.
            mobile.Buffs.Remove(new StatusEffects.Colossus());
        }

        protected override string GetDesc() { return StatusEffects.Colossus.BuffDesc; }

		#endregion
	}
}
