using System.Collections;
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
		/// <summary>
		/// Setting the same value again does not call OnSelectedChanged.
		/// </summary>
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

		/// <summary>
		/// Elements without their own bounds report an empty rectangle at the origin.
		/// </summary>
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
		// background of the selected element
		private static Brush selectedBrush = new SolidBrush(Color.SkyBlue);
		// individual fragments
		private StringAndPos[] fragments;
		// rectangle
		private Rectangle bounds;
		// end point for next element
		private Point endPoint;

		/// <summary>
		/// Lays the text out by words from the start point, a line that reaches the right edge
		/// goes on at the left edge
		/// </summary>
		/// <param name="g">Graphical context to measure the text</param>
		/// <param name="text">Text</param>
		/// <param name="font">Font</param>
		/// <param name="brush">Brush</param>
		/// <param name="start">Where the text begins (the end point of the element before)</param>
		/// <param name="left">Left edge of the lines</param>
		/// <param name="right">Right edge of the lines</param>
		public TextElement(Graphics g, string text, Font font, Brush brush, Point start, int left, int right)
		{
			this.text = text;
			this.font = font;
			this.brush = brush;
			ArrayList list = new ArrayList();
			bounds = new Rectangle(start, new Size(0, 0));
			region = new Region(bounds);
			int x = start.X;
			int y = start.Y;
			string line = "";
			// Runs of whitespace are dropped and words are rejoined by single spaces.
			foreach (string word in text.Split(new char[] {' ', '\t', '\n', '\r'}))
			{
				if (word.Length == 0) continue;
				string s = (line.Length == 0) ? word : line + " " + word;
				// A word wraps when it would pass right, unless it is the first word at the left
				// edge; a word wider than a whole line then stays put instead of wrapping forever.
				// A first word that does not fit after the previous element's end moves to the
				// next line.
				if (x + (int)g.MeasureString(s, font).Width > right && (line.Length > 0 || x > left))
				{
					// the word goes to the next line
					if (line.Length > 0) AddFragment(list, g, line, x, y);
					x = left;
					y += font.Height;
					s = word;
				}
				line = s;
			}
			if (line.Length > 0) x = AddFragment(list, g, line, x, y);
			fragments = (StringAndPos[])list.ToArray(typeof(StringAndPos));
			// Leaves a gap of a third of the font height before the next element, e.g. 5 px for a
			// 15 px font. With no words, this is start plus the gap.
			endPoint = new Point(x + font.Height / 3, y);
		}

		// adds a line of the text, returns its right end
		private int AddFragment(ArrayList list, Graphics g, string line, int x, int y)
		{
			list.Add(new StringAndPos(line, x, y));
			Rectangle r = new Rectangle(x, y, (int)g.MeasureString(line, font).Width, font.Height);
			// The first fragment replaces the zero-size rectangle at start, so the bounds are not
			// stretched back to it.
			if (list.Count == 1) bounds = r;
			else bounds = Rectangle.Union(bounds, r);
			// Hit testing and the selection background use this union of line rectangles, not the
			// bounds.
			region.Union(r);
			return r.Right;
		}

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
			if (selected) g.FillRegion(selectedBrush, region);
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
