/*
 * Click callback receiving the ItemLabel and the mouse button used.
 */
using Galsavel.Framework.Xna.Input;

namespace MidBoss.GUI
{
    public delegate void ItemLabelClickDelegate(ItemLabel label, MouseButton button);
}
