using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Galsavel.Framework.Collections;
using Galsavel.Framework.Xna.Input;

namespace Galsavel.Framework.Xna.GUI.Widgets
{
    /// <summary>
    /// Generic delegate for the value changed event.
    /// </summary>
    /// <param name="source">The widget throwing the event.</param>
    /// <param name="newValue">The new value.</param>
    public delegate void ValueChangedEventHandler(Widget source, double newValue);

    /// <summary>
    /// Provides a interface for a widget to allow setting a value from a generic source.
    /// </summary>
    public interface IValueWidget
    {
        /// <summary>
        /// Sets the value of this widget based on the object passed.
        /// </summary>
        /// <param name="val">The object this takes the value from.</param>
        /// <remarks>Specific widgets may handle this differently.</remarks>
        void SetValue(object val);
    }
}
