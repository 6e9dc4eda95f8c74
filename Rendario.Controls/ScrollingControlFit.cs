using System.Drawing;
using System.Windows.Forms;

namespace Rendario.Controls
{
	public partial class ScrollingControl
	{
		public ScrollingControl()
		{
			InitScrollBars();
		}

		// places the scroll bars along the edges and sets their ranges from the scroll bounds
		private void FitScrollBars()
		{
			Rectangle vis = VisibleRectangle;
			vScrollBar.Bounds = new Rectangle(vis.Width, 0, vScrollBar.Width, vis.Height);
			hScrollBar.Bounds = new Rectangle(0, vis.Height, vis.Width, hScrollBar.Height);
			int h = scrollBounds.Height - vis.Height;
			int w = scrollBounds.Width - vis.Width;
			// A bar's Value reaches only Maximum - LargeChange + 1, so LargeChange - 1 is added.
			// For example, content 500, visible 300 and LargeChange 20 give Maximum 219 and a top
			// Value of 200.
			vScrollBar.Maximum = (h > 0 ? h : 0) + vScrollBar.LargeChange - 1;
			hScrollBar.Maximum = (w > 0 ? w : 0) + hScrollBar.LargeChange - 1;
		}
	}
}
