using System.Drawing;
using System.Windows.Forms;

namespace Rendario.Controls
{
	/// <summary>
	/// Base class for selectable elements
	/// </summary>
	public abstract class Element
	{
		// visual element
		public abstract void Render(Graphics g);
		// hit test
		public abstract bool HitTest(int x, int y);
		// selectable element
		protected bool selected;
		public bool Selected
		{
			get { return selected; }
			set
			{
				if (selected == value) return;
				selected = value;
				OnSelectedChanged();
			}
		}
		// infrastructure
		protected Element()
		{
			selected = false;
		}
		protected virtual void OnSelectedChanged()
		{
		}

		public virtual Rectangle Bounds
		{
			get
			{
				return new Rectangle(0, 0, 0, 0);
			}
		}
	}

	/// <summary>
	///  Text element
	/// </summary>
	public class TextElement : Element
	{
		// strings with coordinates
		private struct StringAndPos
		{
			public string Text;
			public int X;
			public int Y;

			public StringAndPos(string text, int x, int y)
			{
				this.Text = text;
				this.X = x;
				this.Y = y;
			}
		}

		/////////////////////////
		// Private instances   //
		/////////////////////////

		// hit region
		private Region region;
		// main string
		private string text;
		// resulting font
		private Font font;
		// brush
		private Brush brush;
		// individual fragments
		private StringAndPos[] fragments;
		// rectangle
		private Rectangle bounds;
		// end point for next element
		private Point endPoint;

		/// <summary>
		/// Return coordinates of the end of text
		/// </summary>
		public Point EndPoint
		{
			get { return endPoint; }
		}

		/// <summary>
		/// Return text of TextElement
		/// </summary>
		public string Text
		{
			get { return text; }
		}

		/// <summary>
		/// Render text
		/// </summary>
		/// <param name="g">Graphical context</param>
		public override void Render(Graphics g)
		{
			SolidBrush sb = new SolidBrush(Color.SkyBlue);
			if (selected) g.FillRegion(sb, region);
			foreach (StringAndPos fragment in fragments)
				g.DrawString(fragment.Text, font, brush, fragment.X, fragment.Y);
		}

		/// <summary>
		/// Hit test
		/// </summary>
		/// <param name="x">x-coordinate</param>
		/// <param name="y">y-coordinate</param>
		/// <returns>true if hit, else false.</returns>
		public override bool HitTest(int x, int y)
		{	
			return region.IsVisible(x, y);
		}

		/// <summary>
		/// Return bounding rectangle
		/// </summary>
		public override Rectangle Bounds
		{
			get
			{
				return bounds;
			}
		}
	}
}
