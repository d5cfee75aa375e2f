/*
 * Floor-level tile entity that expires after a base duration of 18 and blinds whatever stands on
 * it: each Tick adds a new Blind effect to a living mobile at its position that has a buff list.
 */
using System;
using Galsavel.Framework;
using Galsavel.Framework.Xml;

namespace MidBoss.Entities
{
  [Spawnable("Miasma field")]
  public class MiasmaField : TileEntity {
    public override bool IsFloor => true;

    public override bool Expires => true;

    public override float BaseDuration => 18f;

    MidBoss.Graphics.MiasmaEmitter emitter;

    public MiasmaField(long? id = null) : base(id) { }

    /// <summary>
    /// Marks any previous emitter done before starting and attaching a new one, so each reload
    /// replaces the effect.
    /// </summary>
    public override void ReloadGraphics() {
      base.ReloadGraphics();
      if (emitter != null) {
        emitter.Done = true;
      }
      emitter = new Graphics.MiasmaEmitter(this);
      emitter.Start();
      AttachEmitter(emitter);
    }

    public override string GraphicsResource {
      get {
        return null;
      }
    }

    public override void Tick(IMobile current) {
      base.Tick(current);
      if (current != null) {
        if (current.Position == Position && !current.IsDead && current.Buffs != null) {
          current.Buffs.Add(new StatusEffects.Blind());
        }
      }
    }

    /// <summary>
    /// The emitter's Tag is cleared and it is marked done before the base despawn runs.
    /// </summary>
    public override void Despawn() {
      if (emitter != null) {
        emitter.Tag = null;
        emitter.Done = true;
      }
      base.Despawn();
    }

  }
}
