/*
 * Models rebindable input actions and configurable game settings, and links the display-mode
 * settings to a resolution list. Keybind keeps an ordered list of bind slots for one function and
 * raises OnBind after each write. GameOption<T> normalizes values as they are set, rounding floats
 * and doubles to Precision and checking strings against the option list. It then raises OnChange
 * at once or, for ApplyOnly options, waits until Apply. The window-mode and fullscreen options
 * push their mode to a linked ResolutionOption, which rebuilds its list of resolutions and picks a
 * value that fits.
 */
using System;
using Galsavel.Framework.Xna.Input;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Easing;

namespace Galsavel.Framework.Xna.GUI.Widgets
{
	public class Keybind
	{
		public Action<Keybind> OnBind;

		public Keybind(Enum function, string text, string category, params ButtonOrKey?[] binds)
			: this(function, text, category)
		{
			// A null entry becomes ButtonOrKey.Empty so later binds keep their slot numbers; e.g.
			// (null, K) leaves K at index 1.
			foreach (ButtonOrKey? bind in binds)
			{
				if (bind != null)
					this.binds.Add((ButtonOrKey)bind);
				else
					this.binds.Add(ButtonOrKey.Empty);
			}
		}

		public Keybind(Enum function, string text, string category, params ButtonOrKey[] binds)
			: this(function, text, category)
		{
			this.binds.AddRange(binds);
		}

		public Keybind(Enum function, string text, params ButtonOrKey?[] binds)
			: this(function, text)
		{
			foreach (ButtonOrKey? bind in binds)
			{
				if (bind != null)
					this.binds.Add((ButtonOrKey)bind);
				else
					this.binds.Add(ButtonOrKey.Empty);
			}
		}

		public Keybind(Enum function, string text, params ButtonOrKey[] binds)
			: this(function, text)
		{
			this.binds.AddRange(binds);
		}

		public Keybind(Enum function, string text)
			: this(function, text, (string)null)
		{
		}

		public Keybind(Enum function, string text, string category)
		{
			this.function = function;
			this.binds = new List<ButtonOrKey>();

			// Blank or whitespace text falls back to the enum member name.
			if (string.IsNullOrWhiteSpace(text))
				this.text = this.function.ToString();
			else
				this.text = text;

			this.category = category;
		}

		public ButtonOrKey GetBind(int index)
		{
			// Reading past the end returns Empty instead of throwing, which matches the padding
			// that SetBind does.
			if (index >= binds.Count)
				return ButtonOrKey.Empty;

			return binds[index];
		}

		public void SetBind(int index, ButtonOrKey bind)
		{
			if (readOnly)
				return;

			// Pads with Empty up to the index: with one bind, SetBind(3, b) adds slots 1 to 3 and
			// then fills slot 3. Read-only keybinds ignore this call and raise no OnBind.
			if (index >= binds.Count)
				while (binds.Count <= index)
					binds.Add(ButtonOrKey.Empty);

			binds[index] = bind;

			if (OnBind != null)
				OnBind(this);
		}

		public void SetBinds(List<ButtonOrKey> list)
		{
			if (readOnly)
				return;

			// Keeps the caller's list object itself, so later edits to that list change the binds
			// without raising OnBind.
			this.binds = list;

			if (OnBind != null)
				OnBind(this);
		}

		public Enum Function { get { return function; } }
		/// <summary>
		/// Wraps the live list on each read, so the view reflects later SetBind calls but cannot
		/// modify them.
		/// </summary>
		public ReadOnlyCollection<ButtonOrKey> Binds { get { return new ReadOnlyCollection<ButtonOrKey>(binds); } }
		public string Text { get { return text; } set { text = value; } }
		public bool ReadOnly { get { return readOnly; } set { readOnly = value; } }
		public bool KeyboardOnly { get { return keyboardOnly; } set { keyboardOnly = value; } }
		public string Category { get { return category; } set { category = value; } }

		private string category;
		private bool readOnly;
		private bool keyboardOnly;
		private Enum function;
		private string text;
		private List<ButtonOrKey> binds;
	}

