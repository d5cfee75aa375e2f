/*
 * A Skeleton monster: a medium undead humanoid of hazard 4 and speed 5 with fixed base stats,
 * attribute multipliers and a detection rate of 0.5. The constructor gives it five abilities and
 * sword mastery, the default AI drives it, and its attacks use a slashing trail with bladed hit
 * sparks. CutsceneSkeleton derives from it.
 */
using System;
using Galsavel.Framework;
using Galsavel.Framework.AI;
using MidBoss.Entities.Abilities;
using MidBoss.Entities.Attributes;
using MidBoss.Entities.Masteries;
using MidBoss.Graphics;
using Microsoft.Xna.Framework;

namespace MidBoss.Entities
{
	[Spawnable("Skeleton")]
	[FormColor(155, 147, 135)]
	[DeathSource(Verb = "carved up with a rusty sword")]
	[Hazard(4)]
	public class Skeleton : Mobile
	{
		public override string GraphicsResource
		{
			get
			{
				return "skeleton";
			}
		}

		public override int BaseSpeed
		{
			get
			{
				return 5;
			}
		}

		public override EntitySize BaseSize
		{
			get
			{
				return EntitySize.Medium;
			}
		}

		public override CreatureType Type
		{
			get
			{
				return CreatureType.Undead | CreatureType.Humanoid;
			}
		}

		public override int BaseViolence
		{
			get
			{
				return 27;
			}
		}

		public override int BaseCruelty
		{
			get
			{
				return 20;
			}
		}

		public override int BaseRelentlessness
		{
			get
			{
				return 15;
			}
		}

		public override int BaseAdamancy
		{
			get
			{
				return 17;
			}
		}

		public override double StrengthMultiplier
		{
			get
			{
				return 0.80;
			}
		}

		public override double PowerMultiplier
		{
			get
			{
				return 0.45;
			}
		}

		public override double FocusMultiplier
		{
			get
			{
				return 0.75;
			}
		}

		public override double ForceMultiplier
		{
			get
			{
				return 0.45;
			}
		}

		public override double ToughnessMultiplier
		{
			get
			{
				return 0.65;
			}
		}

		public override double ResistanceMultiplier
		{
			get
			{
				return 0.60;
			}
		}

		public override double ConstitutionMultiplier
		{
			get
			{
				return 0.55;
			}
		}

		public override double EnduranceMultiplier
		{
			get
			{
				return 0.65;
			}
		}

		public override double SpiritMultiplier
		{
			get
			{
				return 0.50;
			}
		}

		public override double CastChance
		{
			get
			{
				return 0.25;
			}
		}
		
		public override double DefensiveCastChance
		{
			get
			{
				return 0.25;
			}
		}

		public override double DetectionRate
		{
			get
			{
				// Set to 0.5, against the merchant's 2, which that class notes as twice as far.
				return 0.5;
			}
		}
		
		/// <summary>
		/// Abilities and the mastery are added during construction, so subclasses such as
		/// CutsceneSkeleton start with the same set.
		/// </summary>
		public Skeleton(long? id = null)
			: base(id)
		{
			AddAbility(new Guard(this));
			AddAbility(new WeaponMaster(this));
			AddAbility(new Gravelord(this));
			AddAbility(new Wicked(this));
			AddAbility(new Reanimation(this));
			masteries.Add(new SwordMastery());
		}

		/// <summary>
		/// CutsceneSkeleton overrides this and can leave the base node null.
		/// </summary>
		protected override void CreateAI()
		{
			AI.BaseNode = new Entities.AI.DefaultAI();
		}
		
		public override IWeaponEmitter CreateWeaponTrailEmitter(IEntity source, IEntity target)
		{
			// Each call builds a new slash emitter for the given source and target, with bladed
			// hit sparks set through the initializer.
			return new SlashWeaponEmitter(source, target, false) { HitSparkType = HitSparkType.Bladed };
		}
	}
}
