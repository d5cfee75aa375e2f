/*
 * Builds a row of five icon buttons with tooltips, each placed 2 pixels to the right of the one
 * before it. The widget starts at 1x1 and is resized to fit the row once all the buttons exist.
 * Every Update reapplies each button's input binding from Options, so the shown keys keep up with
 * the player's current settings.
 */
using System;
using Galsavel.Framework.Xna.GUI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Galsavel.Framework.Xna.Fonts;

namespace MidBoss.GUI
{
    public class MenuButtons : Widget
    {
        public OnscreenButton StatsButton;
        public OnscreenButton FormsButton;
        public OnscreenButton ItemsButton;
        public OnscreenButton ItemLabelsButton;
        public OnscreenButton RestButton;

        public MenuButtons(Font font, Font bindFont)
            : base(new Rectangle(0, 0, 1, 1))
        {
            StatsButton = new OnscreenButton(font, bindFont, 0, Resources.GetTexture("menubutton_stats"));
            StatsButton.ToolTip.Text = "View attributes";
            StatsButton.ToolTipEnabled = true;
            StatsButton.ToolTip.Opacity = Engine.ToolTipOpacity;
            StatsButton.ToolTip.Color = Engine.Colors.ToolTipBackground;

            FormsButton = new OnscreenButton(font, bindFont, 0, Resources.GetTexture("menubutton_forms"), StatsButton.Right + 2, 0);
            FormsButton.ToolTip.Text = "View forms";
            FormsButton.ToolTipEnabled = true;
            FormsButton.ToolTip.Opacity = Engine.ToolTipOpacity;
            FormsButton.ToolTip.Color = Engine.Colors.ToolTipBackground;

            ItemsButton = new OnscreenButton(font, bindFont, 0, Resources.GetTexture("menubutton_items"), FormsButton.Right + 2, 0);
            ItemsButton.ToolTip.Text = "View equipment";
            ItemsButton.ToolTipEnabled = true;
            ItemsButton.ToolTip.Opacity = Engine.ToolTipOpacity;
            ItemsButton.ToolTip.Color = Engine.Colors.ToolTipBackground;

            RestButton = new OnscreenButton(font, bindFont, 0, Resources.GetTexture("menubutton_rest"), ItemsButton.Right + 2, 0);
            RestButton.ToolTip.Text = "Rest (regain stamina/mana)";
            RestButton.ToolTipEnabled = true;
            RestButton.ToolTip.Opacity = Engine.ToolTipOpacity;
            RestButton.ToolTip.Color = Engine.Colors.ToolTipBackground;

            // The item labels button is placed after rest, so it sits at the far right even though
            // it is added as a child before rest.
            ItemLabelsButton = new OnscreenButton(font, bindFont, 0, Resources.GetTexture("menubutton_itemlabels"), RestButton.Right + 2, 0);
            ItemLabelsButton.ToolTip.Text = "Toggle item labels";
            ItemLabelsButton.ToolTip.Text += System.Environment.NewLine + "This makes it easier to see loot on the ground";
            ItemLabelsButton.ToolTipEnabled = true;
            ItemLabelsButton.ToolTip.Opacity = Engine.ToolTipOpacity;
            ItemLabelsButton.ToolTip.Color = Engine.Colors.ToolTipBackground;

            AddChild(StatsButton);
            AddChild(FormsButton);
            AddChild(ItemsButton);
            AddChild(ItemLabelsButton);
            AddChild(RestButton);

            // The width comes from the rightmost button's right edge. The height comes from the
            // rest button's bottom edge, since every button sits at the same top of 0.
            SetSize(ItemLabelsButton.Right, RestButton.Bottom);
        }

        protected override TimeSpan? Update(TimeSpan currentTime)
        {
            // Bindings are read again every frame instead of once, so a rebind in the options
            // takes effect without rebuilding the buttons.
            Options.SetOnscreenButtonBinding(StatsButton, InputTypes.StatusWindow);
            Options.SetOnscreenButtonBinding(FormsButton, InputTypes.FormsWindow);
            Options.SetOnscreenButtonBinding(ItemsButton, InputTypes.EquipWindow);
            Options.SetOnscreenButtonBinding(ItemLabelsButton, InputTypes.ItemLabelsToggle);
            Options.SetOnscreenButtonBinding(RestButton, InputTypes.Rest);

            return base.Update(currentTime);
        }
    }
}
