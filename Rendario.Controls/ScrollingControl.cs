/*
 * Keeps a scroll offset in sync with a vertical and a horizontal scroll bar for content of size
 * ScrollBounds. With AutoScroll set, CheckBounds decides which bars show from the content and
 * control sizes; otherwise the VScroll and HScroll flags decide. Every change of offset, whether
 * from code or from the bars, calls OnScrolled, which subclasses override to repaint.
 * InitScrollBars must have run before any of this, since the properties and SetupScrollBars use
 * the bars directly.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Rendario.Controls
{
	public partial class ScrollingControl : Control
	{
		protected Point ScrollPosition
		{
			get
			{
				return scrollPosition;
			}
			set
			{
				// Each axis is taken only within its bar's range; an out-of-range axis keeps its
				// old value, yet OnScrolled is still called. Setting a bar's Value also raises
				// ValueChanged, which calls OnScrolled as well.
				if (scrollPosition == value) return;
				if (value.X >= hScrollBar.Minimum && value.X <= hScrollBar.Maximum)
				{
					hScrollBar.Value = value.X;
					scrollPosition.X = value.X;
				}
				if (value.Y >= vScrollBar.Minimum && value.Y <= vScrollBar.Maximum)
				{
					vScrollBar.Value = value.Y;
					scrollPosition.Y = value.Y;
				}
				OnScrolled(EventArgs.Empty);
			}
		}
		protected Size ScrollBounds
		{
			get
			{
				return scrollBounds;
			}
			set
			{
				scrollBounds = value;
				SetupScrollBars();
			}
		}

		public bool AutoScroll
		{
			get
			{
				return autoScroll;
			}
			set
			{
				if (autoScroll == value) return;
				autoScroll = value;
				SetupScrollBars();
			}
		}

		public bool VScroll
		{
			get
			{
				return vScroll;
			}
			set
			{
				// Ignored while AutoScroll is on, since SetupScrollBars then recomputes the flag.
				if (autoScroll || vScroll == value) return;
				vScroll = value;
				SetupScrollBars();
			}
		}

		public bool HScroll
		{
			get
			{
				return hScroll;
			}
			set
			{
				if (autoScroll || hScroll == value) return;
				hScroll = value;
				SetupScrollBars();
			}
		}

		protected Rectangle VisibleRectangle
		{
			get
			{
				int w = Size.Width;
				int h = Size.Height;

				// Only the bars the flags mark as shown reduce the visible area.
				if (vScroll) w	-= vScrollBar.Width;
				if (hScroll) h -= hScrollBar.Height;
				return new Rectangle(0, 0, w, h);
			}
		}

		private VScrollBar vScrollBar;
		private HScrollBar hScrollBar;
		private bool autoScroll;
		private bool vScroll;
		private bool hScroll;
		private Point scrollPosition;
		private Size scrollBounds;

		private const int defaultLargeChange = 20;
		private const int defaultSmallChange = 5;

		// initializes the scroll bars
		private void InitScrollBars()
		{
			// create control
			vScrollBar = new VScrollBar();
			vScrollBar.Visible = false;
			vScrollBar.SmallChange = defaultSmallChange;
			vScrollBar.LargeChange = defaultLargeChange;
			// add events
			vScrollBar.ValueChanged += new EventHandler(scroll_ValueChanged);
			Controls.Add(vScrollBar);

			// create control
			hScrollBar = new HScrollBar();
			hScrollBar.Visible = false;
			hScrollBar.SmallChange = defaultSmallChange;
			hScrollBar.LargeChange = defaultLargeChange;
			// add events
			hScrollBar.ValueChanged += new EventHandler(scroll_ValueChanged);
			Controls.Add(hScrollBar);
		}

		// detect what scroll bars should be visible
		private void CheckBounds(out bool needVertical, out bool needHorizontal)
		{
			// Example with a 200x200 control and 17-pixel bars: content narrower than 183 needs
			// only a vertical bar, when taller than 200. A width from 183 to 199 needs both bars
			// when taller than 200, since the vertical bar would cover content, and otherwise
			// none. A width of 200 or more always shows the horizontal bar, plus the vertical one
			// when taller than 183.
			bool showV		= false;
			bool showH		= false;

			// if vertical scroll is visible
			if (scrollBounds.Width < Size.Width - vScrollBar.Width)
			{
				if (scrollBounds.Height > Size.Height) showV	= true;
			}
			// if vertical scroll may be visible
			else if (scrollBounds.Width < Size.Width)
			{
				if (scrollBounds.Height > Size.Height)
				{
					showV		= true;
					showH		= true;
				}
			}
			// if vertical scroll is not visible
			else
			{
				showH		= true;
				if (scrollBounds.Height > Size.Height - hScrollBar.Height) showV	= true;
			}

			needVertical	= showV;
			needHorizontal	= showH;
		}
		
		// auto scroll
		private void SetupScrollBars()
		{
			if (AutoScroll) CheckBounds(out vScroll, out hScroll);
			// set scroll bar visibility
			vScrollBar.Visible = vScroll;
			hScrollBar.Visible = hScroll;
			// check for scrollPosition
			if (AutoScroll)
			{
				// An axis whose bar is hidden is reset to 0, so content cannot stay scrolled with
				// no bar to scroll it back.
				if (!vScroll) scrollPosition.Y	= 0;
				if (!hScroll) scrollPosition.X	= 0;
				if (!vScroll || !hScroll) OnScrolled(EventArgs.Empty);
			}
			FitScrollBars();
		}

		// events
		protected override void OnResize(EventArgs e)
		{
			// Bars are recomputed before base.OnResize raises Resize, so handlers see the new
			// layout.
			SetupScrollBars();
			base.OnResize (e);
		}

		private void scroll_ValueChanged(object sender, EventArgs e)
		{
			// Both axes are read from the bars, so a change on either bar updates the whole
			// offset.
			scrollPosition.X = hScrollBar.Value;
			scrollPosition.Y = vScrollBar.Value;
			OnScrolled(EventArgs.Empty);
		}

		protected virtual void OnScrolled(EventArgs e)
		{
			// override me
		}

		public void ScrollToBegin()
		{
			ScrollPosition = new Point(0, 0);
		}
	}
}
