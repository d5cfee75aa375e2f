/*
 * Defines a weak, magical humanoid mobile whose nine stat multipliers are all halved and which
 * carries five abilities from the moment it is built. Its ApplyPassives equips an owned ability
 * only when the player's active abilities contain it. So which of the five take effect depends on
 * the player's current loadout, not on the imp itself.
 */
using MidBoss.Entities;
using MidBoss.Entities.Abilities;
using MidBoss.Entities.Attributes;
using MidBoss.Events;
using MidBoss.GUI;
using MidBoss.Items;
using System.Linq;
using System;

namespace MidBoss.Entities
{
	/// <summary>
	/// Imp
	/// </summary>
	[Hazard(1, Special = true)]
	[Spawnable("Imp")]
	[FormColor(255, 118, 000)]
	public class Imp : Mobile
	{
		public override string GraphicsResource { get { return "imp"; } }

		/// <summary>
		/// Abilities are added in a fixed order with this imp as their owner, and the optional id
		/// is passed straight to the base constructor.
		/// </summary>
		public Imp(long? id = null) : base(id)
		{
			AddAbility(new Possess(this));
			AddAbility(new Depossess(this));
			AddAbility(new Imposter(this));
			AddAbility(new Throw(this));
			AddAbility(new VoidKeeper(this));
		}

		public override CreatureType Type { get { return CreatureType.Magical | CreatureType.Humanoid; } }
		
		public override int BaseViolence { get { return 10; } }
		public override int BaseCruelty { get { return 10; } }
		public override int BaseRelentlessness { get { return 10; } }
		public override int BaseAdamancy { get { return 10; } }

		public override double StrengthMultiplier { get { return 0.5; } }
		public override double PowerMultiplier { get { return 0.5; } }
		public override double FocusMultiplier { get { return 0.5; } }
		public override double ForceMultiplier { get { return 0.5; } }
		public override double ToughnessMultiplier { get { return 0.5; } }
		public override double ResistanceMultiplier { get { return 0.5; } }
		public override double ConstitutionMultiplier { get { return 0.5; } }
		public override double EnduranceMultiplier { get { return 0.5; } }
		public override double SpiritMultiplier { get { return 0.5; } }

		public override double CastChance { get { return 0.15; } }
		public override double DefensiveCastChance { get { return 0.50; } }
		public override double DetectionRate { get { return 0.75; } }

		public override void ApplyPassives()
		{
			foreach (var a in Abilities)
			{
				// Contains checks the player's collection, so an ability this imp owns but the
				// player has not activated stays unequipped.
				if (Engine.Player.ActiveAbilities.Contains(a)) a.Equip(this);
			}
		}

		public void AddTestBuffs()
		{
		}

		public override bool ShowMid { get { return false; } }
	}
}
