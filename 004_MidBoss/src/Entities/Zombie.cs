/*
 * Defines the zombie, a slow medium creature that is both undead and humanoid. The class fixes its
 * base stats, stat multipliers, casting and detection chances, adds five abilities and the default
 * AI. CutsceneZombie derives from this class, keeps these stats and abilities, and overrides
 * aggression and AI creation.
 */
using System;
using MidBoss.Attributes;
using MidBoss.Combat;
using MidBoss.Entities.Abilities;
using MidBoss.Items;
using MidBoss.Items.Equipment;
using MidBoss.Entities.Attributes;
using MidBoss.Graphics;
using Galsavel.Framework.AI;
using MidBoss.Entities.AI;
using Galsavel.Framework;
using Galsavel.Framework.Xna;

namespace MidBoss.Entities
{
	[Spawnable("Zombie")]
	[DeathSource(Verb = "couldn't outrun", Adjective = "slow", CustomFormat = "{0} {1}!")]
	[FormColor(121, 110, 101)]
	[Hazard(3)]
	public class Zombie : Mobile
	{
		#region Properties

		public override string GraphicsResource { get { return "zombie"; } }

		#region Base Stats

		/// <summary>
		/// BaseSpeed is 4, one below the rot creatures' 5.
		/// </summary>
		public override int BaseSpeed { get { return 4; } }
		public override EntitySize BaseSize { get { return EntitySize.Medium; } }
		/// <summary>
		/// The two flags are combined with a bitwise OR, so the creature type carries both Undead
		/// and Humanoid.
		/// </summary>
		public override CreatureType Type { get { return CreatureType.Undead | CreatureType.Humanoid; } }
		public override int BaseViolence { get { return 17; } }
		public override int BaseCruelty { get { return 13; } }
		public override int BaseRelentlessness { get { return 14; } }
		public override int BaseAdamancy { get { return 16; } }

		#endregion

		#region Multipliers

		/// <summary>
		/// StrengthMultiplier is the highest of the multipliers below, at 0.7. FocusMultiplier is
		/// the lowest, at 0.2.
		/// </summary>
		public override double StrengthMultiplier { get { return 0.7d; } }
		public override double PowerMultiplier { get { return 0.3d; } }
		public override double FocusMultiplier { get { return 0.2d; } }

		public override double ForceMultiplier { get { return 0.65d; } }
		public override double ToughnessMultiplier { get { return 0.75d; } }
		public override double ResistanceMultiplier { get { return 0.4d; } }

		public override double ConstitutionMultiplier { get { return 0.65d; } }
		public override double EnduranceMultiplier { get { return 0.65d; } }
		public override double SpiritMultiplier { get { return 0.4d; } }

		#endregion

		#region Chances

		/// <summary>
		/// CastChance of 0.2 is the lowest casting chance of the creatures in this group.
		/// </summary>
		public override double CastChance { get { return 0.2d; } }
		public override double DefensiveCastChance { get { return 0.5d; } }

		/// <summary>
		/// DetectionRate is 0.4, lower than the 0.6 and 0.65 set for the rot creatures.
		/// </summary>
		public override double DetectionRate { get { return 0.4d; } }

		#endregion

		#endregion

		/// <summary>
		/// Subclasses such as CutsceneZombie pass through this constructor, so they receive the
		/// same five abilities.
		/// </summary>
		public Zombie(long? id = null) : base(id)
		{
			AddAbility(new BodySlam(this));
			AddAbility(new Shambler(this));
			AddAbility(new Infection(this));
			AddAbility(new Biohazard(this));
			AddAbility(new Rot(this));
		}

		/// <summary>
		/// CutsceneZombie overrides this method to make the AI optional.
		/// </summary>
		protected override void CreateAI()
		{
			AI.BaseNode = new DefaultAI();
		}
	}
}