	public abstract class GameOption
	{
		public string Key { get; protected set; } // Primary key / identifier
		public string Text { get; set; } // What's shown in the UI
		public bool ApplyOnly { get; set; } // Instant or Enter keypressed
		public bool ConfirmTimer { get; set; } // Should the options screen wait a short prompt before calling OnChange? (For resolution changes.)

		public string Category { get; set; }

		public event OptionChangedHandler OnChange;

		/// <summary>
		/// Raises OnChange only for an ApplyOnly option that was set since the last Apply. The
		/// changed flag is cleared in every case, and the return says whether a handler ran.
		/// </summary>
		public bool Apply()
		{
			bool ret = false;

			if (ApplyOnly && changed)
			{
				if (OnChange != null)
					OnChange(this);
				ret = true;
			}

			changed = false;
			return ret;
		}

		/// <summary>
		/// Every set marks the option changed. Options that are not ApplyOnly raise OnChange right
		/// away; ApplyOnly ones wait for Apply. Derived setters call this after storing their
		/// value.
		/// </summary>
		public virtual object Value { get { return null; } set { changed = true; if (!this.ApplyOnly && this.OnChange != null) this.OnChange(this); } }
		public virtual Type Type { get { return null; } }
		public virtual object Min { get { return null; } }
		public virtual object Max { get { return null; } }
		public virtual IEnumerable<object> Options { get { return null; } }
		public int Precision { get { return precision; } set { precision = value; } } // Used when working with Float/Double values, this is used to round.
		public string Description { get { return description; } set { description = value; } }
		internal bool Changed { get { return changed; } set { changed = value; } }

		public Easing.IEasing Ease { get { return ease; } set { ease = value; } }

		private int precision;
		private string description;
		private bool changed;
		private IEasing ease;
	}

	public class GameOption<T> : GameOption
	{
		public GameOption(string key, List<T> options = null, string description = null, int? precision = null, string category = null)
			: this(key, "", null, options, description, precision, category)
		{
		}

		public GameOption(string key, OptionChangedHandler onChange, List<T> options = null, string description = null, int? precision = null, string category = null)
			: this(key, "", default(T), onChange, options, description, precision, category)
		{
		}

		public GameOption(string key, T defaultValue, OptionChangedHandler onChange, List<T> options = null, string description = null, int? precision = null, string category = null)
			: this(key, "", defaultValue, onChange, default(T), default(T), options, description, precision, category)
		{
		}

		public GameOption(string key, T defaultValue, OptionChangedHandler onChange, T minValue, T maxValue, List<T> options = null, string description = null, int? precision = null, string category = null)
			: this(key, "", defaultValue, onChange, minValue, maxValue, options, description, precision, category)
		{
		}

		public GameOption(string key, string text, OptionChangedHandler onChange, List<T> options = null, string description = null, int? precision = null, string category = null)
			: this(key, text, default(T), onChange, options, description, precision, category)
		{
		}

		public GameOption(string key, string text, T defaultValue, OptionChangedHandler onChange, List<T> options = null, string description = null, int? precision = null, string category = null)
			: this(key, text, defaultValue, onChange, default(T), default(T), options, description, precision, category)
		{
		}

		public GameOption(string key, string text, T defaultValue, OptionChangedHandler onChange, T minValue, T maxValue, List<T> options = null, string description = null, int? precision = null, string category = null)
		{
			this.Key = key;

			if (string.IsNullOrEmpty(text))
				this.Text = key;
			else
				this.Text = text;

			this.Category = category;

			this.options = options;

			// Precision is set before the first Value assignment because the setter rounds with
			// it: floats and doubles default to 2 places, everything else to 0.
			if (precision == null)
			{
				if (typeof(T) == typeof(Double) || typeof(T) == typeof(float))
					this.Precision = 2;
				else
					this.Precision = 0;
			}
			else
				this.Precision = (int) precision;

			// A null or default value selects the first listed option when one exists; e.g. an int
			// option with default 0 and options {30, 60} starts at 30. This goes through the
			// virtual setter, so derived overrides run before their own constructor bodies.
			if (defaultValue == null || defaultValue.Equals(default(T)))
				if (this.options != null && this.options.Count > 0)
					this.Value = this.options[0];
				else
					this.Value = defaultValue;
			else
				this.Value = defaultValue;

			min = minValue;
			max = maxValue;

			// The handler is attached after the initial value is set, so construction never calls
			// it, but the option is left marked as changed.
			if (onChange != null)
				this.OnChange += onChange;

			this.Description = description;
		}

