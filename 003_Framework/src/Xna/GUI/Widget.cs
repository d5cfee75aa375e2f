using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Galsavel.Framework.Integration;
using Galsavel.Framework.IO;
using Galsavel.Framework.Xml;
using Galsavel.Framework.Xna.GUI.Widgets;
using Galsavel.Framework.Xna.Input;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Galsavel.Framework.Xna.Fonts;

namespace Galsavel.Framework.Xna.GUI
{
	/// <summary>
	/// Represents a GUI widget.
	/// </summary>
	public class Widget : IDisposable {
		private WeakReference guiManager;
		private WeakReference parent;
		private bool disposed;
		private bool modal;
		protected Point view;
		protected bool canFocus;
		private bool hasFocus;
		private bool enforceClipping;
		private bool repositionable;
		private bool repositioning;
		protected Point grabPos;
		protected Rectangle clientArea;
		protected Rectangle windowArea;
		protected List<Widget> children;
		protected Dictionary<string, Widget> namedChildren;
		protected TimeSpan lastTime;
		private bool setLastTime;
		private string name;
		protected bool disabled;
		protected bool visible;
		private bool locked;
		private bool unloading;
		private bool closing;
		private bool serializable;
		protected bool saveSizeAndPosition;
		private bool dragging;
		protected bool draggable;
		protected bool clickThrough;
		private bool alwaysOnTop;
		private bool wasMouseOver;
		private MouseState lastMouseState;
		private bool wasLeftMouseDown;
		protected bool isMouseOver;
		private bool moving;
		private WidgetMoveStyle moveStyle;
		private double distanceToTarget;
		private double moved;
		private Vector2 moveTarget;
		private Vector2 rectangleTarget1;
		private Vector2 rectangleTarget2;
		private Vector2 rectangleOriginalLocation;
		private double moveSpeed;
		private TimeSpan? moveTime;
		private Vector2 movePosition;
		private double acceleration;
		private TimeSpan lastClickTime;
		private float maxOpacity;
		private float targetOpacity;
		private float fromOpacity;
		private float opacity;
		private TimeSpan? fadeStartTime;
		private TimeSpan fadeDuration;
		private bool fading;
		private ToolTip toolTip;
		private TimeSpan toolTipHoverTime;
		private bool toolTipEnabled;
		private ContextMenu contextMenu;
		
		#region Event handlers
		/// <summary>
		/// Occurs when the Widget receives focus.
		/// </summary>
		public event FocusEventHandler OnFocus;
		
		/// <summary>
		/// Occurs when the Widget loses focus.
		/// </summary>
		public event LostFocusEventHandler OnLostFocus;
		
		/// <summary>
		/// Occurs when the Widget is clicked.
		/// </summary>
		public event ClickEventHandler OnClick;
		
		/// <summary>
		/// Occurs when the Widget is double clicked.
		/// </summary>
		public event DoubleClickEventHandler OnDoubleClick;
		
		/// <summary>
		/// Occurs when the mouse enters the Widget's area.
		/// </summary>
		public event MouseOverEventHandler OnMouseOver;
		
		/// <summary>
		/// Occurs when the mouse exits the Widget's area.
		/// </summary>
		public event MouseOutEventHandler OnMouseOut;
		
		/// <summary>
		/// Occurs when a mouse button is pressed down over the Widget's area.
		/// </summary>
		public event MouseDownEventHandler OnMouseDown;
		
		/// <summary>
		/// Occurs when a mouse button is released over the Widget's area.
		/// </summary>
		public event MouseUpEventHandler OnMouseUp;
		
		/// <summary>
		/// Occurs when the mouse is moved within the Widget's area.
		/// </summary>
		public event MouseMoveEventHandler OnMouseMove;

		/// <summary>
		/// Occurs when the mouse is scrolled within the Widget's area.
		/// </summary>
		public event MouseScrollEventHandler OnMouseScroll;

		/// <summary>
		/// Occurs when a character key is pressed while the Widget has focus.
		/// This also applies to parent Widgets of the Widget that actually has focus.
		/// </summary>
		public event KeyPress OnKeyPress;

		/// <summary>
		/// Occurs when the Widget is submitted using Submit().
		/// </summary>
		public event SubmitEventHandler OnSubmit;

		/// <summary>
		/// Occurs when the Widget is being closed.
		/// </summary>
		public event CloseEventHandler OnClose;

		/// <summary>
		/// Occurs when the Hide() method is called.
		/// Cancelling the passed event argument will prevent the Widget to be hidden.
		/// </summary>
		public event HideEventHandler OnHide;

		/// <summary>
		/// Occurs when the Show() method is called.
		/// Cancelling the passed event argument will prevent the Widget to be shown.
		/// </summary>
		public event ShowEventHandler OnShow;

		/// <summary>
		/// Occurs when the widget is unloaded, E.G. before the application quits.
		/// </summary>
		public event UnloadEventHandler OnUnload;
		
		/// <summary>
		/// Occurs when the widget begins being dragged.
		/// Only triggers if 'draggable' is true.
		/// </summary>
		public event BeginDragEventHandler OnBeginDrag;
		
		/// <summary>
		/// Occurs when the widget is moving as part of a drag event.
		/// Only triggers if 'draggable' is true.
		/// </summary>
		public event DragEventHandler OnDrag;
		
		/// <summary>
		/// Occurs when the widget has finished being dragged.
		/// </summary>
		public event DropEventHandler OnDrop;
		
		/// <summary>
		/// Occurs when the Widget is locked or unlocked.
		/// </summary>
		public event LockEventHandler OnLock;

		/// <summary>
		/// Occurs when the widget's width or height change.
		/// </summary>
		public event ResizeEventHandler OnResize;

		/// <summary>
		/// Occurs when the widget's tooltip is about to be shown.
		/// </summary>
		public event ShowToolTipHandler OnShowToolTip;

		/// <summary>
		/// Occurs when the Widget is about to be rendered.
		/// </summary>
		public event PreRenderHandler OnPreRender;
		#endregion

		/// <summary>
		/// Initializes a new instance of the <see cref="Widget"/> class.
		/// </summary>
		/// <param name="name">The name of the widget.</param>
		/// <param name="x">The initial x position of the widget.</param>
		/// <param name="y">The initial y position of the widget.</param>
		/// <param name="width">The initial width of the widget.</param>
		/// <param name="height">The initial height of the widget.</param>
		public Widget(string name, int x, int y, int width, int height)
			: this(name, new Rectangle(x, y, width, height), new Padding(0)) {}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="Widget"/> class.
		/// </summary>
		/// <param name="name">The name of the widget.</param>
		/// <param name="x">The initial x position of the widget.</param>
		/// <param name="y">The initial y position of the widget.</param>
		/// <param name="width">The initial width of the widget.</param>
		/// <param name="height">The initial height of the widget.</param>
		/// <param name="padding">The initial padding of the widget.</param>
		public Widget(string name, int x, int y, int width, int height, Padding padding)
			: this(name, new Rectangle(x, y, width, height), padding) {}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="Widget"/> class.
		/// </summary>
		/// <param name="x">The initial x position of the widget.</param>
		/// <param name="y">The initial y position of the widget.</param>
		/// <param name="width">The initial width of the widget.</param>
		/// <param name="height">The initial height of the widget.</param>
		public Widget(int x, int y, int width, int height)
			: this(new Rectangle(x, y, width, height), new Padding(0)) {}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="Widget"/> class.
		/// </summary>
		/// <param name="x">The initial x position of the widget.</param>
		/// <param name="y">The initial y position of the widget.</param>
		/// <param name="width">The initial width of the widget.</param>
		/// <param name="height">The initial height of the widget.</param>
		/// <param name="padding">The initial padding of the widget.</param>
		public Widget(int x, int y, int width, int height, Padding padding)
			: this(new Rectangle(x, y, width, height), padding) {}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="Widget"/> class.
		/// </summary>
		/// <param name="windowArea">The initial widget window area.</param>
		public Widget(Rectangle windowArea)
			: this("", windowArea, new Padding(0)) {}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="Widget"/> class.
		/// </summary>
		/// <param name="windowArea">The initial widget window area.</param>
		/// <param name="padding">The initial widget padding.</param>
		public Widget(Rectangle windowArea, Padding padding)
			: this("", windowArea, padding) {}

		/// <summary>
		/// Initializes a new instance of the <see cref="Widget"/> class.
		/// </summary>
		/// <param name="name">The name of the widget.</param>
		/// <param name="windowArea">The initial widget window area.</param>
		public Widget(string name, Rectangle windowArea)
			: this(name, windowArea, new Padding(0)) {}

