/*
 * Defines board markers, which are cell symbols and lines drawn over a board, plus a parser that
 * turns a whitespace-separated text into a Marker array. Marker holds the shared kind and color, a
 * table of pens indexed by color and the symbol strings for parsing; each subclass draws itself
 * with Render. ParseString builds a LineMarker from each token beginning with 'L' and decodes
 * "#S(...)" tokens into CellMarkers. ParseStringOld reads an older token form in which each
 * non-line token names one rectangle marker by color letter and cell.
 */
using System;
using System.Drawing;
using System.Collections;

namespace Rendario.Controls
{
	public abstract class Marker
	{
		protected MarkerType type;
		protected MarkerColor color;

		/// <summary>
		/// Indexed by (int)MarkerColor, so the order must match that enum: Red, Green, Yellow,
		/// Blue, Orange.
		/// </summary>
		protected static Pen[] pens={new Pen(Color.Red), new Pen(Color.Lime), new Pen(Color.Yellow), new Pen(Color.Blue), new Pen(Color.Orange)};
		/// <summary>
		/// A character's position here is cast straight to MarkerColor.
		/// </summary>
		protected static string colorSymbols="ADIC";
		/// <summary>
		/// A character's position here is cast straight to CellMarkerType, so the order must match
		/// that enum.
		/// </summary>
		protected static string typeSymbols="SO+*D-RX";
		
		/// <summary>
		/// Renders the marker into graphics context
		/// </summary>
		/// <param name="g">Graphics context</param>
		/// <param name="x">X-coordinate of the left upper corner of the left upper cell of the board</param>
		/// <param name="y">Y-coordinate of the left upper corner of the left upper cell of the board</param>
		/// <param name="cellSize">The size of the one cell</param>
		/// <param name="invert">True if board is inverted</param>
		public abstract void Render(Graphics g, int x, int y, int cellSize, bool invert);

		public Marker()
		{
			type=MarkerType.Unknown;
		}

		public MarkerColor Clr
		{
			get
			{
				return color;
			}
			set
			{
				color=value;
			}
		}

		public MarkerType Type
		{
			get
			{
				return type;
			}
		}

		public static Marker[] ParseString(string str)
		{
			if (str==null)
				return null;
			string[] pieces=str.Split(new char[] {' ', '\t', '\n', '\r'});
			ArrayList l=new ArrayList();
			foreach (string item in pieces)
			{
				// Tokens of two characters or fewer are skipped silently.
				if (item==null || item.Length<=2)
					continue;

				// Parsing line markers
				if (item[0]=='L')
				{
					// Any failure in the LineMarker constructor is reported as the same generic
					// format exception.
					try 
					{
						l.Add(new LineMarker(item));
					}
					catch 
					{
						throw new Exception("Invalid format");
					}
				}
				// Parsing sequences
				else if (item[0]=='#' && item[1]=='S')
				{
					if (item.Length<4)
						throw new Exception("Invalid format");
					if (item[2]!='(')
						throw new Exception("Invalid format");
					int col=0;
					int row=7;
					// Stops before the last character, which must be the closing parenthesis
					// checked after the loop.
					for (int i=3; i<item.Length-1; i++)
					{
						char ch=item[i];
						if (Char.IsDigit(ch))
						{
							col+=ch-'0';
							// Reaching exactly column 8 wraps to 0 without changing the row; only
							// '/' changes the row.
							if (col>8)
								throw new Exception("Invalid format");
							if (col==8)
								col=0;
						}
						else if (ch=='/')
						{
							row--;
							if (row<0)
								throw new Exception("Invalid format");
						}
						else
						{
							int clr=colorSymbols.IndexOf(ch);
							if (clr==-1)
								throw new Exception("Invalid format");
							// A color letter must be followed by a type letter before the closing
							// character.
							if (i+1==item.Length-1)
								throw new Exception("Invalid format");
							ch=item[i+=1];
							int type=typeSymbols.IndexOf(ch);
							if (type==-1)
								throw new Exception("Invalid format");
							l.Add(new CellMarker((CellMarkerType)type, (MarkerColor)clr, Rendario.Chess.Gamer.Utils.ColRowToByte(col, row)));
							col++;
							if (col>8)
								throw new Exception("Invalid format");
							if (col==8)
								col=0;
						}
					}
					if (item[item.Length-1]!=')')
						throw new Exception("Invalid format");
				}
			}
			return (Marker[])l.ToArray(typeof(Marker));
		}

