/*
 * Defines the rot worm, a medium beast creature. The class fixes its base stats, stat multipliers,
 * casting and detection chances, adds eight abilities and the default AI. GenerateLoot is not
 * overridden, so its loot comes from the Mobile implementation. Its base stats are several times
 * those of the rot maggot, which shares its form color.
 */
using MidBoss.Attributes;
using MidBoss.Combat;
using MidBoss.Items;
using MidBoss.Items.Equipment;
using MidBoss.Entities.Attributes;
using MidBoss.Graphics;
using Galsavel.Framework.AI;
using MidBoss.Entities.AI;
using MidBoss.Entities.Abilities;
using System;

namespace MidBoss.Entities
{
	/// <summary>
	/// The death message uses a verb and an adjective here instead of a custom format string.
	/// </summary>
	[DeathSource(Verb = "melted into sludge", Adjective = "hideous")]
	[Spawnable("Rot worm")]
	[FormColor(66, 78, 116)]
	[Hazard(17)]
	public class RotWorm : Mobile
	{
		#region Properties

		public override string GraphicsResource { get { return "rotworm"; } }

		#region Base Stats

		public override int BaseSpeed { get { return 5; } }
		public override EntitySize BaseSize { get { return EntitySize.Medium; } }
		public override CreatureType Type { get { return CreatureType.Beast; } }
		public override int BaseViolence { get { return 78; } }
		public override int BaseCruelty { get { return 89; } }
		public override int BaseRelentlessness { get { return 49; } }
		public override int BaseAdamancy { get { return 49; } }

		#endregion

		#region Multipliers

		public override double StrengthMultiplier { get { return 0.95d; } }
		public override double PowerMultiplier { get { return 0.85d; } }
		public override double FocusMultiplier { get { return 0.6d; } }

		/// <summary>
		/// ForceMultiplier is the only multiplier above 1. At 1.25, it scales Force up where every
		/// other stat is scaled down or kept the same.
		/// </summary>
		public override double ForceMultiplier { get { return 1.25d; } }
		public override double ToughnessMultiplier { get { return 0.75d; } }
		public override double ResistanceMultiplier { get { return 0.75d; } }

		public override double ConstitutionMultiplier { get { return 0.95d; } }
		public override double EnduranceMultiplier { get { return 0.6d; } }
		public override double SpiritMultiplier { get { return 0.9d; } }

		#endregion

		#region Chances

		public override double CastChance { get { return 0.33d; } }
		public override double DefensiveCastChance { get { return 0.5d; } }

		public override double DetectionRate { get { return 0.65d; } }

		#endregion

		#endregion

		public RotWorm(long? id = null) : base(id)
		{
			// Pi radians turns the death pose by 180 degrees.
			deathRotation = (float)Math.PI;

			// The constructor adds eight abilities, in this order, to every new instance.
			AddAbility(new Fear(this));
			AddAbility(new Retaliation(this));
			AddAbility(new Envenom(this));
			AddAbility(new NightmareFuel(this));
			AddAbility(new Scurry(this));
			AddAbility(new Carrion(this));
			AddAbility(new AcidReflux(this));
			AddAbility(new BroodMother(this));
		}

		/// <summary>
		/// CreateAI assigns a fresh DefaultAI as the root node each time it is called.
		/// </summary>
		protected override void CreateAI()
		{
			AI.BaseNode = new DefaultAI();
		}
	}
}