		/// <summary>
		/// Initializes a new instance of the <see cref="Widget"/> class.
		/// </summary>
		/// <param name="name">The name of the widget.</param>
		/// <param name="windowArea">The initial widget window area.</param>
		/// <param name="padding">The initial widget padding.</param>
		public Widget(string name, Rectangle windowArea, Padding padding) {
			this.windowArea = windowArea;
			this.clientArea = Rectangle.Empty;
			this.SetPadding(padding);

			this.children = new List<Widget>();
			this.namedChildren = new Dictionary<string, Widget>();

			this.name = name;
			this.wasMouseOver = false;
			this.lastMouseState = Mouse.GetState().Flip();
			this.wasLeftMouseDown = false;
			this.visible = true;
			this.opacity = 1f;
			this.targetOpacity = this.opacity;
			this.fromOpacity = this.opacity;
			this.maxOpacity = this.opacity;
			this.fadeDuration = TimeSpan.FromSeconds(0.25);
			this.enforceClipping = false;
			this.canFocus = false;
			this.lastClickTime = TimeSpan.Zero;
			this.saveSizeAndPosition = false;
			this.ToolTipEnabled = true;
		}

		private static readonly Func<Widget, bool> AlwaysOnTopCondition = c => c.alwaysOnTop;

		private System.Collections.Generic.IEnumerable<Widget> EnumerateChildren(System.Collections.Generic.IEnumerable<Widget> enumerable) {
			// Add to array from enumerable
			var count = enumerable is System.Collections.ICollection ? ((System.Collections.ICollection)enumerable).Count : enumerable.Count();
			if (count > 0) {
				if (this.childArray == null)
					this.childArray = new Widget[count];
				if (count > this.childArray.Length) {
					Array.Resize(ref this.childArray, count);
				}

				int i = 0;
				foreach (Widget w in enumerable) {
					this.childArray[i] = w;
					++i;
				}
				count = i;
				for (i = 0; i < count; ++i) {
					yield return this.childArray[i];
				}
			}
			yield break;
		}
		
		/// <summary>
		/// Updates the widget and all of its children.
		/// </summary>
		/// <param name="currentTime">Current time.</param>
		/// <param name="x">X.</param>
		/// <param name="y">Y.</param>
		/// <param name="clipRect">Clip rect.</param>
		/// <param name="handleMouse">Handle mouse.</param>
		/// <param name="handleScroll">Handle scroll.</param>
		/// <param name="handleHover">Handle hover.</param>
		/// <param name="parentVisible">Parent visible.</param>
		public virtual Widget UpdateAll(TimeSpan currentTime, int x, int y, Rectangle clipRect, 
			ref bool handleMouse, ref bool handleScroll, ref bool handleHover, bool parentVisible = true) {
				if (!this.setLastTime) {
					this.setLastTime = true;
					this.lastTime = currentTime;
				}

				Rectangle parentClipRect = clipRect;
				Rectangle thisClipRect = clipRect;
				Rectangle renderClipRect = Rectangle.Intersect(clipRect, new Rectangle(x + this.windowArea.X, y + this.windowArea.Y, this.windowArea.Width, this.windowArea.Height));
				if (this.enforceClipping) {
					parentClipRect = renderClipRect;
					
					thisClipRect = Rectangle.Intersect(parentClipRect, new Rectangle(x + this.clientArea.X, y + this.clientArea.Y, this.clientArea.Width, this.clientArea.Height));
				}

				bool tempHandleMouse;
				// Invert order of children first
				// Then sort by AlwaysOnTop
				foreach (Widget c in this.EnumerateChildren(this.children.Reversed().OrderByDescending(AlwaysOnTopCondition))) {
					if (!this.visible) {
						tempHandleMouse = false;
						c.UpdateAll(currentTime, x + this.clientArea.X - this.view.X, y + this.clientArea.Y - this.view.Y, thisClipRect, ref tempHandleMouse, ref handleScroll, ref handleHover, !visible ? false : parentVisible);
					} else {
						c.UpdateAll(currentTime, x + this.clientArea.X - this.view.X, y + this.clientArea.Y - this.view.Y, thisClipRect, ref handleMouse, ref handleScroll, ref handleHover, !visible ? false : parentVisible);
					}
				}

				Point mousePos = Point.Zero;
				if (this.GuiManager != null) {
					mousePos.X = GuiManager.Mouse.X;
					mousePos.Y = GuiManager.Mouse.Y;
				}
				var relativePos = new Point(mousePos.X - x, mousePos.Y - y);

				parentClipRect.X -= x;
				parentClipRect.Y -= y;

				if (this.moving) {
					this.Move(currentTime);
				} else {
					if (!this.clickThrough && visible) {
						if (this.dragging && this.GuiManager.DragWidget == this) {
							bool w = true;
							this.HandleMouseInput(relativePos, parentClipRect, ref w, ref handleScroll, ref handleHover, parentVisible, currentTime);
						} else {
							var wasHandlingMouse = handleMouse;
							var wasHandlingScroll = handleScroll;
							var wasHandlingHover = handleHover;
							if (this.ToolTip.Text.IsNullOrEmpty() && this.ToolTip.Title.IsNullOrEmpty() && this.OnShowToolTip == null)
								wasHandlingHover = false;
							this.HandleMouseInput(relativePos, parentClipRect, ref handleMouse, ref handleScroll, ref handleHover, parentVisible, currentTime);

							bool clearToolTip = false;
							if (isMouseOver && wasHandlingHover) {
								if (wasHandlingMouse && wasHandlingScroll && this.GuiManager.DragWidget == null && this.ToolTipEnabled) {
									// Mouse hover event
									if (!this.ToolTipWidget.Visible) {
										this.toolTipHoverTime += currentTime - lastTime;
										if (toolTipHoverTime >= this.ToolTip.Delay) {
											// Show tooltip
											if (this.OnShowToolTip != null)
												this.OnShowToolTip(this, this.ToolTip);
											if (!this.GuiManager.Widgets.Contains(this.ToolTipWidget))
												this.GuiManager.Add(this.ToolTipWidget);
											if (this.ToolTip.Text.IsNullOrEmpty() && this.ToolTip.Title.IsNullOrEmpty())
												clearToolTip = true;
											else {
												this.ToolTipWidget.Show(this.ToolTip.FadeIn);
												this.ToolTipWidget.Update(currentTime);
											}
										}
									}
								} else if (this.ToolTipWidget.Visible) {
									// Clear it
									clearToolTip = true;
								}
							} else {
								clearToolTip = true;
							}

							if (clearToolTip && this.ToolTipWidget.Visible) {
								this.ResetToolTip();
							}
						}

					}
				}

				if (this.fading) {
					this.UpdateOpacity(currentTime);
				}

				var updatedTime = this.Update(currentTime);
				if (!updatedTime.HasValue) {
					this.lastTime = currentTime;
				} else {
					this.lastTime = updatedTime.Value;
				}
				if (this.modal) {
					handleMouse = false;
					handleScroll = false;
					this.GuiManager.Modal = true;
				}

				if (!handleMouse)
					return this;
				return null;
		}

		/// <summary>
		/// Called each frame while the Widget is visible. Can be used to implement Widget specific code.
		/// </summary>
		/// <param name="currentTime">The current game time.</param>
		protected virtual TimeSpan? Update(TimeSpan currentTime) {
			return currentTime;
		}

		protected void SetMouseState(MouseState state) {
			this.lastMouseState = state;
			foreach (Widget c in this.Children) {
				c.SetMouseState(state);
			}
		}