		public static Marker[] ParseStringOld(string str)
		{
			if (str==null)
				return null;
			string[] pieces=str.Split(new char[] {' ', '\t', '\n', '\r'});
			ArrayList l=new ArrayList();
			foreach (string item in pieces)
			{
				if (item==null || item.Length<=2)
					continue;

				// Parsing line markers
				if (item[0]=='L')
				{
					try 
					{
						Marker m=new LineMarker(item);
						m.Clr=MarkerColor.Blue;
						l.Add(m);
					}
					catch 
					{
						throw new Exception("Invalid format");
					}
				}
				else
				{
					// The old color letters are remapped: position 2 becomes 1, position 1 becomes
					// 3, an unknown letter becomes 0, and positions 0 and 3 stay as they are.
					int clr=colorSymbols.IndexOf(item[0]);
					if (clr==2)
						clr=1;
					else if (clr==1)
						clr=3;
					if (clr==-1)
						clr=0;
					// The cell is read from the third and fourth characters; the second character
					// is not used.
					byte cell=Rendario.Chess.Gamer.Utils.LetterDigitToByte(item[2], item[3]);
					l.Add(new CellMarker(CellMarkerType.Rect, (MarkerColor)clr, cell));
				}
			}
			return (Marker[])l.ToArray(typeof(Marker));
		}

	}


	public enum MarkerType
	{
		Unknown,
		Marker,
		Line
	}

	public enum CellMarkerType
	{
		Rect, BoldCircle, Plus, Star, Romb, Minus, Circle, Cross
	}

	public enum LineMarkerType
	{
		Dash=1, DashDot, Solid1, Solid2, Solid4, Solid6, Solid8, Arrow
	}

	public enum MarkerColor
	{
		Red, Green, Yellow, Blue, Orange
	}

	public class CellMarker : Marker
	{
		/// <summary>
		/// Which symbol Render draws in the cell.
		/// </summary>
		CellMarkerType subType;
		/// <summary>
		/// The cell as a byte board index, converted with Rendario.Chess.Gamer.Utils.ByteToColRow
		/// when drawn.
		/// </summary>
		byte cell;


		public CellMarker() : base() 
		{
			type=MarkerType.Marker;
		}

		public CellMarker(CellMarkerType stype, MarkerColor color, byte cell) : base() 
		{
			type=MarkerType.Marker;
			this.subType=stype;
			this.color=color;
			this.cell=cell;
		}

		public CellMarkerType SubType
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

		public byte Cell
		{
			get
			{
				return cell;
			}
			set
			{
				cell=value;
			}
		}

