/*
 * Displays a list of elements by rendering them into an off-screen bitmap and copying the part
 * under the current scroll position to the screen. Events from the element collection drive the
 * updates: a content change recomputes the content size, grows the bitmap when needed, re-renders
 * it and invalidates, and a selection change re-renders and invalidates. OnPaint only copies from
 * the bitmap and fills the rest. Mouse clicks become content coordinates by adding the scroll
 * offset before selection is attempted.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Rendario.Controls
{
	public class AbstractContainer : ScrollingControl
	{
		/// <summary>
		/// Holds the rendered elements in content coordinates; after growing it carries 10 pixels
		/// of slack beyond the content size.
		/// </summary>
		protected Bitmap buffer;

		private SelectableElementCollection elements;
		public SelectableElementCollection Elements
		{
			get { return elements; }
		}
		
		/// <summary>
		/// Hides the base property so that a colour change also re-renders the buffer, which
		/// DrawToBuffer clears with this colour.
		/// </summary>
		public new Color BackColor
		{
			get { return base.BackColor; }
			set
			{
				base.BackColor = value;
				DrawToBuffer();
				base.Invalidate();
			}
		}

		private static Size defaultSize = new Size(200, 200);
		private static Pen blackPen = new Pen(Color.Black);

		public AbstractContainer()
		{
			elements = new SelectableElementCollection();
			elements.ContentChanged += new EventHandler(elements_ContentChanged);
			elements.SelectedChanged += new EventHandler(elements_SelectedChanged);

			// initialize buffer
			CreateBuffer(defaultSize);
			// Setting Size runs OnResize, which sets up the scroll bars and invalidates; the
			// buffer exists by then, and DrawToBuffer draws on it without a null check.
			Size = defaultSize;
		}

		private void CreateBuffer(Size size)
		{
			if (buffer != null) buffer.Dispose();
			buffer = new Bitmap(size.Width, size.Height);
		}

		/// <summary>
		/// Unlike CreateBuffer, keeps the old image by drawing it at the top-left of the new
		/// bitmap, so content survives until the next DrawToBuffer.
		/// </summary>
		private void ResizeBuffer(Size size)
		{
			// create a new buffer
			Bitmap temp = new Bitmap(size.Width, size.Height);
			// if buffer isn't empty then
			if (buffer != null) 
			{
				// copy the contents of buffer to temp
				Graphics g = Graphics.FromImage(temp);
				g.DrawImage(buffer, 0, 0);
				g.Dispose();
				// dispose buffer
				buffer.Dispose();
			}
			buffer = temp;
		}

		/// <summary>
		/// Left empty because OnPaint covers every client pixel itself: the copied buffer area, the
		/// rest of the interior, and the border.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs e)
		{
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics g = e.Graphics;

			// get clipping region
			Region region = new Region(new Rectangle(1, 1, ClientRectangle.Width - 2, ClientRectangle.Height - 2));

			// draw buffer
			if (buffer != null)
				if (ScrollPosition.X <= buffer.Width)
					if (ScrollPosition.Y <= buffer.Height)
						{
							// Example: with a 212x212 buffer, scroll (0,0) and a 183x200 visible
							// area, rectB is clamped to 183x200 and then shrunk to 181x198 so the
							// copy stays inside the 1-pixel border.
							Rectangle rectV = VisibleRectangle;
							Rectangle rectB = new Rectangle(ScrollPosition.X, ScrollPosition.Y,
								buffer.Width - ScrollPosition.X, buffer.Height - ScrollPosition.Y);
							if (rectB.Width > rectV.Width) rectB.Width = rectV.Width;
							if (rectB.Height > rectV.Height) rectB.Height = rectV.Height;
							rectB.Width	-= 2;
							rectB.Height -= 2;
							g.DrawImage(buffer, 1, 1, rectB, GraphicsUnit.Pixel);
							// The copied area is cut from the region so that only the uncovered
							// interior is filled with BackColor.
							region.Exclude(new Rectangle(1, 1, rectB.Width, rectB.Height));
						}
			
			// clear the rest
			Brush brush = new SolidBrush(BackColor);
			g.FillRegion(brush, region);
			brush.Dispose();
			region.Dispose();

			// draw border
			g.DrawRectangle(blackPen, 0, 0, ClientRectangle.Width - 1, ClientRectangle.Height - 1);
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize (e);
			base.Invalidate();
		}

		protected override void Dispose(bool disposing)
		{
			// Release the native resources.
			if(disposing && buffer != null)
				buffer.Dispose();

			base.Dispose (disposing);
		}

		protected void DrawToBuffer()
		{
			// get canvas
			Graphics g = Graphics.FromImage(buffer);
			g.Clear(BackColor);
			// select elements
			foreach (Element e in Elements)
				e.Render(g);
			g.Dispose();
		}

		protected override void OnScrolled(EventArgs e)
		{
			base.Invalidate();
		}

		private void elements_ContentChanged(object sender, EventArgs e)
		{
			// calculate new size
			Size s = new Size(0, 0);
			foreach (Element element in Elements)
			{
				if (element.Bounds.Right > s.Width) s.Width = element.Bounds.Right;
				if (element.Bounds.Bottom > s.Height) s.Height = element.Bounds.Bottom;
			}
			// Two pixels are added for the border. Example: elements ending at Right 300 and
			// Bottom 150 give s = 302x152; with a 200x200 buffer the width is too small, so the
			// buffer becomes 312x162.
			s.Width += 2;
			s.Height += 2;
			// if container is to large then
			if (s.Width > buffer.Width || s.Height > buffer.Height)
			{
				// resize the buffer
				ResizeBuffer(new Size(s.Width + 10, s.Height + 10));
			}
			// specifies new scroll bounds
			ScrollBounds = s;
			DrawToBuffer();
			base.Invalidate();

		}

		private void elements_SelectedChanged(object sender, EventArgs e)
		{
			DrawToBuffer();
			base.Invalidate();
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			// Mouse coordinates are relative to the control; adding the scroll offset gives
			// content coordinates, the space element bounds use.
			elements.TryToSelect(ScrollPosition.X + e.X, ScrollPosition.Y + e.Y);
		}

		/// <summary>
		/// Scrolls only when the selected element's right or bottom edge lies beyond the visible
		/// area, leaving a 2-pixel margin; e.g. Right 250, scroll X 0 and visible Right 183 give a
		/// new X of 69. Left and top edges are not checked.
		/// </summary>
		public void ScrollToSelected()
		{
			Element el			= Elements.SelectedElement;

			if (el == null) return;

			Rectangle rect	= el.Bounds;
			Point sc		= ScrollPosition;
			Rectangle vis	= VisibleRectangle;
			bool needScroll	= false;

			if (rect.Right - sc.X > vis.Right)
			{
				sc.X		= rect.Right - vis.Right + 2;
				needScroll	= true;
			}
			if (rect.Bottom - sc.Y > vis.Bottom)
			{
				sc.Y		= rect.Bottom - vis.Bottom + 2;
				needScroll	= true;
			}
			if (needScroll) ScrollPosition = sc;
		}
	}
}
