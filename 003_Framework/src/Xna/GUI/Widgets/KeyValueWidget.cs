/*
 * Lays out a key and a value side by side as two child Label widgets. The value label starts where
 * the key label ends and fills the rest of the widget's width, and the widget takes its height
 * from the value label. The Key, Value and StripControlCodes setters push their changes into the
 * matching labels, so those labels must exist before any setter runs. A resize changes only the
 * value label's width, and the key label keeps its width.
 */
using System;

using Microsoft.Xna.Framework;
using Galsavel.Framework.Xna.Fonts;

namespace Galsavel.Framework.Xna.GUI.Widgets
{
	/// <summary>
	/// Displays a key paired with a value.
	/// </summary>
	/// <typeparam name="T">Type of value to display.</typeparam>
	public class KeyValueWidget<T> : Widget
	{
		Label keyLabel;
		Label valLabel;

		string key;
		/// <summary>
		/// Gets/sets the Key display in this Key Value Widget.
		/// </summary>
		public string Key
		{
			get
			{
				return key;
			}
			set
			{
				key = value;
				this.keyLabel.Text = key;
			}
		}

		T value;
		/// <summary>
		/// Gets/sets the Value displayed in this Key Value Widget.
		/// </summary>
		public T Value
		{
			get
			{
				return value;
			}
			set
			{
				this.value = value;
				// The value is formatted through ValueToString, so a null value shows as an empty
				// string.
				this.valLabel.Text = this.ValueToString();
			}
		}

		bool stripControlCodes = false;
		/// <summary>
		/// Gets/sets whether the Key and Value both strip control codes out of the display.
		/// </summary>
		public bool StripControlCodes
		{
			get
			{
				return this.stripControlCodes;
			}
			set
			{
				// If the flag is unchanged, the method returns early and neither label is touched.
				if (this.stripControlCodes == value) return;

				this.stripControlCodes = value;
				this.keyLabel.StripControlCodes = value;
				this.valLabel.StripControlCodes = value;
			}
		}

		public bool KeyBold
		{
			get
			{
				return this.keyLabel.Bold;
			}
		}
		public bool KeyItalic
		{
			get
			{
				return this.keyLabel.Italic;
			}
		}
		public bool ValueBold
		{
			get
			{
				return this.valLabel.Bold;
			}
		}
		public bool ValueItalic
		{
			get
			{
				return this.valLabel.Italic;
			}
		}

		public KeyValueWidget(Font font, string key, int width, T value = default(T), int x = 0, int y = 0, Padding? padding = null, float pointSize = 0, HorizontalAlign hAlign = HorizontalAlign.Right, bool keyBold = true, bool keyItalic = true, bool valBold = false, bool valItalic = false, float keyWidth = 0)
			: this(null, font, key, width, value, x, y, padding, pointSize, hAlign, keyBold, keyItalic, valBold, valItalic, keyWidth)
		{
		}
		public KeyValueWidget(string name, Font font, string key, int width, T value = default(T), int x = 0, int y = 0, Padding? padding = null, float pointSize = 0, HorizontalAlign hAlign = HorizontalAlign.Right, bool keyBold = true, bool keyItalic = true, bool valBold = false, bool valItalic = false, float keyWidth = 0)
			: base(name, x, y, width, 0)
		{
			// A point size of zero means the font's default size is used for both labels.
			if (pointSize == 0)
			{
				pointSize = font.DefaultSize;
			}
			if (!padding.HasValue)
			{
				// Without a padding argument, both labels get 5 on every side, which gives
				// padding.Y = 10.
				padding = new Padding(5);
			}

			this.key = key;
			this.value = value;

			this.keyLabel = new Label(key + " ", font, pointSize, 0, 0, width, 0, padding.Value, false, keyBold, keyItalic, true, false);
			this.keyLabel.StripControlCodes = this.stripControlCodes;
			// keyWidth is a fraction of the total width, so width 200 and keyWidth 0.3 make a key
			// label 60 wide.
			if (keyWidth != 0)
			{
				this.keyLabel.SetWidth(Calc.Round(width * keyWidth));
			}
			// The value label starts at keyLabel.Right with width minus that as its width, and its
			// height is one line plus padding.Y.
			this.valLabel = new Label(this.ValueToString(), font, pointSize, keyLabel.Right, 0, width - keyLabel.Right, font.GetLineSize(pointSize) + padding.Value.Y, padding.Value, false, valBold, valItalic, false, false);
			this.valLabel.StripControlCodes = this.stripControlCodes;
			this.valLabel.TextAlign = new TextAlign(hAlign, VerticalAlign.Top);
			this.SetHeight(valLabel.Height);

			keyLabel.ClickThrough = true;
			valLabel.ClickThrough = true;
			
			this.AddChild(keyLabel);
			this.AddChild(valLabel);
		}

		private string ValueToString()
		{
			return this.value == null ? "" : this.value.ToStringInvariant();
		}

		public override void SetSize(int width, int height)
		{
			base.SetSize(width, height);

			// The value label is resized to keep filling the width left after the key label.
			this.valLabel.SetWidth(width - keyLabel.Right);
		}
	}
}
