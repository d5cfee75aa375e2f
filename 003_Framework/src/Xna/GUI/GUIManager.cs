using System;
using System.Collections.Generic;
using Galsavel.Framework.Xna.Fonts;
using Galsavel.Framework.Xna.Input;
using Galsavel.Framework.Xna.GUI.Widgets;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using System.Xml.Linq;
using Galsavel.Framework.Xml;
using Galsavel.Framework.IO;
using Galsavel.Framework;

#if XNA4

namespace Galsavel.Framework.Xna.GUI
#else
namespace Galsavel.Framework.Xna.GUI
#endif
{
	public class GUIManager : IDisposable
	{
		private List<Widget> children;
		private Dictionary<string, Widget> namedChildren;
		private SpriteBatch spriteBatch;

		private TimeSpan lastTime;
		private Galsavel.Framework.Xna.Fonts.Font defaultFont;
		private Widget focus;
		private MouseState mouseState, lastMouseState;
		private Point cursorSize = new Point(12, 20);
		private GameManager game;
		private Widget dragWidget = null;
		private ITextInput textInput;
		private GetClipboardDataDelegate getClipboardData = null;
		private SetClipboardDataDelegate setClipboardData = null;

		private int maxToolTipWidth = 0;

		private Viewport viewport;

		private bool hasMouseFocus = false;
		private bool modal = false;

		private ToolTipWidget curToolTip = null;

		private List<Widget> childrenCopy = null;

		public GUIManager(GameManager manager, Font defaultFont)
		{
			this.game = manager;
			this.defaultFont = defaultFont;
			this.children = new List<Widget>();
			this.namedChildren = new Dictionary<string, Widget>();
			this.spriteBatch = new SpriteBatch(manager.GraphicsDevice);
			this.dragWidget = null;

			this.childrenCopy = new List<Widget>();
		}

		public bool Update(TimeSpan currentTime, MouseState? mouse = null)
		{
			childrenCopy.Clear();
			childrenCopy.AddRange(children);
			this.modal = false;
			hasMouseFocus = false;
			Widget mouseFocus = null;
			if (!mouse.HasValue)
			{
				this.mouseState = Microsoft.Xna.Framework.Input.Mouse.GetState().Flip();
				//adjust mouse position by cropping
				this.mouseState = mouseState.SetPosition(mouseState.X - viewport.X, mouseState.Y - viewport.Y);
			}
			else
				this.mouseState = mouse.Value;

			bool unhandled = true, containsMouse = true, isOnTop = true;
			if (dragWidget != null)
				unhandled = false;
			for (int i = childrenCopy.Count - 1; i >= 0; i--)
				if (i < childrenCopy.Count)
					if (childrenCopy[i] != null)
					{
						Widget result = childrenCopy[i].UpdateAll(currentTime, 0, 0, viewport.Bounds, ref unhandled, ref containsMouse, ref isOnTop);
						if (result != null && mouseFocus == null)
							mouseFocus = result;
					}
			lastTime = currentTime;

			if (unhandled)
			{
				if (mouseState.LeftButton == ButtonState.Pressed && lastMouseState.LeftButton == ButtonState.Released ||
					mouseState.RightButton == ButtonState.Pressed && lastMouseState.RightButton == ButtonState.Released ||
					mouseState.MiddleButton == ButtonState.Pressed && lastMouseState.MiddleButton == ButtonState.Released)
				{
					SetFocus(null);
				}
			}

			if (curToolTip != null)
			{
				var parent = curToolTip.Parent;
				if (parent == null || !parent.IsVisible())
					Remove(curToolTip);
			}

			this.lastMouseState = mouseState;

			hasMouseFocus = !unhandled || !containsMouse || !isOnTop;
			return DelegateInput();
		}

		public void Render()
		{
			Rectangle prevBounds = viewport.Bounds;
			int x = viewport.X, y = viewport.Y;
			for (int i = 0; i < childrenCopy.Count; i++)
			{
				var before = GraphicsDevice.Viewport.Bounds;
				if ( before != prevBounds)
					GraphicsDevice.SetViewport(viewport);
				childrenCopy[i].RenderAll(spriteBatch, x, y, prevBounds);
			}
			GraphicsDevice.SetViewport(viewport);
		}

		public bool Add(Widget widget, Widget before = null)
		{
			if (!children.Contains(widget))
			{
				if (String.IsNullOrEmpty(widget.Name) || !namedChildren.ContainsKey(widget.Name))
				{
					if (widget.GuiManager == null)
						widget.SetGuiManager(this);
					else if (widget.GuiManager != this)
						throw new InvalidGuiManagerException(widget, this);
					bool added = false;
					for (int i = 0; i < children.Count; i++)
					{
						if (before != null && children[i] == before) //Widget is before another widget (eg. dropdowns being inserted before choices)
						{
							children.Insert(i, widget);
							added = true;
							break;
						}
						else
						{
							if (!widget.AlwaysOnTop && children[i].AlwaysOnTop) //Widget is lower than another widget (eg. highlights when adding windows)
							{
								children.Insert(i, widget);
								added = true;
								break;
							}
						}
					}
					if (!added)
						children.Add(widget);
					if (!String.IsNullOrEmpty(widget.Name))
						namedChildren.Add(widget.Name, widget);

					if (widget.Font == null)
						widget.Font = DefaultFont;

					widget.OnUnload += new UnloadEventHandler(WidgetUnloaded);

					if (!(widget is ToolTipWidget))
						SetFocus(widget);

					ToolTipWidget toolTip = widget as ToolTipWidget;
					if (toolTip != null)
					{
						if (curToolTip != null && toolTip != curToolTip)
							Remove(curToolTip);
						curToolTip = toolTip;
					}
					return true;
				}
			}
			string message = string.Format("Tried to add duplicate widget '{0}' to GUI.", widget.ToString(), this.ToString());
			Widget parent = widget.Parent;
			if (parent != null)
				message += string.Format(" Parent was '{0}'.", parent.ToString());
			Dev.WriteLine(LogType.Warning, message);
			return false;
		}

		public bool Remove(Widget widget, bool dispose = true)
		{
			if (children.Contains(widget))
			{
				if (String.IsNullOrEmpty(widget.Name) || namedChildren.ContainsKey(widget.Name))
				{
					if (dragWidget != null && dragWidget == widget)
						widget.EndDrag();
					children.Remove(widget);
					if (!String.IsNullOrEmpty(widget.Name))
						namedChildren.Remove(widget.Name);

					if (dispose)
						TryDispose(widget);

					if (widget == curToolTip)
						curToolTip = null;
					return true;
				}
			}
			string message = string.Format("Tried to remove non-existing widget '{0}' from GUI.", widget.ToString(), this.ToString());
			Widget parent = widget.Parent;
			if (parent != null)
				message += string.Format(" Parent was '{0}'.", parent.ToString());
			Dev.WriteLine(LogType.Warning, message);
			return false;
		}

		private void TryDispose(Widget widget)
		{
			foreach (var child in widget.Children)
				TryDispose(child);

			IDisposable disposable = widget as IDisposable;
			if (disposable != null)
				disposable.Dispose();
		}

		public void Clear(bool unload = false)
		{
			for (int i = children.Count - 1; i >= 0; i--)
				if (unload)
					children[i].Unload();
				else
					Remove(children[i]);
			children.Clear();
			namedChildren.Clear();
			this.focus = null;
		}

		/// <summary>
		/// Called when widget unloads itself.
		/// </summary>
		private void WidgetUnloaded(Widget widget)
		{
			Remove(widget);
		}

		public void SetFocus(Widget widget)
		{
			Widget last = focus;
			this.focus = widget;

			if (last != null && last != focus)
				last.LostFocus();

			if (dragWidget != null && last != focus)
				dragWidget.EndDrag();
		}

		public void StartDrag(Widget widget)
		{
			this.dragWidget = widget;
		}

		public void EndDrag()
		{
			this.dragWidget = null;
		}

		private bool DelegateInput()
		{
			if (textInput == null)
				return false;
			string buffer = textInput.Buffer;
			textInput.ClearBuffer();
			if (focus == null)
				return false;
			return focus.ReceiveInput(buffer);
		}

		public String GetClipboardData()
		{
			if (getClipboardData != null)
				return getClipboardData() as String;
			return null;
		}

		public void SetClipboardData(String text)
		{
			if (setClipboardData != null)
				setClipboardData(text);
		}

		public void Dispose()
		{
			Clear();
			ITextInput textInput = this.TextInput;
			if (textInput != null)
				textInput.Dispose();
		}

		public void Resize(Viewport viewport)
		{
			this.viewport = viewport;
		}

		public Widget GetTopmostModal()
		{
			for (int i = children.Count - 1; i >= 0; i--)
			{
				var widget = children[i];
				if (widget.Modal)
					return widget;
			}
			return null;
		}

		public XElement ToXml()
		{
			XElement xml = new XElement("GUI");
			foreach (var pair in this.namedChildren)
			{
				Widget widget = pair.Value;
				if (widget.Serializable)
					xml.Add(widget.ToXml());
			}
			return xml;
		}

		public void FromXml(XElement xmlDoc)
		{
			if (xmlDoc == null)
				return;
			if (xmlDoc.Element("GUI") == null)
				return;
			foreach (XElement widgetEl in xmlDoc.Element("GUI").Elements("Widget"))
			{
				string name = widgetEl.AttributeToString("name");
				if (!String.IsNullOrEmpty(name))
					if (namedChildren.ContainsKey(name))
						namedChildren[name].FromXml(widgetEl);
			}
		}

		#region Attributes

		public Dictionary<string, Widget> Child
		{
			get { return namedChildren; }
		}

		public int ScreenWidth
		{
			get
			{
				return this.viewport.Width;
			}
		}

		public int ScreenHeight
		{
			get
			{
				return this.viewport.Height;
			}
		}

		public Point ScreenSize
		{
			get
			{
				Viewport viewport = this.viewport;
				return new Point(viewport.Width, viewport.Height);
			}
		}

		public GameManager Game
		{
			get { return this.game; }
		}

		public GraphicsDevice GraphicsDevice
		{
			get { return this.game.GraphicsDevice; }
		}

		public MouseState Mouse
		{
			get { return mouseState; }
		}

		public Point MouseAlpha
		{
			get
			{
				return new Point(mouseState.X - lastMouseState.X, mouseState.Y - lastMouseState.Y);
			}
		}

		public Point CursorSize
		{
			get { return this.cursorSize; }
			set { this.cursorSize = value; }
		}

		public TimeSpan DoubleClickTime
		{
			get
			{
				return this.Game.DoubleClickTime;
			}
		}

		public Font DefaultFont
		{
			get { return this.defaultFont; }
		}

		public Widget DragWidget
		{
			get { return dragWidget; }
		}

		public Widget FocussedWidget
		{
			get { return this.focus; }
		}

		public ITextInput TextInput
		{
			get { return textInput; }
			set { this.textInput = value; }
		}

		public GetClipboardDataDelegate GetClipboardDataDelegate
		{
			get { return this.getClipboardData; }
			set { this.getClipboardData = value; }
		}

		public SetClipboardDataDelegate SetClipboardDataDelegate
		{
			get { return this.setClipboardData; }
			set { this.setClipboardData = value; }
		}

		public Viewport Viewport
		{
			get
			{
				return viewport;
			}
		}

		public int MaxToolTipWidth
		{
			get { return maxToolTipWidth; }
			set { maxToolTipWidth = value; }
		}

		public bool HasMouseFocus
		{
			get { return this.hasMouseFocus; }
		}

		public bool Modal
		{
			get { return this.modal; }
			set { this.modal = value; }
		}

		#endregion Attributes

		#region Classes

		public List<Widget> Widgets
		{
			get
			{
				return children;
			}
		}

		#endregion Classes
	}

	public class InvalidGuiManagerException : CustomException
	{
		public InvalidGuiManagerException(Widget widget, GUIManager gui)
			: base(string.Format("Gui manager on widget '{0}' was not null, but also not equal to '{1}'. Was '{2}' instead.", widget != null ? widget.ToString() : "null", gui != null ? gui.ToString() : "null", widget != null && widget.GuiManager != null ? widget.GuiManager.ToString() : "null"))
		{ }
	}
}