		/// <summary>
		/// Handles the mouse input for the current widget.
		/// </summary>
		/// <param name="relativePos">Relative mouse position.</param>
		/// <param name="clipRect">The clipping rectangle.</param>
		/// <param name="handleMouse">If set to <c>true</c> handle mouse.</param>
		/// <param name="handleScroll">If set to <c>true</c> handle scroll.</param>
		/// <param name="parentVisible">If set to <c>true</c>, this widget's parent is visible.</param>
		protected virtual void HandleMouseInput(Point relativePos, Rectangle clipRect, 
		                                        ref bool handleMouse, ref bool handleScroll, ref bool handleHover, bool parentVisible, TimeSpan currentTime) {
			MouseState currMouseState = GuiManager.Mouse;
			var adjustedMousePos = new Point(relativePos.X - this.clientArea.X, relativePos.Y - this.clientArea.Y);

			bool leftMouseDown = false;
			bool leftMousePress = false;
			bool leftMouseUp = false;

			bool rightMouseDown = false;
			bool rightMousePress = false;
			bool rightMouseUp = false;

			bool middleMouseDown = false;
			bool middleMousePress = false;
			bool middleMouseUp = false;

			int scrollAmount = 0;

			var tempHandleHover = handleHover;

			// A disabled widget won't handle mouse clicks, but it can handle just hovering, so tooltips
			// can still be displayed.
			var tempHandleMouse = !this.disabled || this.handleMouseWhileDisabled;

			var windowClipRect = Rectangle.Intersect(clipRect, this.windowArea);
			var clientClipRect = Rectangle.Intersect(clipRect, this.clientArea);

			if (GuiManager.Game.IsActive) {
				// Left button input
				if (currMouseState.LeftButton == ButtonState.Pressed && lastMouseState.LeftButton == ButtonState.Released)
					leftMousePress = true;
				else if (currMouseState.LeftButton == ButtonState.Pressed && lastMouseState.LeftButton == ButtonState.Pressed)
					leftMouseDown = true;
				else if (currMouseState.LeftButton == ButtonState.Released && lastMouseState.LeftButton == ButtonState.Pressed)
					leftMouseUp = true;
                
				// Right button input
				if (currMouseState.RightButton == ButtonState.Pressed && lastMouseState.RightButton == ButtonState.Released)
					rightMousePress = true;
				else if (currMouseState.RightButton == ButtonState.Pressed && lastMouseState.RightButton == ButtonState.Pressed)
					rightMouseDown = true;
				else if (currMouseState.RightButton == ButtonState.Released && lastMouseState.RightButton == ButtonState.Pressed)
					rightMouseUp = true;

				// Middle button input
				if (currMouseState.MiddleButton == ButtonState.Pressed && lastMouseState.MiddleButton == ButtonState.Released)
					middleMousePress = true;
				else if (currMouseState.MiddleButton == ButtonState.Pressed && lastMouseState.MiddleButton == ButtonState.Pressed)
					middleMouseDown = true;
				else if (currMouseState.MiddleButton == ButtonState.Released && lastMouseState.MiddleButton == ButtonState.Pressed)
					middleMouseUp = true;

				// Mouse scroll input
				if (currMouseState.ScrollWheelValue != lastMouseState.ScrollWheelValue)
					scrollAmount = currMouseState.ScrollWheelValue - lastMouseState.ScrollWheelValue;
			}

			if (!this.visible || !parentVisible || (this.fading && this.targetOpacity < this.MinMouseOpacity)) {
				if (this.visible && parentVisible && !this.fading && !handleMouse) {
					if (!windowClipRect.Contains(relativePos) && (leftMousePress || rightMousePress || middleMousePress || leftMouseUp || rightMouseUp || middleMouseUp)) {
						this.OutsideClick();
					}
				} else {
					this.wasLeftMouseDown = false;
				}

				this.lastMouseState = currMouseState;
				return;
			}

			this.isMouseOver = windowClipRect.Contains(relativePos);
			if (this.isMouseOver && !this.clickThrough)
				handleHover = false;

			// Parent widget is visible and this widget is visible
			{

				// No other widget has been handling the mouse
				if (handleMouse) {
					bool outsideClick = false;

					// A mouse button was clicked, but it wasn't clicked on this widget
					if (leftMousePress || rightMousePress || middleMousePress || leftMouseUp || rightMouseUp || middleMouseUp) {
						if (isMouseOver && tempHandleMouse && !this.clickThrough) {
							// Mouse was over widget, and referring widget can receive mouse events
							// Therefor, input will no longer be handled by other widgets
							handleMouse = false;
						} else {
							// Mouse pressed outside widget
							outsideClick = true;
						}
					}

					if (this.isMouseOver || this.wasMouseOver ||      // Previous or current frame was hovering over widget
						(this.dragging &&               // In the middle of a drag
						this.GuiManager.DragWidget == this)) {
						// Either this widget is disabled, or mouse is over it and it can respond
						// Just handle MouseOver / MouseOut
						if (tempHandleMouse) {

							// At least this and the previous frame were handling mouse events,
							// and left button was not pressed between this and last frame.
							// This means we should walk through the MouseOver pathway.
							if (!this.wasMouseOver && tempHandleHover) {
								this.MouseOver(adjustedMousePos.X, adjustedMousePos.Y);
								this.wasMouseOver = true;
							} else if (!this.isMouseOver || !tempHandleHover) {
								this.MouseOut(adjustedMousePos.X, adjustedMousePos.Y);
								this.wasMouseOver = false;
							}
                            
							var alphaAdjustedMousePos = this.GuiManager.MouseAlpha;
							this.MouseMove(adjustedMousePos.X, adjustedMousePos.Y, alphaAdjustedMousePos.X, alphaAdjustedMousePos.Y, leftMouseDown, middleMouseDown, rightMouseDown);

							// Now handle mouse down / mouse up / double click events and others when mouse is over

							if (this.isMouseOver || (this.dragging && this.GuiManager.DragWidget == this)) {
								if (leftMousePress && this.isMouseOver) {
									this.MouseDown(adjustedMousePos.X, adjustedMousePos.Y, MouseButton.LMB);
									if (!this.wasLeftMouseDown && clientClipRect.Contains(relativePos)) {
										// Double click check
										if (currentTime - lastClickTime <= GuiManager.DoubleClickTime) {
											lastClickTime = TimeSpan.Zero;
											DoubleClick();
										} else
											lastClickTime = currentTime;
									}
								} else if (leftMouseUp) {
									this.MouseUp(adjustedMousePos.X, adjustedMousePos.Y, MouseButton.LMB);

									// This widget was clicked
									if (this.wasLeftMouseDown && clientClipRect.Contains(relativePos)) {
										this.Click();
									}
								}

								if (isMouseOver) {
									if (rightMousePress) {
										this.MouseDown(adjustedMousePos.X, adjustedMousePos.Y, MouseButton.RMB);
									} else if (rightMouseUp) {
										this.MouseUp(adjustedMousePos.X, adjustedMousePos.Y, MouseButton.RMB);
									}

									if (middleMousePress) {
										this.MouseDown(adjustedMousePos.X, adjustedMousePos.Y, MouseButton.MMB);
									} else if (middleMouseUp) {
										this.MouseUp(adjustedMousePos.X, adjustedMousePos.Y, MouseButton.MMB);
									}
								}
							}
						}
					}

					if (outsideClick) {
						this.OutsideClick();
					}

					if (currMouseState.LeftButton == ButtonState.Released) {
						this.wasLeftMouseDown = false;
					} else if (leftMousePress) {
						this.wasLeftMouseDown = true;
					}
				}

				if (this.isMouseOver && handleScroll && scrollAmount != 0) {
					double? units = scrollAmount / 120.00;
					this.MouseScroll(adjustedMousePos.X, adjustedMousePos.Y, ref units);

					if (units != null) {
						handleScroll = false;
					}
				}
			}

			this.lastMouseState = currMouseState;
		}
		
		/// <summary>
		/// Mouse pointer is over widget
		/// </summary>
		protected virtual void MouseOver(int x, int y) {
			if (this.OnMouseOver != null)
				this.OnMouseOver(this, x, y);
		}
		
		/// <summary>
		/// Mouse pointer has left widget
		/// </summary>
		protected virtual void MouseOut(int x, int y) {
			if (this.OnMouseOut != null)
				this.OnMouseOut(this, x, y);
		}
		
		/// <summary>
		/// Mouse has moved within the Widget's area
		/// </summary>
		/// <param name="x">The x position of the mouse.</param>
		/// <param name="y">The y position of the mouse.</param>
		/// <param name="alphaX">The alpha-adjusted x position of the mouse.</param>
		/// <param name="alphaY">The alpha-adjusted y position of the mouse.</param>
		/// <param name="leftButton">Whether the left mouse button is pressed.</param>
		/// <param name="middleButton">Whether the middle mouse button is pressed.</param>
		/// <param name="rightButton">Whether the right mouse button is pressed.</param>
		protected virtual void MouseMove(int x, int y, int alphaX, int alphaY, bool leftButton, bool middleButton, bool rightButton) {
			if (this.dragging)
				this.Drag(x, y, alphaX, alphaY, leftButton, middleButton, rightButton);
			if (this.OnMouseMove != null)
				this.OnMouseMove(this, x, y, alphaX, alphaY, leftButton, middleButton, rightButton);
		}
		
		/// <summary>
		/// Mouse button has been pressed while over this widget
		/// </summary>
		/// <param name="x">The x position of the mouse.</param>
		/// <param name="y">The y position of the mouse.</param>
		/// <param name="button">The mouse button pressed.</param>
		protected virtual void MouseDown(int x, int y, MouseButton button) {
			if (this.OnMouseDown != null)
				this.OnMouseDown(this, x, y, button);
			if (this.draggable && button == MouseButton.LMB)
				this.StartDrag(x, y);
		}
		
		/// <summary>
		/// Mouse button has been released while over this widget
		/// </summary>
		/// <param name="x">The x position of the mouse.</param>
		/// <param name="y">The y position of the mouse.</param>
		/// <param name="button">The mouse button released.</param>
		protected virtual void MouseUp(int x, int y, MouseButton button) {
			if (button == MouseButton.RMB && this.contextMenu != null &&
				x >= 0 && y >= 0 && x < this.windowArea.Width && y < this.windowArea.Height) {
					this.contextMenu.SetFocus();
					this.contextMenu.Show();
			}

			if (this.OnMouseUp != null)
				this.OnMouseUp(this, x, y, button);

			if (this.draggable && this.dragging && this.GuiManager.DragWidget == this && button == MouseButton.LMB) {
				this.EndDrag();
			}
		}

		/// <summary>
		/// Mouse is being scrolled while widget is under the mouse
		/// <param name="units">The amount that the mouse is being scrolled by.
		/// Returned units are in units of 120.
		/// Set units to null to stop processing the scroll event.</param>
		/// </summary>
		protected virtual void MouseScroll(int x, int y, ref double? units) {
			if (this.OnMouseScroll != null) {
				double? prevUnits = units;
				this.Scroll(ref prevUnits);
				this.OnMouseScroll(this, x, y, units.Value);
			} else {
				this.Scroll(ref units);
			}
		}
		
