/*
 * Defines the rot maggot, a small beast creature. The class fixes its base stats, stat
 * multipliers, casting and detection chances, adds three abilities and the default AI, and gives
 * it no loot. Every value is a property override on Mobile, so a change here affects only this
 * creature and subclasses that do not override it again.
 */
using System.Collections.Generic;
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
	/// The DeathSource custom format holds a {1} placeholder, which is filled in wherever the death
	/// message is formatted.
	/// </summary>
	[Hazard(3, Special = true)]
	[DeathSource(CustomFormat = "didn't keep an eye on {1}!", Article = "that")]
	[Spawnable("Rot maggot")]
	[FormColor(66, 78, 116)]
	public class RotMaggot : Mobile
	{
		#region Properties

		public override string GraphicsResource { get { return "rotmaggot"; } }

		#region Base Stats

		public override int BaseSpeed { get { return 5; } }
		public override EntitySize BaseSize { get { return EntitySize.Small; } }
		public override CreatureType Type { get { return CreatureType.Beast; } }
		public override int BaseViolence { get { return 24; } }
		public override int BaseCruelty { get { return 32; } }
		public override int BaseRelentlessness { get { return 12; } }
		public override int BaseAdamancy { get { return 12; } }

		#endregion

		#region Multipliers

		/// <summary>
		/// Every multiplier below is under 1. ConstitutionMultiplier at 0.1 is the lowest.
		/// </summary>
		public override double StrengthMultiplier { get { return 0.65d; } }
		public override double PowerMultiplier { get { return 0.3d; } }
		public override double FocusMultiplier { get { return 0.3d; } }

		public override double ForceMultiplier { get { return 0.6d; } }
		public override double ToughnessMultiplier { get { return 0.3d; } }
		public override double ResistanceMultiplier { get { return 0.3d; } }

		public override double ConstitutionMultiplier { get { return 0.1d; } }
		public override double EnduranceMultiplier { get { return 0.3d; } }
		public override double SpiritMultiplier { get { return 0.6d; } }

		/// <summary>
		/// Accuracy is derived from the base value minus 10, so it follows any change to Mobile's
		/// default accuracy.
		/// </summary>
		public override int BaseAccuracy { get { return base.BaseAccuracy - 10; } }

		#endregion

		#region Chances

		/// <summary>
		/// DefensiveCastChance is set higher than CastChance: 0.5 against 0.3.
		/// </summary>
		public override double CastChance { get { return 0.3d; } }
		public override double DefensiveCastChance { get { return 0.5d; } }

		public override double DetectionRate { get { return 0.6d; } }

		#endregion

		public override bool CanDropLore { get { return false; } }

		#endregion

		public RotMaggot(long? id = null)
			: base(id)
		{
			// Pi radians is half a turn, so the death pose is turned 180 degrees.
			deathRotation = (float)Math.PI;

			// Abilities are added in the constructor, so every instance gets the same three,
			// whether or not an id is passed.
			AddAbility(new Envenom(this));
			AddAbility(new Fester(this));
			AddAbility(new Paralytic(this));
		}

		protected override void CreateAI()
		{
			AI.BaseNode = new DefaultAI();
		}

		/// <summary>
		/// yield break gives an empty sequence, so this creature drops no items, whatever the value
		/// of firstKill.
		/// </summary>
		public override IEnumerable<IItem> GenerateLoot(bool firstKill)
		{
			yield break;
		}
	}
}