		public override void Render(Graphics g, int x, int y, int cellSize, bool invert)
		{
			int dx, dy;
			Point p=Rendario.Chess.Gamer.Utils.ByteToColRow(cell, invert);
			dx=x+p.X*cellSize;
			// The row is flipped so that row 7 is drawn at the top at y, and row 0 at the bottom.
			dy=y+(7-p.Y)*cellSize;

			Pen pen=pens[(int)color];
			switch (subType)
			{
				case CellMarkerType.Rect:
					// Each shape is drawn as two or three offset strokes to get a thicker outline
					// at a single-pixel pen width.
					g.DrawRectangle(pen, dx+1, dy+1, cellSize-1, cellSize-1);
					g.DrawRectangle(pen, dx+2, dy+2, cellSize-3, cellSize-3);
					break;
				case CellMarkerType.BoldCircle:
					g.DrawEllipse(pen, dx+1, dy+1, cellSize-1, cellSize-1);
					g.DrawEllipse(pen, dx+2, dy+2, cellSize-3, cellSize-3);
					break;
				case CellMarkerType.Plus:
					g.DrawLine(pen, dx+cellSize/2-1, dy+3, dx+cellSize/2-1, dy+cellSize-3);
					g.DrawLine(pen, dx+cellSize/2, dy+2, dx+cellSize/2, dy+cellSize-2);
					g.DrawLine(pen, dx+cellSize/2+1, dy+3, dx+cellSize/2+1, dy+cellSize-3);
					g.DrawLine(pen, dx+3, dy+cellSize/2-1, dx+cellSize-3, dy+cellSize/2-1);
					g.DrawLine(pen, dx+2, dy+cellSize/2, dx+cellSize-2, dy+cellSize/2);
					g.DrawLine(pen, dx+3, dy+cellSize/2+1, dx+cellSize-3, dy+cellSize/2+1);
					break;
				case CellMarkerType.Minus:
					g.DrawLine(pen, dx+3, dy+cellSize/2-1, dx+cellSize-3, dy+cellSize/2-1);
					g.DrawLine(pen, dx+2, dy+cellSize/2, dx+cellSize-2, dy+cellSize/2);
					g.DrawLine(pen, dx+3, dy+cellSize/2+1, dx+cellSize-3, dy+cellSize/2+1);
					break;
				case CellMarkerType.Circle:
					g.DrawEllipse(pen, dx+1, dy+1, cellSize-1, cellSize-1);
					break;
				case CellMarkerType.Cross:
					g.DrawLine(pen, dx+1, dy+1, dx+cellSize, dy+cellSize);
					g.DrawLine(pen, dx+2, dy+1, dx+cellSize, dy+cellSize-1);
					g.DrawLine(pen, dx+1, dy+2, dx+cellSize-1, dy+cellSize);
					g.DrawLine(pen, dx+1, dy+cellSize, dx+cellSize, dy+1);
					g.DrawLine(pen, dx+1, dy+cellSize-1, dx+cellSize-1, dy+1);
					g.DrawLine(pen, dx+2, dy+cellSize, dx+cellSize, dy+2);
					break;
				case CellMarkerType.Star:
					// Star is the Plus and Cross strokes drawn together.
					g.DrawLine(pen, dx+cellSize/2-1, dy+3, dx+cellSize/2-1, dy+cellSize-3);
					g.DrawLine(pen, dx+cellSize/2, dy+2, dx+cellSize/2, dy+cellSize-2);
					g.DrawLine(pen, dx+cellSize/2+1, dy+3, dx+cellSize/2+1, dy+cellSize-3);
					g.DrawLine(pen, dx+3, dy+cellSize/2-1, dx+cellSize-3, dy+cellSize/2-1);
					g.DrawLine(pen, dx+2, dy+cellSize/2, dx+cellSize-2, dy+cellSize/2);
					g.DrawLine(pen, dx+3, dy+cellSize/2+1, dx+cellSize-3, dy+cellSize/2+1);
					g.DrawLine(pen, dx+1, dy+1, dx+cellSize, dy+cellSize);
					g.DrawLine(pen, dx+2, dy+1, dx+cellSize, dy+cellSize-1);
					g.DrawLine(pen, dx+1, dy+2, dx+cellSize-1, dy+cellSize);
					g.DrawLine(pen, dx+1, dy+cellSize, dx+cellSize, dy+1);
					g.DrawLine(pen, dx+1, dy+cellSize-1, dx+cellSize-1, dy+1);
					g.DrawLine(pen, dx+2, dy+cellSize, dx+cellSize, dy+2);
					break;
				case CellMarkerType.Romb:
					g.DrawLine(pen, dx+1, dy+1+cellSize/2, dx+cellSize/2+1, dy+1);
					g.DrawLine(pen, dx+cellSize/2+1, dy+1, dx+cellSize, dy+cellSize/2);
					g.DrawLine(pen, dx+cellSize, dy+cellSize/2, dx+cellSize/2, dy+cellSize);
					g.DrawLine(pen, dx+cellSize/2, dy+cellSize, dx+1, dy+1+cellSize/2);
					g.DrawLine(pen, dx+1+1, dy+1+cellSize/2, dx+cellSize/2+1, dy+1+1);
					g.DrawLine(pen, dx+cellSize/2+1, dy+1+1, dx+cellSize-1, dy+cellSize/2);
					g.DrawLine(pen, dx+cellSize-1, dy+cellSize/2, dx+cellSize/2, dy+cellSize-1);
					g.DrawLine(pen, dx+cellSize/2, dy+cellSize-1, dx+1+1, dy+1+cellSize/2);
					break;
			}
		}
	}
}