		/// <summary>
		/// The Widget has been clicked.
		/// </summary>
		public virtual void Click() {
			this.SetFocus();
			if (this.OnClick != null)
				this.OnClick(this);
		}

		/// <summary>
		/// The Widget has been double-clicked.
		/// </summary>
		public virtual void DoubleClick() {
			this.SetFocus();
			if (this.OnDoubleClick != null)
				this.OnDoubleClick(this);
		}

		/// <summary>
		/// The Widget has been clicked outside of its area.
		/// </summary>
		public virtual void OutsideClick() {}
		
		/// <summary>
		/// Override to receive scroll information.
		/// </summary>
		/// <param name="units">The amount that the mouse is being scrolled by.
		/// Units are in units of 120.
		/// Set units to null to stop processing the scroll event.</param>
		public virtual void Scroll(ref double? units) { units = null; }

		protected internal virtual void StartDrag(int x, int y) {
			if (this.locked)
				return;

			if (this.dragging)
				return;
			this.dragging = true;
			this.GuiManager.StartDrag(this);
			this.grabPos = new Point(x, y);
			if (this.repositionable)
				this.repositioning = true;
			if (this.OnBeginDrag != null)
				this.OnBeginDrag(this);
		}

		protected internal virtual void Drag(int x, int y, int alphaX, int alphaY, bool leftButton, bool middleButton, bool rightButton) {
			if (this.repositioning) {
				this.SetPosition(this.X + (x - this.grabPos.X), this.Y + (y - this.grabPos.Y));
				var parent = this.Parent;
				var thresholdWidth = Math.Min(this.Width, 16);
				var thresholdWidthMax = (parent == null ? this.GuiManager.ScreenWidth : parent.ClientWidth) - Math.Min(this.Width, 16);
				var thresholdHeight = Math.Min(this.Height, 16);
				var thresholdHeightMax = (parent == null ? this.GuiManager.ScreenHeight : parent.ClientHeight) - Math.Min(this.Height, 16);
				if (this.Right < thresholdWidth)
					this.SetX(thresholdWidth - this.Width);
				if (this.X > thresholdWidthMax)
					this.SetX(thresholdWidthMax);
				if (this.Bottom < thresholdHeight)
					this.SetY(thresholdHeight - this.Height);
				if (this.Y > thresholdHeightMax)
					this.SetY(thresholdHeightMax);
			}
            
			if (this.OnDrag != null)
				this.OnDrag(this, x, y, alphaX, alphaY);
		}

		protected internal virtual void EndDrag() {
			if (!this.dragging)
				return;
			this.dragging = false;
			if (this.GuiManager != null && this.GuiManager.DragWidget == this)
				this.GuiManager.EndDrag();
			this.repositioning = false;
			if (this.OnDrop != null)
				this.OnDrop(this);
		}
		
		/// <summary>
		/// Receives a character for the Widget to respond to.
		/// </summary>
		/// <returns><c>true</c>, if character was received, <c>false</c> otherwise.</returns>
		/// <param name="buffer">The character that was typed.</param>
		public bool ReceiveInput(string buffer) {
			if (!hasFocus) return false;
			if (!Visible) return false;
			
			bool pressed = false;
			
			if (KeyPress('\0'))
				pressed = true;
			for (int i = 0; i < buffer.Length; ++i) {
				var c = buffer[i];
				if (KeyPress(c))
					pressed = true;
			}

			return pressed;
		}

		protected bool KeyPress(char c) {
			if (c == '\0')
				return this.KeyPressed(c);

			bool rContains = false;
			bool ret = false;

			if (this.hasFocus)
				if (this.OnKeyPress != null)
					ret = this.OnKeyPress(this, c, ref rContains);
            
			if (!rContains)
				if (this.KeyPressed(c))
					return true;

			return ret;
		}

		protected virtual bool KeyPressed(char c) {
			return false;
		}

		public void MoveTo(Point position, WidgetMoveStyle style) {
			this.MoveTo(position.X, position.Y, style);
		}

		public void MoveTo(int x, int y, WidgetMoveStyle style) {
			switch (style) {
			case WidgetMoveStyle.LINEAR:
				distanceToTarget = Math.Sqrt(Math.Pow(Math.Abs(x - windowArea.X), 2) + Math.Pow(Math.Abs(y - windowArea.Y), 2));
				break;
			case WidgetMoveStyle.RECTANGLEY:
				distanceToTarget = Math.Abs(x - windowArea.X) + Math.Abs(y - windowArea.Y);
				this.rectangleTarget1 = new Vector2((float)windowArea.X, (float)y);
				this.rectangleTarget2 = new Vector2((float)x, (float)y);
				rectangleOriginalLocation = new Vector2((float)windowArea.X, (float)windowArea.Y);
				break;
			case WidgetMoveStyle.RECTANGLEX:
				distanceToTarget = Math.Abs(x - windowArea.X) + Math.Abs(y - windowArea.Y);
				this.rectangleTarget1 = new Vector2((float)x, (float)windowArea.Y);
				this.rectangleTarget2 = new Vector2((float)x, (float)y);
				rectangleOriginalLocation = new Vector2((float)windowArea.X, (float)windowArea.Y);
				break;
			}

			if (distanceToTarget < 0.01) {
				this.moving = false;
				windowArea.X = x;
				windowArea.Y = y;
				return;
			}

			this.movePosition = new Vector2((float)windowArea.X, (float)windowArea.Y);
			this.moveTime = null;
			this.moved = 0.0;
			this.moving = true;
			this.moveStyle = style;
			this.moveSpeed = 0.0;
			this.moveTarget = new Vector2((float)x, (float)y);
			this.acceleration = this.distanceToTarget / 100.0;
		}

		private void Move(TimeSpan currentTime) {
			if (!this.moving)
				return;

			switch (moveStyle) {
			case WidgetMoveStyle.LINEAR:
				this.moved = MoveLinear(currentTime, this.moveTarget, this.distanceToTarget, this.moved);	
				break;
			case WidgetMoveStyle.RECTANGLEX:
			case WidgetMoveStyle.RECTANGLEY:
				this.moved = MoveRectangular(currentTime);
				break;
			}

			if (Math.Abs(Calc.Round(this.moved)) >= Math.Abs(Calc.Round(this.distanceToTarget))) {
					this.moving = false;
					this.windowArea.X = Calc.Round(this.moveTarget.X);
					this.windowArea.Y = Calc.Round(this.moveTarget.Y);
			}
		}

		private double MoveLinear(TimeSpan currentTime, Vector2 target, double distance, double distanceCovered) {
			TimeSpan dt = TimeSpan.FromSeconds(4.0 / 250);
			if (!moveTime.HasValue) {
				moveTime = currentTime;
				return 0.0;
			}

			for (; (currentTime - moveTime.Value) > dt; moveTime += dt) {
				if (distanceCovered < distance / 2.0) {
					moveSpeed += this.acceleration;
				} else if (moveSpeed - this.acceleration > 0.1) {
					moveSpeed -= this.acceleration;
				}

				Vector2 dir = target - movePosition;
				if (dir != Vector2.Zero) {
					dir.Normalize();
					movePosition += dir * (float)moveSpeed;
					var moved = dir.Length();
					distanceCovered += moved * moveSpeed;
				}
			}

			windowArea.X = Calc.Round(movePosition.X);
			windowArea.Y = Calc.Round(movePosition.Y);
			return distanceCovered;
		}

		private double MoveRectangular(TimeSpan currentTime) {
			double ret;
			if (moveStyle == WidgetMoveStyle.RECTANGLEY) {
				if (Math.Abs(moved) < Math.Abs(rectangleTarget1.Y - rectangleOriginalLocation.Y)) {
					ret = MoveLinear(currentTime, rectangleTarget1, Math.Abs(rectangleTarget1.Y - rectangleOriginalLocation.Y), Math.Abs(rectangleTarget1.Y - rectangleOriginalLocation.Y) - Math.Abs(rectangleTarget1.Y - movePosition.Y));
				} else {
					ret = MoveLinear(currentTime, this.rectangleTarget2, Math.Abs(rectangleTarget2.X - rectangleOriginalLocation.X), Math.Abs(rectangleTarget2.X - rectangleOriginalLocation.X) - Math.Abs(rectangleTarget2.X - movePosition.X));
					ret += Math.Abs(rectangleTarget1.Y - rectangleOriginalLocation.Y);
				}
				if (Math.Abs(Calc.Round(ret)) >= Math.Abs(rectangleTarget1.Y - rectangleOriginalLocation.Y)) {
					this.windowArea.Y = Calc.Round(rectangleTarget1.Y);
				}
			} else {
				if (Math.Abs(moved) < Math.Abs(rectangleTarget1.X - rectangleOriginalLocation.X)) {
					ret = MoveLinear(currentTime, this.rectangleTarget1, Math.Abs(rectangleTarget1.X - rectangleOriginalLocation.X), Math.Abs(rectangleTarget1.X - rectangleOriginalLocation.X) - Math.Abs(rectangleTarget1.X - movePosition.X));
				} else {
					ret = MoveLinear(currentTime, this.rectangleTarget2, Math.Abs(rectangleTarget2.Y - rectangleOriginalLocation.Y), Math.Abs(rectangleTarget2.Y - rectangleOriginalLocation.Y) - Math.Abs(rectangleTarget2.Y - movePosition.Y));
					ret += Math.Abs(rectangleTarget1.X - rectangleOriginalLocation.X);
				}
				if (Math.Abs(Calc.Round(ret)) >= Math.Abs(rectangleTarget1.X - rectangleOriginalLocation.X)) {
					this.windowArea.X = Calc.Round(rectangleTarget1.X);
				}
			}
			return ret;
		}

