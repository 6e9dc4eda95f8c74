/*
 * Draws a coloured line or arrow between two board squares, parsed from a short text code. The
 * constructor sets the colour, the line type and both squares. Render turns the squares into
 * cell-centre pixels, draws the line with a width and dash style taken from the type, and adds a
 * triangular head for arrows.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using Rendario.Chess.Gamer;

namespace Rendario.Controls
{
	public class LineMarker : Marker
	{
		LineMarkerType subType;
		byte from;
		byte to;

		// pen widths by LineMarkerType
		static int[] widths={1, 1, 1, 1, 2, 4, 6, 8, 2};

		/// <summary>
		/// Parses "L", the colour's symbol and the type's digit (both may be left out), the squares from and to: "LA3e2e4"
		/// </summary>
		public LineMarker(string str) : base()
		{
			type=MarkerType.Line;
			subType=LineMarkerType.Solid2;
			// n is the index of the from square's letter, since the last four characters are the
			// two squares: "LA3e2e4" gives n = 3, so characters 1 and 2 are options. n < 1 rejects
			// anything shorter than five characters.
			int n=str.Length-4;
			if (str[0]!='L' || n<1)
				throw new ArgumentException("LineMarker : "+str);
			for (int i=1; i<n; i++)
			{
				int clr=colorSymbols.IndexOf(str[i]);
				if (clr!=-1)
					color=(MarkerColor)clr;
				else if (str[i]>='1' && str[i]<='7')
					subType=(LineMarkerType)(str[i]-'0');
				else
					throw new ArgumentException("LineMarker : "+str);
			}
			if (!Utils.InAH(str[n]) || !Utils.In18(str[n+1]) || !Utils.InAH(str[n+2]) || !Utils.In18(str[n+3]))
				throw new ArgumentException("LineMarker : "+str);
			from=Utils.LetterDigitToByte(Char.ToLower(str[n]), str[n+1]);
			to=Utils.LetterDigitToByte(Char.ToLower(str[n+2]), str[n+3]);
		}

		public LineMarkerType SubType
		{
			get
			{
				return subType;
			}
			set
			{
				subType=value;
			}
		}

		public override void Render(Graphics g, int x, int y, int cellSize, bool invert)
		{
			Point p1=Utils.ByteToColRow(from, invert);
			Point p2=Utils.ByteToColRow(to, invert);
			// Rows count from the bottom, so 7 - Y puts row 0 in the lowest cell.
			int x1=x+p1.X*cellSize+cellSize/2+1;
			int y1=y+(7-p1.Y)*cellSize+cellSize/2+1;
			int x2=x+p2.X*cellSize+cellSize/2+1;
			int y2=y+(7-p2.Y)*cellSize+cellSize/2+1;

			Pen pen=new Pen(pens[(int)color].Color, widths[(int)subType]);
			if (subType==LineMarkerType.Dash)
				pen.DashStyle=DashStyle.Dash;
			else if (subType==LineMarkerType.DashDot)
				pen.DashStyle=DashStyle.DashDot;
			g.DrawLine(pen, x1, y1, x2, y2);
			pen.Dispose();

			if (subType==LineMarkerType.Arrow)
			{
				// the head at the square to
				double len=Math.Sqrt((x2-x1)*(x2-x1)+(y2-y1)*(y2-y1));
				if (len==0)
					return;
				// This step along the line is a third of a cell long. The head's back corners lie
				// that far behind the tip and half as far to either side.
				double dx=(x2-x1)/len*cellSize/3;
				double dy=(y2-y1)/len*cellSize/3;
				Point[] head={new Point(x2, y2),
					new Point((int)(x2-dx-dy/2), (int)(y2-dy+dx/2)),
					new Point((int)(x2-dx+dy/2), (int)(y2-dy-dx/2))};
				Brush brush=new SolidBrush(pens[(int)color].Color);
				g.FillPolygon(brush, head);
				brush.Dispose();
			}
		}
	}
}
