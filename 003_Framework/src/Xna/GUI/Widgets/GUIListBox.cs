using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Galsavel.Framework.Collections;
using Galsavel.Framework.Xna.Input;

namespace Galsavel.Framework.Xna.GUI.Widgets
{
    /// <summary>
    /// The generic delegate type for a <see cref="ListBox"/>'s value changed event.
    /// </summary>
    /// <typeparam name="T">The type of the value changed.</typeparam>
    /// <param name="source">The widget throwing the event.</param>
    /// <param name="newValue">The new value.</param>
    public delegate void ListValueChangedEventHandler<T>(Widget source, T newValue);

    /// <summary>
    /// Up and Down suit a vertical scroll bar, Left and Right a horizontal one.
    /// </summary>
    public enum ScrollButtonFacing
    {
        Up,
        Down,
        Left,
        Right
    }
}
