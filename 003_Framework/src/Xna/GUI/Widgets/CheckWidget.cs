/*
 * Declares the handler signature that takes a widget and its new checked value.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.Input;

namespace Galsavel.Framework.Xna.GUI.Widgets
{
    public delegate void CheckedEventHandler(Widget source, bool newValue);
}
