/*
 * Defines a reachable destructible weapon rack that yields one guaranteed item from a
 * WeaponRackTable unless trapped. Setting Seed rolls the trapped flag from floor depth; a trapped
 * rack drops nothing and has no destruction emitter. TakeDamage remembers the mobile that hit it,
 * and Despawn then spawns an Animated arsenal aimed at that mobile, logs it if the player can see
 * it, and counts a sprung trap for the player.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Galsavel.Framework;
using Galsavel.Framework.Xml;
using Galsavel.Framework.Xna;
using Microsoft.Xna.Framework;
using MidBoss.Combat;
using MidBoss.GUI;
using MidBoss.Graphics;
using MidBoss.Items;
using MidBoss.Items.LootTables;

namespace MidBoss.Entities
{
	[Spawnable("Weapon rack")]
	public class WeaponRack : DestructibleObject
	{
		private bool trapped;

		public override string GraphicsResource
		{
			get { return "weaponrack"; }
		}

		public override double CurrencyDropChance
		{
			get { return 0D; }
		}

		public override int MaxDrops
		{
			// Trapped racks drop nothing; otherwise exactly one item, which is also guaranteed.
			get { return trapped ? 0 : 1; }
		}

		public override int GuaranteedDrops
		{
			get { return trapped ? 0 : 1; }
		}

		public override double MinHazardScale
		{
			get { return 0.75; }
		}

		public override bool MustBeReachable
		{
			get { return true; }
		}

		public override string BreakSoundAsset
		{
			get { return "sound_break_candlestick"; }
		}

		public WeaponRack(long? id = null)
			: base(id)
		{
			this.GuaranteedLootTable = new WeaponRackTable();
		}

		protected override IEmitter CreateDestructionEmitter()
		{
			if (this.trapped)
			{
				// No break particles for a trapped rack.
				return null;
			}

			var textures = new []
			{
				Resources.GetTexture("particle_weaponrack01"),
				Resources.GetTexture("particle_weaponrack02"),
				Resources.GetTexture("particle_weaponrack03"),
				Resources.GetTexture("particle_weaponrack04"),
				Resources.GetTexture("particle_weaponrack05"),
				Resources.GetTexture("particle_weaponrack06"),
				Resources.GetTexture("particle_weaponrack07"),
				Resources.GetTexture("particle_weaponrack08"),
				Resources.GetTexture("particle_weaponrack09"),
				Resources.GetTexture("particle_weaponrack10"),
				Resources.GetTexture("particle_weaponrack11"),
			};

			return new SequentialSprayEmitter(textures);
		}

		/// <summary>
		/// Last mobile that damaged the rack; Despawn uses it as the spawned enemy's target and to
		/// tell whether the player sprang the trap.
		/// </summary>
		private IMobile trapSource;
		public override void TakeDamage(int dam, bool critical, bool isProc, DamageType dmgType, Vector2 dmgDirection, IMobile source, IEnumerable<IEntity> allSources = null, bool canCancelDeath = true)
		{
			if (source != null)
			{
				this.trapSource = source;
			}
			else if (allSources != null)
			{
				// With no direct source, the first IMobile in allSources is taken, or null if
				// there is none; if both are null the earlier value is kept.
				this.trapSource = allSources.Where(e => e is IMobile).Select(e => (IMobile)e).FirstOrDefault();
			}

			base.TakeDamage(dam, critical, isProc, dmgType, dmgDirection, source, allSources, canCancelDeath);
		}

		public override void Despawn()
		{
			if (this.trapped)
			{
				var animatedArsenal = (AnimatedArsenal)Spawner.SpawnEntity("Animated arsenal", this.World, this.X, this.Y);
				animatedArsenal.Seed = this.Seed;
				animatedArsenal.Enchant();
				animatedArsenal.Target = this.trapSource;

				if (Engine.Player != null && Engine.Player.Mobile != null && animatedArsenal.HasLineOfSight(Engine.Player.Mobile.X, Engine.Player.Mobile.Y, false, false))
				{
					string message = "The weapon rack was trapped! " + animatedArsenal.DisplayName + " appears!";

					// Detrimental color when the player sprang the trap, beneficial when some
					// other mobile did.
					GameLog.Write(this.trapSource == Engine.Player.Mobile ? Engine.Colors.DetrimentalLog : Engine.Colors.BeneficialLog, message);
				}

				if (Engine.Player != null && this.trapSource == Engine.Player.Mobile && Engine.Player.Stats != null)
				{
					Engine.Player.Stats.IncrementTrapsSprung(1);
				}
			}

			base.Despawn();
		}

		protected override void SaveToXml(XElement xml)
		{
			xml.Add(new XAttribute("trapped", this.trapped));

			base.SaveToXml(xml);
		}

		protected override void LoadFromXml(XElement xml)
		{
			base.LoadFromXml(xml);

			// Read after base loading so that, if base loading assigns Seed, the reroll in the
			// Seed setter cannot overwrite the saved flag.
			this.trapped = xml.AttributeToBool("trapped", false);
		}

		public override bool Trapped
		{
			get
			{
				return this.trapped;
			}
			set
			{
				this.trapped = value;
			}
		}

		public override int Seed
		{
			get
			{
				return base.Seed;
			}
			set
			{
				base.Seed = value;

				if (Engine.Settings.Traps)
				{
					var seedRandom = this.GetRandom();
					// Chance rises linearly from 0 on floor 0 to 0.3 from floor 3 on; floor 1
					// gives 1/3, lerped to 0.1.
					double chance = Calc.Lerp(0d, 0.3, Calc.Clamp(this.World.Floor / 3d, 0d, 1d));
					this.trapped = seedRandom.NextDouble() < chance;
				}
				else
				{
					// With the traps setting off, every reseed clears the flag.
					this.trapped = false;
				}
			}
		}
	}
}
