/*
 * Sets a named animation on the king's sprite and keeps the step running while that animation
 * stays current. Anim is parsed, ignoring case, into the sprite's KingAnimation enum; a non-king
 * entity or an unparsable name ends the step at once.
 */
using System;
using Galsavel.Framework.Xna.Audio;
using MidBoss.Entities;

namespace MidBoss.Convo.Actions
{
    public class KingAnimation : ConvoAction
    {
        public string Anim { get; set; }

        Graphics.Sprites.CratefishKingSprite.KingAnimation anim;

        public KingAnimation()
        {
        }

        public override bool Ended
        {
            get
            {
                CratefishKing king = Entity as CratefishKing;
                if (king == null)
                {
                    return base.Ended;
                }
                else
                {
                    // Turns true once the sprite switches to another animation; Started keeps this
                    // from reading anim before Start has set it.
                    return base.Ended || (Started && king.KingSprite.Animation != anim);
                }
            }
        }

        public override void Start()
        {
            base.Start();

            var king = Entity as CratefishKing;
            if (king == null || !Enum.TryParse<Graphics.Sprites.CratefishKingSprite.KingAnimation>(Anim, true, out anim))
            {
                ended = true;
            }
            else
            {
                king.KingSprite.Animation = anim;
            }
        }
    }
}
