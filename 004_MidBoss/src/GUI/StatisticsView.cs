/*
 * Shows player statistics in a tabbed window: a "This game" tab while a game is running, then
 * Totals and Best game. Each tab is paired by index with a frame that lists its statistics. The
 * constructor lays the tabs out in a row, but the frames are filled only when the window is shown,
 * after which the view is clamped. Tab clicks change which frame is visible and set currentTab,
 * and the scroll buttons and Scroll move only that frame's view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galsavel.Framework.Xna.GUI;
using Microsoft.Xna.Framework;
using Galsavel.Framework.Xna.GUI.Widgets;
using Galsavel.Framework;
using MidBoss.PC;
using Galsavel.Framework.Easing;
using Galsavel.Framework.Xna;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Galsavel.Framework.Time;
using Galsavel.Framework.Xna.Fonts;

namespace MidBoss.GUI
{
    public class StatisticsView : MidBossWindow
    {
        /// <summary>
        /// tabs and containers are parallel lists: entry i of one belongs to entry i of the other,
        /// and SelectCategory relies on that.
        /// </summary>
        List<TabControl> tabs;
        List<FrameWidget> containers;

        ScrollButton scrollUp;
        ScrollButton scrollDown;

        Padding padding;
        int currentTab;

        /// <summary>
        /// Creates the statistics window: totals and best game, and this game's statistics first when in game.
        /// </summary>
        /// <param name="inGame">Whether a game is being played (adds a tab for its statistics).</param>
        /// <param name="content">Content to load the scroll buttons from.</param>
        /// <param name="font">The font.</param>
        public StatisticsView(bool inGame, ContentManagerEx content, Font font)
            : base(Color.Black, 0, 0, 500, 400, 0.85f)
        {
            this.Font = font;
            this.FontSize = font.DefaultSize;
            this.padding = new Padding(8);
            this.tabs = new List<TabControl>();
            this.containers = new List<FrameWidget>();

            if (inGame)
            {
                AddCategory("This game");
            }
            AddCategory("Totals");
            AddCategory("Best game");

            // Splits the width that remains after outer horizontal padding and one padding.Left
            // gap between each pair of neighbouring tabs evenly; three tabs leave two gaps and two
            // tabs leave one, and integer division drops any remainder.
            int tabWidth = (Width - padding.X - (tabs.Count - 1) * padding.Left) / tabs.Count;
            for (int i = 0; i < tabs.Count; i++)
            {
                tabs[i].SetSize(tabWidth, tabs[i].Height);
                tabs[i].SetPosition(padding.Left + i * (tabWidth + padding.Left), padding.Top);
                tabs[i].OnClick += tab_OnClick;
                AddChild(tabs[i]);
                AddChild(containers[i]);
            }

            SourceTexture arrow = content.LoadTexture("widgets/scrollbutton");
            // The scroll arrows sit inside the right edge of the first frame; every frame is
            // created with the same bounds, so the buttons serve each tab.
            var first = containers[0];
            scrollUp = new ScrollButton(arrow, first.Right - arrow.Width - 2, first.Y + 2, ScrollButtonFacing.Up);
            scrollDown = new ScrollButton(arrow, scrollUp.X, first.Bottom - arrow.Height - 2, ScrollButtonFacing.Down);
            scrollUp.OnClick += scrollUp_OnClick;
            scrollDown.OnClick += scrollDown_OnClick;
            AddChild(scrollUp);
            AddChild(scrollDown);

            SelectCategory(0);
        }

        protected override void Shown(ref bool cancel)
        {
            base.Shown(ref cancel);
            // Statistics are rebuilt each time the window is shown, and FixScroll then clamps the
            // view to the new content.
            if (cancel != true)
            {
                AddStats();
                FixScroll();
            }
        }

        void AddStats()
        {
            for (int i = 0; i < containers.Count; i++)
            {
                var container = containers[i];
                // Chooses the source by frame index and frame count: with three frames, 0, 1 and 2
                // get Player.Stats, TotalsStats and BestInGameStats; with two frames, 0 gets
                // TotalsStats and 1 gets BestInGameStats.
                var stats = i == 1 ? (containers.Count == 3 ? Engine.TotalsStats : Engine.BestInGameStats) :
                    (i == 2 ? Engine.BestInGameStats : (containers.Count == 3 ? Engine.Player.Stats : Engine.TotalsStats));
                AddStatsTo(stats, container, this.Font);
            }
        }

        /// <summary>
        /// Replaces the container's children with one row per statistic, stacked from the top: a
        /// right-aligned key and value row when the statistic has a count, otherwise a plain label.
        /// </summary>
        public static void AddStatsTo(Statistics stats, Widget container, Font font)
        {
            ClearChildren(container);

            int y = 0;

            foreach (var s in stats.GetStats())
            {
                if (s.HasCount)
                {
                    container.AddChild(new KeyValueWidget<string>(font, s.Description, container.ClientWidth, s.Count.ToStringInvariant(true), 0, y, new Padding(3), 0, HorizontalAlign.Right));
                }
                else
                {
                    container.AddChild(new Label(s.Description, font, font.DefaultSize, 0, y, 0, 0, new Padding(3), false, true, false, true));
                }

                // The next row starts at the bottom of the row just added.
                y = container.Children[container.Children.Count - 1].Bottom;
            }
        }

        void tab_OnClick(Widget source)
        {
            int index = this.tabs.IndexOf((TabControl)source);
            SelectCategory(index);
        }

        /// <summary>
        /// Hides every frame and deselects every tab before showing the chosen pair, so exactly one
        /// frame is visible; index must fall inside the tab list.
        /// </summary>
        public void SelectCategory(int index)
        {
            for (int i = 0; i < this.tabs.Count; i++)
            {
                tabs[i].Selected = false;
                containers[i].Hide();
            }

            tabs[index].Selected = true;
            containers[index].Show();

            this.currentTab = index;
        }

        void AddCategory(string name)
        {
            int height = this.Font.GetLineSize() * 2;

            this.tabs.Add(new TabControl(new Rectangle(0, padding.Top, 500, height), name, this.Font, FontSize, 0.66f));
            // Each frame spans the window width less padding and fills the space from below its
            // tab down to the bottom padding.
            this.containers.Add(new FrameWidget(Color.Black, padding.Left, tabs[tabs.Count - 1].Bottom, Width - padding.X, Height - tabs[tabs.Count - 1].Bottom - padding.Bottom, 0.66f));
            this.containers[this.containers.Count - 1].SetPadding(new Padding(10, 5, 20, 5));

        }

        void scrollUp_OnClick(Widget source)
        {
            double? units = 1d;
            this.Scroll(ref units);
        }

        void scrollDown_OnClick(Widget source)
        {
            double? units = -1d;
            this.Scroll(ref units);
        }

        public void FixScroll()
        {
            // Zero units moves nothing, but the call still runs the clamping in Scroll.
            double? units = 0;
            this.Scroll(ref units);
        }

        static void ClearChildren(Widget widget)
        {
            // Removes children from the end backwards, so each removal leaves the indices still to
            // visit unchanged.
            for (int i = widget.Children.Count - 1; i >= 0; i--)
            {
                widget.RemoveChild(widget.Children[i]);
            }
        }

        public override void Scroll(ref double? units)
        {
            var container = containers[currentTab];
            var view = container.View;
            // One unit moves 3.4 lines, rounded, and positive units scroll up by lowering view.Y;
            // for example a line size of 20 gives 68 pixels per click.
            view.Y -= Calc.Round(units.Value * this.Font.GetLineSize(this.Font.DefaultSize) * 3.4f);

            var max = container.Children.Count > 0 ? container.Children[container.Children.Count - 1].Bottom : 0;

            if (view.Y < 0)
            {
                view.Y = 0;
            }

            // The lower end of the range is the last child's bottom minus the visible height,
            // never below 0, so content shorter than the frame stays at 0.
            if (view.Y > Math.Max(max - container.ClientHeight, 0))
            {
                view.Y = Math.Max(max - container.ClientHeight, 0);
            }

            container.SetView(view);
        }
    }
}