		public void AddOption(T value)
		{
			if (options == null)
				throw new NullReferenceException("Could not add GameOption option because GameOption.options was null"); // exception because it will ALWAYS mean the application coder is blatantly neglecting something

			this.options.Add(value);
		}

		public T CastedValue { get { return val; } }

		public override object Value
		{
			get { return val; }

			set
			{
				// Casting first means a boxed value of another type throws InvalidCastException,
				// such as a boxed int given to a float option.
				val = (T) value;

				if (typeof(T) == typeof(float))
				{
					// With precision 2, 0.456f is stored as 0.46; Math.Round works in double and
					// the result is cast back to float.
					if (Precision == 0)
						val = (T) (object) (float) Calc.RoundF((float) (object) val);
					else
						val = (T) (object) (float) Math.Round((float) (object) val, Precision);
				}
				else if (typeof(T) == typeof(Double))
				{
					if (Precision == 0)
						val = (T) (object) Calc.RoundF((double) (object) val);
					else
						val = (T) (object) Math.Round((double) (object) val, Precision);
				}
				else if (typeof(T) == typeof(string))
				{
					// Strings are matched against the options ignoring case and surrounding
					// spaces, but val keeps the text exactly as given. A null value is compared as
					// an empty string. A value that is not in the list throws FormatException
					// after val has been assigned and before the base setter, so no change is
					// flagged.
					if (this.options != null)
					{
						bool found = false;
						string valToLower = "";

						if (value != null)
							valToLower = ((string) (object) val).ToLowerInvariant().Trim();

						foreach (T option in this.options)
						{
							if (((string) (object) option).ToLowerInvariant().Trim() == valToLower)
							{
								found = true;
								break;
							}
						}

						if (!found)
							throw new FormatException("Value was not of a format contained in GameOption's options.");
					}
					else
						val = (T) value;
				}

				// The base setter gets the raw value, not the rounded one; it only flags the
				// change and raises OnChange.
				base.Value = value;
			}
		}

		public override Type Type { get { return typeof(T); } }
		public override object Min { get { return min; } }
		public override object Max { get { return max; } }
		/// <summary>
		/// Select throws ArgumentNullException when the option has no list.
		/// </summary>
		public override IEnumerable<object> Options { get { return options.Select(o => (object) o); } }
		protected T val;

		protected T min;
		protected T max;

		protected List<T> options;
	}

	public class WindowModeOption : GameOption<string>, IFullscreenOption
	{
		public WindowModeOption(string key, string defaultValue, OptionChangedHandler onChange, List<string> options, string description = null)
			: base(key, "", defaultValue, onChange, options, description)
		{
			this.ApplyOnly = true;
			this.ConfirmTimer = true;
		}

		public override object Value
		{
			get
			{
				return base.Value;
			}
			set
			{
				base.Value = value;

				// The link is still null during the base constructor's initial assignment, so the
				// first value does not touch any resolution option.
				if (resolutionOption != null)
					resolutionOption.DisplayModes(this.Mode);
			}
		}

		public ResolutionOption ResolutionOption { get { return resolutionOption; } set { resolutionOption = value; } }

		public WindowMode Mode
		{
			get
			{
				WindowMode mode;

				// "Fullscreen Windowed" is checked first because an enum name cannot contain a
				// space. Other text goes through a case-sensitive Enum.TryParse, and anything that
				// does not parse counts as Windowed.
				if ((string) Value == "Fullscreen Windowed")
					mode = WindowMode.FullscreenWindowed;
				else if (!Enum.TryParse((string) Value, out mode))
					mode = WindowMode.Windowed;

				return mode;
			}
		}

		private ResolutionOption resolutionOption;
	}

