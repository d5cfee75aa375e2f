/*
 * Provides a timed debuff that lowers Speed through a NauseaMod while it is active and shows a
 * particle emitter on the target. Start logs a message for the player and attaches the emitter.
 * End logs the recovery only when the base End reports that the effect ended, and it always marks
 * the emitter as done. Duration stacking is used.
 */
namespace MidBoss.Entities.StatusEffects
{
	using System;
	using Entities;
	using Entities.Attributes;
	using GUI;
	using Galsavel.Framework.Xna.Particles;
	
	public class Nausea : StatusEffect
	{
		const string name = "Nausea";
		const StatusStackType stacking = StatusStackType.Duration;
		Emitter emitter;
		
		
		public static string EffectName
		{
			get { return name; }
		}
		
		public static string EffectDesc
		{
			get
			{
				return "Reduces Speed by 2.";
			}
		}
		
		
		/// <summary>
		/// With no arguments, the debuff lasts one second and has no source.
		/// </summary>
		public Nausea()
			: this(TimeSpan.FromSeconds(1.0), null)
		{
		}
		
		public Nausea(TimeSpan duration, IEntity source = null)
			: base(source, name, "status_nausea", stacking, duration, false)
		{
		}
		
		/// <summary>
		/// An earlier emitter is marked done before a new one is attached, so a reload does not
		/// stack emitters.
		/// </summary>
		public override void ReloadGraphics()
		{
			base.ReloadGraphics();
			
			if (this.Target != null)
			{
				if (this.emitter != null)
					this.emitter.Done = true;
				
				this.emitter = new Graphics.NauseaEmitter((IEntity)this.Target, null);
				this.Target.AttachEmitter(this.emitter);
				((Graphics.IEmitter)(object)this.emitter).Start();
			}
		}
		
		public override void Start()
		{
			base.Start();
			
			if (this.Target != null && this.Target.IsPlayer)
				GameLog.Write(Engine.Colors.DetrimentalLog, "You are nauseated!");
			
			this.ReloadGraphics();
		}
		
		/// <summary>
		/// The emitter is stopped whether or not the base End returned true, but the message is
		/// written only when it did.
		/// </summary>
		public override bool End(bool possessing)
		{
			var ended = base.End(possessing);
			
			if (this.Target != null)
			{
				if (ended && this.Target.IsPlayer)
					GameLog.Write("You are no longer nauseated.");
			}
			
			if (this.emitter != null)
				this.emitter.Done = true;
			
			return ended;
		}

		protected override void ApplyEffects()
		{
			base.ApplyEffects();
			
			// This adds the Final modifier of -2 described by EffectDesc.
			if (this.Target != null && this.Target.Speed != null)
				this.Target.Speed.AddModifier(new NauseaMod());
		}
		protected override void RemoveEffects()
		{
			base.RemoveEffects();
			
			if (this.Target != null && this.Target.Speed != null)
				this.Target.Speed.RemoveModifier(new NauseaMod());
		}
		
		protected override string GetDesc()
		{
			return EffectDesc;
		}
	}
	
	public class NauseaMod : AttributeMod
	{
		/// <summary>
		/// Sets a Final modifier named "Nausea" with a value of -2.
		/// </summary>
		public NauseaMod()
			: base(ModifierType.Final, Nausea.EffectName, -2)
		{
		}
	}
}
