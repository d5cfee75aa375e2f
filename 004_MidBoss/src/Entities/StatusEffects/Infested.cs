/*
 * Provides the stacking debuff that Carrion gives to nearby mobiles, one source per infester. It
 * attaches a particle emitter while active. When the infested mobile dies, it builds a one-tile
 * physical AoE from every mobile infester and queues it, with splat sounds and particles. It then
 * gives each source, in random order, a chance to spawn maggots and stops at the first success.
 */
namespace MidBoss.Entities.StatusEffects
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Combat;
	using Environments;
	using Graphics;
	using Galsavel.Framework;
	using Galsavel.Framework.Xna.Particles;
	using Audio = Galsavel.Framework.Xna.Audio;
	
	public class Infested : StatusEffect
	{
		const string name = "Infested";
		const StatusStackType stacking = StatusStackType.Intensity;
		Emitter emitter;
		
		
		public static string BuffName
		{
			get { return name; }
		}
		
		public static string BuffDesc
		{
			get
			{
				return "Infested with maggots.";
			}
		}
		
		
		public Infested()
			: this(null)
		{
		}
		
		/// <summary>
		/// Registers Carrion's icon and Intensity stacking; the Carrion type is also passed to the
		/// base constructor.
		/// </summary>
		public Infested(IEntity source)
			: base(source, name, "status_carrion", stacking, TimeSpan.Zero, false, true, 0, 0, true, false, typeof(Entities.StatusEffects.Carrion))
		{
		}

		/// <summary>
		/// Marks any earlier emitter as done before attaching a new one, so reloading graphics
		/// never leaves two emitters running.
		/// </summary>
		public override void ReloadGraphics()
		{
			base.ReloadGraphics();
			
			if (this.Target != null)
			{
				if (this.emitter != null)
					this.emitter.Done = true;
				
				this.emitter = new InfestedEmitter(this.Target, null, null);
				this.Target.AttachEmitter(this.emitter);
				((IEmitter)(object)this.emitter).Start();
			}
		}
		
		public override void Start()
		{
			base.Start();
			this.ReloadGraphics();
		}
		
		/// <summary>
		/// Each mobile infester adds its own set of attacks. The filter skips the infester itself,
		/// skips the player's minions when the infester is the player, and skips the player when
		/// the infester is a minion.
		/// </summary>
		public override void OnDeathEffects(IMobile source, ref bool cancelDeathAnim, IEnumerable<IEntity> allSources = null)
		{
			var target = this.Target;
			var attacks = new List<BaseAttack>();
			
			foreach (var infester in this.Sources)
			{
				NewAoEAttack onchild = null;
				
				if (infester is IMobile)
				{
					var infestermob = (IMobile)infester;
					// onchild is reset to null on each loop pass, so each infester gets a new
					// filter lambda that captures its own infestermob.
					attacks.AddRange(AoEAttack.GetAttacks(target, 1, (onchild = (onchild ?? ((aoeSource, aoeTarget) =>
					{
						if (infestermob == aoeTarget)
							return null;
						if (infestermob.IsPlayer && aoeTarget is IMobile && ((IMobile)aoeTarget).IsMinion)
							return null;
						
						if (infestermob.IsMinion && aoeTarget is IMobile && ((IMobile)aoeTarget).IsPlayer)
							return null;
						
						return new InfestedAttack(infestermob, aoeTarget, target) { _IsNext = true, IsProc = true };
					})))).ToList());
				}
			}
			
			var aoe = new PhysicalAoEAttack(target, attacks);
			aoe.OnStart += (a) => this.Started(aoe);
			// Setting ResolveWhenDead and clearing RemoveOnSourceDeath let the blast go ahead even
			// though its source, the dead mobile, is gone.
			aoe.ResolveWhenDead = true;
			aoe.RemoveOnSourceDeath = false;
			ActiveActions.AddToQueue(aoe);
			
			// Sources are shuffled with the target's Random, or with null when there is no target,
			// and the loop stops at the first successful spawn. At most one infester's maggots
			// appear per death.
			foreach (var maggotinfester in this.Sources.Randomized(this.Target != null ? this.Target.Random : null))
			{
				if (maggotinfester is IMobile && this.TrySpawnMaggots((IMobile)maggotinfester))
					break;
			}
		}
		
		public override bool End(bool possessing)
		{
			if (this.emitter != null)
				this.emitter.Done = true;
			
			return base.End(possessing);
		}
		
		
		/// <summary>
		/// Plays the splat effect at the attack's source and then resolves the attack as soon as it
		/// starts.
		/// </summary>
		void Started(AoEAttack attack)
		{
			this.DeathSplatEffect(attack.Source);
			attack.Resolve();
		}
		
		/// <summary>
		/// A source that is dead cannot spawn unless it is the infested mobile itself. The spawn
		/// goes ahead only on a roll of at most 0.20, and only when the corpse can be possessed.
		/// </summary>
		protected virtual bool TrySpawnMaggots(IMobile source)
		{
			if (source == null || (source.IsDead && source != this.Target))
				return false;
			
			if (source.Random.NextDouble() > Carrion.BuffSpawnChance)
				return false;
			
			if (this.Target.CanPossess == false)
				return false;
			
			if (this.Target.IsMinion && source.IsPlayer)
				return false;
			
			// Next(3) returns 0–2, so 1–3 maggots are requested. SpawnMaggots can still return
			// fewer, or null when no tile is free.
			var action = BroodMother.SpawnMaggots(this.Target, source, null, source.Random.Next(3) + 1);
			
			if (action == null)
				return false;

			// Vessel is removed only after a spawn chain exists, which matches the description
			// that a corpse eaten by maggots leaves nothing to possess.
			this.Target.Buffs.Remove(new Vessel());
			ActiveActions.AddToQueue(action);
			return true;
		}
		
		void DeathSplatEffect(IMobile target)
		{
			if (target == null)
				return;
			
			var s = Resources.GetSound("sound_slurp_expel");
			if (s != null)
				s.Play();
			
			s = Resources.GetSound("sound_splat");
			if (s != null)
			{
				// The splat sound is played twice with different third arguments, so it is heard
				// as two overlapping sounds.
				s.Play(1.0f, 0.0f, -0.33f);
				s.Play(1.0f, 0.0f, -0.67f);
			}
			
			var emitter = new AcidExploEmitter(target);
			emitter.IsAttackEmitter = false;
			emitter.ExploCount = 80;
			emitter.Scale = new Microsoft.Xna.Framework.Vector3(2f, 2f, 2f);
			emitter.Start();
		}
		
		protected override string GetDesc()
		{
			return BuffDesc;
		}
	}
}
