using System;
using System.Text;

namespace Rendario.Chess.Gamer
{
	/// <summary>
	/// A chess move structure
	/// </summary>
	public struct Move
	{
		/// <summary>
		/// SqPc holds the new square in 0x88 form under mask 0x77; the remaining bits carry flags
		/// tested through Masks.
		/// </summary>
		public ushort SqPc;
		public byte OldSq;
		public byte EPiece;

		public static string FigureSymbols = "P N B R Q K";
		public static string NullMoveSymbol = "[...]";
		
		/// <summary>
		/// Move contructor from its encoded parts
		/// </summary>
		/// <param name="SqPc">Encoded new position and promotion flag</param>
		/// <param name="OldSq">Encoded old position and add notation flags</param>
		/// <param name="EPiece">Encoded moving piece and move status</param>
		public Move(ushort SqPc, byte OldSq, byte EPiece)
		{
			this.SqPc = SqPc;
			this.OldSq = OldSq;
			this.EPiece = EPiece;
		}

		/// <summary>
		/// Gets the old square of the move
		/// </summary>
		public byte OldPos { get { return (byte) (OldSq & 0x77); } }
		/// <summary>
		/// File is in bits 0-2 and rank in bits 4-6. For example, 0x34 gives file 4 and rank 3,
		/// which is e4.
		/// </summary>
		public byte OldFile { get { return (byte) (OldSq & 0x07); } }
		public byte OldRank { get { return (byte) ((OldSq >> 4) & 0x07); } }

		/// <summary>
		/// Gets the new square of the move
		/// </summary>
		public byte NewPos { get { return (byte) (SqPc & 0x77); } }
		public byte NewFile { get { return (byte) (SqPc & 0x07); } }
		public byte NewRank { get { return (byte) ((SqPc >> 4) & 0x07); } }
		
		/// <summary>
		/// Gets the moving piece
		/// </summary>
		public byte Piece { get { return (byte) (EPiece & 0x07); } }

		/// <summary>
		/// Gets the moving figure, a pawn for a promotion
		/// </summary>
		public byte FPiece { get {
				// On a promotion Piece holds the figure promoted to, so the moving figure is
				// reported as a pawn.
				if ((SqPc & Masks.Promote) != 0)
					return Figures.Pawn;
				else
					return (byte) (EPiece & 0x07);
			}}

		/// <summary>
		/// Gets whether a piece was captured
		/// </summary>
		public bool FCaptured { get { return ((EPiece & Masks.Capture) != 0); } }

		/// <summary>
		/// Gets the castling information
		/// </summary>
		public short FCastling { get { 
			// Only a king moving two files counts as castling. For example, e1 0x04 to g1 0x06
			// gives 2 (short), and to c1 0x02 gives -2 (long).
			int dif = 0;
			if ((EPiece & 0x07) == Figures.King)
				dif = (SqPc & 0x77) - (OldSq & 0x77);

			if (dif == 2)
				return 1;
			else if (dif == -2)
				return -1;
			else
				return 0;
				}}

		/// <summary>
		/// Gets the promotion information
		/// </summary>
		public bool FPromotion { get { return ((SqPc & Masks.Promote) != 0); } }

		/// <summary>
		/// Gets the en passant information for the 0x88 coordinate
		/// </summary>
		public bool EnPassant(byte sq) { 
			// 0 means no en passant square is set, matching initialEnPassant.
			if (sq == 0)
				return false;
			else
				return (Piece == Figures.Pawn) && (NewPos == sq); }

		/// <summary>
		/// Gets the mate information
		/// </summary>
		public bool FMate { get { return (((EPiece & Masks.Mate) >> 4) == 3); } }

		/// <summary>
		/// Gets the check information
		/// </summary>
		public bool FCheck { get { return (((EPiece & Masks.Mate) >> 4) == 2); } }

		/// <summary>
		/// Gets the stalemate information
		/// </summary>
		public bool FStaleMate { get { return (((EPiece & Masks.Mate) >> 4) == 1); } }

		/// <summary>
		/// Gets whether the digit of the old square is added to the short notation
		/// </summary>
		public bool FShortAddDigit { get { return ((OldSq & Masks.Digit) != 0); } }

		/// <summary>
		/// Gets whether the letter of the old square is added to the short notation
		/// </summary>
		public bool FShortAddLetter { get { return ((OldSq & Masks.Letter) != 0); } }

		/// <summary>
		/// Gets the old square coordinates
		/// </summary>
		public char FromLet { get { return (char) ('a' + (OldSq & 0x07)); } }
		public char FromDig { get { return (char) ('1' + ((OldSq >> 4) & 0x07)); } }

		/// <summary>
		/// Gets the new square coordinates
		/// </summary>
		public char ToLet { get { return (char) ('a' + (SqPc & 0x07)); } }
		public char ToDig { get { return (char) ('1' + ((SqPc >> 4) & 0x07)); } }

		/// <summary>
		/// Gets the validity of the move
		/// </summary>
		public bool IsNotaValid { get { return (EPiece > 0x7F); } }

		/// <summary>
		/// Gets the null move
		/// </summary>
		public bool IsNull { get { return ((SqPc & Masks.Null) != 0); } }
		
		/// <summary>
		/// Gets the opening move
		/// </summary>
		public bool IsOpen { get { return (SqPc == Masks.Open); } }

		/// <summary>
		/// Gets the closing move
		/// </summary>
		public bool IsClose { get { return (SqPc == Masks.Close); } }
		