		public void RenderAll(SpriteBatch batch, int x, int y, Rectangle clipRect) {
			if (!this.visible && !this.fading)
				return;

			Rectangle parentClipRect = clipRect;
			Rectangle renderClipRect = clipRect;
			Rectangle widgetrenderClipRect = Rectangle.Intersect(clipRect, new Rectangle(x + this.windowArea.X, y + this.windowArea.Y, this.windowArea.Width, this.windowArea.Height));
			
			if (this.enforceClipping) {
				parentClipRect = widgetrenderClipRect;
				
				this.GuiManager.GraphicsDevice.SetViewport(new Viewport(parentClipRect));
			}
			
			if (widgetrenderClipRect.Width > 0 && widgetrenderClipRect.Height > 0) {
				// Call OnPreRender event
				if (OnPreRender != null)
					this.OnPreRender(this, batch);
				
				BeginRender(batch);
				Render(batch, x + this.windowArea.X - parentClipRect.X, y + this.windowArea.Y - parentClipRect.Y);
				EndRender(batch);
			}
			
			if (this.enforceClipping) {
				renderClipRect = Rectangle.Intersect(parentClipRect, new Rectangle(x + clientArea.X, y + clientArea.Y, clientArea.Width, clientArea.Height));
				this.GuiManager.GraphicsDevice.SetViewport(new Viewport(renderClipRect));
			}
			this.RenderChildren(batch, x, y, renderClipRect);
		}
		
		protected virtual void RenderChildren(SpriteBatch batch, int x, int y, Rectangle thisClipRect) {
			foreach (Widget c in this.EnumerateChildren(this.children.OrderBy(c => c.AlwaysOnTop))) {
				this.RenderChild(c, batch, x + clientArea.X - view.X, y + clientArea.Y - view.Y, thisClipRect);
				
				if (this.GuiManager.GraphicsDevice.Viewport.Bounds != thisClipRect) {
					this.GuiManager.GraphicsDevice.SetViewport(new Viewport(thisClipRect));
				}
			}
		}
	
		protected virtual void RenderChild(Widget widget, SpriteBatch batch, int x, int y, Rectangle clipRect) {
			widget.RenderAll(batch, x, y, clipRect);
		}

		/// <summary>
		/// Setup rendering here.
		/// </summary>
		/// <param name="batch">The current <see cref="SpriteBatch"/>.</param>
		protected virtual void BeginRender(SpriteBatch batch) {
			batch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
		}

		/// <summary>
		/// Render the widget here.
		/// </summary>
		/// <param name="batch">The current <see cref="SpriteBatch"/>.</param>
		/// <param name="x">The screen x position of the widget.</param>
		/// <param name="y">The screen y position of the widget.</param>
		protected virtual void Render(SpriteBatch batch, int x, int y) {}

		/// <summary>
		/// Cleanup rendering here.
		/// </summary>
		/// <param name="batch">The current <see cref="SpriteBatch"/>.</param>
		protected virtual void EndRender(SpriteBatch batch) {
			batch.End();
		}

		private void UpdateOpacity(TimeSpan currentTime) {
			if (!this.fadeStartTime.HasValue) {
				fadeStartTime = currentTime;
				return;
			}
			TimeSpan duration = TimeSpan.FromSeconds(this.fadeDuration.TotalSeconds * Math.Min(Math.Max(Math.Abs(this.targetOpacity - this.fromOpacity), 0f), 1f));
			float percent;
			TimeSpan dt = currentTime - this.fadeStartTime.Value;
			percent = Math.Min(Math.Max((float)(dt.TotalSeconds / duration.TotalSeconds), 0f), 1f);
            
			this.opacity = (this.targetOpacity * percent) + (this.fromOpacity * (1f - percent));

			if ((currentTime - fadeStartTime.Value).TotalSeconds >= duration.TotalSeconds) {
				this.opacity = targetOpacity;
				this.fading = false;
			}
		}
		
		/// <summary>
		/// Set the width of the Widget.
		/// </summary>
		/// <param name="width">The new widget width.</param>
		public void SetWidth(int width) {
			this.SetSize(width, this.windowArea.Height);
		}

		/// <summary>
		/// Set the height of the Widget.
		/// </summary>
		/// <param name="height">The new widget height.</param>
		public void SetHeight(int height) {
			this.SetSize(this.windowArea.Width, height);
		}

		/// <summary>
		/// Set the size of the Widget.
		/// </summary>
		/// <param name="width">The new widget width.</param>
		/// <param name="height">The new widget height.</param>
		public virtual void SetSize(int width, int height) {
			var previousSize = new Point(Width, Height);
			var oldPadding = new Padding(this.clientArea.X - this.windowArea.X, this.clientArea.Y - this.windowArea.Y,
				this.windowArea.Right - this.clientArea.Right, this.windowArea.Bottom - this.clientArea.Bottom);
			this.windowArea.Width = width;
			this.windowArea.Height = height;
			this.SetPadding(oldPadding);
            
			if (this.OnResize != null) {
				this.OnResize(this, new Point(Width, Height), previousSize);
			}
		}
		
		/// <summary>
		/// Set the padding of the Widget.
		/// </summary>
		/// <param name="padding">The new padding.</param>
		public void SetPadding(Padding padding) {
			this.clientArea.X = this.windowArea.X + padding.Left;
			this.clientArea.Y = this.windowArea.Y + padding.Top;
			this.clientArea.Width = this.windowArea.Width - (padding.Left + padding.Right);
			this.clientArea.Height = this.windowArea.Height - (padding.Top + padding.Bottom);
		}

		/// <summary>
		/// Set the padding of the Widget.
		/// </summary>
		/// <param name="padding">The new padding.</param>
		public void SetPadding(int padding) {
			this.SetPadding(new Padding(padding));
		}

		/// <summary>
		/// Sets the x position of the Widget.
		/// </summary>
		/// <param name="x">The new x position.</param>
		public void SetX(int x) {
			this.SetPosition(x, this.windowArea.Top);
		}

		/// <summary>
		/// Sets the y position of the Widget.
		/// </summary>
		/// <param name="y">The new y position.</param>
		public void SetY(int y) {
			this.SetPosition(this.windowArea.Left, y);
		}

		/// <summary>
		/// Sets the position of the Widget.
		/// </summary>
		/// <param name="x">The new x position.</param>
		/// <param name="y">The new y position.</param>
		public virtual void SetPosition(int x, int y) {
			int relClientX = this.clientArea.X - this.windowArea.X, relClientY = this.clientArea.Y - this.windowArea.Y;
			this.windowArea.X = x;
			this.windowArea.Y = y;
			this.clientArea.X = this.windowArea.X + relClientX;
			this.clientArea.Y = this.windowArea.Y + relClientY;
		}

		/// <summary>
		/// Sets the position of the Widget.
		/// </summary>
		/// <param name="position">The new position.</param>
		public void SetPosition(Point position) {
			this.SetPosition(position.X, position.Y);
		}

		/// <summary>
		/// Returns screen coordinates of the widget's window area.
		/// </summary>
		public Rectangle GetScreenArea() {
			Rectangle rect;

			// Widget rect
			var parent = this.Parent;
			if (parent != null) {
				rect = parent.GetScreenArea();

				// Adjust for client area
				rect.X += (parent.clientArea.X - parent.windowArea.X - parent.View.X);
				rect.Y += (parent.clientArea.Y - parent.windowArea.Y - parent.View.Y);
			} else {
				rect = new Rectangle(0, 0, 0, 0);
			}

			return new Rectangle(rect.X + this.windowArea.X, rect.Y + this.windowArea.Y, this.windowArea.Width, this.windowArea.Height);
		}

        public void SetView(Point view) {
		    this.view = view;
		}

		/// <summary>
		/// Sets the window area of the widget.
		/// </summary>
		/// <param name="rect">The rectangle of which to use the width, height, X and Y values.</param>
		public void SetWindowArea(Rectangle rect) {
			this.SetSize(rect.Width, rect.Height);
			this.SetPosition(rect.X, rect.Y);
		}

		/// <summary>
		/// Disables the Widget.
		/// </summary>
		public void Disable() {
			if (this.disabled)
				return;
			this.disabled = true;
			this.Disabled();
			foreach (Widget w in this.children) {
				w.Disable();
			}
			this.LostFocus();
		}
		
		/// <summary>
		/// Enables the Widget.
		/// </summary>
		public void Enable() {
			if (!this.disabled)
				return;
			this.disabled = false;
			this.Enabled();
			foreach (Widget w in this.children) {
				w.Enable();
			}
		}
		
