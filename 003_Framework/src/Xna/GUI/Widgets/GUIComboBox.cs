using Galsavel.Framework.Collections;
using Microsoft.Xna.Framework;
using Galsavel.Framework.Xna.Input;
using System.Media;
using Microsoft.Xna.Framework.Graphics;

namespace Galsavel.Framework.Xna.GUI.Widgets
{
    /// <summary>
    /// The combo box value changed delegate.
    /// </summary>
    /// <param name="widget">The combobox that had the event.</param>
    /// <param name="oldValue">The old value.</param>
    /// <param name="newValue">The new value.</param>
    public delegate void ComboValueChangedHandler(ComboBox widget, string oldValue, string newValue);
    public delegate void ShowItemsHandler(ComboBox widget, ref bool cancel);
}
