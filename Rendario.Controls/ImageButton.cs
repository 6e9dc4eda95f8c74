/*
 * An image-only push button: it paints a flat background whose color shows the pressed and enabled
 * state, draws the image centered or cropped to fit inside a one-pixel black border, and makes one
 * pixel color transparent. Mouse down sets the pressed flag and captures the mouse, moves toggle
 * the flag as the pointer leaves or re-enters, and mouse up clears it, each change followed by a
 * repaint.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace Rendario.Controls
{
	public class ImageButton : System.Windows.Forms.Control 
	{
		private System.Drawing.Image image;
		private bool pushed;
		/// <summary>
		/// Built anew on each image change; it maps the key color to transparent when the image is
		/// drawn.
		/// </summary>
		private System.Drawing.Imaging.ImageAttributes imgAttr;

		public System.Drawing.Image Image
		{
			get
			{
				return image;
			}
			set
			{
				if (image!=value)
				{
					image=value;
					// For a Bitmap, the color of its top-left pixel becomes transparent; any other
					// image uses white as the transparent color.
					imgAttr=new ImageAttributes();
					if (image is Bitmap)
						imgAttr.SetColorKey(((Bitmap)image).GetPixel(0, 0), ((Bitmap)image).GetPixel(0, 0));
					else
						imgAttr.SetColorKey(Color.White, Color.White);
					Invalidate();
				}
				else
					image=value;
			}
		}
		
		public ImageButton() : base()
		{
			image=null;
			Size=new Size(21, 21);
		}

		static Pen blackPen=new Pen(Color.Black);
		static Brush backBrush=new SolidBrush(Color.LightGray);
		static Brush disabledBrush=new SolidBrush(Color.FromArgb(164, 164, 164));
		static Brush pushBrush=new SolidBrush(Color.White); 

		/// <summary>
		/// Left empty so the default background erase is skipped; OnPaint fills the whole client
		/// rectangle itself.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs e)
		{
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics g=e.Graphics;
			if (!pushed)
				if (Enabled)
					g.FillRectangle(backBrush, ClientRectangle);
				else
					g.FillRectangle(disabledBrush, ClientRectangle);
			else
				g.FillRectangle(pushBrush, ClientRectangle);

			if (image!=null)
			{
				// Inner area one pixel in from each edge, inside the border drawn last; at the
				// default 21x21 size it is 19x19 at (1,1).
				Rectangle r=new Rectangle(1, 1, ClientRectangle.Width-2, ClientRectangle.Height-2);
				int imgx, imgy, imgWidth, imgHeight;
				// An image wider than the area is cropped to its middle columns, e.g. 25 wide
				// gives source x (25-19)/2=3 and width 19; a narrower one, e.g. 16 wide, keeps
				// source x 0 and the target moves right by (19-16)/2=1 and shrinks to 16.
				if (image.Width>r.Width)
				{
					imgx=(image.Width-r.Width)/2;
					imgWidth=r.Width;
				}
				else
				{
					imgx=0;
					imgWidth=image.Width;
					r.X+=(r.Width-image.Width)/2;
					r.Width-=r.Width-image.Width;
				}

				if (image.Height>r.Height)
				{
					imgy=(image.Height-r.Height)/2;
					imgHeight=r.Height;
				}
				else
				{
					imgy=0;
					imgHeight=image.Height;
					r.Y+=(r.Height-image.Height)/2;
					r.Height-=r.Height-image.Height;
				}

				g.DrawImage(image, r, imgx, imgy, imgWidth, imgHeight, GraphicsUnit.Pixel, imgAttr);
			}
			g.DrawRectangle(blackPen, 0, 0, ClientRectangle.Width-1, ClientRectangle.Height-1);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			pushed=true;
			Capture=true;
			Invalidate();
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			pushed=false;
			Capture=false;
			Invalidate();
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			if (!Capture)
				return;
			bool newpushed;
			// The pointer counts as inside up to and including Width and Height, so the button
			// stays pressed one pixel past the right and bottom edges.
			if (e.X<0 || e.Y<0 || e.X>ClientRectangle.Width || e.Y>ClientRectangle.Height)
				newpushed=false;
			else
				newpushed=true;
			if (newpushed!=pushed)
			{
				pushed=newpushed;
				Invalidate();
			}
		}

		protected override void OnEnabledChanged(EventArgs e)
		{
			// The unpressed fill color depends on Enabled, so the button must repaint.
			Invalidate();
			base.OnEnabledChanged(e);
		}

	}
}
