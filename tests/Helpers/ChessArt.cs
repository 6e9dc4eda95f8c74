using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace Rendario.Tests
{
	/// <summary>
	/// Plain art for the Board. The board bitmap: the light and the dark cell side by side, the cell size is
	/// its height. The pieces bitmap: white pawn, knight, bishop, rook, queen, king, then the black ones in
	/// the same order, each a square of its height, a disc with the piece's letter on the key colour (pixel 0,0).
	/// </summary>
	static class ChessArt
	{
		public static readonly Color Light = Color.FromArgb(240, 220, 180), Dark = Color.FromArgb(180, 135, 100), Key = Color.Magenta;

		public static string Board(int size)
		{
			Bitmap b = new Bitmap(2 * size, size);
			Graphics g = Graphics.FromImage(b);
			g.Clear(Light);
			g.FillRectangle(new SolidBrush(Dark), size, 0, size, size);
			return Save(b, g, "brd");
		}

		public static string Pieces(int size)
		{
			Bitmap b = new Bitmap(12 * size, size);
			Graphics g = Graphics.FromImage(b);
			g.Clear(Key);
			// The font is half the cell high in pixels, 15 at the tests' 30.
			Font font = new Font(FontFamily.GenericSansSerif, size / 2, FontStyle.Bold, GraphicsUnit.Pixel);
			StringFormat center = new StringFormat();
			center.Alignment = center.LineAlignment = StringAlignment.Center;
			for (int i = 0; i < 12; i++)
			{
				bool white = i < 6;
				// Discs are inset 2 pixels, so each square's corners keep the key colour and the
				// cell colour shows there.
				g.FillEllipse(white ? Brushes.White : Brushes.Black, i * size + 2, 2, size - 4, size - 4);
				g.DrawString("PNBRQK".Substring(i % 6, 1), font, white ? Brushes.Black : Brushes.White, new RectangleF(i * size, 0, size, size), center);
			}
			return Save(b, g, "pcs");
		}

		static string Save(Bitmap b, Graphics g, string kind)
		{
			g.Dispose();
			// The name depends only on kind and height, so art of one size shares one file,
			// rewritten on each call.
			string file = Path.Combine(Path.GetTempPath(), "chessart_" + kind + b.Height + ".bmp");
			b.Save(file, ImageFormat.Bmp);
			b.Dispose();
			return file;
		}
	}
}
