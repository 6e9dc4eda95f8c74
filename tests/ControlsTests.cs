/*
 * Drives the Board and Notation controls on real forms. Subclasses expose the protected mouse and
 * paint handlers, clicks land in the middle of a square's cell, and a painted Bitmap is read pixel
 * by pixel. Square names become 0x88 bytes through Utils, and cell corners follow
 * Board.InvertBoard, so a square is found whichever way the board is turned. Animation and
 * blinking are awaited by pumping the message loop up to a deadline. Every test builds its own
 * form and position.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Rendario.Chess.Gamer;
using Rendario.Controls;
using Xunit;

namespace Rendario.Tests
{
	public class ControlsTests
	{
		/// <summary>
		/// Cell size in pixels handed to ChessArt; all the pixel arithmetic below assumes it.
		/// </summary>
		const int Cell = 30;

		class TestBoard : Board
		{
			public TestBoard() : base(ChessArt.Board(Cell), ChessArt.Pieces(Cell)) {}
			/// <summary>
			/// Sends the down and up pair that a click gives, at a point in the control.
			/// </summary>
			public void Press(int x, int y)
			{
				MouseEventArgs e = new MouseEventArgs(MouseButtons.Left, 1, x, y, 0);
				OnMouseDown(e);
				OnMouseUp(e);
			}
			public void Click(string sq)
			{
				Point p = Corner(this, sq);
				Press(p.X + Cell / 2, p.Y + Cell / 2);
			}
			/// <summary>
			/// Paints the whole control into a new bitmap; each call paints afresh, so a check
			/// after a property change sees the new state.
			/// </summary>
			public Bitmap Shot()
			{
				Bitmap bmp = new Bitmap(Width, Height);
				Graphics g = Graphics.FromImage(bmp);
				OnPaint(new PaintEventArgs(g, ClientRectangle));
				g.Dispose();
				return bmp;
			}
		}

		class TestNotation : Notation
		{
			public void Click(int x, int y) { OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, x, y, 0)); }
			public Point Scroll { get { return ScrollPosition; } }
		}

		static byte Sq(string s) { return Utils.LetterDigitToByte(s[0], s[1]); }

		// the upper left corner of the square's cell on the board
		static Point Corner(Board b, string sq)
		{
			Point p = Utils.ByteToColRow(Sq(sq), b.InvertBoard);
			// Rows counted from rank 1 are turned to count from the top, and each cell starts one
			// pixel in from the board's edge.
			return new Point(p.X * Cell + 1, (7 - p.Y) * Cell + 1);
		}

		static Color At(TestBoard b, string sq, int dx, int dy)
		{
			Point p = Corner(b, sq);
			return b.Shot().GetPixel(p.X + dx, p.Y + dy);
		}

		static void Same(Color expected, Color actual) { Assert.Equal(expected.ToArgb(), actual.ToArgb()); }

		static TestBoard Show(Form f, string fen)
		{
			TestBoard b = new TestBoard();
			f.Controls.Add(b);
			f.Show();
			Rules r = new Rules();
			if (fen == null) r.SetInitialPosition(); else r.LoadFEN(fen);
			b.Position = r;
			return b;
		}

		static void Wait(ref bool done)
		{
			// Pumps the message loop until an event handler sets the flag or ten seconds pass; on
			// timeout it returns silently, and the test's later asserts fail instead.
			DateTime end = DateTime.Now.AddSeconds(10);
			while (!done && DateTime.Now < end)
			{
				Application.DoEvents();
				System.Threading.Thread.Sleep(10);
			}
		}

		[Fact]
		public void BoardDrawsThePositionInvertedOrNot()
		{
			using (Form f = new Form())
			{
				TestBoard b = Show(f, null);
				// Upright: a pixel near the top middle of a cell shows the piece's colour, a
				// corner pixel shows the square's own colour, and an empty e4 stays light in the
				// middle.
				Same(Color.White, At(b, "e2", Cell / 2, 4));
				Same(Color.Black, At(b, "e7", Cell / 2, 4));
				Same(ChessArt.Light, At(b, "e2", 3, 3));
				Same(ChessArt.Dark, At(b, "d2", 3, 3));
				Same(ChessArt.Light, At(b, "e4", Cell / 2, 4));
				b.InvertBoard = true;
				// Turned: e2 lies in column 3 and row 1 from the top, computed here by hand rather
				// than through Corner, which gives pixel (106, 35).
				Same(Color.White, b.Shot().GetPixel(3 * Cell + 1 + Cell / 2, Cell + 5));
				Same(Color.Black, At(b, "e7", Cell / 2, 4));
				// an off-board square stays off the inverted board
				Assert.Equal(new Point(-1, -1), Utils.ByteToColRow(0x88, true));
			}
		}

		[Fact]
		public void BoardSelectsShowsLegalSquaresAndMakesMoves()
		{
			using (Form f = new Form())
			{
				TestBoard b = Show(f, null);
				Move made = new Move();
				int moves = 0;
				b.MoveMade += delegate(object sender, MoveMadeEventArgs e) { made = e.UserMove; moves++; };
				b.Click("e7");
				// Colours are read at the cell's left edge, where highlights show. e7 holds a
				// piece of the side not to move, so clicking it selects nothing. Clicking e2 turns
				// it blue and its two legal targets green, while e5 stays plain.
				Same(ChessArt.Dark, At(b, "e7", 0, Cell / 2));
				b.Click("e2");
				Same(Color.Blue, At(b, "e2", 0, Cell / 2));
				Same(Color.Green, At(b, "e3", 0, Cell / 2));
				Same(Color.Green, At(b, "e4", 0, Cell / 2));
				Same(ChessArt.Dark, At(b, "e5", 0, Cell / 2));
				b.ShowHighlighted = false;
				Same(ChessArt.Dark, At(b, "e3", 0, Cell / 2));
				b.ShowHighlighted = true;
				// A click on a square that is not a target makes no move. A click on e4 then
				// raises MoveMade once, with the pawn moved and the other side to move.
				b.Click("e5");
				Assert.Equal(0, moves);
				b.Click("e4");
				Assert.Equal(1, moves);
				Assert.Equal("e2e4", made.FullString);
				Assert.Equal(Figures.Pawn, b.Position.Board[Sq("e4")]);
				Assert.Equal(1, b.Position.Player);
				Same(ChessArt.Light, At(b, "e2", 0, Cell / 2));

				// While Locked, clicks neither select nor move; after unlocking, black's e7e5
				// becomes the second move.
				b.Locked = true;
				b.Click("e7");
				b.Click("e5");
				Assert.Equal(1, moves);
				Same(ChessArt.Dark, At(b, "e7", 0, Cell / 2));
				b.Locked = false;
				b.Click("e7");
				b.Click("e5");
				Assert.Equal(2, moves);
			}
		}

		[Fact]
		public void PawnOnTheLastRankChoosesItsFigure()
		{
			using (Form f = new Form())
			{
				TestBoard b = Show(f, "7k/P7/8/8/8/8/8/7K w - -");
				int moves = 0;
				b.MoveMade += delegate { moves++; };
				b.Click("a7");
				b.Click("a8");
				// Moving to the last rank raises no MoveMade yet; a chooser of four cells opens in
				// the middle of the board instead.
				Assert.Equal(0, moves);
				// the chooser in the middle: knight, bishop, rook, queen
				int left = (8 * Cell + 2 - 4 * Cell) / 2, top = (8 * Cell + 2 - Cell) / 2;
				// The board is 8*Cell+2 = 242 pixels wide, so left = 61 and top = 106; the pixel
				// four to the left of the chooser is Silver, and the fourth cell shows the white
				// queen.
				Same(Color.Silver, b.Shot().GetPixel(left - 4, top));
				Same(Color.White, b.Shot().GetPixel(left + 3 * Cell + Cell / 2, top + 4));
				// Pressing the middle of the second cell, x = 106, picks the bishop and completes
				// the move. Pixel (57, 106) lies on b5 and shows the light square again once the
				// chooser is gone.
				b.Press(left + Cell + Cell / 2, top + Cell / 2);
				Assert.Equal(1, moves);
				Assert.Equal(Figures.Bishop, b.Position.Board[Sq("a8")]);
				Same(ChessArt.Light, b.Shot().GetPixel(left - 4, top));
			}
		}

		[Fact]
		public void BoardAnimatesMovesAndBlinksCells()
		{
			using (Form f = new Form())
			{
				TestBoard b = Show(f, null);
				bool animated = false, blinked = false;
				Move done = new Move();
				b.MoveAnimated += delegate(object sender, MoveMadeEventArgs e) { done = e.UserMove; animated = true; };
				b.BlinkEnded += delegate { blinked = true; };
				// AnimateMove takes a Move from the position and raises MoveAnimated when done;
				// afterwards the knight stands on f3 and g1 is empty.
				b.AnimateMove(b.Position.SquaresToMove(Sq("g1"), Sq("f3")));
				Wait(ref animated);
				Assert.Equal("g1f3", done.FullString);
				Assert.Equal(Figures.Knight, b.Position.Board[Sq("f3")]);
				Same(Color.White, At(b, "f3", Cell / 2, 4));
				Same(ChessArt.Dark, At(b, "g1", Cell / 2, 4));
				// BlinkCell finishes with BlinkEnded; only its arrival within the deadline is
				// checked.
				b.BlinkCell(Sq("f3"));
				Wait(ref blinked);
				Assert.True(blinked);
			}
		}

		[Fact]
		public void MarkersAreParsedAndDrawn()
		{
			// Cell markers use a FEN-like grid from rank 8 down, with digits skipping squares and
			// two letters per marked square. In 4DO3 four squares are skipped, so the marker lands
			// on e4, and AS7 marks a2. LC3e2e4 adds a line from e2 to e4.
			Marker[] m = Marker.ParseString("#S(8/8/8/8/4DO3/8/AS7/8) LC3e2e4");
			Assert.Equal(3, m.Length);
			CellMarker c = (CellMarker)m[0];
			Assert.Equal(CellMarkerType.BoldCircle, c.SubType);
			Assert.Equal(MarkerColor.Green, c.Clr);
			Assert.Equal(Sq("e4"), c.Cell);
			Assert.Equal(Sq("a2"), ((CellMarker)m[1]).Cell);
			Assert.Equal(LineMarkerType.Solid1, ((LineMarker)m[2]).SubType);
			Assert.Equal(MarkerColor.Blue, m[2].Clr);
			// Each malformed string, whether grid or line, throws Exception with the same message.
			foreach (string bad in new string[] { "#S(9)", "#S(AZ)", "#S(8/8", "Lzz9", "LQe2e4", "LA3e2x" })
				Assert.Equal("Invalid format", Assert.Throws<Exception>(delegate { Marker.ParseString(bad); }).Message);
			// The older syntax, with a colon before the square, is parsed by its own method.
			m = Marker.ParseStringOld("A:e4 LD3e2e4");
			Assert.Equal(CellMarkerType.Rect, ((CellMarker)m[0]).SubType);
			Assert.Equal(MarkerColor.Blue, m[1].Clr);

			using (Form f = new Form())
			{
				TestBoard b = Show(f, null);
				b.Markers = Marker.ParseString("#S(8/8/8/8/4DO3/8/8/8) LC3e2e4");
				// The blue line from e2 to e4 crosses the middle of e3; the green circle on e4 is
				// drawn in Color.Lime at its edge.
				Same(Color.Blue, At(b, "e3", Cell / 2, Cell / 2));
				Same(Color.Lime, At(b, "e4", 1, Cell / 2));
				m = Marker.ParseString("LA7a1h8");
				m[0].Clr = MarkerColor.Orange;
				((LineMarker)m[0]).SubType = LineMarkerType.Arrow;
				// Assigning Markers replaces the earlier set: the orange arrow from a1 to h8
				// crosses d4, and e3 loses the old line.
				b.Markers = m;
				Same(Color.Orange, At(b, "d4", Cell / 2, Cell / 2));
				Same(ChessArt.Dark, At(b, "e3", Cell / 2, Cell / 2));
			}
		}

		[Fact]
		public void NotationShowsMovesCommentsAndVariants()
		{
			string pgn = Path.GetTempFileName();
			// One game with a comment long enough to wrap, a variant holding a nested variant, and
			// a second variant on the same move.
			File.WriteAllText(pgn, "[Event \"x\"]\n\n1. e4 {A long comment about the pawn of the king that wraps} e5 (1... c5 2. Nf3 (2. Nc3 Nc6) d6) (1... e6) 2. Nf3 Nc6 3. Bb5 a6 4. Ba4 Nf6 5. O-O Be7 6. Re1 b5 *\n\n");
			Nota g = new Nota();
			g.OpenPGNFile(pgn);
			Assert.Equal(ErrorType.Ok, g.ReadNextPGN());
			g.ClosePGNFile();
			using (Form f = new Form())
			{
				TestNotation n = new TestNotation();
				n.Size = new Size(200, 60);
				f.Controls.Add(n);
				f.Show();
				// Gamer is set before MaxCounter, which here shows the whole game.
				n.Gamer = g;
				n.MaxCounter = g.MaxCounter;
				string text = "";
				foreach (TextElement el in n.Elements)
				{
					text += el.Text + " ";
					// Every element is laid out left of the vertical scroll bar, inside the
					// 200-pixel width.
					Assert.True(el.Bounds.Right <= 200 - SystemInformation.VerticalScrollBarWidth);
				}
				Assert.Equal("[...] 1.e4 A long comment about the pawn of the king that wraps e5 ( 1...c5 2.Nf3 ( 2.Nc3 Nc6 ) d6 ) ( 1...e6 ) 2.Nf3 Nc6 3.Bb5 a6 4.Ba4 Nf6 5.0-0 Be7 6.Re1 b5 ", text);
				// Element 2, the long comment, wraps onto more than one line, and text taller than
				// 60 pixels brings a vertical scroll bar.
				Assert.True(n.Elements[2].Bounds.Height > n.Font.Height);
				Assert.True(n.VScroll);

				int changes = 0;
				n.Elements.SelectedChanged += delegate { changes++; };
				MoveElement e5 = (MoveElement)n.Elements[3];
				// A click on e5 selects it and raises SelectedChanged once. Setting
				// SelectedCounter in code raises it too and scrolls the selection into the
				// 60-pixel view.
				n.Click(e5.Bounds.X + 2, e5.Bounds.Y + 2);
				Assert.Equal(1, changes);
				Assert.Equal(e5.Counter, n.SelectedCounter);
				MoveElement last = (MoveElement)n.Elements[n.Elements.Count - 1];
				n.SelectedCounter = last.Counter;
				Assert.Equal(2, changes);
				Assert.Same(last, n.Elements.SelectedElement);
				Assert.True(last.Bounds.Bottom - n.Scroll.Y <= 60);

				// Cutting at e5 keeps its variants: [...], 1.e4, the comment, e5 and the twelve
				// parts of the two variants make 16. The selected last move lies past the cut, so
				// the selection is cleared to -1.
				n.MaxCounter = e5.Counter;
				Assert.Equal(16, n.Elements.Count);
				Assert.Equal(-1, n.SelectedCounter);
				// Enlarging the control drops the scroll bar; assigning the same game again leaves
				// a single element.
				n.Size = new Size(400, 300);
				Assert.False(n.VScroll);
				n.Gamer = g;
				Assert.Equal(1, n.Elements.Count);
			}
		}
	}
}
