using System;
using System.Collections.Generic;
using System.Linq;
using Galsavel.Framework.Xna.GUI;
using MidBoss.Entities.StatusEffects;
using MidBoss.PC;

namespace MidBoss.GUI
{
    /// <summary>
    /// The HUD row of status effect icons on the player's mobile, centered on a point with its bottom on it.
    /// </summary>
    public class BuffsWidget : Widget
    {
        private const int padding = 2;

        private Player target;
        private Dictionary<StatusEffect, StatusEffectWidget> widgets;
        private int originalX;
        private int originalY;

        public BuffsWidget(Player target, int x, int y)
            : base(x, y, 0, 0)
        {
            this.target = target;
            EnforceClipping = false;
            originalX = x;
            originalY = y;
            widgets = new Dictionary<StatusEffect, StatusEffectWidget>();
            UpdateAndRearrange();
        }

        /// <summary>
        /// Sets the point the row is centered on, with its bottom on it.
        /// </summary>
        public void SetOriginalPosition(int x, int y)
        {
            originalX = x;
            originalY = y;
            UpdateAndRearrange();
        }

        /// <summary>
        /// Removes every icon; the icons of the mobile's current effects come back on the next update.
        /// </summary>
        public void Clear()
        {
            foreach (var widget in widgets.Values)
            {
                RemoveChild(widget);
            }

            widgets.Clear();
            UpdateAndRearrange();
        }

        protected void UpdateAndRearrange()
        {
            var buffs = target != null && target.Mobile != null
                ? target.Mobile.Buffs.Where(b => !b.Hidden).ToList()
                : new List<StatusEffect>();

            foreach (var gone in widgets.Keys.Where(b => !buffs.Contains(b)).ToList())
            {
                RemoveChild(widgets[gone]);
                widgets.Remove(gone);
            }

            int offset = 0;
            int height = 0;

            foreach (var buff in buffs)
            {
                StatusEffectWidget widget;

                if (!widgets.TryGetValue(buff, out widget))
                {
                    widget = new StatusEffectWidget(buff, 0, 0);
                    widgets[buff] = widget;
                    AddChild(widget);
                }

                widget.SetPosition(offset, 0);
                offset += widget.Width + padding;
                height = Math.Max(height, widget.Height);
            }

            int width = Math.Max(0, offset - padding);
            SetSize(width, height);
            SetPosition(originalX - width / 2, originalY - height);
        }

        protected override TimeSpan? Update(TimeSpan currentTime)
        {
            UpdateAndRearrange();
            return base.Update(currentTime);
        }
    }
}
