using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Galsavel.Framework.Collections;
using Galsavel.Framework.Xna.Input;

namespace Galsavel.Framework.Xna.GUI
{
    /// <summary>
    /// Specifies the vertical alignment for a Widget relative to its parent.
    /// </summary>
    public enum VerticalAlign
    {
        Top,
        Center,
        Bottom,
        Middle = Center
    }

    /// <summary>
    /// Specifies the horizontal alignment for a Widget relative to its parent.
    /// </summary>
    public enum HorizontalAlign
    {
        Left,
        Center,
        Right
    }

    public delegate void UnloadEventHandler(Widget source);
    public delegate void SubmitEventHandler(Widget source, object submitEventInfo);
    public delegate void ShowEventHandler(Widget source, ref bool cancel);
    public delegate void HideEventHandler(Widget source, ref bool cancel);
    public delegate void ResizeEventHandler(Widget source, Point size, Point lastSize);
    public delegate void FocusEventHandler(Widget source);
    public delegate void LostFocusEventHandler(Widget source);
    public delegate void CloseEventHandler(Widget source, ref bool cancel);
    public delegate void PreRenderHandler(Widget source, SpriteBatch batch);
    public delegate void MouseOverEventHandler(Widget source, int x, int y);
    public delegate void MouseOutEventHandler(Widget source, int x, int y);
    public delegate void MouseMoveEventHandler(Widget source, int x, int y, int alphaX, int alphaY, bool leftButton, bool middleButton, bool rightButton);
    public delegate void MouseDownEventHandler(Widget source, int x, int y, MouseButton button);
    public delegate void MouseUpEventHandler(Widget source, int x, int y, MouseButton button);
    public delegate void ClickEventHandler(Widget source);
    public delegate void MouseScrollEventHandler(Widget source, int x, int y, double scroll);
    public delegate void ShowToolTipHandler(Widget source, ToolTip toolTip);
    public delegate void LockEventHandler(Widget source, bool locked);
    public delegate bool KeyPress(Widget source, char c, ref bool cancel);
    public delegate object GetClipboardDataDelegate();
    public delegate void SetClipboardDataDelegate(string text);

    /// <summary>
    /// Flags used for styling the body of a widgets <see cref="ToolTip"/>.
    /// </summary>
    [Flags]
    public enum ToolTipStyle
    {
        /// <summary>
        /// No styling.
        /// </summary>
        None = 0,
        /// <summary>
        /// Bold title
        /// </summary>
        TitleBold = 1,
        /// <summary>
        /// Italic title
        /// </summary>
        TitleItalic = 2,
        /// <summary>
        /// Bold body
        /// </summary>
        TextBold = 4,
        /// <summary>
        /// Italic body
        /// </summary>
        TextItalic = 8,
    }
}
