/*
 * Base for breakable tall candlesticks that can give off light. ReloadGraphics clears emitters
 * tagged with the object and, while it is alive and lit, starts a light emitter built by
 * CreateEmitter from the optional colour. Changing LightColor or IsTurnedOff triggers a reload,
 * and while the candlestick is unlit the Sprite getter swaps in an "_off" sprite. The colour and
 * unlit flag are saved as XML attributes only when set.
 */
using System;
using Galsavel.Framework;
using Galsavel.Framework.Xml;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Random;
using MidBoss.Graphics;
using MidBoss.Convo;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MidBoss.Graphics.Sprites;


namespace MidBoss.Entities
{
    public abstract class TallCandlestick : DestructibleObject
    {
        private Color? lightColor = null;
        private bool isTurnedOff;

        public override string GraphicsResource
        {
            get
            {
                return "tallcandlestick_";
            }
        }
        public override bool MustBeReachable
        {
            get
            {
                return false;
            }
        }
        public override bool Palettized
        {
            get
            {
                return false;
            }
        }
        public override string BreakSoundAsset
        {
            get
            {
                return "sound_break_candlestick";
            }
        }

        public TallCandlestick(long? id = null)
            : base(id)
        {
        }

        /// <summary>
        /// Returns null when no particle system exists; with no colour it passes no texture or
        /// blend state. With a colour, dark colours (HSL Z below 0.5) use AlphaBlend and lighter
        /// ones get a null blend state.
        /// </summary>
        public static LightEmitter CreateEmitter(IEntity entity, Vector3D offset, Color? lightColor, System.Random random = null)
        {
            if (Engine.ParticleSystem == null)
                return null;

            if (lightColor.HasValue)
            {
                var color = lightColor.Value;
                var hsl = color.ColorToHSL();

                var blendState = hsl.Z < 0.5 ? BlendState.AlphaBlend : null;

                return new LightEmitter(entity, offset, Resources.GetTexture("particle_light_white"), blendState, random)
                {
                    Color = color,
                };
            }

            return new LightEmitter(entity, offset, null, null, random);
        }

        public override void ReloadGraphics()
        {
            base.ReloadGraphics();

            // Emitters tagged with this object are cleared before a new one may be started.
            if (Engine.ParticleSystem != null)
                Engine.ParticleSystem.RemoveByTag(this);

            if (!this.IsDead && !this.IsDying && !IsTurnedOff)
            {
                // The light sits at a fixed height converted from 57 through
                // Renderer.EntityWorldHeight, with a small .05 offset on the other two axes.
                var offset = new Vector3D(.05,
                    Renderer.EntityWorldHeight(57),
                    .05);

                var lightEmitter = CreateEmitter(this, offset, lightColor);
                if (lightEmitter != null)
                    lightEmitter.Start();
            }
        }

        protected override void SaveToXml(XElement xml)
        {
            base.SaveToXml(xml);

            // Attributes are written only for non-default values, so a lit candlestick with no
            // colour adds neither attribute.
            if (lightColor.HasValue)
                xml.Add(new XAttribute("lightColor", lightColor.Value.PackedValue));
            if (isTurnedOff)
                xml.Add(new XAttribute("turnedOff", isTurnedOff));
        }

        protected override void LoadFromXml(XElement xml)
        {
            base.LoadFromXml(xml);

            var lightColor = xml.AttributeToLong("lightColor");
            if (lightColor.HasValue)
                this.lightColor = new Color() { PackedValue = (uint)lightColor };
            else
                this.lightColor = null;

            // Assigns the field rather than IsTurnedOff, so loading does not clear the sprite or
            // reload graphics.
            isTurnedOff = xml.AttributeToBool("turnedOff") ?? false;
        }

        public Color? LightColor
        {
            get { return this.lightColor; }
            set
            {
                // Graphics reload only when the colour actually changes, including a change to or
                // from null.
                if (this.lightColor != value)
                {
                    this.lightColor = value;
                    ReloadGraphics();
                }
            }
        }

        public static string SpawnNameFromMaterial(Material material)
        {
            switch (material)
            {
                // Any unlisted material falls through to the copper name.
                default:
                case Material.Copper:
                    return "Copper tall candlestick";
                case Material.Silver:
                    return "Silver tall candlestick";
                case Material.Gold:
                    return "Gold tall candlestick";
            }
        }

        public override ISprite Sprite
        {
            get
            {
                if (this.IsTurnedOff)
                {
                    // While the candlestick is unlit, the sprite is loaded once into the shared
                    // field; the IsTurnedOff setter clears that field so the matching variant is
                    // fetched next time.
                    if (this.sprite == null && !GraphicsResource.IsNullOrEmpty())
                        sprite = Resources.GetSprite(GraphicsResource + "_off");
                    return sprite;
                }
                return base.Sprite;
            }
            set
            {
                base.Sprite = value;
            }
        }

        public bool IsTurnedOff
        {
            get { return this.isTurnedOff; }
            // Every assignment, even of the same value, clears the sprite and reloads graphics.
            set
            {
                this.isTurnedOff = value;
                this.Sprite = null;
                this.ReloadGraphics();
            }
        }

        public enum Material
        {
            Copper,
            Silver,
            Gold,
        }
    }
}