	public class FullscreenOption : GameOption<bool>, IFullscreenOption
	{
		public FullscreenOption(string key, bool defaultValue, OptionChangedHandler onChange, string description = null)
			: base(key, defaultValue, onChange, null, description)
		{
			this.ApplyOnly = true;
			this.ConfirmTimer = true;
		}

		public override object Value
		{
			get
			{
				return base.Value;
			}
			set
			{
				base.Value = value;

				// The bool overload maps true to Fullscreen and false to Windowed, so this option
				// never selects FullscreenWindowed.
				if (resolutionOption != null)
					resolutionOption.DisplayModes(val);
			}
		}

		public ResolutionOption ResolutionOption { get { return resolutionOption; } set { resolutionOption = value; } }

		public WindowMode Mode
		{
			get
			{
				if (!(bool) Value)
					return WindowMode.Windowed;

				return WindowMode.Fullscreen;
			}
		}

		private ResolutionOption resolutionOption;
	}

	public class ResolutionOption : GameOption<string>
	{
		public event ResolutionOptionsChangeHandler OnResolutionOptionsChanged;

		/// <summary>
		/// The base constructor leaves the value null with no option list. The custom modes,
		/// fullscreen option and default resolution are stored first because SetDisplayModes and
		/// DisplayModes read them, and fullscreenOption must not be null.
		/// </summary>
		public ResolutionOption(string key, GraphicsDevice graphicsDevice, Point defaultResolution, Point desktopResolution, IFullscreenOption fullscreenOption, int minimumX, int minimumY, OptionChangedHandler onChange,
			string description = null, params string[] customModes)
			: base(key, onChange, description: description)
		{
			this.ApplyOnly = true;
			this.ConfirmTimer = true;

			this.customModes = customModes;
			this.fullscreenOption = fullscreenOption;
			this.defaultResolution = defaultResolution;

			this.SetDisplayModes(graphicsDevice, desktopResolution, minimumX, minimumY);
		}

		/// <summary>
		/// Rebuilds both sets from scratch. Fullscreen gets each adapter mode that meets the
		/// minimum. Windowed gets the adapter modes and standard sizes that also fit inside the
		/// desktop, plus custom modes with no size check. The "WxH" keys collapse adapter modes of
		/// the same size into one entry.
		/// </summary>
		public void SetDisplayModes(GraphicsDevice graphicsDevice, Point desktopResolution, int minimumX, int minimumY)
		{
			this.desktopResolution = desktopResolution;
			this.fullscreenDisplayModes = new HashSet<string>();
			this.windowedDisplayModes = new HashSet<string>();

			foreach (DisplayMode mode in graphicsDevice.Adapter.SupportedDisplayModes)
			{
				if (mode.Width >= minimumX && mode.Height >= minimumY)
					this.fullscreenDisplayModes.Add(mode.Width + "x" + mode.Height);

				if (mode.Width >= minimumX && mode.Height >= minimumY && mode.Width <= desktopResolution.X && mode.Height <= desktopResolution.Y)
					this.windowedDisplayModes.Add(mode.Width + "x" + mode.Height);
			}

			foreach (Point size in standardDisplayModes)
				if (size.X >= minimumX && size.Y >= minimumY && size.X <= desktopResolution.X && size.Y <= desktopResolution.Y)
					this.windowedDisplayModes.Add(ModeToString(size));

			if (customModes != null)
				foreach (string mode in customModes)
					this.windowedDisplayModes.Add(mode);

			this.DisplayModes(fullscreenOption.Mode);
		}

		public void DisplayModes(bool fullscreen)
		{
			DisplayModes(fullscreen ? WindowMode.Fullscreen : WindowMode.Windowed);
		}

