/*
 * An item slot for the off hand that draws a two-handed item at half opacity and any other item at
 * full opacity; every constructor chains to the name-and-location one.
 */
using Galsavel.Framework.Xna.GUI;
using Galsavel.Framework.Xna.GUI.Widgets;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MidBoss.Entities;
using MidBoss.Graphics;
using MidBoss.Items;
using MidBoss.GUI;
using Galsavel.Framework.Xna.Input;

namespace MidBoss.GUI
{
    public class OffhandSlot : ItemSlot
    {
        public OffhandSlot(int x, int y) : this(new Point(x, y))
        {
        }
        
        public OffhandSlot(Point location) : this(null, location)
        {
        }
        
        public OffhandSlot(string name, int x, int y) : this(name, new Point(x, y))
        {
        }
        
        public OffhandSlot(string name, Point location) : base(name, location)
        {
        }

        protected override void Render(SpriteBatch batch, int x, int y)
        {
            // Opacity is set just before base.Render draws the slot, and an empty slot keeps
            // whatever itemOpacity was last set.
            if (Item != null)
            {
                if (Item.EquipmentSlot == EquipmentSlot.TwoHanded)
                    itemOpacity = .5f;
                else
                    itemOpacity = 1f;
            }
            
            base.Render(batch, x, y);
        }
    }
}
