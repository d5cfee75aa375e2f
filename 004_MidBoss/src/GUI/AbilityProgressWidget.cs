using System;
using Galsavel.Framework;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.Fonts;
using Galsavel.Framework.Xna.GUI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MidBoss.Entities.Abilities;

namespace MidBoss.GUI
{
    /// <summary>
    /// A bar of how far a form is from learning its next ability, with that ability's name on it
    /// (hidden for obscured forms), or why the form learns no more.
    /// </summary>
    public class AbilityProgressWidget : Widget
    {
        private SourceTexture bar;
        private SourceTexture background;

        public AbilityProgressWidget(Font font, float ptSize, int x, int y, int width)
            : base(x, y, width, 0)
        {
            Font = font;
            FontSize = ptSize != 0f ? ptSize : font.DefaultSize;
            bar = Resources.GetTexture("progressbar");
            background = Resources.GetTexture("progressbar_background");
            SetSize(width, Math.Max(background.Height, font.GetLineSize(FontSize)));
        }

        protected override void Render(SpriteBatch batch, int x, int y)
        {
            int barY = y + (Height - background.Height) / 2;
            batch.Draw(background, new Rectangle(x, barY, Width, background.Height), Color.White * Opacity);

            if (Ability != null)
            {
                int filled = Calc.Round(Calc.Clamp(Progress, 0, 1) * Width);
                batch.Draw(bar, new Rectangle(x, barY, filled, bar.Height), Color.White * Opacity);
            }

            string text = Text;
            int textWidth = Font.CalcWidth(text, FontSize);
            Font.DrawString(batch, text, FontSize, x + (Width - textWidth) / 2, y + (Height - Font.GetLineSize(FontSize)) / 2,
                FontColor * Opacity, maxWidth: Width);
        }

        /// <summary>What the bar says.</summary>
        private string Text
        {
            get
            {
                if (Ability != null)
                {
                    return "Next: " + (Obscured ? "???" : Ability.Name);
                }

                if (ProgressLocked)
                {
                    return LockMessage ?? "Locked.";
                }

                return "All abilities learned";
            }
        }

        /// <summary>The ability the form learns next; null when it learns no more.</summary>
        public Ability Ability { get; set; }

        /// <summary>Whether the form hides what it learns.</summary>
        public bool Obscured { get; set; }

        /// <summary>How far (0-1) the form is from learning the ability.</summary>
        public double Progress { get; set; }

        /// <summary>Whether the form can learn no more because it is locked.</summary>
        public bool ProgressLocked { get; set; }

        /// <summary>Why the form is locked.</summary>
        public string LockMessage { get; set; }
    }
}