		/// <summary>
		/// Perform actions when widget is disabled
		/// </summary>
		protected virtual void Disabled() {}
		
		/// <summary>
		/// Perform actions when widget is enabled
		/// </summary>
		protected virtual void Enabled() {}

		/// <summary>
		/// Returns whether or not this widget is visible, and all of its parents are visible.
		/// </summary>
		/// <returns><c>true</c>, <c>false</c> otherwise.</returns>
		public bool IsVisible() {
			if (!this.Visible) return false; // This widget isn't visible
			if (this.Parent == null) // No parent at all
				return this.GuiManager != null && this.GuiManager.Widgets.Contains(this); // Widget is a child of GuiManager.
			return this.Parent.IsVisible(); // Return true if parent's parent is visible
		}

		protected void SetOpacity(float opacity, bool fade = true) {
			this.maxOpacity = opacity;
			if (fade) {
				if (visible)
					this.FadeToOpacity(maxOpacity);
			} else {
				this.opacity = maxOpacity;
			}
		}

		private void FadeToOpacity(float opacity) {
			if (fading && this.targetOpacity == opacity)
				return;
			this.fromOpacity = this.opacity;
			this.targetOpacity = opacity;
			this.fading = true;
			this.fadeStartTime = null;
		}

		/// <summary>
		/// Sets the visibility of the Widget.
		/// </summary>
		/// <param name="visible">Whether or not the Widget is visible.</param>
		public void SetVisible(bool visible) {
			this.fading = false;
			if (visible)
				this.opacity = this.maxOpacity;
			else
				this.opacity = 0f;
			this.visible = visible;
			if (visible)
				this.ShowChildren(false);
			else
				this.HideChildren(false);
			if (!visible)
				this.EndDrag();
		}
		
		/// <summary>
		/// Hides the Widget.
		/// </summary>
		/// <returns><c>true</c>, if the Widget is successfully hidden, <c>false</c> otherwise.</returns>
		public virtual bool Hide() {
			return this.Hide(true);
		}
		
		/// <summary>
		/// Hides the Widget.
		/// </summary>
		/// <param name="fade">If set to <c>true</c>, widget will fade.</param>
		/// <returns><c>true</c>, if the Widget is successfully hidden, <c>false</c> otherwise.</returns>
		public bool Hide(bool fade) {
			if (!this.Visible)
				return true;
			
			this.modal = false;
			
			bool cancel = false;
			this.Hidden(ref cancel);
			if (cancel)
				return false;
			
			this.ResetToolTip();

			if (fade) {
				visible = false;
				this.FadeToOpacity(0f);
			} else
				this.SetVisible(false);

			this.HideChildren(fade);
			this.EndDrag();
			
			return true;
		}
		
		/// <summary>
		/// Shows the Widget.
		/// </summary>
		/// <returns><c>true</c>, if the Widget is successfully shown, <c>false</c> otherwise.</returns>
		public virtual bool Show() {
			return this.Show(true);
		}

		/// <summary>
		/// Shows the Widget as a modal dialog, disabling all input in the gui manager.
		/// </summary>
		/// <param name="fade">If set to <c>true</c>, widget will fade.</param>
		/// <returns><c>true</c>, if the Widget is successfully shown, <c>false</c> otherwise.</returns>
		public virtual bool ShowDialog(bool fade = true) {
			this.modal = true;
			if (this.GuiManager != null)
				this.GuiManager.Modal = true;
			return this.Show(fade);
		}
		
		/// <summary>
		/// Shows the Widget.
		/// </summary>
		/// <param name="fade">If set to <c>true</c>, widget will fade.</param>
		/// <returns><c>true</c>, if the Widget is successfully shown, <c>false</c> otherwise.</returns>
		public bool Show(bool fade) {
			if (this.Visible)
				return true;
			
			bool cancel = false;
			this.Shown(ref cancel);
			if (cancel)
				return false;
			
			// Reset mouse position so that if the widget shows up below the mouse, it doesn't immediately look like
			// they clicked on everything
			if (!this.visible && this.GuiManager != null) {
				this.SetMouseState(GuiManager.Mouse);
			}
			
			if (fade) {
				visible = true;
				this.FadeToOpacity(maxOpacity);
			} else
				this.SetVisible(true);
			
			this.ShowChildren(fade);
			
			return true;
		}

		protected void HideChildren(bool fade) {
			bool cancel = false;
			foreach (Widget c in this.children) {
				if (c.Visible) {
					c.Hidden(ref cancel);
				}
				if (fade && c.Visible) {
					c.FadeToOpacity(0f);
				} else {
					c.opacity = 0f;
				}
				c.HideChildren(fade && c.Visible);
			}
		}

		protected void ShowChildren(bool fade) {
			foreach (Widget c in this.children) {
				if (c.Visible) {
					if (fade) {
						c.FadeToOpacity(c.maxOpacity);
					} else {
						c.opacity = c.maxOpacity;
						c.fading = false;
					}
					c.ShowChildren(fade);
				}
			}
		}
		
		/// <summary>
		/// Perform actions when widget is hidden.
		/// </summary>
		protected virtual void Hidden(ref bool cancel) {
			if (this.OnHide != null)
				this.OnHide(this, ref cancel);
		}

		/// <summary>
		/// Perform actions when widget is shown.
		/// </summary>
		protected virtual void Shown(ref bool cancel) {
			if (this.OnShow != null)
				this.OnShow(this, ref cancel);
		}

		/// <summary>
		/// Gives focus to the widget.
		/// </summary>
		public virtual void SetFocus() {
			if (this.hasFocus || !this.canFocus || this.disabled)
				return;
			
			this.hasFocus = true;
			
			this.GuiManager.SetFocus(this);
			
			if (!this.disabled && this.canFocus && this.OnFocus != null)
				this.OnFocus(this);
		}
		
		/// <summary>
		/// Removes focus from the widget.
		/// </summary>
		public virtual void LostFocus() {
			if (this.hasFocus && this.OnLostFocus != null)
				this.OnLostFocus(this);
			
			this.hasFocus = false;
			if (this.contextMenu != null)
				this.contextMenu.LostFocus();
		}
		
		/// <summary>
		/// Forces the widget to no longer have focus if it is not a child of a focused widget.
		/// </summary>
		public virtual void Unfocus() {
			if (this.hasFocus &&
				this.GuiManager.FocussedWidget == this)
				this.GuiManager.SetFocus(null);
		}
		
		/// <summary>
		/// Locks the widget.
		/// </summary>
		public void Lock() {
			this.SetLocked (true);
		}

		/// <summary>
		/// Unlocks the widget.
		/// </summary>
		public void Unlock() {
			this.SetLocked (false);
		}
	
		/// <summary>
		/// Sets whether the widget is locked.
		/// </summary>
		/// <param name="newState"><c>true</c> if the widget is locked, <c>false</c> otherwise.</param>
		public virtual void SetLocked(bool newState) {
			this.locked = newState;
			if (this.OnLock != null)
				this.OnLock(this, newState);
		}

		protected virtual void FontSizeChanged(float fromSize, float toSize) {}

		protected virtual void FontColorChanged(Color fromColor, Color toColor) {}

		/// <summary>
		/// Resets the ToolTip and unfocusses the widget.
		/// </summary>
		public void ResetToolTip() {
			foreach (Widget c in this.children) {
				c.ResetToolTip();
			}

			if (this.GuiManager == null || this.ToolTipWidget == null)
				return;
			if (this.GuiManager.Widgets.Contains(this.ToolTipWidget))
					this.GuiManager.Remove(this.ToolTipWidget, false);
			this.ToolTipWidget.Hide(false);
			this.toolTipHoverTime = TimeSpan.Zero;
		}

		/// <summary>
		/// Creates the tooltip widget for this widget.
		/// </summary>
		/// <returns></returns>
		protected virtual ToolTipWidget CreateToolTipWidget() {
			return new ToolTipWidget(this.ToolTip, 0, 0);
		}

		#region Children
		/// <summary>
		/// Adds a child widget.
		/// </summary>
		/// <returns><c>false</c> if the widget was not added, <c>true</c>.</returns>
		public bool AddChild(Widget widget) {
			if (widget.Font == null)
				widget.Font = this.Font;
			if (!children.Contains(widget)) {
				if (string.IsNullOrEmpty(widget.Name) || !namedChildren.ContainsKey(widget.Name)) {
					if (!visible)
						widget.opacity = 0f;
					if (disabled)
						widget.Disable();
					
					widget.SetParent(this);
					if (widget.GuiManager == null) {
						widget.SetGuiManager(this.GuiManager);
					} else if (widget.GuiManager != this.GuiManager) {
						throw new InvalidGuiManagerException(widget, this.GuiManager);
					}
					this.children.Add(widget);
					if (!string.IsNullOrEmpty(widget.Name))
						this.namedChildren.Add(widget.Name, widget);
					return true;
				}
			}
			
			string msg = string.Format("Tried to add duplicate child widget '{0}' to parent '{1}'.", widget.ToString(), ToString());
			Dev.WriteLine(LogType.Warning, msg);
			return false;
		}
		
