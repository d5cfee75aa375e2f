/*
 * Shows a vertical strip of turn-order portraits, one per slot, with the first listed upcoming
 * mobile at the bottom and later ones fading toward the top. The constructor builds every slot's
 * portrait and places it by index; SetMobiles later fills the slots and sets their colours.
 */
using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.GUI;
using MidBoss.Entities;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using Point = Microsoft.Xna.Framework.Point;

namespace MidBoss.GUI
{
    public class TurnDisplay : Widget
    {
        private int iconSize;
        private int maxIcons;
        private int padding;

        private List<Portrait> portraits;

        private TimeSpan transitionTime = TimeSpan.FromMilliseconds(200);

        /// <summary>
        /// Sized for one column: iconSize plus padding on both sides wide, and tall enough for
        /// maxIcons icons with padding between and around them.
        /// </summary>
        public TurnDisplay(ContentManager content, int x, int y, int iconSize, int padding, int maxIcons = 5)
            : base(x, y, iconSize + padding * 2, iconSize * maxIcons + padding * (maxIcons + 1), (Padding)padding)
        {
            this.maxIcons = maxIcons;
            this.iconSize = iconSize;
            this.padding = padding;

            EnforceClipping = false;

            portraits = new List<Portrait>(maxIcons);
            for (int i = 0; i < maxIcons; i++)
            {
                var portrait = new Portrait(
                    content.LoadTexture(@"widgets\turniconbg"),
                    content.LoadTexture(@"widgets\turniconframe"),
                    content.LoadEffect2D(@"shaders\mask"),
                    0, 0);

                portrait.SetPosition(PositionFromIndex(i));

                portraits.Add(portrait);

                Children.Add(portrait);
            }

            ClickThrough = true;
        }

        /// <summary>
        /// Skips mobiles[0] and puts mobiles[i+1] in slot i. Slots past the end of the array are
        /// cleared and given a white frame.
        /// </summary>
        public void SetMobiles(params IMobile[] mobiles)
        {
            for (int i = 0; i < maxIcons; i++)
            {
                // Opacity falls linearly from 1 at slot 0 to 0.34 at the last slot; with 5 slots,
                // slot 2 gets 1 - 0.5 * 0.66 = 0.67.
                float op = 1 - i / (float)(maxIcons - 1) * 0.66f;
                IMobile mob = null;
                if (i + 1 < mobiles.Length)
                {
                    mob = mobiles[i + 1];
                }

                portraits[i].BackgroundColor = Color.White * op;
                portraits[i].ContentsOpacity = op;

                if (mob != null)
                {
                    portraits[i].Target = mob;

                    // Player mobiles get the player turn frame colour and others get white, both
                    // faded by op.
                    if (mob.IsPlayer)
                    {
                        portraits[i].FrameColor = Engine.Colors.PlayerTurnFrame * op;
                    }
                    else
                    {
                        portraits[i].FrameColor = Color.White * op;
                    }
                }
                else
                {
                    portraits[i].Target = null;
                    portraits[i].FrameColor = Color.White * op;
                }
            }
        }

        /// <summary>
        /// Slot 0 sits at the bottom. With 5 slots, iconSize 32 and padding 4, slot 0 is at y 144
        /// and slot 4 at y 0.
        /// </summary>
        private Point PositionFromIndex(int i)
        {
            return new Point(0, (maxIcons - 1 - i) * (iconSize + padding));
        }
    }
}
