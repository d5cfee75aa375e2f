/*
 * Shows one attribute in a 150x65 frame: a title label on top, a large number below it, and + and
 * - buttons beside the number. The buttons change no value themselves; they raise OnIncrease or
 * OnDecrease with the widget as the source, and the owner updates Value, MinValue and
 * DisplayValue. Value and MinValue only decide, through ShowHideMinButton, whether the - button
 * appears. DisplayValue is the number shown, and setting it also lays out the value label and
 * buttons. A background texture is drawn faintly over the frame, scaled to cover it.
 */
using Galsavel.Framework;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.Fonts;
using Galsavel.Framework.Xna.GUI;
using Galsavel.Framework.Xna.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Galsavel.Framework.Xna.GUI.Widgets;
using System.Globalization;


namespace MidBoss.GUI
{
    public class MetaAttributeWidget : FrameWidget
    {
        int value;

        ButtonWidget minButton;
        ButtonWidget plusButton;
        Label typeLabel;
        Label valueLabel;

        int minValue;
        int displayValue;

        SourceTexture texture;

        public event ClickEventHandler OnIncrease;
        public event ClickEventHandler OnDecrease;

        public MetaAttributeWidget(string text, Color color,
            int x, int y, SourceTexture texture)
            : this("", text, color, x, y, texture)
        {}

        public MetaAttributeWidget(string name, string text, Color color,
            int x, int y, SourceTexture texture)
            : base (name, color, x, y, 150, 65, 0.15f)
        {
            int totalHeight = Height;
            Font font;

            font = Resources.GetFont("Menu Font");


            typeLabel = new Label(text, font, 30.0f, 0, 0,
                150, font.GetLineSize(30.0f), Padding.Zero, false, false, false, false, false);

            typeLabel.TextAlign = TextAlign.Center;
            typeLabel.ClickThrough = true;
            typeLabel.EnforceClipping = false;
            AddChild(typeLabel);


            font = Resources.GetFont("Damage Font Large");
            // The value label fills the space from the title's bottom to the frame's bottom.
            // SetDisplayValue replaces its zero width with the text width.
            valueLabel = new Label("value", "0", font, font.DefaultSize, 0, typeLabel.Bottom,
                0, totalHeight - typeLabel.Bottom, Padding.Zero, false, true, false, false, false);
            valueLabel.TextAlign = TextAlign.Center;
            valueLabel.ClickThrough = true;
            valueLabel.EnforceClipping = false;
            AddChild(valueLabel);


            font = Engine.GUI.DefaultFont;

            plusButton = new ButtonWidget( "+",
                font, font.DefaultSize * 0.75f, 0, 0, true);

            // Both buttons start hidden until ShowPlusButton or ShowHideMinButton reveals them.
            plusButton.Hide(false);
            plusButton.OnClick += new ClickEventHandler(plusButton_OnClick);
            AddChild(plusButton);


            minButton = new ButtonWidget("-",
                font, font.DefaultSize * 0.75f, 0, 0, true);

            minButton.Hide(false);
            minButton.OnClick += new ClickEventHandler(minButton_OnClick);
            // The - button takes the + button's width so the two match.
            minButton.SetWidth(plusButton.Width);
            AddChild(minButton);

            plusButton.ClickSound =
                minButton.ClickSound = Resources.GetSound("sound_ui_click");

            SetValue(0);

            ToolTipEnabled = true;

            this.texture = texture;
        }

        private void plusButton_OnClick(Widget source)
        {
            if (OnIncrease != null)
            {
                OnIncrease(this);
            }
        }
        private void minButton_OnClick(Widget source)
        {
            if (OnDecrease != null)
            {
                OnDecrease(this);
            }
        }
        private void SetValue(int value)
        {
            this.value = value;
        }
        private void SetDisplayValue(int displayValue)
        {
            this.displayValue = displayValue;

            // The number is formatted with the invariant culture, and the label is shrunk to the
            // text and centered horizontally.
            valueLabel.Text = displayValue.ToString(CultureInfo.InvariantCulture);
            valueLabel.SetWidth(valueLabel.TextSize.X);
            valueLabel.SetX((Width - valueLabel.Width) / 2);

            // The buttons are positioned only here: 10 px in from each side and centered
            // vertically on the value label.
            plusButton.SetPosition(Width - plusButton.Width - 10,
                valueLabel.Y + ((valueLabel.Height - plusButton.Height) / 2));
            minButton.SetPosition(10,
                valueLabel.Y + ((valueLabel.Height - minButton.Height) / 2));
        }
        private void SetMinValue(int value)
        {
            minValue = value;
        }

        public void HidePlusButton()
        {
            // Hides and disables the button only when it is still visible or enabled.
            if (plusButton.Visible
                || plusButton.IsEnabled)
            {
                plusButton.Hide();
                plusButton.Disable();
            }
        }
        public void ShowPlusButton()
        {
            if (!plusButton.Visible
                || !plusButton.IsEnabled)
            {
                plusButton.Show();
                plusButton.Enable();
            }
        }
        /// <summary>
        /// Must be called again after Value or MinValue changes, because their setters do not touch
        /// the button. The - button shows only while Value is above MinValue.
        /// </summary>
        public void ShowHideMinButton()
        {
            if (minValue < value)
            {
                minButton.Show();
                minButton.Enable();
            }
            else
            {
                minButton.Hide();
                minButton.Disable();
            }
        }
        protected override void Render(SpriteBatch batch, int x, int y)
        {
            base.Render(batch, x, y);

            // Scales to cover: it fits the width first, and if the scaled height falls short it
            // uses the height's scale instead. A 100x100 texture in the 150x65 frame scales by 1.5
            // to 150x150 and is centered with a y offset of (65 - 150) / 2 = -42, so the top and
            // bottom overflow.
            float scale = ((float)Width / texture.Width);
            if ((scale * texture.Height) < Height)
            {
                scale = ((float)Height / texture.Height);
            }
            Point size = new Point(Calc.Ceiling(scale * texture.Width),
                Calc.Ceiling(scale * texture.Height));

            Rectangle pos = new Rectangle(x + ((Width - size.X) / 2),
                y + ((Height - size.Y) / 2),
                size.X, size.Y);
            // Drawn at 17% of the widget's opacity.
            batch.Draw(texture, pos, Color.White * Opacity * 0.17f);
        }


        public int Value
        {
            get { return value; }
            set
            {
                if (this.value != value)
                {
                    SetValue(value);
                }
            }
        }
        public int MinValue
        {
            get { return minValue; }
            set
            {
                if (minValue != value)
                {
                    SetMinValue(value);
                }
            }
        }
        public int DisplayValue
        {
            get { return displayValue; }
            set
            {
                if (displayValue != value)
                {
                    SetDisplayValue(value);
                }
            }
        }
    }
}
