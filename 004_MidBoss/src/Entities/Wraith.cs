/*
 * Defines a spawnable undead, magical creature built directly on Mobile, with its own stats,
 * abilities, AI and weapon trail. The constructor attaches eight abilities to each new instance
 * after the base setup has run. The properties return fixed tuning constants, and CreateAI
 * installs a DefaultAI root node. CreateWeaponTrailEmitter builds a fresh slash emitter for each
 * source and target pair it is given.
 */
using System;
using Microsoft.Xna.Framework;
using MidBoss.Entities.Abilities;
using MidBoss.Entities.AI;
using MidBoss.Entities.Masteries;
using MidBoss.Graphics;

namespace MidBoss.Entities
{
	[Hazard(19)]
	[FormColor(108, 85, 179)]
	[Spawnable("Wraith")]
	[DeathSource(Verb = "torn to shreds", Adjective = "tormented")]
	public class Wraith : Mobile
	{
		#region Constructors

		public Wraith(long? id = null) : base(id)
		{
			AddAbility(new Ethereal(this));
			AddAbility(new Paralytic(this));
			AddAbility(new Fear(this));
			AddAbility(new NightmareFuel(this));
			AddAbility(new LifeLeech(this));
			AddAbility(new Chill(this));
			AddAbility(new ShockingGrasp(this));
			AddAbility(new Agony(this));
		}

		#endregion

		#region Properties
		#region Virtual
		#region Instance

		public override string GraphicsResource
		{
			get { return "wraith"; }
		}
		
		public override int BaseSpeed
		{
			get { return 5; }
		}
		
		public override EntitySize BaseSize
		{
			get { return EntitySize.Medium; }
		}
		
		public override CreatureType Type
		{
			// The type combines two flags with a bitwise or, so this creature carries both Undead
			// and Magical at once.
			get { return CreatureType.Undead | CreatureType.Magical; }
		}

		public override int BaseViolence
		{
			get { return 72; }
		}

		public override int BaseCruelty
		{
			get { return 90; }
		}

		public override int BaseRelentlessness
		{
			get { return 65; }
		}

		public override int BaseAdamancy
		{
			get { return 59; }
		}

		public override double StrengthMultiplier
		{
			get { return 1.05; }
		}

		public override double PowerMultiplier
		{
			get { return 1.05; }
		}

		public override double FocusMultiplier
		{
			get { return 0.60; }
		}

		public override double ForceMultiplier
		{
			get { return 0.8; }
		}

		public override double ToughnessMultiplier
		{
			get { return 0.8; }
		}

		/// <summary>
		/// Resistance at 1.15 and Strength and Power at 1.05 are the only multipliers above 1;
		/// Spirit at 0.7 and Focus at 0.60 are the lowest.
		/// </summary>
		public override double ResistanceMultiplier
		{
			get { return 1.15; }
		}

		public override double ConstitutionMultiplier
		{
			get { return 0.80; }
		}

		public override double EnduranceMultiplier
		{
			get { return 0.8; }
		}

		public override double SpiritMultiplier
		{
			get { return 0.7; }
		}

		public override double CastChance
		{
			get { return 0.25; }
		}

		public override double DefensiveCastChance
		{
			get { return 0.25; }
		}

		public override double DetectionRate
		{
			get { return 0.7; }
		}

		#endregion
		#endregion
		#endregion

		protected override void CreateAI()
		{
			AI.BaseNode = new DefaultAI(0);
		}

		public override IWeaponEmitter CreateWeaponTrailEmitter(IEntity source, IEntity target)
		{
			// The object initializer sets HitSparkType after the constructor has run, so Blunt
			// replaces any spark type the constructor chose.
			return new SlashWeaponEmitter(source, target, true)
			{
				HitSparkType = HitSparkType.Blunt
			};
		}
	}
}
