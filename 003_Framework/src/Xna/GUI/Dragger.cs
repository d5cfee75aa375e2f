/*
 * Callback signatures for widget drag, drop and double-click events, and WidgetMoveStyle, whose
 * RECTANGLE name is only an alias sharing RECTANGLEX's value.
 */
using Microsoft.Xna.Framework.Graphics;
using Galsavel.Framework.Xna.Input;
using Microsoft.Xna.Framework;

namespace Galsavel.Framework.Xna.GUI
{
    public delegate void BeginDragEventHandler(Widget source);
    public delegate void DoubleClickEventHandler(Widget source);
    public delegate void DropEventHandler(Widget source);
    public delegate void DragEventHandler(Widget source, int x, int y, int alphaX, int alphaY);
    public enum WidgetMoveStyle
    {
        RECTANGLEX,
        RECTANGLEY,
        LINEAR,
        RECTANGLE=RECTANGLEX
    }
}
