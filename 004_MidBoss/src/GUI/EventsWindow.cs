/*
 * Builds one hidden page per special event, in the order OrderedEvents gives. Each page has an
 * optional image scaled to page height, a centred title, a wrapped description and an end-time
 * label beside the button. Each button click hides the previous page, shows the next one and marks
 * it as seen, and the button reads Close on the last page. One further click hides the window.
 * Showing the window resets it to the first page. Dispose releases the textures that were loaded
 * for the pages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galsavel.Framework.Xna.GUI;
using Galsavel.Framework.Xna;
using Microsoft.Xna.Framework.Graphics;
using Galsavel.Framework.Xna.GUI.Widgets;
using MidBoss.Events;

using Galsavel.Framework;

using Microsoft.Xna.Framework;
using Galsavel.Framework.Xna.Fonts;

namespace MidBoss.GUI
{
	public class EventsWindow : MidBossWindow
	{
		/// <summary>
		/// These are kept only so Dispose can free the loaded textures.
		/// </summary>
		List<Texture2D> images;
		List<SpecialEvent> events;
		List<Widget> containers;
		
		/// <summary>
		/// A value of -1 means no page is shown. The click handler increments the index before
		/// using it.
		/// </summary>
		int index = -1;
		ButtonWidget button;
		
		public EventsWindow (ContentManagerEx content) : base (Color.Black, 0, 0, 525, 220, 0.9f)
		{
			events = SpecialEvent.OrderedEvents.ToList ();
			images = new List<Texture2D> ();
			containers = new List<Widget> ();

			Font = Engine.GUI.DefaultFont;
			SetPadding (8);
			
			// The button's size comes from the measured width of "Apply" and the line height, each
			// times 1.5. It is anchored to the bottom-right of the client area.
			button = new ButtonWidget ("Next", Font, 0, 0, 
				(Font.CalcWidth ("Apply", Font.DefaultSize, false, false, 0) * 1.5).Round (),
				(Font.GetLineSize (false, false) * 1.5).Round (), true);
			button.SetPosition (ClientWidth - button.Width, ClientHeight - button.Height);
			AddChild (button);
			
			// Pages stop 8px above the button, which leaves the button row for the end-time label.
			int containerHeight = button.Y - 8;
			
			foreach (var ev in events)
			{
				Widget container = new Widget (new Rectangle (0, 0, ClientWidth, containerHeight));
				containers.Add (container);

				int remainingWidth;
				int imageOffset = 0;
				var img = ev.GetImage (content);
				
				if (img != null)
				{
					images.Add (img);

					// The image is scaled to fill the page height. For example, with a container
					// height of 150, a 300x200 image gives scale 0.75 and width 225, and the text
					// gets the rest of the width minus an 8px gap.
					double scale = containerHeight / (double) img.Height;
					int imageWidth = (scale * img.Width).Round ();
					var imageWidget = new ImageWidget (new SourceTexture (img), new Rectangle (0, 0, imageWidth, containerHeight));
					container.AddChild (imageWidget);
					
					remainingWidth = container.Width - imageWidth - 8;
					imageOffset = imageWidth + 8;
				}
				else
				{
					remainingWidth = container.Width;
				}
				
				// Container for text
				Widget textWidget = new Widget (new Rectangle (imageOffset, 0, remainingWidth, containerHeight));
				textWidget.EnforceClipping = false;
				
				Label title = new Label (ev.Title, Font, Font.DefaultSize, 0, 0, 0, 0, Padding.Zero, false, true, false, true);
				title.EnforceClipping = false;
				
				textWidget.AddChild (title);
				
				Point descriptionSize = Font.CalcDimensions (ev.Description, Font.DefaultSize, false, false, remainingWidth);
				Label label = new Label (ev.Description, Font, Font.DefaultSize, 0, title.Bottom + 5, descriptionSize.X, descriptionSize.Y, Padding.Zero, false, false, false)
				{
					WordWrap = true
				};
				
				label.EnforceClipping = false;
				
				textWidget.AddChild (label);
				
				// The text block shrinks to its widest line. Each line is centred inside it, and
				// the block is centred both in the space right of the image and vertically.
				textWidget.SetSize (Calc.Max (title.Width, label.Width), label.Bottom);
				
				title.SetX ((textWidget.Width - title.TextSize.X) / 2);
				label.SetX ((textWidget.Width - label.TextSize.X) / 2);
				
				textWidget.SetPosition (imageOffset + (remainingWidth - textWidget.Width) / 2, (containerHeight - textWidget.Height) / 2);
				
				container.AddChild (textWidget);

				AddChild (container);
				// Pages start hidden and are revealed one at a time by the button handler.
				container.Hide (false);
				
				// The end date is converted to local time and formatted with the invariant
				// culture. The label sits at x 0, vertically centred on the button row.
				var endWarn = new Label ("Ends " + ev.EndDate.ToLocalTime ().ToString ("ddd, MMM d, hh:mm tt", System.Globalization.CultureInfo.InvariantCulture) + " (local time)", Font, 0, 0, false, true, false);
				endWarn.SetY (button.Y + (button.Height - endWarn.Height) / 2);
				endWarn.EnforceClipping = false;
				endWarn.ClickThrough = true;
				container.AddChild (endWarn);
			}
			
			// last, event handler
			button.OnClick += button_OnClick;
		}
		
		void button_OnClick (Widget source)
		{
			index++;
			
			// Past the last page the window hides. The index stays at or above Count, so further
			// clicks only hide it again until Shown resets the index.
			if (index >= events.Count)
			{
				base.Hide (false);
				return;
			}
			
			if (index - 1 >= 0)
			{
				containers [index - 1].Hide (false);
			}
			
			containers [index].Show (false);
			SpecialEvent.SeenEventNotification (events [index]);
			
			if (index == events.Count - 1)
			{
				button.Text = "Close";
			}
		}
		
		/// <summary>
		/// Shown recentres the window, hides every page, resets the index and button text, and then
		/// simulates a click to show the first page. If there are no events, that click hides the
		/// window at once.
		/// </summary>
		protected override void Shown (ref bool cancel)
		{
			base.Shown (ref cancel);
			
			Center ();
			
			foreach (var i in containers)
			{
				i.Hide (false);
			}
			
			index = -1;
			button.Text = "Next";
			
			button_OnClick (button);
		}
		
		public void Center ()
		{
			if (GuiManager != null)
			{
				SetPosition ((GuiManager.ScreenWidth - Width) / 2, (GuiManager.ScreenHeight - Height) / 2);
			}
		}
		
		/// <summary>
		/// Textures that are already disposed are skipped.
		/// </summary>
		public override void Dispose ()
		{
			base.Dispose ();
			
			foreach (var i in images)
			{
				if (!i.IsDisposed)
				{
					i.Dispose ();
				}
			}
		}
	}
}
