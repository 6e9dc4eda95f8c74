/*
 * Draws a chess position on a control sized from the board bitmap and turns mouse clicks into
 * moves. Rendering has two layers: RenderPosition draws squares and pieces into buffer, and
 * RenderCells copies buffer into buffer2 and draws markers and selection, target and hover frames
 * over it, so overlay changes need only the second step. A click selects a piece through the Rules
 * object and highlights its targets. A second click on a target either performs the move, raising
 * MoveMade, or enters promotion mode until a piece is picked. Two timers drive a blinking piece
 * and an animated move; the animated move changes the Rules object only when the animation ends,
 * and MoveAnimated is then raised.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using Rendario.Chess.Gamer;

namespace Rendario.Controls
{
	/// <summary>
	/// Carries the move to MoveMade and MoveAnimated handlers.
	/// </summary>
	public class MoveMadeEventArgs : EventArgs
	{
		Move move;

		public MoveMadeEventArgs(Move move)
		{
			this.move = move;
		}

		public Move UserMove
		{
			get { return move; }
			set { move = value; }
		}
	}

	public partial class Board : Control
	{
		enum BoardMode
		{
			Board,
			Promotion
		}

		public event EventHandler BlinkEnded;
		public event MoveMadeEventHandler MoveMade;
		public event MoveMadeEventHandler MoveAnimated;

		/// <summary>
		/// Inset in pixels of the clickable promotion choices inside promoRect.
		/// </summary>
		private const int indent = 9;

		//////////////////////
		// Graphics members //
		//////////////////////

		// Buffer bitmap
		private Bitmap buffer;
		// Buffer for rendering
		private Bitmap buffer2;

		private static Pen blackPen	= new Pen(Color.Black);
		private static Pen selectPen = new Pen(Color.Blue);
		private static Pen hoverPen	= new Pen(Color.Gray);
		private static Pen highlightPen = new Pen(Color.Green);
		private static Brush backBrush = new SolidBrush(Color.Silver);

		/// <summary>
		/// Height of one board square in the board bitmap.
		/// </summary>
		private int cellSize;
		private int pcsSize;
		/// <summary>
		/// Eight squares plus a 1-pixel border on each side.
		/// </summary>
		private int brdSize;
		private Bitmap brdBitmap;
		private Bitmap pcsBitmap;
		private ImageAttributes imgAttr;

		private Rectangle[] brdRect;
		private Rectangle[] pcsRect;

		///////////////
		// Misc      //
		///////////////

		private bool locked;
		private bool invert;
		private bool showHighlighted;
		/// <summary>
		/// 0x88 is the "no cell" value, the same value PointToByte returns for points off the
		/// board.
		/// </summary>
		private byte selectedCell = 0x88;
		private byte hoverCell = 0x88;
		private byte[] highlightedCells = null;
		private Marker[] markers = null;

		private BoardMode mode;
		private Rules pos;
		private Timer blinkTimer;
		private byte blinkCell = 0x88;
		/// <summary>
		/// Remaining blink ticks; odd values hide the blinking piece.
		/// </summary>
		private int blinkCount = 0;
		private Move animateMove;
		/// <summary>
		/// -1 means no animation is running; otherwise the percentage, 0 to 100, of the way from
		/// source to target.
		/// </summary>
		private int animatePosition = -1;
		private int animateInc = 1;
		private Timer animateTimer;
		private Move promotionMove;
		private Rectangle promoRect;

		/// <summary>
		/// Replacing the position returns to board mode, dropping any pending promotion choice, and
		/// redraws both layers.
		/// </summary>
		public new Rules Position
		{
			get { return pos; }
			set
			{
				pos = value;
				mode = BoardMode.Board;
				RedrawAll();
			}
		}

		public Marker[] Markers
		{
			get { return markers; }
			set
			{
				if (value == markers) return;
				markers = value;
				RedrawCells();
			}
		}

		/// <summary>
		/// Locking also clears the current selection and highlights.
		/// </summary>
		public bool Locked
		{
			get { return locked; }
			set
			{
				locked = value;
				Deselect();
			}
		}

		public bool InvertBoard
		{
			get { return invert; }
			set
			{
				if (invert == value)
				{
					invert = value;
					return;
				}
				invert = value;
				RedrawAll();
			}
		}

		public bool ShowHighlighted
		{
			get { return showHighlighted; }
			set
			{
				if (showHighlighted == value)
				{
					showHighlighted = value;
					return;
				}
				showHighlighted = value;
				RedrawAll();
			}
		}

		public Board(string brdBitmapStr, string pcsBitmapStr)
		{
			LoadBrd(brdBitmapStr);
			LoadPcs(pcsBitmapStr);

			blinkTimer = new Timer();
			blinkTimer.Interval = 300;
			blinkTimer.Tick += new EventHandler(BlinkTimerTick);

			animateTimer = new Timer();
			animateTimer.Interval = 100;
			animateTimer.Tick += new EventHandler(AnimateTimerTick);

			mode = BoardMode.Board;
			locked = false;
			invert = false;
			showHighlighted = true;
		}

		protected override void OnPaintBackground(PaintEventArgs e)
		{
		}

		/// <summary>
		/// Pressing shows a hover frame, dragging with the left button moves it, and releasing
		/// clears it and acts on the cell under the pointer.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			if (locked) return;
			if (mode == BoardMode.Promotion) return;
			SetHoverCell(PointToByte(e.X, e.Y));
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			if (locked) return;
			if (mode == BoardMode.Promotion) return;
			byte cell = PointToByte(e.X, e.Y);
			if (e.Button == MouseButtons.Left)
				SetHoverCell(cell);
			else
				SetHoverCell(0x88);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			if (locked) return;

			if (mode == BoardMode.Promotion)
			{
				// Clicks outside the inset area of promoRect are ignored. The index counts whole
				// cells from the inner left edge; with cellSize 40, a click 95 pixels in gives
				// index 2.
				if ((e.X < promoRect.Left + indent) || (e.X > promoRect.Right - indent)) return;
				if ((e.Y < promoRect.Top + indent) || (e.Y > promoRect.Bottom - indent)) return;
				int index = (e.X - (promoRect.Left + indent)) / cellSize;
				if ((index < 0) || (index > 3)) return;
				// 248 keeps all but the low three bits of EPiece; those bits are then set to
				// Figures.Knight plus the chosen index 0 to 3.
				promotionMove.EPiece &= 248;
				promotionMove.EPiece |= (byte)(Figures.Knight + index);
				mode = BoardMode.Board;
				PerformMove(promotionMove);
			}
			else
			{
				SetHoverCell(0x88);
				byte cell = PointToByte(e.X, e.Y);
				if (cell == 0x88) return;
				// A click that pos accepts for selection starts a new selection; otherwise the
				// click counts as a target only if it is one of the cells highlighted for the
				// current selection.
				if (pos.TryToSelect(cell))
				{
					pos.GenerateMoves(cell);
					highlightedCells = pos.MoveCells;
					selectedCell = cell;
					RedrawCells();
				}
				else if (selectedCell != 0x88)
				{
					byte sc = selectedCell;
					byte[] cells = highlightedCells;
					bool found = false;
					for (int i = 0; i < cells.Length; i++)
						if (cell == cells[i])
						{
							found = true;
							break;
						}
					if (!found) return;
					Move mv = pos.SquaresToMove(sc, cell);
					// A promotion move waits in promotionMove, and the next accepted click in
					// promotion mode completes it through PerformMove.
					if (mv.FPromotion)
					{
						promotionMove = mv;
						mode = BoardMode.Promotion;
						base.Invalidate();
					}
					else
						PerformMove(mv);
				}
			}
		}

		private void PerformMove(Move mv)
		{
			// FormSourceFlags and FormMateFlags take mv by reference after the move is made, so
			// MoveMade receives the move as they leave it; TurnColor passes the turn before the
			// board is redrawn.
			pos.MakeMove(mv);
			pos.FormSourceFlags(ref mv);
			pos.FormMateFlags(ref mv);
			pos.TurnColor();
			RenderPosition();
			Deselect();
			OnMoveMade(mv);
		}

		private void SetHoverCell(byte cell)
		{
			// Skipping an unchanged cell avoids rebuilding the overlay on every mouse move within
			// one square.
			if (hoverCell == cell) return;
			hoverCell = cell;
			RedrawCells();
		}

		//////////////////////
		// Graphics members //
		//////////////////////

		public void LoadBrd(string brdBitmapStr)
		{
			if (!File.Exists(brdBitmapStr))
				throw new ArgumentException("ChessGraphics::LoadBrd : File " + brdBitmapStr + " doesn't exist.");
			if (brdBitmap != null) brdBitmap.Dispose();

			brdBitmap = new Bitmap(brdBitmapStr);
			// The bitmap's height is one cell: a 40-pixel-high image gives cellSize 40 and a
			// 322x322 control. Both buffers are recreated at this size.
			cellSize = brdBitmap.Height;
			brdSize = cellSize * 8 + 2;
			Size = new Size(brdSize, brdSize);
			if (buffer != null) buffer.Dispose();
			buffer = new Bitmap(brdSize, brdSize);
			if (buffer2 != null) buffer2.Dispose();
			buffer2 = new Bitmap(brdSize, brdSize);

			FillBrdRects();
			RedrawAll();
		}

		public void LoadPcs(string pcsBitmapStr)
		{
			if (!File.Exists(pcsBitmapStr))
				throw new ArgumentException("ChessGraphics::LoadPcs : File " + pcsBitmapStr + " doesn't exist.");
			if (pcsBitmap != null) pcsBitmap.Dispose();

			pcsBitmap = new Bitmap(pcsBitmapStr);
			// a copy with alpha: Mono keys no colour in a 32bppRgb bitmap read from a file
			Bitmap copy = new Bitmap(pcsBitmap);
			pcsBitmap.Dispose();
			pcsBitmap = copy;
			pcsSize = pcsBitmap.Height;
			if (imgAttr != null) imgAttr.Dispose();
			imgAttr = new ImageAttributes();
			// The colour of the top-left pixel becomes transparent wherever pieces are drawn with
			// imgAttr.
			imgAttr.SetColorKey(pcsBitmap.GetPixel(0, 0), pcsBitmap.GetPixel(0, 0));
			
			FillPcsRects();
			RedrawAll();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (brdBitmap != null) brdBitmap.Dispose();
				if (pcsBitmap != null) pcsBitmap.Dispose();
				if (buffer != null) buffer.Dispose();
				if (buffer2 != null) buffer2.Dispose();
				if (imgAttr != null) imgAttr.Dispose();
				if (blinkTimer != null)
				{
					blinkTimer.Enabled = false;
					blinkTimer.Dispose();
				}
				if (animateTimer != null)
				{
					animateTimer.Enabled = false;
					animateTimer.Dispose();
				}
				brdBitmap = null;
				pcsBitmap = null;
				buffer = null;
				buffer2 = null;
				imgAttr = null;
				blinkTimer = null;
				animateTimer = null;
			}
			base.Dispose(disposing);
		}

		private void RenderPosition()
		{
			if (pos == null) return;
			if (brdBitmap == null || pcsBitmap == null || buffer == null) 
				throw new Exception("RenderPosition : object isn't initialized");

			byte[] state = pos.Board;

			Graphics g = Graphics.FromImage(buffer);
			// Rows run from 7 down to 0 with y = (7 - row) * cellSize + 1, so row 7 is at the top;
			// Utils.ColRowToByte maps screen column and row to a board index, taking invert into
			// account. The square image alternates by (col + row + 1) % 2, e.g. index 1 for column
			// 0, row 0.
			for (int row = 7; row >= 0; row--)
				for (int col = 0; col < 8; col++)
				{
					int index = Utils.ColRowToByte(col, row, invert);
					int piece = state[index];
					int x = col * cellSize + 1;
					int y = (7 - row) * cellSize + 1;
					g.DrawImage(brdBitmap, x, y, brdRect[(col + row + 1) % 2], GraphicsUnit.Pixel);
					if (piece > 0)
					{
						// The piece is hidden only while this cell is blinking and blinkCount is
						// odd.
						bool shown = !(index == blinkCell && blinkTimer.Enabled) || !(blinkCount % 2 == 1);
						// During an animation the moving piece is left off its source square and
						// drawn below at its interpolated position.
						if (animatePosition != -1 && index == animateMove.OldPos)
						{
							// do nothing
						}
						else if (shown)
							g.DrawImage(pcsBitmap, new Rectangle(x, y, pcsSize, pcsSize),
								pcsRect[piece].Left, pcsRect[piece].Top, pcsSize, pcsSize, GraphicsUnit.Pixel, imgAttr);
					}
				}

			// animate
			if (animatePosition != -1)
			{
				byte sq = animateMove.OldPos;
				Point pnt = Utils.ByteToColRow(sq, invert);
				int piece = state[sq];
				int x1 = pnt.X * cellSize + 1;
				int y1 = (7 - pnt.Y) * cellSize + 1;
				pnt = Utils.ByteToColRow(animateMove.NewPos, invert);
				int x2 = pnt.X * cellSize + 1;
				int y2 = (7 - pnt.Y) * cellSize + 1;
				// The piece is placed animatePosition percent of the way between the squares; e.g.
				// x1 1, x2 121 and position 40 give x3 = 1 + 48 = 49.
				double width = x2 - x1;
				double height = y2 - y1;
				width *= ((double)animatePosition / 100d);
				height *= ((double)animatePosition / 100d);
				int x3 = (int)(x1 + width);
				int y3 = (int)(y1 + height);
				bool shown = !(sq == blinkCell && blinkTimer.Enabled) || !(blinkCount % 2 == 1);
				if (shown)
					g.DrawImage(pcsBitmap, new Rectangle(x3, y3, pcsSize, pcsSize),
						pcsRect[piece].Left, pcsRect[piece].Top, pcsSize, pcsSize, GraphicsUnit.Pixel, imgAttr);
			}

			g.DrawRectangle(blackPen, 0, 0, brdSize - 1, brdSize - 1);

			g.Dispose();
		}

		private void RenderCells()
		{
			// copy board image
			Graphics g = Graphics.FromImage(buffer2);
			// buffer2 starts as a copy of the rendered position so overlays can be redrawn without
			// re-rendering squares and pieces.
			g.DrawImage(buffer, 0, 0);
			DrawCells(g);
			g.Dispose();
		}

		private void DrawMarkers(Graphics g)
		{
			if (markers == null) return;
			// draw cell markers first
			foreach (Marker m in markers)
				if (m is CellMarker)
					m.Render(g, 0, 0, cellSize, invert);
			// draw line markers on top of cell markers
			foreach (Marker m in markers)
				if (m is LineMarker)
					m.Render(g, 0, 0, cellSize, invert);
		}

		private void DrawCells(Graphics g)
		{
			DrawMarkers(g);

			// Later frames cover earlier ones: selection first, then targets, with hover on top.
			if (selectedCell != 0x88) DrawFrame(g, selectedCell, selectPen);

			if (showHighlighted && highlightedCells != null)
				foreach (byte highlightedCell in highlightedCells)
					DrawFrame(g, highlightedCell, highlightPen);

			if (hoverCell != 0x88) DrawFrame(g, hoverCell, hoverPen);
		}

		private void DrawFrame(Graphics g, byte cell, Pen pen)
		{
			int x, y;
			Point pt = Utils.ByteToColRow(cell, invert);
			x = pt.X * cellSize;
			y = (7 - pt.Y) * cellSize;
			// draw frame
			g.DrawRectangle(pen, x + 1, y + 1, cellSize - 1, cellSize - 1);
			g.DrawRectangle(pen, x + 2, y + 2, cellSize - 3, cellSize - 3);
		}

		private byte PointToByte(int x, int y)
		{
			int i, j;
			// Inverting mirrors both axes: with cellSize 40, x 85 and y 10 give column 2, row 7,
			// cell 0x72 when not inverted, and column 5, row 0, cell 5 when inverted.
			if (!invert)
			{
				i = x / cellSize;
				j = 7 - (y / cellSize);
			}
			else
			{
				i = 7 - (x / cellSize);
				j = y / cellSize;
			}
			if (i < 0 || i > 7 || j < 0 || j > 7) return 0x88;
			else return (byte)(j * 0x10 + i);
		}

		private byte PointToByte(Point pt)
		{
			return PointToByte(pt.X, pt.Y);
		}

		private void BlinkTimerTick(Object sender, EventArgs e)
		{
			// With blinkCount starting at 6, ticks one to six redraw with counts 5 down to 0,
			// hiding the piece at 5, 3 and 1; the seventh tick stops the timer and raises
			// BlinkEnded.
			if (blinkCount > 0)
			{
				blinkCount--;
				RenderPosition();
				RenderCells();
				base.Invalidate();
			}
			else
			{
				blinkCell = 0x88;
				blinkTimer.Enabled = false;
				OnBlinkEnded();
			}
		}

		private void AnimateTimerTick(Object sender, EventArgs e)
		{
			// Each tick advances by animateInc, clamped to 100. The tick after 100 applies the
			// move to pos, passes the turn, redraws and raises MoveAnimated; a null move goes
			// straight to that step.
			if (animatePosition < 100 && !animateMove.IsNull)
			{
				animatePosition += animateInc;
				if (animatePosition > 100) animatePosition = 100;
				RenderPosition();
				RenderCells();
				base.Invalidate();
			}
			else
			{
				pos.MakeMove(animateMove);
				pos.TurnColor();
				animatePosition = -1;
				animateTimer.Enabled = false;
				RenderPosition();
				RenderCells();
				base.Invalidate();
				OnMoveAnimated(animateMove);
			}
		}

		protected virtual void OnBlinkEnded()
		{
			if (BlinkEnded != null)
				BlinkEnded(this, EventArgs.Empty);
		}

		protected virtual void OnMoveMade(Move mv)
		{
			if (MoveMade != null)
				MoveMade(this, new MoveMadeEventArgs(mv));
		}

		protected virtual void OnMoveAnimated(Move mv)
		{
			if (MoveAnimated != null)
				MoveAnimated(this, new MoveMadeEventArgs(mv));
		}

		private void RedrawCells()
		{
			RenderCells();
			base.Invalidate();
		}

		private void RedrawAll()
		{
			RenderPosition();
			RenderCells();
			base.Invalidate();
		}

		public void Deselect()
		{
			highlightedCells = null;
			selectedCell = 0x88;
			RedrawCells();
		}

		public void BlinkCell(byte cell)
		{
			if (blinkTimer.Enabled) return;
			if (cell == 0x88) return;
			blinkCell = cell;
			// Gives three hidden phases, each followed by a shown one; a call made while a blink
			// runs is ignored.
			blinkCount = 3 * 2;
			blinkTimer.Enabled = true;
		}

		public void AnimateMove(Move mv)
		{
			animateMove = mv;
			// pos is left unchanged here; the move is applied when the animation finishes.
			animatePosition = 0;
			Point pt1 = Utils.ByteToColRow(mv.OldPos);
			Point pt2 = Utils.ByteToColRow(mv.NewPos);
			// determine distance
			double distance = Math.Sqrt((pt1.X - pt2.X) * (pt1.X - pt2.X) +
				(pt1.Y - pt2.Y) * (pt1.Y - pt2.Y));
			// The step per 100 ms tick shrinks with distance in squares: one square gives 40 (0,
			// 40, 80, 100), and a knight move's distance of about 2.24 gives 17. Mirroring does
			// not change the distance, so invert is not needed.
			animateInc = (int)(40d / distance);
			animateTimer.Enabled = true;
		}
	}
}
