/*
 * Defines the byte piece codes: 0 is empty, white pieces are 1–7, each black piece is its white
 * code plus 16, and 32 is an obstacle. The static constructor fills the lookup tables once. Codes
 * maps FEN letters (lowercase black, uppercase white) to piece codes. Symbols maps codes back to
 * uppercase letters for either colour, and IsLong, indexed by piece kind, marks sliding pieces.
 */
using System.Collections;

namespace Rendario.Chess.Gamer {
	public struct Figures {
		public static bool[] IsLong;

		public static Hashtable Codes;
		public static Hashtable Symbols;
		
		//Figures
		public	const byte	Empty	= 0;
		
		public	const byte	Pawn	= 1;
		public	const byte	Knight	= 2;
		public	const byte	Bishop	= 3;
		public	const byte	Rook	= 4;
		public	const byte	Queen	= 5;
		public	const byte	King	= 6;
		/// <summary>
		/// A rook that still has its castling right; it slides like a rook and prints as 'R'.
		/// </summary>
		public	const byte	CastlingRook = 7;//rook with castling right
		
//must be paired to Pawn, Knight, Bishop, Rook, CastlingRook, Queen, King
		public	const byte	WPawn	= 1;
		public	const byte	WKnight	= 2;
		public	const byte	WBishop	= 3;
		public	const byte	WRook	= 4;
		public	const byte	WQueen	= 5;
		public	const byte	WKing	= 6;
		public	const byte	WCastlingRook = 7;
		
		/// <summary>
		/// Black codes set bit 4, so code &amp; 0xF gives the kind: BKnight 18 &amp; 0xF = 2 =
		/// Knight.
		/// </summary>
		public	const byte	BPawn	= 17;
		public	const byte	BKnight	= 18;
		public	const byte	BBishop	= 19;
		public	const byte	BRook	= 20;
		public	const byte	BQueen	= 21;
		public	const byte	BKing	= 22;
		public	const byte	BCastlingRook = 23;
		public	const byte	Obstacle= 32;

          
        static Figures() {
            // Indexed by kind 0–7 in the order of the constants above, so a black code must be
            // reduced with & 0xF first; index 21 would be out of range.
            IsLong = new bool[] {   false,  //empty
                                    false,  //pawn
                                    false,  //knight
                                    true ,  //bishop
                                    true ,  //rook
                                    true ,  //queen
                                    false,  //king
                                    true    //castling rook                                                                       
                                 };

            // No letter maps to a castling rook, so a code read from a letter is never 7 or 23. A
            // missing key yields null from the Hashtable indexer.
            Codes = new Hashtable();
            Codes.Add('p', BPawn   );
            Codes.Add('n', BKnight );
            Codes.Add('b', BBishop );
            Codes.Add('r', BRook   );
            Codes.Add('q', BQueen  );
            Codes.Add('k', BKing   );
            Codes.Add('P', WPawn   );
            Codes.Add('N', WKnight );
            Codes.Add('B', WBishop );
            Codes.Add('R', WRook   );
            Codes.Add('Q', WQueen  );
            Codes.Add('K', WKing   );
                                 
            // Keys are boxed bytes, and a boxed int never equals a boxed byte, so lookups must
            // pass a byte. The white codes equal the kind constants, which is why each is added
            // only once.
            Symbols = new Hashtable();
            Symbols.Add(Pawn,   'P');
            Symbols.Add(Knight, 'N');
            Symbols.Add(Bishop, 'B');
            Symbols.Add(Rook,   'R');
            Symbols.Add(Queen,  'Q');
            Symbols.Add(King,   'K');
            Symbols.Add(CastlingRook,   'R');
            Symbols.Add(BPawn,   'P');
            Symbols.Add(BKnight, 'N');
            Symbols.Add(BBishop, 'B');
            Symbols.Add(BRook,   'R');
            Symbols.Add(BQueen,  'Q');
            Symbols.Add(BKing,   'K');
            Symbols.Add(BCastlingRook,   'R');
        }
	}
}