		/// <summary>
		/// Removes a child widget.
		/// </summary>
		public bool RemoveChild(Widget widget) {
			if (children.Contains(widget)) {
				if (string.IsNullOrEmpty(widget.Name) || namedChildren.ContainsKey(widget.Name)) {
					widget.SetParent(null);
					children.Remove(widget);
					if (!string.IsNullOrEmpty(widget.Name))
						namedChildren.Remove(widget.Name);
					(widget as IDisposable)?.Dispose();
					return true;
				}
			}
			
			string msg = string.Format("Tried to remove non-existing child widget '{0}' from parent '{1}'.", widget.ToString(), ToString());
			Dev.WriteLine(LogType.Warning, msg);
			return false;
		}
		#endregion
		
		/// <summary>
		/// Sets the parent widget.
		/// </summary>
		/// <param name="parent"><see cref="Widget"/>.</param>
		public virtual void SetParent(Widget parent) {
			if (parent != null) {
				this.parent = new WeakReference(parent);
			} else {
				this.parent = null;
			}
		}

		/// <summary>
		/// Serializes the widget to an XmlReader.
		/// </summary>
		/// <returns></returns>
		public XElement ToXml() {
			if (!this.serializable) return null;

			var elem = new XElement("Widget", 
				new XAttribute("name", name),
				new XAttribute("locked", locked));

			ElementsToXml(elem);

			foreach (var child in this.namedChildren.Values) {
				if (child.Serializable)
					elem.Add(child.ToXml());
			}

			return elem;
		}

		protected virtual void ElementsToXml(XElement xml) {
			var elementElem = new XElement("WidgetElements");
			xml.Add(elementElem);

			if (this.saveSizeAndPosition)
				elementElem.Add(this.windowArea.ToXml("windowArea"));
		}

		/// <summary>
		/// Deserializes the widget from a serialized Xml string.
		/// </summary>
		/// <param name="xml">Xml.</param>
		public void FromXml(XElement xml) {
			this.serializable = true;
			this.name = xml.AttributeToString("name");
			this.SetLocked(XElementIntegralAttributeToValue.AttributeToBool(xml, "locked", this.locked));

			// XML
			ElementsFromXml(xml);

			// Find child widgets
			foreach (var elem in xml.Elements("Widget")) {
				string name = elem.AttributeToString("name");
				if (!string.IsNullOrEmpty(name) && namedChildren.ContainsKey(name)) {
					namedChildren[name].FromXml(elem);
				}
			}
		}

		protected virtual void ElementsFromXml(XElement xml) {
			Rectangle? savedWindowArea = null;
			if (xml.Element("WidgetElements") != null && xml.Element("WidgetElements").HasElements) {
				foreach (var elem in xml.Element("WidgetElements").Elements()) {
					var val = elem.Parse();
					switch (val.Key) {
						case "windowArea":
							if (this.saveSizeAndPosition) {
								savedWindowArea = (Rectangle)(Rect)val.Value;	
							} break;
                    }
				}
			}

			if (this.saveSizeAndPosition && savedWindowArea != null) {
				this.SetPosition(savedWindowArea.Value.X, savedWindowArea.Value.Y);
				this.SetSize(savedWindowArea.Value.Width, savedWindowArea.Value.Height);
			}
		}

		/// <summary>
		/// Closes the widget. This calls the OnClose event handler, hides, unfocusses, and removes tooltips from the widget.
		/// Does not actual dispose of any resources.
		/// </summary>
		/// <returns>True if the widget was closed, false if the close event was cancelled.</returns>
		public virtual bool Close() {
			this.closing = true;

			bool cancel = false;
			if (this.OnClose != null)
				this.OnClose(this, ref cancel);

			if (cancel)
				closing = false;

			if (!this.unloading && this.closing) {
				// Assume closing the widget means resources are no longer needed.
				// This isn't always the best idea, so Dispose() should be called by the user
				// if there are concerns about memory, i.e. removing the widget permanently.
				this.Unload();
			}

			if (this.closing) {
				this.ResetToolTip();
				this.EndDrag();

				if (this.HasFocus) this.GuiManager.SetFocus(null);
			}

			return this.closing;
		}

		/// <summary>
		/// Unloads the widget and all child widgets, when the program is closed.
		/// </summary>
		public virtual void Unload() {
			this.unloading = true;

			if (!this.closing && !this.Close()) // Widget must be close before it can unload
				return;

			if (this.OnUnload != null)
				this.OnUnload(this);

			foreach (Widget w in this.children) {
				w.Unload();
			}

			this.ResetToolTip();
			this.children.Clear();
			this.namedChildren.Clear();
		}

		public virtual void Dispose() {
			this.disposed = true;
		}

		/// <summary>
		/// Called by derived widgets to submit a value.
		/// </summary>
		/// <param name="submitEventInfo"></param>
		protected void Submit(object submitEventInfo) {
			if (this.OnSubmit != null)
				OnSubmit(this, submitEventInfo);
		}

		public override string ToString() {
			if (string.IsNullOrEmpty(this.name))
				return GetType().Name;
			return GetType().Name + ":" + this.name;
		}

		/// <summary>
		/// Sets the GUI manager.
		/// </summary>
		/// <param name="manager"><see cref="GUIManager"/>.</param>
		public virtual void SetGuiManager(GUIManager manager) {
			if (manager == null)
				return;

			this.guiManager = new WeakReference(manager);
			if (this.contextMenu != null) {
				if (contextMenu.GuiManager == null)
					this.contextMenu.SetGuiManager(this.GuiManager);
			}

			foreach (var child in this.children) {
				if (child.GuiManager == null)
					child.SetGuiManager(this.GuiManager);
			}

			if (this.toolTip != null) {
				var tt = this.toolTip;
				this.toolTip = new ToolTip(tt.Font == null ? manager.DefaultFont : tt.Font,         // Font
				                           tt.Text,                                             // Text
				                           tt.Style,                                            // Style
				                           manager.MaxToolTipWidth,                             // Max width
				                           tt.Delay,                                            // Delay
				                           tt.Title,                                            // Title
				                           tt.Color,                                            // Color
				                           tt.Opacity,                                          // Opacity
				                           tt.FontSize == 0f ? manager.DefaultFont.DefaultSize : tt.FontSize,  // Font size
				                           tt.Padding,                                           // Padding
										   tt.FadeIn);                                          // Fade in
				toolTip.TextBold = tt.TextBold;
				toolTip.TextItalic = tt.TextItalic;
				toolTip.TitleBold = tt.TitleBold;
				toolTip.TitleItalic = tt.TitleItalic;
			}

			AddedToGuiManager();
		}

		protected virtual void AddedToGuiManager() {
			this.lastMouseState = Mouse.GetState().Flip();
			foreach (var child in this.children) {
				child.AddedToGuiManager();
			}
		}
		
		#region Properties
		/// <summary>
		/// The name of this Widget.
		/// </summary>
		/// <value>The widget name.</value>
		public string Name { get { return name; } }
		
		/// <summary>
		/// Gets the window area.
		/// </summary>
		/// <value>The window area.</value>
		public Rectangle WindowArea { get { return windowArea; } }
		
		/// <summary>
		/// The x.
		/// </summary>
		/// <value>The x value.</value>
		public int X { get { return windowArea.X; } }
		
		/// <summary>
		/// Gets the y.
		/// </summary>
		/// <value>The y value.</value>
		public int Y { get { return windowArea.Y; } }
		
		/// <summary>
		/// The width of the window area.
		/// </summary>
		/// <value>The window width.</value>
		public int Width { get { return windowArea.Width; } set { SetWidth(value); } }
		
		/// <summary>
		/// The height of the window area.
		/// </summary>
		/// <value>The window height.</value>
		public int Height { get { return windowArea.Height; } set { SetHeight(value); } }

		/// <summary>
		/// The right extent of the window area.
		/// </summary>
		/// <value>The right value.</value>
		public int Right { get { return windowArea.Right; } }

		/// <summary>
		/// The bottom extent of the window area.
		/// </summary>
		/// <value>The bottom value.</value>
		public int Bottom { get { return windowArea.Bottom; } }
		
		/// <summary>
		/// The width of the client area.
		/// </summary>
		/// <value>The client width.</value>
		public int ClientWidth { get { return clientArea.Width; } }
		
		/// <summary>
		/// The height of the client area.
		/// </summary>
		/// <value>The client height.</value>
		public int ClientHeight { get { return clientArea.Height; } }
		
		/// <summary>
		/// Gets whether the widget is enabled.
		/// </summary>
		/// <value><c>true</c> if this widget is enabled, <c>false</c> otherwise.</value>
		public bool IsEnabled { get { return !disabled; } }
		
		/// <summary>
		/// Gets whether the widget is disabled.
		/// </summary>
		/// <value><c>true</c> if this instance is disabled; otherwise, <c>false</c>.</value>
		public bool IsDisabled { get { return disabled; } }

		/// <summary>
		/// Gets a value indicating whether this <see cref="Galsavel.Framework.Xna.GUI.Widget"/> is visible.
		/// </summary>
		/// <value><c>true</c> if visible; otherwise, <c>false</c>.</value>
		public bool Visible { get { return visible; } }

