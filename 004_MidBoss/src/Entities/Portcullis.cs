/*
 * Tile entity for a gate that starts closed unless constructed otherwise. The Closed property
 * keeps the entity in step with the world: setting it rewrites the tile type at the entity's
 * position and drops the cached sprite. Open and Close set it only when the state actually
 * changes, and then mark the minimap dirty; the sounds are separate static calls the caller must
 * make. Saving writes the closed flag before the base class data, and loading reads it back by
 * name.
 */
using System;
using Galsavel.Framework;
using MidBoss.Graphics.Sprites;
using Galsavel.Framework.Xml;
using System.Xml.Linq;
using Microsoft.Xna.Framework.Graphics;
using Galsavel.Framework.Xna.Audio;
using MidBoss.Environments;
using Microsoft.Xna.Framework;

namespace MidBoss.Entities {
  [Spawnable("Portcullis")]
  [Saved]
  public class Portcullis : TileEntity
  {
    bool closed;

    /// <summary>
    /// Defaults to closed.
    /// </summary>
    public Portcullis(long? id = null) : this(true, id) {
    }
    public Portcullis(bool closed, long? id = null) : base(id) {
      this.closed = closed;
    }

    public virtual void Open() {
      if (Closed) {
        Closed = false;
        if (Engine.Renderer != null && Engine.Renderer.MiniMap != null) Engine.Renderer.MiniMap.Dirty = true;
      }
    }

    public static void PlayOpenSound() {
      var sound = Resources.GetSound("sound_portcullis_open");
      if (sound != null) {
        sound.Play();
      }
    }

    public virtual void Close() {
      if (!Closed) {
        Closed = true;
        if (Engine.Renderer != null && Engine.Renderer.MiniMap != null) Engine.Renderer.MiniMap.Dirty = true;
      }
    }

    public static void PlayCloseSound() {
      var sound = Resources.GetSound("sound_portcullis_close");
      if (sound != null) {
        sound.Play();
      }
    }

    public override string GraphicsResource {
      get {
        return "portcullis";
      }
    }

    [Unsaved]
    ISprite _sprite;
    /// <summary>
    /// An open portcullis has no sprite; a closed one loads the portcullis sprite on first use and
    /// caches it until Closed is set again.
    /// </summary>
    public override ISprite Sprite {
      get {
        if (!closed) {
          return null;
        }
        else {
          if (_sprite == null) {
            _sprite = Resources.GetSprite("portcullis");
          }
          return _sprite;
        }
      }
      set {
        _sprite = value;
      }
    }

    public bool Closed {
      get {
        return closed;
      }
      set {
        closed = value;
        _sprite = null;
        // Without a World, only the flag and the sprite cache change and no tile is rewritten.
        if (World != null) {
          Tile t = World[X, Y];
          t.Type = closed ? TileType.ClosedPortcullis : TileType.OpenPortcullis;
          World[X, Y] = t;
        }
      }
    }

    /// <summary>
    /// Writes the flag as an element named closed, then lets the base class append its own data to
    /// the same element.
    /// </summary>
    public override XElement ToAutoXml(XElement xml = null ) {
      if (xml == null) {
        xml = new XElement("Portcullis");
      }
      if (closed as object != null) {
        xml.Add(closed.ToXml("closed"));
      }
      else {
        var xNull = new XElement("Null", new XAttribute("name", "closed"));
        xml.Add(xNull);
      }
      base.ToAutoXml(xml);
      return xml;
    }

    public override void FromAutoXml(XElement xml) {
      foreach (var element in xml.Elements()) {
        var name = element.GetNameAttribute();
        if (!string.IsNullOrEmpty(name)) {
          switch (name) {
            case "closed":
              // Assigns the field directly, so unlike the Closed setter loading neither rewrites
              // the world tile nor clears the cached sprite. A Null element sets false, and with
              // no closed element the constructor's value stays.
              if (element.Name.ToString().ToLowerInvariant() != "null") {
                this.closed = XElementToIntegral.FromXml(false, element); // default value is false
              }
              else {
                this.closed = false;
              }
              break;
          }
        }
      }
      base.FromAutoXml(xml);
    }

  }
}