		public void DisplayModes(WindowMode mode)
		{
			// The current size is the parsed value, or the default resolution before any value is
			// set.
			Point current;

			if (string.IsNullOrEmpty(val))
				current = defaultResolution;
			else
				current = ParseMode(val);

			string closest;

			if (mode == WindowMode.Fullscreen)
			{
				// The search starts from the smallest mode, ordered by width and then height, and
				// keeps the current value if the adapter offers it.
				closest = fullscreenDisplayModes.OrderBy(m => ParseMode(m).X).ThenBy(m => ParseMode(m).Y).FirstOrDefault();
				Point closestSize = ParseMode(closest);

				if (!fullscreenDisplayModes.Contains(val))
				{
					// Otherwise it keeps the largest mode that fits inside the current size, where
					// a candidate wins only if it is larger in one dimension and no smaller in the
					// other. For current 1366x768 with 800x600, 1280x720 and 1280x1024, 1280x720
					// wins because 1280x1024 is too tall. If nothing fits, the smallest mode
					// stays.
					foreach (string m in fullscreenDisplayModes)
					{
						Point size = ParseMode(m);

						if (size.X <= current.X && size.Y <= current.Y)
						{
							if ((size.X > closestSize.X && size.Y >= closestSize.Y) ||
								(size.Y > closestSize.Y && size.X >= closestSize.X))
							{
								closest = m;
								closestSize = size;
							}
						}
					}
				}
				else
					closest = val;

				// Sorting by parsed numbers puts 800x600 before 1024x768. The list is replaced
				// before Value is set because the string setter validates against it.
				this.options = fullscreenDisplayModes.OrderBy(m => ParseMode(m).X).ThenBy(m => ParseMode(m).Y).ToList();
				this.Value = closest;
			}
			else if (mode == WindowMode.FullscreenWindowed)
				this.options = new List<string>() { desktopResolution.X + "x" + desktopResolution.Y	};
			else
				this.options = windowedDisplayModes.OrderBy(m => ParseMode(m).X).ThenBy(m => ParseMode(m).Y).ToList();

			// Fullscreen-windowed and windowed branches leave the value as it is. The first time
			// through, the default resolution is applied, and it must be in the list just chosen
			// or the setter throws FormatException.
			if (string.IsNullOrEmpty(val))
				this.Value = ModeToString(defaultResolution);

			if (OnResolutionOptionsChanged != null)
				OnResolutionOptionsChanged(this);
		}

		protected string ModeToString(Point size)
		{
			return size.X + "x" + size.Y;
		}

		protected Point ParseMode(string mode)
		{
			// "1280x720" becomes (1280, 720); a null string, text with no 'x' or non-numeric parts
			// throws.
			string[] split = mode.Split('x');
			return new Point(Convert.ToInt32(split[0]), Convert.ToInt32(split[1]));
		}

		/// <summary>
		/// The new mode shows up in the offered list only after the next DisplayModes call, and it
		/// is dropped when SetDisplayModes rebuilds the sets.
		/// </summary>
		public void AddWindowedDisplayMode(int width, int height)
		{
			this.windowedDisplayModes.Add(width + "x" + height);
		}

		public IFullscreenOption FullscreenOption { get { return fullscreenOption; } set { fullscreenOption = value; } }
		public int Width { get { return ParseMode(val).X; } }
		public int Height { get { return ParseMode(val).Y; } }

		private IFullscreenOption fullscreenOption;
		private Point desktopResolution;
		private Point defaultResolution;
		private HashSet<string> fullscreenDisplayModes;
		private HashSet<string> windowedDisplayModes;
		private string[] customModes;

		/// <summary>
		/// Common sizes offered in windowed mode even when the adapter does not list them, after
		/// the same minimum and desktop filters.
		/// </summary>
		private static HashSet<Point> standardDisplayModes = new HashSet<Point>()
		{
			new Point(640, 480),
			new Point(800, 600),
			new Point(1024, 600),
			new Point(1024, 768),
			new Point(1152, 864),
			new Point(1280, 720),
			new Point(1280, 768), // 15:9
			new Point(1280, 800),
			new Point(1280, 960), // 4:3
			new Point(1280, 1024), // 5:4
			new Point(1360, 768),
			new Point(1366, 768),
			new Point(1400, 1050),
			new Point(1440, 900),
			new Point(1600, 900),
			new Point(1600, 1200),
			new Point(1680, 1050),
			new Point(1920, 1080),
			new Point(1920, 1200),
			new Point(2048, 1152),
			new Point(2560, 1440),
			new Point(2560, 1600),
			new Point(3200, 1800),
			new Point(4096, 2304),
			new Point(7680, 4320),
			new Point(8192, 4608)
		};
	}
}