		/// <summary>
		/// Gets the widget's opacity.
		/// </summary>
		/// <value>The opacity.</value>
		public float Opacity { get { return opacity; } }
		
		/// <summary>
		/// Gets the position of the widget.
		/// </summary>
		/// <value>The position.</value>
		public Point Position { get { return new Point(X, Y); } }

		public Point View { get { return view; } } 

		/// <summary>
		/// Gets or sets a value indicating whether this widget enforces clipping.
		/// </summary>
		/// <value><c>true</c> if widget should enforce clipping; otherwise, <c>false</c>.</value>
		public bool EnforceClipping { get { return enforceClipping; } set { enforceClipping = value; } }
		
		/// <summary>
		/// Gets or sets whether the widget has focus.
		/// </summary>
		/// <value><c>true</c> if the widget has focus; otherwise, <c>false</c>.</value>
		public bool HasFocus { get { return hasFocus; } set { hasFocus = value; } }
		
		/// <summary>
		/// Gets whether the widget can take focus.
		/// </summary>
		/// <value><c>true</c> if the Widget can take focus; otherwise, <c>false</c>.</value>
		public bool CanFocus { get { return canFocus; } }
		
		/// <summary>
		/// Gets whether the widget is locked.
		/// </summary>
		/// <value><c>true</c> if this <see cref="Galsavel.Framework.Xna.GUI.Widget"/> is locked; otherwise, <c>false</c>.</value>
		public bool Locked { get { return locked; } }

		/// <summary>
		/// Gets or sets whether the widget can be serialized (saved and loaded).
		/// </summary>
		/// <value><c>true</c> if this widget is serializable' otherwise, <c>false</c>.</value>
		public bool Serializable {
			get { return this.serializable; }
			set {
				this.serializable = value;

				if (serializable && string.IsNullOrEmpty(this.name)) {
					Dev.WriteLine(LogType.Warning, "Set Serializable property of Widget '{0}' to true, but Widget has no name and thus cannot be serialized.", ToString());
				}
			}
		}

		/// <summary>
		/// Gets or sets whether the Widget should save its size and position.
		/// </summary>
		/// <value><c>true</c> if window state is saved; otherwise, <c>false</c>.</value>
		public bool SaveSizeAndPosition {
			get { return saveSizeAndPosition; }
			set { saveSizeAndPosition = value; }
		}
		
		/// <summary>
		/// Gets the child widgets.
		/// </summary>
		/// <value>The child widgets.</value>
		public List<Widget> Children { get { return children; } }
		
		/// <summary>
		/// Gets the named children widgets.
		/// </summary>
		/// <value>The named children widget dictionary.</value>
		public Dictionary<string, Widget> NamedChildren { get { return namedChildren; } }
		
		/// <summary>
		/// Gets or sets the context menu.
		/// </summary>
		/// <value>The context menu.</value>
		public ContextMenu ContextMenu {
			get {
				return this.contextMenu;
			} set {
				this.contextMenu = value;
				if (this.contextMenu != null) {
					if (this.contextMenu.GuiManager == null)
						this.contextMenu.SetGuiManager(this.GuiManager);
					this.contextMenu.SetParent(this);
				}
			}
		}
		
		/// <summary>
		/// Gets the Gui Manager.
		/// </summary>
		/// <value>The Gui Manager.</value>
		public GUIManager GuiManager { get { return guiManager == null ? null : guiManager.IsAlive ? (GUIManager)guiManager.Target : null; } }
		
		/// <summary>
		/// Gets the parent widget.
		/// </summary>
		/// <value>The parent widget.</value>
		public Widget Parent { get { return parent == null ? null : parent.IsAlive ? (Widget)parent.Target : null; } }

		private Font font;
		
		/// <summary>
		/// Gets/sets the widget's font.
		/// </summary>
		/// <value>The widget's font.</value>
		public virtual Font Font {
			get { return font; }
			protected internal set { this.font = value; }
		}
		protected float fontSize;
		/// <summary>
		/// Gets/sets the widget's font size.
		/// </summary>
		/// <value>The widget's font size.</value>
		public virtual float FontSize {
			get { return this.fontSize; }
			set {
				var prevSize = this.fontSize;
				this.fontSize = value;
				this.FontSizeChanged(prevSize, this.fontSize);
			}
		}
		private Color fontColor = Color.White;
		/// <summary>
		/// Gets/sets the widget's text color.
		/// </summary>
		/// <value>The widget's text color.</value>
		public virtual Color FontColor {
			get { return this.fontColor; }
			set {
				var prevColor = this.fontColor;
				this.fontColor = value;
				this.FontColorChanged(prevColor, this.fontColor);
			}
		}
		/// <summary>
		/// Gets/sets whether this widget should just be ignored when mouse input passes through.
		/// </summary>
		/// <value><c>true</c> if mouse input passes through; otherwise, <c>false</c>.</value>
		public virtual bool ClickThrough {
			get { return this.clickThrough; }
			set { this.clickThrough = value; }
		}

		/// <summary>
		/// Gets/sets whether this widget can be repositioned out of the application window.
		/// </summary>
		/// <value>Bool.</value>
		public virtual bool Repositionable {
			get { return this.repositionable;  }
			set { this.repositionable = value; }
		}
		private float minMouseOpacity = 2f;

		/// <summary>
		/// Gets/sets the toolTip for the Widget, including text, a title, the time to show, etc.
		/// </summary>
		/// <value>The toolTip.</value>
		public ToolTip ToolTip {
			get {
				if (this.toolTip != null) return this.toolTip;
				if (this.GuiManager == null) {
					this.toolTip = new ToolTip(null, "", Xna.GUI.ToolTip.DefaultStyle, 0, TimeSpan.FromSeconds(0.5), null, null, 0.66f, 0f, null, true);
					return this.toolTip;
				}
				
				this.toolTip = new ToolTip(this.GuiManager.DefaultFont, 
				                           "", 
				                           Xna.GUI.ToolTip.DefaultStyle, 
				                           this.GuiManager.MaxToolTipWidth, 
				                           TimeSpan.FromSeconds(0.5), 
				                           null, // Title
				                           null, // Color
				                           0.66f, // Opacity
				                           0f, // Font size
				                           null, // Padding
										   true);
				return this.toolTip;
			}
		}

		private ToolTipWidget toolTipWidget;
		/// <summary>
		/// The tooltip widget for this widget.
		/// </summary>
		/// <value>The tool tip widget.</value>
		protected ToolTipWidget ToolTipWidget {
			get {
				if (this.toolTipWidget != null && !this.toolTipWidget.IsDisposed) return this.toolTipWidget;
				this.toolTipWidget = CreateToolTipWidget();
				if (this.toolTipWidget.GuiManager == null)
					this.toolTipWidget.SetGuiManager(this.GuiManager);
				this.toolTipWidget.SetVisible(false);
				this.toolTipWidget.SetParent(this);
				return this.toolTipWidget;
			}
		}

		/// <summary>
		/// Show or hide the ToolTip for this Widget.
		/// </summary>
		/// <value>True or false.</value>
		public virtual bool ToolTipEnabled { get { return this.toolTipEnabled; } set { this.toolTipEnabled = value; } }

		/// <summary>
		/// Gets or sets a value indicating whether this window is modal, thus disabling the rest of the application.
		/// </summary>
		/// <value><c>true</c> if modal; otherwise, <c>false</c>.</value>
		public bool Modal { get { return this.modal; } set { this.modal = value; } }

		/// <summary>
		/// Gets a value indicating whether this <see cref="Galsavel.Framework.Xna.GUI.Widget"/> is disposed.
		/// </summary>
		/// <value><c>true</c> if is disposed; otherwise, <c>false</c>.</value>
		public bool IsDisposed { get { return this.disposed; } }

		private Widget[] childArray;
		/// <summary>
		/// Gets or sets a value indicating whether this <see cref="Galsavel.Framework.Xna.GUI.Widget"/> is always on top.
		/// </summary>
		/// <value><c>true</c> if always on top; otherwise, <c>false</c>.</value>
		public bool AlwaysOnTop { get { return this.alwaysOnTop; } set { this.alwaysOnTop = value; } }

		/// <summary>
		/// Gets/sets the fade duration.
		/// </summary>
		/// <value>The fade duration.</value>
		public TimeSpan FadeDuration {
			get { return this.fadeDuration; }
			set {
				this.fadeDuration = value;
				foreach (Widget w in Children)
					w.fadeDuration = value;
			}
		}

		public float MinMouseOpacity {
			get { return this.minMouseOpacity; }
			set { this.minMouseOpacity = value; }
		}

		/// <summary>
		/// Gets a value indicating whether this instance is mouse over.
		/// </summary>
		/// <value><c>true</c> if this instance is mouse over; otherwise, <c>false</c>.</value>
		public bool IsMouseOver { get { return this.isMouseOver; } }

		/// <summary>
		/// Gets or sets a value indicating whether this Widget handle mouse input while disabled.
		/// </summary>
		/// <value><c>true</c> if this widget handles mouse while disabled; otherwise, <c>false</c>.</value>
		protected bool handleMouseWhileDisabled;
		#endregion
	}
}