		/// <summary>
		/// Returns a move in short notation
		/// </summary>
		public string AsString {
			get {
				// Symbols are looked up as figSym[Piece-1], so figure 1 is "P"; a Piece of 0
				// prints no letter.
				string[] figSym = FigureSymbols.Split(' ');
				StringBuilder tmp = new StringBuilder();
				if (IsNull)
					return NullMoveSymbol;
				else {
					int p = FPiece;
					if (FCastling == 1)
						tmp.Append("0-0");
					else if (FCastling == -1)
						tmp.Append("0-0-0");
					else if (p == Figures.Pawn) {
						if (!FCaptured) {
							tmp.Append(ToLet);
							tmp.Append(ToDig);
						} else {
							tmp.Append(FromLet);
							tmp.Append('x');
							tmp.Append(ToLet);
							tmp.Append(ToDig);
						}
						// The promotion letter follows the target square directly, with no '='.
						if (FPromotion)
							if (Piece > 0)
								tmp.Append(figSym[Piece-1]);
					} else {
						if (Piece > 0)
							tmp.Append(figSym[Piece-1]);
						// With EPiece at most 0x7F both origin coordinates are always written;
						// otherwise only those flagged by FShortAddLetter and FShortAddDigit
						// appear.
						if (FShortAddLetter || !IsNotaValid)
							tmp.Append(FromLet);
						if (FShortAddDigit || !IsNotaValid)
							tmp.Append(FromDig);
						if (FCaptured)
							tmp.Append('x');
						tmp.Append(ToLet);
						tmp.Append(ToDig);
					}								
					// add check and mate sign
					if (FMate)
						tmp.Append('#');
					else if (FCheck)
						tmp.Append('+');

					return tmp.ToString();
				}
			} 
		}

		/// <summary>
		/// Returns a move from one square to another
		/// </summary>
		public string FullString {
			get {
				// Figures.Symbols is indexed by Piece directly, unlike figSym in AsString.
				string str = FromLet.ToString() + FromDig.ToString() + ToLet.ToString() + ToDig.ToString();
				if (FPromotion)
					str = str + ("=" + (char) Figures.Symbols[Piece]);
				return str;
				}
		}

		/// <summary>
		/// Returns a move from one square to another witgh promotion in lower case
		/// </summary>
		public string LongString { get {
			string str = FromLet.ToString() + FromDig.ToString() + ToLet.ToString() + ToDig.ToString();
			if (FPromotion)
				str = str + ("=" + Char.ToLower((char) Figures.Symbols[Piece]));
			return str; }
		}

		/// <summary>
		/// Converts Delfi move to native
		/// </summary>
		public static Move FromDelfi(int mv, byte delfiPiece)
		{
			// Delfi packs the target in bits 0-5 and the origin in bits 6-11 as rank*8+file, plus
			// a promotion figure 4-7 in bits 16-18. For example, index 28 is rank 3, file 4, which
			// converts to 0x34.
			byte frm = (byte) ((mv >> 6) & 0x3F);
			byte to = (byte)(mv & 0x3F);
			ushort sqpc = (ushort)(((to >> 3 & 7) << 4) + (to & 7));
			byte oldsq = (byte)(((frm >> 3 & 7) << 4) + (frm & 7));
			byte piece = 0;
			// Codes not listed leave piece at 0.
			switch (delfiPiece)
			{
				case 18: piece = Figures.WKing; break;
				case 83: piece = Figures.WPawn; break;
				case 20: piece = Figures.WKnight; break;
				case 21: piece = Figures.WBishop; break;
				case 22: piece = Figures.WRook; break;
				case 23: piece = Figures.WQueen; break;
				case 10: piece = Figures.BKing; break;
				case 43: piece = Figures.BPawn; break;
				case 12: piece = Figures.BKnight; break;
				case 13: piece = Figures.BBishop; break;
				case 14: piece = Figures.BRook; break;
				case 15: piece = Figures.BQueen; break;
				case 11: piece = Figures.Empty; break;
				case 16: piece = Figures.Empty; break;
				case 17: piece = Figures.Empty; break;
				case 19: piece = Figures.Empty; break;
			}
			if ((mv & 0x070000) != 0)
			{
				// Bit 3 lies outside the 0x77 square mask, so NewPos is unchanged. The piece then
				// becomes the promoted figure.
				sqpc |= 8;
				switch ((mv >> 16) & 0x07)
				{
					case 4: piece = Figures.Knight; break;
					case 5: piece = Figures.Bishop; break;
					case 6: piece = Figures.Rook; break;
					case 7: piece = Figures.Queen; break;
				}
			}
			return new Move(sqpc, oldsq, piece );
		}

		public int ToDelfi()
		{
			// calc promotion
			int prom = 0;
			// Pieces other than the four promotion figures leave prom at 0.
			if (FPromotion)
				switch (Piece)
				{
					case Figures.Knight: prom = 0x040000; break;
					case Figures.Bishop: prom = 0x050000; break;
					case Figures.Rook: prom = 0x060000; break;
					case Figures.Queen: prom = 0x070000; break;
				}
			// + binds tighter than <<, so the origin becomes ((rank << 3) + file) << 6. For
			// example, e2 to e4 gives (12 << 6) + 28 = 796.
			return ((OldRank << 3) + OldFile << 6) + (NewRank << 3) + NewFile + prom;
		}
	}
}
