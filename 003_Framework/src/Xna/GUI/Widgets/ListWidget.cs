using System;
using System.Collections.Generic;
using System.Linq;
using Galsavel.Framework.Xna.Fonts;
using Galsavel.Framework.Xna.Input;

namespace Galsavel.Framework.Xna.GUI.Widgets
{
    /// <summary>
    /// Shows one of a list of options between two arrows; clicking the left or right half of the widget steps
    /// to the previous or next option, going round at the ends. With ScrollRightOnClick, only the left arrow
    /// steps back and a click anywhere else steps on.
    /// </summary>
    public class ListWidget<T> : Widget, IValueWidget
    {
        private List<T> options;
        private int index;
        private Label label;
        private Label previous;
        private Label next;

        public event ListValueChangedEventHandler<T> OnValueChanged;

        public ListWidget(Font font, int x, int y, int width, List<T> options)
            : this("", font, x, y, width, font.GetLineSize() + Label.DefaultPadding.Top + Label.DefaultPadding.Bottom, options)
        {
        }

        public ListWidget(Font font, int x, int y, int width, int height, List<T> options)
            : this("", font, x, y, width, height, options)
        {
        }

        public ListWidget(string name, Font font, int x, int y, int width, int height, List<T> options)
            : base(name, x, y, width, height)
        {
            Font = font;
            this.options = new List<T>(options);
            previous = new Label("<", font, 0, 0, 0, height, false, false, false) { ClickThrough = true, TextAlign = TextAlign.Center };
            previous.SetWidth(previous.Font.CalcWidth("<", previous.FontSize) + Label.DefaultPadding.Left + Label.DefaultPadding.Right);
            next = new Label(">", font, 0, 0, previous.Width, height, false, false, false) { ClickThrough = true, TextAlign = TextAlign.Center };
            next.SetX(width - next.Width);
            label = new Label("", font, 0, 0, width, height, false, false, false) { ClickThrough = true, TextAlign = TextAlign.Center };
            AddChild(label);
            AddChild(previous);
            AddChild(next);
            ShowValue();
        }

        protected override void MouseDown(int x, int y, MouseButton button)
        {
            base.MouseDown(x, y, button);
            if (button == MouseButton.LMB && IsEnabled)
                Step(x < (ScrollRightOnClick ? previous.Width : Width / 2) ? -1 : 1);
        }

        private void Step(int direction)
        {
            if (options.Count == 0)
                return;
            index = (index + direction + options.Count) % options.Count;
            Changed();
        }

        /// <summary>
        /// Picks the option equal to the given value and tells the listeners; a value not in the list is ignored.
        /// </summary>
        public void SetValue(object val)
        {
            int found = options.FindIndex(o => Equals(o, val));
            if (found < 0)
                return;
            index = found;
            Changed();
        }

        /// <summary>
        /// Replaces the options, keeping the current value if it is still among them.
        /// </summary>
        public void SetOptions(IEnumerable<T> newOptions)
        {
            T current = Value;
            options = newOptions.ToList();
            index = Math.Max(0, options.FindIndex(o => Equals(o, current)));
            ShowValue();
        }

        private void Changed()
        {
            ShowValue();
            if (OnValueChanged != null)
                OnValueChanged(this, Value);
        }

        private void ShowValue()
        {
            label.Text = options.Count > 0 ? Convert.ToString(options[index]) : "";
        }

        public T Value
        {
            get { return options.Count > 0 ? options[index] : default(T); }
        }

        public Label Label { get { return label; } }

        public bool Bold { get { return label.Bold; } set { label.Bold = value; } }
        public bool Italic { get { return label.Italic; } }

        /// <summary>
        /// Whether the arrows are bold.
        /// </summary>
        public bool ButtonsBold
        {
            get { return previous.Bold; }
            set { previous.Bold = next.Bold = value; }
        }

        public bool ScrollRightOnClick { get; set; }
    }
}
