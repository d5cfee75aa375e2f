/*
 * A settings panel that builds one row of widgets for each GameOption and Keybind, places the rows
 * in per-category containers switched by tabs, and writes control changes back into the options.
 * Rows are stored in `widgets` under prefixed names ("option:" plus key, "keybind:" plus
 * function), and every event handler finds its option or keybind by stripping that prefix from the
 * control's parent name. Apply and OK call each option's Apply; an option with a confirm timer
 * opens a revert window, and revertOptions holds the last confirmed values that RevertChanges
 * restores whenever the menu is hidden. Rebinding takes two steps: a control requests input, then
 * the caller answers with BindKey or CancelBind. Rows are added at y 0, so Reorder must run to
 * stack them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Galsavel.Framework;
using Galsavel.Framework.IO;
using Galsavel.Framework.Xml;
using Galsavel.Framework.Xna.Fonts;
using Galsavel.Framework.Xna.Input;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Galsavel.Framework.Xna.GUI.Widgets
{
	public class OptionsMenu : FrameWidget, IKeybinder
	{
		/// <summary>
		/// Name of the value control inside each option row; SetOption, GetValueWidget,
		/// OptionsFromXml and the resolution handler all find the control by this name.
		/// </summary>
		string optionCtrlName = "controller";
		/// <summary>
		/// Prefix of option row names; handlers recover the option key with
		/// Substring(optionPrefix.Length) on the control's parent name.
		/// </summary>
		string optionPrefix = "option:";
        /// <summary>
        /// Prefix of keybind row names; the rest of the name is Function.ToString(), which is also
        /// the key in `keybinds`.
        /// </summary>
        string keybindPrefix = "keybind:";
		/// <summary>
		/// Visible options keyed by GameOption.Key; AddOption uses Add, so a duplicate key throws
		/// before any widget is built.
		/// </summary>
		Dictionary<string, GameOption> gameOptions;
		Dictionary<string, Keybind> keybinds;
		/// <summary>
		/// Row widgets keyed by prefixed name, shared by options and keybinds; the prefixes keep an
		/// option key and a keybind function name from colliding.
		/// </summary>
		Dictionary<string, Widget> widgets;
		/// <summary>
		/// Reorder writes the stacked height of the last container it processed here.
		/// </summary>
		int optionsHeight;
		ScrollButton buttonUp;
		ScrollButton buttonDown;
        /// <summary>
        /// Container currently shown; AddOption and AddKeybind point it at a category container
        /// while building a row and then restore it.
        /// </summary>
        Widget optionsContainer;
		Padding padding;
        /// <summary>
        /// Category containers by name; the first category adopts the container created in the
        /// constructor, and later ones get new containers and tabs.
        /// </summary>
        Dictionary<string, Widget> containers;
        /// <summary>
        /// Container created in the constructor; Reorder also places rows with a null category
        /// here.
        /// </summary>
        Widget defaultContainer;
		Dictionary<string, TabControl> tabs;
		SourceTexture checkOn;
		SourceTexture checkOff;
		SourceTexture sliderBase;
		SourceTexture sliderBar;
		/// <summary>
		/// Keybind slot waiting for input between its request and the next BindKey or CancelBind;
		/// null when nothing is pending.
		/// </summary>
		KeybindControl activeKeybindControl;
        KeybindHandler keybindRequestCallback;
		/// <summary>
		/// Enum type used with Enum.Parse to turn keybind names from XML back into functions.
		/// </summary>
		Type inputType;
		bool allowDuplicateBinds;
		private int vSize;
		private bool fontBold;
		private bool fontItalic;
        /// <summary>
        /// CreateListWidget found by reflection once and reused for every string option.
        /// </summary>
        private MethodInfo listWidgetMethod;
        ButtonWidget applyButton;
        ButtonWidget okButton;
        RevertTimerWindow revertWindow;
        /// <summary>
        /// Last confirmed values of options that are both ApplyOnly and ConfirmTimer, keyed by
        /// option key; RevertChanges restores from it.
        /// </summary>
        Dictionary<string, object> revertOptions;
        float toolTipOpacity = 0.66f;
        public float ToolTipOpacity { get { return toolTipOpacity; } set { toolTipOpacity = value; } }
		
		/// <summary>
		/// The layout order matters: OK and the scroll buttons must exist before
		/// CreateOptionsContainer, which reads okButton.Y and buttonUp.Width. OK sits at the
		/// bottom-right of the client area, Apply to its left with a padding.Left gap, and the down
		/// button just above OK. Padding defaults to 5 on every side when none is given.
		/// </summary>
		public OptionsMenu(Type inputType, Font font, Color color, SourceTexture scrollButtonTexture, SourceTexture checkOn, SourceTexture checkOff, SourceTexture sliderBase, SourceTexture sliderBar, KeybindHandler keybindRequestCallback, int x, int y, int width, int height, Padding? padding = null, bool fontBold = false, bool fontItalic = false)
			: base(color, x, y, width, height)
		{
			this.Font = font;
			this.FontSize = font.DefaultSize;
			if (padding == null) padding = new Padding(5);
			this.padding = padding.Value;
			SetPadding(padding.Value);
            widgets = new Dictionary<string, Widget>();
            revertOptions = new Dictionary<string, object>();

            // Using the tallest element keeps labels, checkboxes and sliders inside the same row
            // height.
            vSize = Math.Max(Math.Max(font.GetLineSize(), checkOn.Height), sliderBase.Height);
            this.checkOn = checkOn;
            this.checkOff = checkOff;
            this.sliderBar = sliderBar;
            this.sliderBase = sliderBase;
            activeKeybindControl = null;
            this.keybindRequestCallback = keybindRequestCallback;
            this.inputType = inputType;

            gameOptions = new Dictionary<string, GameOption>();
            keybinds = new Dictionary<string, Keybind>();

            // Both buttons are 1.5 times the Apply text width and line height, rounded; an Apply
            // text 40 px wide gives 60 px buttons, and OK reuses that size so the pair match.
            applyButton = new ButtonWidget("Apply", font, 0, 0, (Font.CalcWidth("Apply", font.DefaultSize) * 1.5).Round(), (font.GetLineSize() * 1.5).Round(), true);
            okButton = new ButtonWidget("OK", font, 0, 0, applyButton.Width, applyButton.Height, true);            
            okButton.SetWidth(applyButton.Width);

            okButton.SetPosition(clientArea.Width - okButton.Width, clientArea.Height - okButton.Height);
            applyButton.SetPosition(okButton.X - padding.Value.Left - applyButton.Width, okButton.Y);

            okButton.OnClick += okButton_OnClick;
            applyButton.OnClick += applyButton_OnClick;
            
            
            // Both scroll buttons hug the right edge; the down button's bottom sits padding.Top
            // above OK.
            AddChild(buttonUp = new ScrollButton(scrollButtonTexture, clientArea.Width - scrollButtonTexture.Width, 0, ScrollButtonFacing.Up));
            AddChild(buttonDown = new ScrollButton(scrollButtonTexture, clientArea.Width - scrollButtonTexture.Width, okButton.Y - padding.Value.Top - scrollButtonTexture.Height, ScrollButtonFacing.Down));

            tabs = new Dictionary<string, TabControl>();
            containers = new Dictionary<string, Widget>();
            // The first container also becomes the default; AddCategory later hands it to the
            // first category instead of creating another.
            optionsContainer = CreateOptionsContainer();
            defaultContainer = optionsContainer;

            // Positive units lower the view's Y, so up scrolls toward the top and down by one unit
            // the other way.
            buttonUp.OnClick += (source) => { double? units = 1; Scroll(ref units); };
            buttonDown.OnClick += (source) => { double? units = -1; Scroll(ref units); };

            this.fontBold = fontBold;
            this.fontItalic = fontItalic;
            
            AddChild(applyButton);
            AddChild(okButton);
            // Hidden options are saved and loaded with the rest but never get a row widget.
            HiddenOptions = new Dictionary<string, GameOption>();
		}

        /// <summary>
        /// Closes any revert window, then takes the current values of apply-only, confirm-timer
        /// options as the new baseline and clears their Changed flag. Without applyOnly it also
        /// hides the menu; Hidden then runs RevertChanges, but since the baseline now equals the
        /// current values, nothing visible changes.
        /// </summary>
        internal void ConfirmChanges(bool applyOnly)
        {
            UnloadRevertWindow();
            foreach (var o in gameOptions.Values)
            {
                if (o.ApplyOnly && o.ConfirmTimer)
                {
                    o.Changed = false;
                    revertOptions[o.Key] = o.Value;
                }
            }
            if (!applyOnly)
                Hide();
        }

        /// <summary>
        /// Every hide restores the confirmed baseline, so unconfirmed timer-guarded changes are
        /// undone whenever the menu closes; base runs first.
        /// </summary>
        protected override void Hidden(ref bool cancel)
        {
            base.Hidden(ref cancel);
            RevertChanges();
        }

        /// <summary>
        /// For each baseline entry, SetOption updates the value and its control, Apply pushes it,
        /// and Changed is cleared. Each key must also exist in gameOptions; RemoveOption deletes
        /// from both dictionaries so they stay in step.
        /// </summary>
        internal void RevertChanges()
        {
            UnloadRevertWindow();
            foreach (var kv in revertOptions)
            {
                SetOption(kv.Key, kv.Value);
                gameOptions[kv.Key].Apply();
                gameOptions[kv.Key].Changed = false;
            }
        }

        /// <summary>
        /// The null check makes repeated calls harmless; the field is cleared so ConfirmingChanges
        /// turns false.
        /// </summary>
        private void UnloadRevertWindow()
        {
            if (revertWindow != null)
            {
                revertWindow.Unload();
                RemoveChild(revertWindow);
                revertWindow = null;
            }
        }

        /// <summary>
        /// Apply runs on every option, since it is the first operand of the &amp;&amp; and is never
        /// skipped. Only the first option that reports a change and has a confirm timer opens a
        /// revert window; later ones see revertWindow set and reuse it. applyOnly is handed to the
        /// window.
        /// </summary>
        private void ApplyAll(bool applyOnly)
        {
            foreach (var option in gameOptions.Values)
            {
                if (option.Apply() && option.ConfirmTimer && revertWindow == null)
                {
                    revertWindow = new RevertTimerWindow(this, applyOnly);
                    AddChild(revertWindow);
                }
            }
        }

        private void applyButton_OnClick(Widget source)
        {
            ApplyAll(true);
        }

        /// <summary>
        /// When a revert window opened, hiding waits for it; otherwise OK hides at once.
        /// </summary>
        private void okButton_OnClick(Widget source)
        {
            ApplyAll(false);
            if (revertWindow == null)
                Hide();
        }

        /// <summary>
        /// hide true behaves like OK and false like Apply; the handlers ignore their source, so
        /// null is accepted.
        /// </summary>
        public void Apply(bool hide)
        {
            if (hide) { 
                okButton_OnClick(null);
            }
            else 
                applyButton_OnClick(null);
        }
		
		/// <summary>
		/// Fills the space left of the scroll buttons and above OK, and takes the category as its
		/// widget name.
		/// </summary>
		protected virtual Widget CreateOptionsContainer(string category = null)
		{
            FrameWidget w = new FrameWidget(category, Color.Black, 0, 0, clientArea.Width - buttonUp.Width - padding.Right, okButton.Y - padding.Bottom);
            AddChild(w);
            w.SetPadding(5);
			return w;
		}
        /// <summary>
        /// Builds a row with a label and two bind slots, each a KeybindControl named "0" or "1"
        /// followed by a delete control. Those names are parsed back as bind indexes by
        /// ChangeKeybind and matched by OptionsFromXml. With row width 300 and label height 18, the
        /// row is 20 high and w = 300/3 - 20 = 80, so slot 0 spans 100–180, delete 180–198, slot 1
        /// 198–278, delete 278–296.
        /// </summary>
        public void AddKeybind(Keybind kb)
		{
            // Add throws on a second keybind with the same function, before any widget is made.
            keybinds.Add(kb.Function.ToString(), kb);

            Widget oldContainer = optionsContainer;
            var cat = kb.Category;
            // A null or empty category leaves the row in the current container.
            if (!cat.IsNullOrEmpty())
            {
                AddCategory(cat);
                optionsContainer = containers[cat];
            }                
			string binds = kb.Function.ToString();
			Widget bindw = new Widget(keybindPrefix + binds, 0, 0, 10, 10);
			Label l = new Label("label", kb.Text, Font, 0, 0, fontBold, fontItalic);
            bindw.SetSize(optionsContainer.ClientWidth, l.Height + 2);
            bindw.SetPadding(new Padding(5, 1, 10, 1));
			bindw.AddChild(l);
            
            int w = bindw.Width / 3 - bindw.Height;

			KeybindControl kbCtrl = new KeybindControl("0", Font, w + bindw.Height, 0, w, l.Height, fontBold, fontItalic);
            // GetBind returns no value for an empty slot, which leaves the control blank.
            ButtonOrKey? bind = kb.GetBind(0);
            if (bind.HasValue)
                kbCtrl.Bind(GetStringFromBind(bind.Value));
            KeybindDeleteControl kbDelCtrl = new KeybindDeleteControl(kbCtrl, Font, kbCtrl.X + kbCtrl.Width, 0, kbCtrl.Height, kbCtrl.Height, fontBold, fontItalic);
            kbDelCtrl.OnClick += kbDelCtrl_OnClick;
            kbCtrl.OnRequestKeybind += kbCtrl_OnRequestKeybind;
            bindw.AddChild(kbCtrl);
            bindw.AddChild(kbDelCtrl);
            // Read-only binds keep their display but cannot be clicked or cleared, and a tooltip
            // explains why.
            if (kb.ReadOnly)
            {
                kbCtrl.Disable();
                kbDelCtrl.SetVisible(false);
                kbCtrl.ToolTip.Text = "Cannot be rebound";
                kbCtrl.ToolTip.Opacity = ToolTipOpacity;
            }

            kbCtrl = new KeybindControl("1", Font, kbDelCtrl.X + kbDelCtrl.Width, 0, w, l.Height, fontBold, fontItalic);
            bind = kb.GetBind(1);
            if (bind.HasValue)
                kbCtrl.Bind(GetStringFromBind(bind.Value));
            kbDelCtrl = new KeybindDeleteControl(kbCtrl, Font, kbCtrl.X + kbCtrl.Width, 0, kbCtrl.Height, kbCtrl.Height, fontBold, fontItalic);
            kbDelCtrl.OnClick += kbDelCtrl_OnClick;
            kbCtrl.OnRequestKeybind += kbCtrl_OnRequestKeybind;
            bindw.AddChild(kbCtrl);
            bindw.AddChild(kbDelCtrl);
            if (kb.ReadOnly)
            {
                kbCtrl.Disable();
                kbDelCtrl.SetVisible(false);
                kbCtrl.ToolTip.Text = "Cannot be rebound";
                kbCtrl.ToolTip.Opacity = ToolTipOpacity;
            }			
			
			optionsContainer.AddChild(bindw);
            widgets[bindw.Name] = bindw;
            // Restores the container that was shown before this row was added.
            optionsContainer = oldContainer;
		}

		/// <summary>
		/// Finds the keybind from the row name and the slot index from the control's name, then
		/// stores the bind and updates the text. A mouse input on a keyboard-only keybind is
		/// dropped and the control keeps its old text.
		/// </summary>
		protected virtual void ChangeKeybind(KeybindControl control, ButtonOrKey input)
        {
			string function = control.Parent.Name.Substring(keybindPrefix.Length);
			int index = Convert.ToInt32(control.Name, CultureInfo.InvariantCulture);
			Keybind kb = keybinds[function];
            if (kb.KeyboardOnly && input.Button != MouseButton.None) {
                // ignore mouse-bound keys if this is a keyboard only keybind
                return;
            }
            kb.SetBind(index, input);
			control.Bind(GetStringFromBind(input));				
		}
		/// <summary>
		/// Linear search over keybinds by Function; a function that was never added is ignored
		/// silently.
		/// </summary>
		public void ChangeKeybind(Enum function, int index, ButtonOrKey input)
		{
            var keybind = keybinds.Values.Where(b => object.Equals(b.Function, function)).FirstOrDefault();
            if (keybind != null)
                ChangeKeybind(keybind, index, input);
        }
		/// <summary>
		/// Updates the keybind, then locates the slot control by row name and index name. The row
		/// must be in widgets, which holds for every keybind added through AddKeybind.
		/// </summary>
		protected virtual void ChangeKeybind(Keybind kb, int index, ButtonOrKey input)
        {
            if (kb.KeyboardOnly && input.Button != MouseButton.None)
            {
                // ignore mouse-bound keys if this is a keyboard only keybind
                return;
            }
			kb.SetBind(index, input);
			KeybindControl kbctrl = widgets[keybindPrefix + kb.Function.ToString()].NamedChildren[index.ToString(CultureInfo.InvariantCulture)] as KeybindControl;
			if (kbctrl != null)
				kbctrl.Bind(GetStringFromBind(input));
		}
		/// <summary>
		/// Remembers which slot is waiting and passes this menu to the callback, so the receiver
		/// can later call BindKey or CancelBind.
		/// </summary>
		void kbCtrl_OnRequestKeybind(KeybindControl control)
		{
			activeKeybindControl = control;
		    if (keybindRequestCallback != null)
				keybindRequestCallback(this);
		}
		/// <summary>
		/// Clearing binds ButtonOrKey.Empty, which GetStringFromBind shows as empty text.
		/// </summary>
		void kbDelCtrl_OnClick(Widget source)
		{
			KeybindDeleteControl delCtrl = source as KeybindDeleteControl;
			if (delCtrl != null)
				ChangeKeybind(delCtrl.KeybindControl, ButtonOrKey.Empty);
		}

		/// <summary>
		/// Assigns input to the waiting slot. With duplicates disallowed and an acceptable input,
		/// every occurrence of input is first cleared from all keybinds, the active one included.
		/// Each while pass clears one slot, since ChangeKeybind sets it to Empty and IndexOf then
		/// finds the next; binds [Space, Space] take two passes. The slot is then unfocused and
		/// released.
		/// </summary>
		public void BindKey(ButtonOrKey input)
        {
			if (activeKeybindControl == null) return;
			Keybind activeKb = keybinds[activeKeybindControl.Parent.Name.Substring(keybindPrefix.Length)];
			if (!allowDuplicateBinds && !(activeKb.KeyboardOnly && input.Button != MouseButton.None)) {
				// remove any duplicate binds
				foreach (var kb in keybinds.Values) {
					if (kb.Binds.Contains(input)) {
						int i;
						while ((i = kb.Binds.IndexOf(input)) >= 0) {
							ChangeKeybind(kb, i, ButtonOrKey.Empty);
						}
					}
				}
			}
			ChangeKeybind(activeKeybindControl, input);
			activeKeybindControl.Unfocus();
			activeKeybindControl = null;
		}

        /// <summary>
        /// Does nothing when no slot is waiting; otherwise the control cancels its own pending
        /// state.
        /// </summary>
        public void CancelBind()
        {
            if (activeKeybindControl == null) return;
            activeKeybindControl.CancelBind();
            activeKeybindControl = null;
        }
		
		/// <summary>
		/// Throws KeyNotFoundException for a function that was never added.
		/// </summary>
		public ReadOnlyCollection<ButtonOrKey> GetBindings(Enum function)
		{
			return keybinds[function.ToString()].Binds;
		}
		
		/// <summary>
		/// Empty binds show as "" so a cleared slot looks blank.
		/// </summary>
		protected string GetStringFromBind(ButtonOrKey bind)
		{
            if (bind.IsEmpty)
                return "";
            return bind.ToString(true, false);
		}

        /// <summary>
        /// Looks in visible options first, then hidden ones, and throws when the name is in
        /// neither. The control gets option.Value after the assignment, not the raw argument, so it
        /// shows what the option actually kept. Hidden options have no row, so only their value
        /// changes.
        /// </summary>
        public void SetOption(string name, object value)
        {
            GameOption option;
            if (gameOptions.ContainsKey(name))
                option = gameOptions[name];
            else if (HiddenOptions.ContainsKey(name))
                option = HiddenOptions[name];
            else
                throw new KeyNotFoundException("Option '" + name + "' not found in SetOption.");
            option.Value = value;
            string k = optionPrefix + name;
            if (widgets.ContainsKey(k) && widgets[k].NamedChildren.ContainsKey(optionCtrlName)) {
                var ctrl = widgets[k].NamedChildren[optionCtrlName] as IValueWidget;
                if (ctrl != null)
                {
                    ctrl.SetValue(option.Value);
                }
            }
        }
		/// <summary>
		/// Null, empty or known categories are ignored. The first category adopts the current
		/// container and gets no tab. The second and later ones get a new hidden container, and
		/// then every category's tab is rebuilt or resized.
		/// </summary>
		private void AddCategory(string category)
		{
            if (containers.ContainsKey(category) || category.IsNullOrEmpty())
                return;
            if (containers.Count == 0)
            {
                containers[category] = optionsContainer;
                return;
            }
            containers[category] = CreateOptionsContainer(category);
            containers[category].Hide();

            // Tab width shares the container width after padding gaps; width 400, padding.Left 5
            // and two categories give (400 - 3*5) / 2 = 192.
            int w = (optionsContainer.Width - (containers.Count + 1) * padding.Left) / containers.Count;
            int h = Font.GetLineSize() * 2;

            TabControl last = null;

            foreach (var t in containers.Keys)
            {
                TabControl tab;
                if (!tabs.ContainsKey(t))
                {
                    tab = new TabControl(new Rectangle(0, 0, w, h), t, Font, FontSize, 0.66f, Color.Black);
                    tabs[t] = tab;
                    AddChild(tab);

                    tab.OnClick += tab_OnClick;
                }
                else
                {
                    tab = tabs[t];
                    tab.SetSize(w, h);
                }

                // Tabs run left to right from padding.Left, each padding.X / 2 after the previous
                // one's right edge.
                if (last == null)
                    tab.SetPosition(padding.Left, padding.Top);
                else
                    tab.SetPosition(last.Right + padding.X / 2, padding.Top);
                last = tab;
            }
            foreach (var kv in containers)
            {
                Widget c = kv.Value;
                string text = kv.Key;
                // Height is set before Y so the old Bottom is used; each container then starts at
                // the tab row and keeps its bottom edge. Each tab's Selected mirrors its
                // container's visibility.
                c.SetHeight(c.Bottom - last.Bottom);
                c.SetY(last.Bottom);
                tabs[text].Selected = c.Visible;


            }

		}

        /// <summary>
        /// Matches tab names ignoring case; unknown names do nothing.
        /// </summary>
        public void SelectTab(string name)
        {
            var w = tabs.Where(t => string.Equals(t.Key, name, System.StringComparison.InvariantCultureIgnoreCase)).Select(t => t.Value).FirstOrDefault();
            if (w != null)
                tab_OnClick(w);
        }
        
        /// <summary>
        /// Hides the shown container, shows the chosen one, and marks only the tab with exactly
        /// that text as selected.
        /// </summary>
        private void tab_OnClick(Widget source)
		{
			TabControl tab = source as TabControl;

            if (tab != null)
            {
                var text = tab.Text;
                if (containers.ContainsKey(text))
                {
                    optionsContainer.Hide();
                    optionsContainer = containers[text];
                    optionsContainer.Show();
                    foreach (var t in tabs.Values)
                    {
                        t.Selected = t.Text == text;
                    }
                }
            }
		}

		/// <summary>
		/// Adds a row with a label and a type-specific control: a checkbox for bool, a slider for
		/// int, float or double, and a list for string. Other types, enums included, get only the
		/// label. The row is vSize + 2 high with the label centred; vSize 20 and label 16 put the
		/// label at y 3.
		/// </summary>
		public void AddOption(GameOption option)
		{
			gameOptions.Add(option.Key, option);

            Widget oldContainer = optionsContainer;
            if (!option.Category.IsNullOrEmpty())
            {
                AddCategory(option.Category);
                optionsContainer = containers[option.Category];
            }
			
			// create the container for the option widgetry
			Widget optionw = new Widget(optionPrefix + option.Key, 0, 0, 10, 10);
			
			// create the option description label
			Label l = new Label("label", option.Text, Font, 0, 0, fontBold, fontItalic);
			optionw.SetSize(optionsContainer.ClientWidth, vSize + 2);
            optionw.SetPadding(new Padding(5, 1, 10, 1));
            optionw.AddChild(l);
            
            l.SetY((optionw.Height - l.Height) / 2);
            if (!option.Description.IsNullOrEmpty())
            {
                l.ToolTip.Text = option.Description;
                l.ToolTipEnabled = true;
                l.ToolTip.Opacity = ToolTipOpacity;
            }

			// The checkbox needs the option to be a GameOption<bool>; a bool option of another
			// class gets no control.
			if (option.Type == typeof(bool))
			{
				// it's a boolean option, so it gets a checkbox
                GameOption<bool> boolOption = option as GameOption<bool>;
                if (boolOption != null)
                {
                    CheckMark check = new CheckMark(optionCtrlName, optionw.ClientWidth - checkOn.Width, 0, checkOff, checkOn, (bool)boolOption.Value);
                    check.OnCheck += check_OnCheck;
                    
                    optionw.AddChild(check);
                    if (!option.Description.IsNullOrEmpty())
                    {
                        check.ToolTip.Text = option.Description;
                        check.ToolTipEnabled = true;
                        check.ToolTip.Opacity = ToolTipOpacity;
                    }
                }
			}
			else if (option.Type == typeof(int) || option.Type == typeof(float) || option.Type == typeof(double))
			{
                // Slider limits are doubles, so each numeric type is unboxed to its exact type and
                // widened; the casts throw if Value, Min or Max are boxed as another type.
                double optionValue;
                double optionMin;
                double optionMax;
                if (option.Type == typeof(int))
                {
                    optionValue = (int)option.Value;
                    optionMin = (int)option.Min;
                    optionMax = (int)option.Max;
                }
                else if (option.Type == typeof(float))
                {
                    optionValue = (float)option.Value;
                    optionMin = (float)option.Min;
                    optionMax = (float)option.Max;
                }
                else
                {
                    optionValue = (double)option.Value;
                    optionMin = (double)option.Min;
                    optionMax = (double)option.Max;
                }
                
                Slider slider = new Slider(optionCtrlName, Font, sliderBase, sliderBar, optionw.ClientWidth - sliderBase.Width, 0, sliderBase.Width, optionMin, optionMax, optionValue, true, 0, fontBold, fontItalic);
                slider.Ease = option.Ease;
				slider.OnValueChanged += slider_OnValueChanged;
				
				slider.LabelPrecision = option.Precision;
				
				optionw.AddChild(slider);
                if (!option.Description.IsNullOrEmpty())
                {
                    slider.ToolTip.Text = option.Description;
                    slider.ToolTipEnabled = true;
                    slider.ToolTip.Opacity = ToolTipOpacity;
                }
			}
            else if (option.Type == typeof(string))
            {
                // Only string options reach here, so the generic method is always made for string.
                if (listWidgetMethod == null)
                {
                    listWidgetMethod = typeof(OptionsMenu).GetMethod("CreateListWidget", BindingFlags.Instance | BindingFlags.NonPublic);
                }
                var mi = listWidgetMethod.MakeGenericMethod(option.Type);
                mi.Invoke(this, new object[] { option, optionw, optionCtrlName });
            }

            // Resolution options refresh their list whenever their choices change.
            ResolutionOption resOption = option as ResolutionOption;
            if (resOption != null)
            {
                resOption.OnResolutionOptionsChanged += new ResolutionOptionsChangeHandler(resOption_OnResolutionOptionsChanged);
            }
			optionsContainer.AddChild(optionw);
            widgets[optionw.Name] = optionw;
            optionsContainer = oldContainer;
		}

        /// <summary>
        /// Rebuilds the list from the option's current choices and reselects its value; a missing
        /// row or a control that is not a string list is skipped.
        /// </summary>
        private void resOption_OnResolutionOptionsChanged(ResolutionOption option)
        {
            string k = optionPrefix + option.Key;
            if (widgets.ContainsKey(k) && widgets[k].NamedChildren.ContainsKey(optionCtrlName))
            {
                ListWidget<string> list = widgets[k].NamedChildren[optionCtrlName] as ListWidget<string>;
                if (list != null)
                {
                    var items = option.Options.Select(o=> (string)o);
                    string selected = (string)option.Value;
                    list.SetOptions(items);
                    list.SetValue(selected);
                }
            }
        }

        /// <summary>
        /// Returns null when the option has no row or no value control, which is always true for
        /// hidden options.
        /// </summary>
        public Widget GetValueWidget(GameOption option)
        {
            string k = optionPrefix + option.Key;
            if (widgets.ContainsKey(k) && widgets[k].NamedChildren.ContainsKey(optionCtrlName))
            {
                return widgets[k].NamedChildren[optionCtrlName];
            }
            return null;
        }
        
        
        /// <summary>
        /// Copies the option's choices into a List&lt;T&gt;; a choice that is not a T throws
        /// InvalidCastException. The list takes the right half of the row, so ClientWidth 290 gives
        /// width 145 at x 145.
        /// </summary>
        private void CreateListWidget<T>(GameOption option, Widget container, string optionCtrlName)
        {
            List<T> list = new List<T>();
            foreach (object obj in option.Options)
            {
                list.Add((T)obj);
            }

            int w = (container.ClientWidth * 0.5f).Round();

            ListWidget<T> list_widget = new ListWidget<T>(optionCtrlName, Font, container.ClientWidth - w, 0, w, container.ClientHeight, list);
            list_widget.SetValue(option.Value);
            list_widget.OnValueChanged += list_OnValueChanged<T>;            
            container.AddChild(list_widget);

            if (!option.Description.IsNullOrEmpty())
            {
                list_widget.ToolTip.Text = option.Description;
                list_widget.ToolTipEnabled = true;
                list_widget.ToolTip.Opacity = ToolTipOpacity;
            }
        }

        /// <summary>
        /// Writes the chosen item straight into the option found from the row name.
        /// </summary>
        protected virtual void list_OnValueChanged<T>(Widget source, T newValue)
        {
            string name = source.Parent.Name.Substring(optionPrefix.Length);
            GameOption gameOption = gameOptions[name];
            gameOption.Value = newValue;
        }

        /// <summary>
        /// Converts the slider's double back to the option's type: int options are rounded, so 3.6
        /// becomes 4, and float options are narrowed.
        /// </summary>
        protected virtual void slider_OnValueChanged(Widget source, double newValue)
        {
            string name = source.Parent.Name.Substring(optionPrefix.Length);
            GameOption gameOption = gameOptions[name];
            if (gameOption.Type == typeof(int) || gameOption.Type == typeof(float) || gameOption.Type == typeof(double))
            {
                if (gameOption.Type == typeof(int))
                    gameOption.Value = ((double)newValue).Round();
                else if (gameOption.Type == typeof(float))
                    gameOption.Value = (float)newValue;
                else
                    gameOption.Value = newValue;
            }
        }

        /// <summary>
        /// Ignored unless the option is a GameOption&lt;bool&gt;.
        /// </summary>
        protected virtual void check_OnCheck(Widget source, bool newValue)
		{
			string name = source.Parent.Name.Substring(optionPrefix.Length);
            GameOption<bool> gameOption = gameOptions[name] as GameOption<bool>;
            if (gameOption != null)
                gameOption.Value = newValue;
		}
		
		public void RemoveOption(GameOption option)
		{
			RemoveOption(option.Key);
		}

        /// <summary>
        /// Removes the option, its revert baseline and its row; an unknown key does nothing.
        /// HiddenOptions is not touched, and the remaining rows keep their positions until Reorder
        /// runs.
        /// </summary>
        public void RemoveOption(string key)
		{
            gameOptions.Remove(key);
            revertOptions.Remove(key);
            Widget optionw;
            if (widgets.TryGetValue(optionPrefix + key, out optionw))
            {
                if (optionw.Parent != null)
                    optionw.Parent.RemoveChild(optionw);
                widgets.Remove(optionPrefix + key);
            }
		}
		
		/// <summary>
		/// With no categories, only the default container is stacked; otherwise each category
		/// container is stacked under its own name.
		/// </summary>
		public void Reorder()
		{
            if (containers.Count == 0)
            {
                Reorder(defaultContainer, null);
            }
			foreach (var kv in containers)
			{
                Reorder(kv.Value, kv.Key);
			}

		}

        private void Reorder(Widget container, string name)
        {
            int cursor = 0;
            foreach (GameOption option in gameOptions.Values)
            {
                if (option.Category == name || container == defaultContainer && option.Category == null)
                {
                    Widget w = container.NamedChildren[optionPrefix + option.Key];
                    w.SetPosition(w.X, cursor);
                    cursor += w.Height;
                }
            }
            if (cursor > 0)
            {
                cursor += Font.GetLineSize(Font.DefaultSize);
            }
            foreach (Keybind keybind in keybinds.Values)
            {
                if (keybind.Category == name || container == defaultContainer && keybind.Category == null)
                {
                    Widget w = container.NamedChildren[keybindPrefix + keybind.Function.ToString()];
                    w.SetPosition(w.X, cursor);
                    cursor += w.Height;
                }
            }
            optionsHeight = cursor;
        }
		
		public override void Scroll(ref double? units)
		{
			Point p = optionsContainer.View;
            p.Y -= (units.Value * Font.GetLineSize(Font.DefaultSize) * 3.40f).Round();
            int height = optionsContainer.Children[optionsContainer.Children.Count-1].Bottom;
			if (p.Y < 0) p.Y = 0;
            if (p.Y > Math.Max(height - optionsContainer.ClientHeight, 0)) p.Y = Math.Max(height - optionsContainer.ClientHeight, 0);
            optionsContainer.SetView(p);
		}
        
        /// <summary>
        /// Writes one element per supported type: bool, int, float and double options must be their
        /// typed GameOption class, while string and enum values are cast directly. Other types
        /// write nothing, and hidden options get a hidden="true" attribute.
        /// </summary>
        private void OptionToXml(GameOption option, XElement parent, bool hidden)
        {
            XElement element = null;
            if (option.Type == typeof(bool))
            {
                GameOption<bool> boolOption = option as GameOption<bool>;
                if (boolOption != null)
                    parent.Add(element = IntegralToXml.ToXml((bool)boolOption.Value, boolOption.Key));
            }
            else if (option.Type == typeof(int))
            {
                GameOption<int> intOption = option as GameOption<int>;
                if (intOption != null)
                    parent.Add(element = IntegralToXml.ToXml((int)intOption.Value, intOption.Key));
            }
            else if (option.Type == typeof(float))
            {
                GameOption<float> floatOption = option as GameOption<float>;
                if (floatOption != null)
                    parent.Add(element = IntegralToXml.ToXml((float)floatOption.Value, floatOption.Key));
            }
            else if (option.Type == typeof(double))
            {
                GameOption<double> dblOption = option as GameOption<double>;
                if (dblOption != null)
                    parent.Add(element = IntegralToXml.ToXml((double)dblOption.Value, dblOption.Key));
            }
            else if (option.Type == typeof(string))
            {
                parent.Add(element = IntegralToXml.ToXml((string)option.Value, option.Key));
            }
            else if (option.Type.IsEnum)
            {
                parent.Add(element = IntegralToXml.ToXml((Enum)option.Value, option.Key));
            }
            if (element != null)
            {
                if (hidden)
                    element.Add(new XAttribute("hidden", true));
            }
        }

        /// <summary>
        /// Builds Configuration with an Options section (visible, then hidden) and a Keybinds
        /// section with one element per function; the local keybinds element shadows the field,
        /// hence this.keybinds.
        /// </summary>
        public XElement OptionsToXml()
		{
			XElement root = new XElement("Configuration");
			XElement opts = new XElement("Options");
            XElement keybinds = new XElement("Keybinds");
			root.Add(opts);
            root.Add(keybinds);
			foreach (GameOption option in gameOptions.Values)
			{
                OptionToXml(option, opts, false);
            }
            foreach (GameOption option in HiddenOptions.Values)
            {
                OptionToXml(option, opts, true);
			}

			foreach (Keybind bind in this.keybinds.Values)
			{
				XElement keyele = bind.Binds.ToXml(bind.Function.ToString());
				keybinds.Add(keyele);
			}
			
			return root;
        }
        
        /// <summary>
        /// Expects a parent element that contains Configuration; it logs a warning and returns when
        /// that is missing. Unnamed entries, unknown names and entries whose hidden flag doesn't
        /// match the dictionary are skipped. Keybinds are only read when an Options element exists,
        /// since that block sits inside the same check.
        /// </summary>
        public void OptionsFromXml(XElement xmlDoc)
        {
            if (xmlDoc == null)
                return;
            string eleName = "Configuration";
            XElement root = xmlDoc.Element(eleName);
			if (root == null) {
                Dev.WriteLine(LogType.Warning, "Root node '{0}' not found in xml options file, configuration not read.", eleName);
				return;
			}
			
			// options
			if (root.Element("Options") != null)
            {
                foreach (XElement e in root.Element("Options").Elements())
				{
					string name = e.AttributeToString("name");
                    bool hidden = e.AttributeToBool("hidden", false);
                    if (!string.IsNullOrEmpty(name))
                    {
                        if (!hidden && gameOptions.ContainsKey(name))
                        {
                            // Enum options pass their type so Parse can turn the text into that
                            // enum.
                            Type enumtype = null;
                            if (gameOptions[name].Type.IsEnum)
                                enumtype = gameOptions[name].Type;
							KeyValuePair<string, object>? result = null;
							try
							{
								result = e.Parse(enumtype);
								KeyValuePair<string, object> kvp = result.Value;
								string ctrlKey = optionPrefix + name;
								// For visible options the parsed value goes only to the row's
								// control; the option's value is not assigned here.
								if (widgets.ContainsKey(ctrlKey) && widgets[ctrlKey].NamedChildren.ContainsKey(optionCtrlName))
								{
                                    var ctrl = widgets[ctrlKey].NamedChildren[optionCtrlName] as IValueWidget;
                                    if (ctrl != null)
                                    {
                                        ctrl.SetValue(kvp.Value);
                                    }
                                }
							}
							catch (Exception ex)
							{
								// result is still null when Parse itself threw, so the message
								// without a parsed value is used.
								if (result != null) 
									Dev.WriteLine(LogType.Error, "Exception of type '{0}' occurred while loading game option '{1}' of type '{2}' with value '{3}' where a value of type '{4}' was expected. Option ignored.",
										ex.GetType().ToString(), name, result.Value.Value.GetType().ToString(), result.Value.Value.ToString(), gameOptions[name].Type.ToString());
								else
									Dev.WriteLine(LogType.Error, "Exception of type '{0}' occurred while loading game option '{1}' with value '{2}' where a value of type '{3}' was expected. Option ignored.",
										ex.GetType().ToString(), name, e.Value.ToStringInvariant(), gameOptions[name].Type.ToString());
							}
                        }
                        else if (hidden && HiddenOptions.ContainsKey(name))
                        {
                            Type enumtype = null;
                            if (HiddenOptions[name].Type.IsEnum)
                                enumtype = HiddenOptions[name].Type;
                            KeyValuePair<string, object>? result = null;
							try
							{
								result = e.Parse(enumtype);
								KeyValuePair<string, object> kvp = result.Value;
								// Hidden options have no control, so the parsed value is assigned
								// to the option directly.
								HiddenOptions[name].Value = kvp.Value;
							} catch (Exception ex) {
                                if (result != null)
									Dev.WriteLine(LogType.Error, "Exception of type '{0}' occurred while loading game option '{1}' of type '{2}' with value '{3}' where a value of type '{4}' was expected. Option ignored.",
										ex.GetType().ToString(), name, result.Value.Value.GetType().ToString(), result.Value.Value.ToString(), HiddenOptions[name].Type.ToString());
								else
									Dev.WriteLine(LogType.Error, "Exception of type '{0}' occurred while loading game option '{1}' with value '{2}' where a value of type '{3}' was expected. Option ignored.",
										ex.GetType().ToString(), name, e.Value.ToStringInvariant(), HiddenOptions[name].Type.ToString());
							}
                        }
					}
				}

                if (root.Element("Keybinds") != null)
                {
                    foreach (XElement e in root.Element("Keybinds").Elements())
                    {
                        string name = e.AttributeToString("name");
                        try
                        {
                            // Enum.Parse throws for names not in inputType, and the catch below
                            // logs and skips that entry.
                            Enum enumval = Enum.Parse(inputType, name) as Enum;
                            if (enumval != null)
                            {
                                if (keybinds.ContainsKey(enumval.ToString()))
                                {
                                    Keybind kb = keybinds[name];
                                    List<ButtonOrKey> binds = new List<ButtonOrKey>();
                                    binds.FromXml(e);
                                    kb.SetBinds(binds);
                                    string k = keybindPrefix + name;
                                    if (widgets.ContainsKey(k))
                                    {
                                        int i = 0;
                                        foreach (ButtonOrKey bind in binds)
                                        {
                                            string iKey = i.ToString(CultureInfo.InvariantCulture);
                                            if (widgets[k].NamedChildren.ContainsKey(iKey))
                                            {
                                                KeybindControl ctrl = widgets[k].NamedChildren[iKey] as KeybindControl;
                                                if (ctrl != null)
                                                    ctrl.Bind(GetStringFromBind(bind));
                                            }
                                            ++i;
                                        }
                                        // Slots beyond the loaded list, up to the two the row has,
                                        // are blanked.
                                        for (; i < 2; i++)
                                        {
                                            KeybindControl ctrl = widgets[k].NamedChildren[i.ToString(CultureInfo.InvariantCulture)] as KeybindControl;
                                            if (ctrl != null)
                                                ctrl.Bind("");
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
						    Dev.WriteLine(LogType.Error, "Exception of type '{0}' occurred while loading keybind '{1}' of presumed type '{2}'. Keybind ignored.",
							    ex.GetType().ToString(), name, inputType.ToString());
						
                        }
                    }
                }
            }
        }
        
        public void SaveToFile(string file)
		{
			XmlFile.SaveToFile(file, OptionsToXml());
		}
        
        /// <summary>
        /// After loading, the revert baseline is rebuilt from the current values, so the loaded
        /// state counts as confirmed.
        /// </summary>
        public void LoadFromFile(string file)
		{
			OptionsFromXml(XmlFile.LoadFromFile(file));
            revertOptions.Clear();
            foreach (var o in gameOptions.Values)
            {
                if (o.ApplyOnly && o.ConfirmTimer)
                {
                    o.Changed = false;
                    revertOptions[o.Key] = o.Value;
                }
            }
        }
        
        /// <summary>
        /// Any load failure yields null instead of an exception.
        /// </summary>
        public static XElement GetXml(string file)
        {
            try
            {
                XElement ele = XmlFile.LoadFromFile(file);
                return ele;
            }
            catch {  }
            return null;
        }

        /// <summary>
        /// Reads one option element by name from Configuration/Options without a menu; a missing
        /// file, section or name ends in the catch or a null result, and false is returned.
        /// </summary>
        public static bool GetSettingFromXml(string file, string name, out XElement result)
        {
            try
            {
                XElement ele = XmlFile.LoadFromFile(file);
                XElement cfg = ele.Element("Configuration");
                XElement opts = cfg.Element("Options");
                result = opts.ElementByName(name);
            }
            catch {
                result = null;
            }
            return result != null;
        }


        /// <summary>
        /// A new snapshot list on each get, so later changes to the menu do not alter it.
        /// </summary>
        public ReadOnlyCollection<GameOption> Options
        {
            get
            {
                return new ReadOnlyCollection<GameOption>(gameOptions.Values.ToList());
            }
        }
		
		public bool AllowDuplicateBinds {
			get { return allowDuplicateBinds; }
			set { allowDuplicateBinds = value; }
		}
		
		/// <summary>
		/// True while a revert window waits for confirmation.
		/// </summary>
		public bool ConfirmingChanges { get { return revertWindow != null; } }

        /// <summary>
        /// Options that are saved, loaded and settable through SetOption but never shown as rows.
        /// </summary>
        public Dictionary<string, GameOption> HiddenOptions;
        /// <summary>
        /// The padding given to the constructor, 5 on every side by default.
        /// </summary>
        public Padding Padding
        {
            get
            {
                return padding;
            }
        }
    }

}
