/*
 * Builds a window of cheat buttons that stays centred on the point given to the constructor.
 */
using MidBoss.Combat;
using MidBoss.Entities;
using MidBoss.Environments;
using Microsoft.Xna.Framework;
using Galsavel.Framework.Xna.GUI;
using System.Collections.Generic;
using Galsavel.Framework.Xna.GUI.Widgets;
namespace MidBoss.GUI
{
    public class CheatMenu : MidBossWindow
    {
        private Point initialPos;
        private Dictionary<string, CheatDelegate> callbacks;
        public CheatMenu(int x, int y)
            : base(Color.Black, x, y, 1, 1, 0.66f) 
        {
            this.initialPos = new Point(x, y);
            this.callbacks = new Dictionary<string, CheatDelegate>();
        }

        /// <summary>
        /// Each button goes 5 below the last child. The height is 5 plus each child's height and 5,
        /// and the window is then moved so its centre stays at initialPos. Example: two 25-high
        /// buttons give 65, with the top placed 32 above y. A repeated name overwrites the stored
        /// callback.
        /// </summary>
        public void AddCheat(string name, CheatDelegate callback)
        {
            var lastY = 5;

            if (this.Children.Count > 0)
            {
                lastY = this.Children[this.Children.Count - 1].Bottom + 5;
            }

            var cheat = new ButtonWidget(name, name, Font, 5, lastY, 200, 25);

            this.SetWidth(210);

            AddChild(cheat);

            var totalHeight = 5;

            foreach (Widget widget in Children)
            {
                totalHeight += widget.Height + 5;
            }

            this.SetHeight(totalHeight);
            this.SetPosition(this.initialPos.X - (this.Width / 2), 
                             this.initialPos.Y - (this.Height / 2));

            this.callbacks[name] = callback;
            cheat.OnClick += (widget) =>
            {
                callbacks[widget.Name]();
            };
        }
    }
}
