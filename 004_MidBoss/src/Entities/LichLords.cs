/*
 * Defines a hostile undead humanoid mini-boss by overriding Mobile's stat, chance and behaviour
 * values, granting three abilities at construction and installing the default AI.
 */
using System;
using Galsavel.Framework;
using MidBoss.Entities.AI;
using MidBoss.Convo;
using MidBoss.Entities.Abilities;
using Microsoft.Xna.Framework;
using MidBoss.Entities.StatusEffects;
using MidBoss.Graphics;


namespace MidBoss.Entities
{
	/// <summary>
	/// Registers the entity for spawning under this plural name, with a black form colour and a
	/// special mini-boss hazard level.
	/// </summary>
	[Spawnable("Lich lords", Plural = true)]
	[FormColor(0, 0, 0)]
	[Hazard(Combat.HazardLevel.MiniBoss, Special = true)]
	public class LichLords : Mobile
	{
		public override string GraphicsResource { get { return "lichlords"; } }

		public override int BaseSpeed { get { return 5; } }
		public override EntitySize BaseSize { get { return EntitySize.Medium; } }
		public override CreatureType Type { get { return CreatureType.Undead | CreatureType.Humanoid; } }

		public override int BaseViolence { get { return 10; } }
		public override int BaseCruelty { get { return 10; } }
		public override int BaseRelentlessness { get { return 10; } }
		public override int BaseAdamancy { get { return 10; } }

		/// <summary>
		/// All nine stat multipliers are the same 0.9, so no stat is favoured over another.
		/// </summary>
		public override double StrengthMultiplier { get { return 0.9; } }
		public override double PowerMultiplier { get { return 0.9; } }
		public override double FocusMultiplier { get { return 0.9; } }
		public override double ForceMultiplier { get { return 0.9; } }
		public override double ToughnessMultiplier { get { return 0.9; } }
		public override double ResistanceMultiplier { get { return 0.9; } }
		public override double ConstitutionMultiplier { get { return 0.9; } }
		public override double EnduranceMultiplier { get { return 0.9; } }
		public override double SpiritMultiplier { get { return 0.9; } }

		public override double CastChance { get { return 0.5; } }
		public override double DefensiveCastChance { get { return 0.3; } }

		public override double DetectionRate { get { return 0.85; } }

		public override AggressionType BaseAggression { get { return AggressionType.Hostile; } }

		public override bool FreeFirstAbility { get { return false; } }

		public LichLords(long? id = null)
			: base(id)
		{
			// The three abilities are added in the constructor, so every instance has them from
			// the start, whatever id it is given.
			this.AddAbility(new Juggle(this));
			this.AddAbility(new PhantomStrike(this));
			this.AddAbility(new Conscription(this));
		}

		/// <summary>
		/// Always true for this entity; no state is checked.
		/// </summary>
		public override bool Obscured
		{
			get { return true; }
		}

		/// <summary>
		/// Sets the AI's base node to a DefaultAI instance, with no custom behaviour layered on top
		/// here.
		/// </summary>
		protected override void CreateAI()
		{
			this.AI.BaseNode = new DefaultAI();
		}
	}
}
