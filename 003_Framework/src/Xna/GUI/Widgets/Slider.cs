using System;
using System.Globalization;
using Galsavel.Framework.Easing;
using Galsavel.Framework.Xna.Fonts;
using Galsavel.Framework.Xna.Input;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Galsavel.Framework.Xna.GUI.Widgets
{
    /// <summary>
    /// A bar that is dragged to pick a value between a minimum and a maximum. The full texture is drawn over the
    /// empty one as far as the value goes; an easing, if set, spreads the values unevenly along the bar. Unless told
    /// otherwise, the value is written in the label over the bar, rounded to the given decimal places (the label
    /// precision, if set); the callers round the value itself as they need.
    /// </summary>
    public class Slider : Widget, IValueWidget
    {
        private SourceTexture baseTexture;
        private SourceTexture barTexture;
        private Label label;
        private double min, max, value, position;
        private int decimalPlaces;
        private bool showValue;
        private int? labelPrecision;
        private IEasing ease;

        public event ValueChangedEventHandler OnValueChanged;

        public Slider(Font font, SourceTexture baseTexture, SourceTexture barTexture, int x, int y, int width, double min, double max, double value,
            bool showValue = true, int decimalPlaces = 0, bool bold = false, bool italic = false)
            : this("", font, baseTexture, barTexture, x, y, width, min, max, value, showValue, decimalPlaces, bold, italic)
        {
        }

        public Slider(string name, Font font, SourceTexture baseTexture, SourceTexture barTexture, int x, int y, int width, double min, double max, double value,
            bool showValue = true, int decimalPlaces = 0, bool bold = false, bool italic = false)
            : base(name, x, y, width, Math.Max(baseTexture.Height, font.GetLineSize(bold, italic)))
        {
            Font = font;
            this.baseTexture = baseTexture;
            this.barTexture = barTexture;
            this.min = min;
            this.max = max;
            this.showValue = showValue;
            this.decimalPlaces = decimalPlaces;
            draggable = true;
            label = new Label("", font, 0, 0, bold, italic) { ClickThrough = true, TextPadding = Padding.Zero };
            AddChild(label);
            SetValue(value);
        }

        public void SetValue(object val)
        {
            SetValue(Convert.ToDouble(val, CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Sets the value (kept within the range) and tells the listeners.
        /// </summary>
        public void SetValue(double newValue)
        {
            value = Math.Max(min, Math.Min(max, newValue));
            position = PositionOf(value);
            Changed();
        }

        private double ValueAt(double pos)
        {
            double eased = ease != null ? ease.Ease(pos) : pos;
            return min + (max - min) * eased;
        }

        private double PositionOf(double val)
        {
            if (max <= min)
                return 0;
            double target = (val - min) / (max - min);
            if (ease == null)
                return target;
            // The easing only grows, so search the position that gives the value.
            double low = 0, high = 1;
            for (int i = 0; i < 40; i++)
            {
                double mid = (low + high) / 2;
                if (ease.Ease(mid) < target)
                    low = mid;
                else
                    high = mid;
            }
            return (low + high) / 2;
        }

        private void Changed()
        {
            if (showValue)
            {
                label.Text = value.ToString("F" + (labelPrecision ?? decimalPlaces), CultureInfo.InvariantCulture);
            }
            RepositionLabel();
            if (OnValueChanged != null)
                OnValueChanged(this, value);
        }

        private void Drag(int x)
        {
            position = Math.Max(0, Math.Min(1, x / (double)Width));
            double newValue = ValueAt(position);
            if (newValue != value)
            {
                value = newValue;
                Changed();
            }
        }

        protected override void MouseDown(int x, int y, MouseButton button)
        {
            base.MouseDown(x, y, button);
            if (button == MouseButton.LMB && IsEnabled)
                Drag(x);
        }

        protected override void MouseMove(int x, int y, int alphaX, int alphaY, bool leftButton, bool middleButton, bool rightButton)
        {
            base.MouseMove(x, y, alphaX, alphaY, leftButton, middleButton, rightButton);
            // Only while the drag its own press started lasts.
            if (leftButton && IsEnabled && GuiManager.DragWidget == this)
                Drag(x);
        }

        /// <summary>
        /// Centres the label over the bar again, after its text has changed.
        /// </summary>
        public void RepositionLabel()
        {
            label.SetPosition((Width - label.Width) / 2, (Height - label.Height) / 2);
        }

        protected override void Render(SpriteBatch batch, int x, int y)
        {
            int barY = y + (Height - baseTexture.Height) / 2;
            baseTexture.Draw(batch, new Rectangle(x, barY, Width, baseTexture.Height), Color.White * Opacity);
            int filled = (int)Math.Round(Width * position);
            if (filled > 0)
            {
                barTexture.Draw(batch, new Rectangle(x, barY, filled, barTexture.Height),
                    new Rectangle(0, 0, (int)Math.Round(barTexture.Width * position), barTexture.Height), Color.White * Opacity);
            }
        }

        public double Value
        {
            get { return value; }
            set { SetValue(value); }
        }

        public double Min { get { return min; } }
        public double Max { get { return max; } }

        public Label Label { get { return label; } }

        /// <summary>
        /// Decimal places shown in the label; the given decimal places when not set.
        /// </summary>
        public int? LabelPrecision
        {
            get { return labelPrecision; }
            set
            {
                labelPrecision = value;
                if (showValue)
                {
                    label.Text = this.value.ToString("F" + (labelPrecision ?? decimalPlaces), CultureInfo.InvariantCulture);
                    RepositionLabel();
                }
            }
        }

        public IEasing Ease
        {
            get { return ease; }
            set
            {
                ease = value;
                position = PositionOf(this.value);
            }
        }
    }
}
