/*
 * Holds two effects that work together. Chill is an aura on its owner, and Chilled is what that
 * aura puts on creatures within 4 tiles. GetAuraEffect decides for each entity whether to hand out
 * a Chilled whose source is the Chill owner. Chilled stacks by intensity and cuts mana and stamina
 * regeneration by RegenReduction. For players it also lowers TurnTimeScalar by 5 while applied. It
 * runs two particle emitters, and End stops both.
 */
using System;
using Galsavel.Framework.Xna.Particles;
using Galsavel.Framework.Xna;
using IEmitter = MidBoss.Graphics.IEmitter;
using MidBoss.Graphics;
using MidBoss.Entities.Attributes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Galsavel.Framework;
using MidBoss.Combat;
using MidBoss.Entities.StatusEffects;
using MidBoss.Entities;

namespace MidBoss.Entities.StatusEffects
{
	public class Chill : StatusEffect
	{
		const string name = "Chill";
		const StatusStackType stacking = StatusStackType.None;

		#region Constructors

		public Chill() : base(null, name, "status_chill", stacking, TimeSpan.FromSeconds(0), true, true, auraRange: BuffAuraRange)
		{
		}

		#endregion

		#region Properties

		public static string BuffName
		{
			get { return name; }
		}

		public static string BuffDesc
		{
			get
			{
				// Builds the aura text from Chilled's partial description, so the two descriptions
				// stay in step.
				return $"Creatures within {BuffAuraRange} tiles of you {Chilled.BuffDescPartial}.";
			}
		}

		public static int BuffAuraRange
		{
			get { return 4; }
		}

		#endregion

		protected override StatusEffect GetAuraEffect(IAttackable movingEntity)
		{
			// Returning null means the entity gets no effect. This happens for the minion-aura
			// case and for any entity that is not an IMobile.
			if (IsMinionAura(Target, movingEntity))
			{
				return null;
			}

			if (!(movingEntity is IMobile))
			{
				return null;
			}

			return new Chilled(Target);
		}
		protected override string GetDesc()
		{
			return BuffDesc;
		}
	}

	public class Chilled : StatusEffect
	{
		const string name = "Chilled";
		const StatusStackType stacking = StatusStackType.Intensity;

		/// <summary>
		/// Used both as the regen cut of 0.3, shown as a percentage in BuffDescPartial, and as the
		/// frost emitter's interval in seconds, so changing it changes both.
		/// </summary>
		public const double RegenReduction = 0.3;

		Emitter emitter, frost;

		#region Constructors

		public Chilled() : this(null)
		{
		}

		/// <summary>
		/// Passes an aura range of 0 and names Chill as the aura source type, which ties each
		/// Chilled to the aura that made it.
		/// </summary>
		public Chilled(IEntity source) :
			base(
				source, name,
				"status_chill",
				stacking,
				TimeSpan.FromSeconds(0),
				false,
				true,
				auraRange: 0,
				auraSourceType: typeof(Chill))
		{
		}

		#endregion

		#region Properties

		public static string BuffName
		{
			get { return name; }
		}

		public static string BuffDesc
		{
			get
			{
				return "You are chilled to your core, you " + BuffDescPartial + ".";
			}
		}

		public static string BuffDescPartial
		{
			get { return "take turns 5% slower and mana and stamina regeneration are reduced by " + RegenReduction.ToPercentage(); }
		}

		#endregion

		public override void ReloadGraphics()
		{
			base.ReloadGraphics();

			if (Target != null)
			{
				if (emitter != null)
				{
					emitter.Done = true;
				}

				emitter = new RandomEmitter(Target, Resources.GetTexture("particle_snowflake"), BlendState.Additive)
				{
					SizeRandomMin = 0.25f,
					SizeRandomMax = 0.55f,
					Alpha = 0.67f,
					RotationSpeed = 0.05f,
					RandomizedEmit = true
				};

				// Quadruples the default interval, so snowflakes appear a quarter as often.
				emitter.EmitInterval = emitter.EmitInterval.Multiply(4);

				((IEmitter)emitter).Start();

				if (frost != null)
				{
					frost.Done = true;
				}

				// A second, cyan-tinted cloud emitter. It is tracked in its own field so End and
				// the next reload can stop it as well.
				frost = new RandomEmitter(Target, Resources.GetTexture("particle_cloud"), BlendState.Additive)
				{
					Color = Color.Cyan.Mix(Color.White, 0.8f),
					SizeRandomMin = 0.5f,
					SizeRandomMax = 1.0f,
					Alpha = 0.5f,
					RotationSpeed = 0.1f,
					EmitInterval = TimeSpan.FromSeconds(RegenReduction),
					EnergySpeed = 0.25f
				};

				((IEmitter)frost).Start();
			}
		}

		protected override string GetDesc()
		{
			return BuffDesc;
		}

		public override void Start()
		{
			base.Start();
			ReloadGraphics();
		}

		public override bool End(bool possessing)
		{
			if (emitter != null)
			{
				emitter.Done = true;
			}

			if (frost != null)
			{
				frost.Done = true;
			}

			return base.End(possessing);
		}

		protected override void ApplyEffects()
		{
			base.ApplyEffects();

			if (Target != null && Target.IsPlayer)
			{
				// Only players have TurnTimeScalar lowered; other creatures keep their speed but
				// still lose regeneration. The 5 matches the "5% slower" in the description.
				Target.TurnTimeScalar -= 5;
			}
		}

		protected override void RemoveEffects()
		{
			base.RemoveEffects();

			if (Target != null && Target.IsPlayer)
			{
				// Must mirror ApplyEffects exactly, including the IsPlayer test, or the scalar
				// would drift by 5 with each apply and remove.
				Target.TurnTimeScalar += 5;
			}
		}

		public override double GetStaminaRegenMultiplier()
		{
			// Negative value: with RegenReduction at 0.3 this gives -0.3 for stamina, and the same
			// for mana below.
			return -RegenReduction;
		}

		public override double GetManaRegenMultiplier()
		{
			return -RegenReduction;
		}
	}
}
