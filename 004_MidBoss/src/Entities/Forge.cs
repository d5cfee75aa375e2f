/*
 * Defines a fixed, reachable destructible forge whose sprite and saved state depend on a
 * top/bottom flag. The constructor wires a stat chain: Relentlessness 10 feeds Constitution, which
 * feeds Health, and Adamancy 20 feeds both Toughness and Resistance. Damage goes to the base class
 * first; only then is a player statistic bumped if the player is among the sources.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Galsavel.Framework.Xml;
using Galsavel.Framework.Xna;
using Microsoft.Xna.Framework;
using MidBoss.Combat;
using MidBoss.Entities.Attributes;
using MidBoss.Graphics;

namespace MidBoss.Entities
{
	[Spawnable("Forge")]
	public class Forge : DestructibleObject
	{
		private bool top = false;
		Constitution constitution;
		Relentlessness relentlessness;

		Adamancy adamancy;

		public override string GraphicsResource
		{
			// Yields forge_top or forge_bottom, so the top flag picks which graphics resource is
			// used.
			get { return "forge_" + (this.top ? "top" : "bottom"); }
		}

		public override bool MustBeReachable
		{
			get { return true; }
		}

		public override bool Fixed
		{
			get { return true; }
		}

		public override string BreakSoundAsset
		{
			get { return "sound_break_wood"; }
		}

		public Forge(long? id = null)
			: base(id)
		{
			this.relentlessness = new Relentlessness(10);
			this.constitution = new Constitution(this.relentlessness, 1d);

			this.health = new Health(null, this.constitution);
			this.adamancy = new Adamancy(20);

			this.toughness = new Toughness(this.adamancy, 1d);
			this.resistance = new Resistance(this.adamancy, 1d);
		}

		public override void TakeDamage(int dam, bool critical, bool isProc, DamageType dmgType, Vector2 dmgDirection, IMobile source, IEnumerable<IEntity> allSources = null, bool canCancelDeath = true)
		{
			base.TakeDamage(dam, critical, isProc, dmgType, dmgDirection, source, allSources, canCancelDeath);

			// The null checks guard the chained access; the stat is bumped on each hit with the
			// player as a source, not just the one that breaks the forge.
			if (Engine.Player != null && Engine.Player.Stats != null && IsPlayerSource(source, allSources, false))
			{
				Engine.Player.Stats.IncrementPretendSmithCount(1);
			}
		}

		protected override IEmitter CreateDestructionEmitter()
		{
			var textures = new[]
			{
				Resources.GetTexture("particle_forge0"),
				Resources.GetTexture("particle_forge1"),
				Resources.GetTexture("particle_forge2"),
				Resources.GetTexture("particle_forge3"),
				Resources.GetTexture("particle_forge4"),
				Resources.GetTexture("particle_forge5"),
				Resources.GetTexture("particle_forge6"),
				Resources.GetTexture("particle_forge7"),
				Resources.GetTexture("particle_forge8"),
				Resources.GetTexture("particle_forge9"),
			};

			var emitter = new SprayEmitter(textures);

			return emitter;
		}

		protected override void SaveToXml(XElement xml)
		{
			xml.Add(new XAttribute("top", this.top));

			base.SaveToXml(xml);
		}

		protected override void LoadFromXml(XElement xml)
		{
			// A missing attribute means false, the bottom piece; the flag is read before base
			// loading.
			this.top = xml.AttributeToBool("top", false);

			base.LoadFromXml(xml);
		}

		public bool Top
		{
			get
			{
				return this.top;
			}
			set
			{
				this.top = value;
				// Cleared because GraphicsResource depends on top, so a sprite built for the other
				// half would be stale.
				this.Sprite = null;
			}
		}
	}
}
