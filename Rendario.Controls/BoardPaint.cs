using System.Drawing;
using System.Windows.Forms;
using Rendario.Chess.Gamer;

namespace Rendario.Controls
{
	public partial class Board
	{
		/// <summary>
		/// The chooser is painted onto the screen over buffer2 and never into the buffers, so any
		/// repaint after leaving Promotion mode removes it.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics g = e.Graphics;
			g.DrawImage(buffer2, 0, 0);
			if (mode != BoardMode.Promotion) return;

			// the chooser: knight, bishop, rook and queen of the side to move
			g.FillRectangle(backBrush, promoRect);
			g.DrawRectangle(blackPen, promoRect.Left, promoRect.Top, promoRect.Width - 1, promoRect.Height - 1);
			for (int i = 0; i < 4; i++)
			{
				int piece = Figures.Knight + i + pos.Player * 16;
				int x = promoRect.Left + indent + i * cellSize;
				int y = promoRect.Top + indent;
				// Alternates light and dark cells under the four pieces.
				g.DrawImage(brdBitmap, x, y, brdRect[i % 2], GraphicsUnit.Pixel);
				g.DrawImage(pcsBitmap, new Rectangle(x, y, pcsSize, pcsSize),
					pcsRect[piece].Left, pcsRect[piece].Top, pcsSize, pcsSize, GraphicsUnit.Pixel, imgAttr);
			}
		}

		// the board bitmap holds the light and the dark cell side by side
		private void FillBrdRects()
		{
			brdRect = new Rectangle[2];
			brdRect[0] = new Rectangle(0, 0, cellSize, cellSize);
			brdRect[1] = new Rectangle(cellSize, 0, cellSize, cellSize);
			// the promotion chooser in the middle of the board
			promoRect = new Rectangle((brdSize - 4 * cellSize) / 2 - indent, (brdSize - cellSize) / 2 - indent,
				4 * cellSize + 2 * indent, cellSize + 2 * indent);
		}

		// the pieces bitmap holds the white pawn, knight, bishop, rook, queen and king, then the black ones
		private void FillPcsRects()
		{
			// Entries that are not filled stay empty rectangles.
			pcsRect = new Rectangle[23];
			for (int i = 0; i < 6; i++)
			{
				pcsRect[Figures.WPawn + i] = new Rectangle(i * pcsSize, 0, pcsSize, pcsSize);
				pcsRect[Figures.BPawn + i] = new Rectangle((6 + i) * pcsSize, 0, pcsSize, pcsSize);
			}
		}
	}
}
