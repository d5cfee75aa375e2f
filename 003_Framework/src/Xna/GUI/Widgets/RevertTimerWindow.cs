using System;
using Microsoft.Xna.Framework;
using Galsavel.Framework.Xna.GUI.Widgets;

namespace Galsavel.Framework.Xna.GUI.Widgets
{
    /// <summary>
    /// Window that displays a message for the user to confirm that they want to change settings.
    /// </summary>
    class RevertTimerWindow : FrameWidget
    {
        /// <summary>
        /// The text displayed to the user.
        /// </summary>
        const string text = "You have changed graphical settings, click OK to keep these options or they will be reverted after {0} seconds.";

        /// <summary>
        /// The parent OptionsMenu of this timer.
        /// </summary>
        private OptionsMenu parent;

        /// <summary>
        /// The time remaining for this timer.
        /// </summary>
        private TimeSpan timeRemaining = TimeSpan.FromSeconds(10);

        /// <summary>
        /// The label displaying the text of this timer.
        /// </summary>
        private Label label;

        /// <summary>
        /// Whether this timer is displaying for changes that only need to be applied or not.
        /// </summary>
        private bool applyOnly;

        /// <summary>
        /// Creates a new revert timer.
        /// </summary>
        /// <param name="parent">The parent OptionsMenu of the new timer.</param>
        /// <param name="applyOnly">Whether to only apply changes (<code>true</code>), or apply changes and restart (<code>false</code>)</param>
        public RevertTimerWindow(OptionsMenu parent, bool applyOnly) : base(Color.Black, 0, 0, parent.Width*2/3, parent.Height/2, 0.9f)
        {
            this.parent = parent;
            this.Font = parent.Font;
            this.FontSize = this.Font.DefaultSize;
            this.applyOnly = applyOnly;
            this.Modal = true;
            SetPadding(new Padding(10));

            label = new Label(String.Format(text, (int)Math.Ceiling(timeRemaining.TotalSeconds)), Font, 0, 0, clientArea.Width, parent.Height, false);
            label.WordWrap = true;
            label.TextPadding = Padding.Zero;
            label.SetHeight(label.TextSize.Y);
            label.EnforceClipping = false;
            label.AutoSize = false;
            ButtonWidget btn = new ButtonWidget("OK", Font, 0, label.Bottom + 8, (int)Math.Round(Font.CalcWidth("OK", Font.DefaultSize, false, false) * 2.5), (int)Math.Round(Font.GetLineSize(false, false) * 1.5));
            btn.SetPosition((label.Width - btn.Width) / 2, label.Bottom + 8);
            btn.OnClick += btn_OnClick;
            
            SetHeight(btn.Bottom + (this.windowArea.Height - this.clientArea.Height));
            SetPosition((parent.Width - Width) / 2, (parent.Height - Height) / 2);
            AddChild(label);
            AddChild(btn);
        }

        /// <summary>
        /// Confirms the changes made in the parent OptionsMenu.
        /// </summary>
        private void btn_OnClick(Widget source)
        {
            parent.ConfirmChanges(applyOnly);
        }

        /// <see cref="Widget.Update(TimeSpan)" />
        protected override TimeSpan? Update(TimeSpan currentTime)
        {
            if (Visible && parent.Visible)
            {
                timeRemaining -= currentTime - lastTime;
                label.Text = String.Format(text, (int)Math.Ceiling(timeRemaining.TotalSeconds));
            }
            if (timeRemaining.TotalSeconds <= 0)
            {
                parent.RevertChanges();
            }
            return base.Update(currentTime);
        }
    }
}
