/*
 * Defines the Reaper creature, a large undead humanoid with wings. Fixed base stats, stat
 * multipliers and cast and detection chances are all returned as constants. Its eight abilities
 * are added once in the constructor, it uses the default AI, and its weapon trail is a bladed
 * slash. The class attributes supply its death message, hazard value, spawn name and form colour.
 */
using MidBoss.Attributes;
using MidBoss.Combat;
using MidBoss.Items;
using MidBoss.Items.Equipment;
using MidBoss.Entities.Attributes;
using MidBoss.Graphics;
using Galsavel.Framework.AI;
using MidBoss.Entities.AI;
using System;
using Galsavel.Framework;
using MidBoss.Entities.Abilities;

namespace MidBoss.Entities
{
	[DeathSource(CustomFormat = "didn't know to fear the reaper!")]
	[Hazard(15)]
	[Spawnable("Reaper")]
	[FormColor(32, 32, 32)]
	public class Reaper : Mobile
	{
		#region Properties

		public override string GraphicsResource { get { return "reaper"; } }

		#region Base Stats

		public override int BaseSpeed { get { return 5; } }
		public override EntitySize BaseSize { get { return EntitySize.Large; } }
		public override CreatureType Type { get { return CreatureType.Undead | CreatureType.Humanoid; } }
		public override int BaseViolence { get { return 59; } }
		public override int BaseCruelty { get { return 64; } }
		public override int BaseRelentlessness { get { return 64; } }
		public override int BaseAdamancy { get { return 49; } }

		#endregion

		#region Multipliers

		/// <summary>
		/// Each multiplier is a constant factor. Values above 1, such as Focus at 1.25 and
		/// Endurance at 1.10, favour those stats, and values below 1 reduce them.
		/// </summary>
		public override double StrengthMultiplier { get { return 1; } }
		public override double PowerMultiplier { get { return 0.75; } }
		public override double FocusMultiplier { get { return 1.25; } }

		public override double ForceMultiplier { get { return 0.75; } }
		public override double ToughnessMultiplier { get { return 0.85; } }
		public override double ResistanceMultiplier { get { return 0.75; } }

		public override double ConstitutionMultiplier { get { return 0.85; } }
		public override double EnduranceMultiplier { get { return 1.10; } }
		public override double SpiritMultiplier { get { return 0.8; } }

		#endregion

		#region Chances

		/// <summary>
		/// The chance to cast is 0.35, and the defensive cast chance is 0.25.
		/// </summary>
		public override double CastChance { get { return 0.35; } }
		public override double DefensiveCastChance { get { return 0.25; } }

		public override double DetectionRate { get { return 0.7; } }

		#endregion

		public override bool Winged { get { return true; } }

		#endregion

		/// <summary>
		/// The optional id is passed straight to the Mobile base constructor.
		/// </summary>
		public Reaper(long? id = null) : base(id)
		{
			// Abilities are added in this fixed order, each bound to this Reaper instance.
			AddAbility(new Guard(this));
			AddAbility(new Wicked(this));
			AddAbility(new Gravelord(this));
			AddAbility(new Reanimation(this));
			AddAbility(new HeartStrike(this));
			AddAbility(new Scythe(this));
			AddAbility(new BoneSpear(this));
			AddAbility(new Grim(this));
		}

		protected override void CreateAI()
		{
			// Replaces the AI root node with a new DefaultAI.
			AI.BaseNode = new DefaultAI();
		}

		public override Graphics.IWeaponEmitter CreateWeaponTrailEmitter(IEntity source, IEntity target)
		{
			// A new emitter is built for each call, with its hit sparks set to Bladed.
			return
				new SlashWeaponEmitter(source, target, false)
				{
					HitSparkType = HitSparkType.Bladed
				};
		}
	}
}
