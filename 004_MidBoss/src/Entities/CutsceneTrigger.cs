/*
 * Provides an abstract floor tile that draws nothing and fires a cutscene when a player mobile
 * steps onto it. If a target point is stored, it fires only when the entity has line of sight to
 * that point. Subclasses supply the cutscene kind and the parameterless Trigger. Trigger(true)
 * unloads and deactivates every trigger of the same kind, and the optional target round-trips
 * through XML.
 */
using Galsavel.Framework;
using Galsavel.Framework.Integration;
using Galsavel.Framework.Xml;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Xml.Linq;

namespace MidBoss.Entities
{
	public abstract class CutsceneTrigger : TileEntity
	{
		public CutsceneTrigger(long? id = null) : base(id) { }

		public override bool IsFloor { get { return true; } }
		public override string GraphicsResource { get { return "blanktile"; } }

		/// <summary>
		/// Non-mobiles and non-player mobiles are ignored, and the sight check is skipped when no
		/// target is set.
		/// </summary>
		public override void OnMoveOnto(IEntity entity)
		{
			var mobile = entity as IMobile;

			if (mobile != null && mobile.IsPlayer)
			{
				if ((!HasTarget || entity.HasLineOfSight(Target.X, Target.Y)) && !deactivated)
				{
					Trigger();
				}
			}
		}

		public override void Render(SpriteBatch batch, Vector2 position, Color color, bool occludes, float z, Galsavel.Framework.Xna.SpriteRot rot)
		{
		}

		public abstract void Trigger();

		/// <summary>
		/// With remove false, this only writes a log line.
		/// </summary>
		public virtual void Trigger(bool remove)
		{
			MidBoss.Log.WriteLine("Triggering cutscene " + (string)(FlexEnum<CutsceneType>)CutsceneType);
			
			if (remove)
			{
				var triggersRemoved = 0;

				foreach (var ent in World.Entities.Values)
				{
					var trigger = ent as CutsceneTrigger;

					// The match also includes this trigger, since its own kind is equal to itself.
					if (trigger != null && trigger.CutsceneType == this.CutsceneType)
					{
						World.MarkForUnload(trigger);
						// Deactivation stops OnMoveOnto from firing this tile again.
						trigger.deactivated = true;
						triggersRemoved++;
					}
				}

				MidBoss.Log.WriteLine("Unloaded " + triggersRemoved + " trigger tiles");
			}
		}

		public abstract CutsceneType CutsceneType { get; }

		protected override void SaveToXml(XElement xml)
		{
			xml.Add(target.ToXml("target"));
			base.SaveToXml(xml);
		}

		protected override void LoadFromXml(XElement xml)
		{
			target = (Point?)xml.ElementByName("target").ToPoint();
			base.LoadFromXml(xml);
		}

        private bool deactivated;
		private Point? target;

		public bool HasTarget
		{
			get { return target.HasValue; }
		}

		public Point Target
		{
			// Reading this property throws InvalidOperationException when no target is set, so
			// check HasTarget first.
			get { return target.Value; }
			set { target = value; }
		}
	}
}
