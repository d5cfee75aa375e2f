/*
 * Defines a spawnable, hostile, flying magical beast by overriding Mobile's fixed stat, multiplier
 * and behavior properties with constants. The class attributes give its spawn name, hazard level,
 * death message format and form color. The constructor registers its abilities, and CreateAI
 * installs its AI root node.
 */
namespace MidBoss.Entities
{
	using Abilities;
	using Galsavel.Framework;
	
	[Spawnable("Aether bat")]
	[Hazard(11)]
	[DeathSource(CustomFormat="couldn't beat {1} in a magic duel!", Article="that")]
	[FormColor(0, 168, 139, 255, true)]
	public class AetherBat : Mobile
	{
		public override string GraphicsResource
		{
			get
			{
				return "aetherbat";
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
				return EntitySize.Small;
			}
		}
		
		public override CreatureType Type
		{
			get
			{
				// Both flags are combined with a bitwise OR, so checks against either Magical or
				// Beast match this creature.
				return CreatureType.Magical | CreatureType.Beast;
			}
		}
		
		public override int BaseViolence
		{
			get
			{
				return 56;
			}
		}
		
		public override int BaseCruelty
		{
			get
			{
				return 31;
			}
		}
		
		public override int BaseRelentlessness
		{
			get
			{
				return 52;
			}
		}
		
		public override int BaseAdamancy
		{
			get
			{
				return 42;
			}
		}
		
		/// <summary>
		/// Each multiplier below is a constant. Values under 1, such as Strength at 0.5, sit below
		/// the neutral 1 used for Force and Resistance, and Spirit at 1.5 sits above it.
		/// </summary>
		public override double StrengthMultiplier
		{
			get
			{
				return 0.5;
			}
		}
		
		public override double PowerMultiplier
		{
			get
			{
				return 1.1;
			}
		}
		
		public override double FocusMultiplier
		{
			get
			{
				return 0.9;
			}
		}
		
		public override double ForceMultiplier
		{
			get
			{
				return 1;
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
				return 1;
			}
		}
		
		public override double ConstitutionMultiplier
		{
			get
			{
				return 0.8;
			}
		}
		
		public override double EnduranceMultiplier
		{
			get
			{
				return (0.75);
			}
		}
		
		public override double SpiritMultiplier
		{
			get
			{
				return (1.5);
			}
		}
		
		/// <summary>
		/// The offensive cast chance (0.5) is set higher than the defensive one (0.3).
		/// </summary>
		public override double CastChance
		{
			get
			{
				return 0.5;
			}
		}
		
		public override double DefensiveCastChance
		{
			get
			{
				return 0.3;
			}
		}
		
		public override double DetectionRate
		{
			get
			{
				return (0.85);
			}
		}
		
		public override bool Flies
		{
			get
			{
				return true;
			}
		}
		
		public override bool Winged
		{
			get
			{
				return true;
			}
		}
		
		public override AggressionType BaseAggression
		{
			get
			{
				return AggressionType.Hostile;
			}
		}
		
		/// <summary>
		/// The optional id is passed straight to the Mobile constructor, so null is left for the
		/// base class to handle.
		/// </summary>
		public AetherBat(long? id = null) : base(id)
		{
			// Abilities are added in the order listed, each bound to this creature through its
			// constructor argument.
			AddAbility(new LifeLeech(this));
			AddAbility(new DiveAttack(this));
			AddAbility(new HardTarget(this));
			AddAbility(new MagicMissile(this));
			AddAbility(new ManaShield(this));
			AddAbility(new Blink(this));
			AddAbility(new Respiration(this));
		}
		
		protected override void CreateAI()
		{
			// Replaces the base AI setup with a DefaultAI root node built with the argument 6.
			AI.BaseNode = new AI.DefaultAI(6);
		}
	}
}
