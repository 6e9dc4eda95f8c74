namespace Rendario.Chess.CADB
{
	public class CFTables
	{
		// Piece list of the initial position, an entry = piece << 8 | 0x88 square (black pieces | 16):
		// white pieces from a1 to h1 and a2 to h2, black from a8 to h8 and a7 to h7, 4 free entries
		public static readonly ushort[] CA2PListInitial = new ushort[36];

		static CFTables()
		{
			byte[] row = { 4, 2, 3, 5, 6, 3, 2, 4 };
			for (int i = 0; i < 8; i++)
			{
				// For example the white rook on a1 is 4 << 8 | 0x00 = 0x0400, and the black one on
				// a8 is 20 << 8 | 0x70 = 0x1470. Entries 32 to 35 stay 0.
				CA2PListInitial[i] = (ushort)(row[i] << 8 | i);
				CA2PListInitial[i + 8] = (ushort)(1 << 8 | 0x10 + i);
				CA2PListInitial[i + 16] = (ushort)((row[i] | 16) << 8 | 0x70 + i);
				CA2PListInitial[i + 24] = (ushort)(17 << 8 | 0x60 + i);
			}
		}
	}
}
