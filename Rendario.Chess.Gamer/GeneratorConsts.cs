using System;
using System.Collections;

namespace Rendario.Chess.Gamer
{
	/// <summary>
	/// Summary description for GeneratorConsts.
	/// </summary>
	public class GeneratorConsts
	{
		/// <summary>
		/// Per-offset entry of AttackTab. PieceSet is indexed by figure code, with black at +16,
		/// and Step is the unit direction of the ray through that offset.
		/// </summary>
		protected class AttackRec
		{
			public bool[] PieceSet = new bool[32];
			public int    Step     = 0;
		}
		
		// Piece index of the a1 rook
		protected const int a1RookIndex = 0x0D;
		// Piece index of the h1 rook
		protected const int h1RookIndex = 0x0C;
		// Piece index of the a8 rook
		protected const int a8RookIndex = 0x1D;
		// Piece index of the h8 rook 
		protected const int h8RookIndex = 0x1C;

		// Initial player
		protected const byte initialPlayer = 0;
		// Initial en'passant cell
		protected const byte initialEnPassant = 0x00;

		// Piece indexes (black +16): pawns 0-7, knights 8-9, bishops 10 (light squares) and 11 (dark),
		// castling rooks 12 (h-file) and 13 (a-file), queen 14, king 15
		// First piece index of a figure (figure & 15) in PlaceFigure
		protected static int[] FirstIndex = new int[]{1, 0, 8, 10, 12, 14, 15, 12, 0, 1, 1, 1, 1, 1, 1, 1};
		// Last piece index of a figure (figure & 15) in PlaceFigure
		protected static int[] LastIndex = new int[]{0, 7, 9, 11, 13, 14, 15, 13, 7, 0, 0, 0, 0, 0, 0, 0};
		// First direction in FigureDirections of a figure (figure & 15), -1 - no long directions
		protected static int[] DirectionsL = new int[]{-1, -1, -1, 4, 0, 0, 0, 0, -1, -1, -1, -1, -1, -1, -1, -1};
		// Last direction
		protected static int[] DirectionsH = new int[]{-1, -1, -1, 7, 3, 7, 7, 3, -1, -1, -1, -1, -1, -1, -1, -1};
		// Figure directions on the 0x88 board: straight 0-3, diagonal 4-7
		protected static int[] FigureDirections = new int[]{1, 16, -1, -16, 15, 17, -15, -17};
		// Pawn forward directions
		protected static int[] PawnMoveDirections = new int[]{16, 32};
		// Pawn attack directions
		protected static int[] PawnAttackDirections = new int[]{15, 17};
		// Knights directions
		protected static int[] KnightDirections = new int[]{33, 18, -14, -31, -33, -18, 14, 31};
		
		// FirstAttackStep[i] and LastAttackStep[i] give beginning and end of series
		// of AttackSteps in IsSqAttacked for the figure i: pawn, knight, bishop, rook, queen, king
		protected static int[]  FirstAttackStep = new int[]{0, 1, 3, 15, 11, 11, 11};
		/// <summary>
		/// These ranges index AttackSteps by figure code. For example, figure 3 walks entries 15-18
		/// (15, 17, -15, -17) and figure 5 walks entries 11-18.
		/// </summary>
		protected static int[]  LastAttackStep = new int[]{0, 2, 10, 18, 14, 18, 18};
		protected static int[]  AttackSteps = new int[]{0, 15, 17, 33, 18, -14, -31, -33, -18, 14, 31, 1, 16, -1, -16, 15, 17, -15, -17}; 
		
		// Pawn steps, rows of the double step and rows of the promotion for white and black
		protected static int[]  PawnDir  = new int[]{16, -16};
		/// <summary>
		/// Indexed by side, 0 for white and 1 for black. 0x10 and 0x60 are the rank bits of ranks 2
		/// and 7; 0x70 and 0x00 are those of ranks 8 and 1.
		/// </summary>
		protected static int[]  Step2Squares = new int[]{0x10, 0x60};
		protected static int[]  PPSquares = new int[]{0x70, 0x00};

		// Initial set of game pieces
		protected static byte[] initialPiece = new byte[]{ 0x01, 0x01, 0x01, 0x01, 0x01, 0x01, 0x01, 0x01,
															   0x02, 0x02, 0x03, 0x03, 0x07, 0x07, 0x05, Figures.King,
															   0x11, 0x11, 0x11, 0x11, 0x11, 0x11, 0x11, 0x11,
															   0x12, 0x12, 0x13, 0x13, 0x17, 0x17, 0x15, Figures.BKing};

		// Positions of pieces at the initial move from initialPiece.
		protected static byte[] initialPlace = new byte[]{0x10, 0x11, 0x12, 0x13, 0x14, 0x15, 0x16, 0x17,
															  0x01, 0x06, 0x05, 0x02, 0x07, 0x00, 0x03, 0x04,
															  0x60, 0x61, 0x62, 0x63, 0x64, 0x65, 0x66, 0x67,
															  0x71, 0x76, 0x72, 0x75, 0x77, 0x70, 0x73, 0x74};
		
		// SqPc of the variant brackets in MS
		protected const ushort OpenBracket = Masks.Open;
		protected const ushort CloseBracket = Masks.Close;
		// Empty move
		protected static Move NullMove = new Move(Masks.Null,0,0);
		// Hashtable of pieces attacking a cell
		protected static Hashtable AttackTab = new Hashtable();

		/// <summary>
		/// Builds AttackTab once, before any static member or derived instance can read it.
		/// </summary>
		static GeneratorConsts()
		{
			SetAttackTab();
		}
			
		// Creates a hashtable of pieces potentially
		// attacking targeted cell AttackTab [cell][iPc]
		// Called on startup
		private static void SetAttackTab()
		{
			int i,j;
			AttackRec rec;
		
			// First define long-move pieces
			for (byte sd = 3; sd <= 5; sd++) 
			{
				for (int n = DirectionsL[sd]; n <= DirectionsH[sd]; n++) 
				{
					i = FigureDirections[n];
					j = i;
					// Seven steps reach the farthest square on a ray. Keys are the offset & 255,
					// so negative offsets get their own keys; e.g. -16 is stored under 240.
					for (int st = 1; st <= 7; st++) 
					{
						if (AttackTab.ContainsKey(j & 255)) 
							rec = (AttackRec)AttackTab[j & 255];
						else
							AttackTab.Add(j & 255, rec = new AttackRec()); 
						rec.PieceSet[sd     ] = true;
						rec.PieceSet[sd + 16] = true;
						// Every multiple of i up to seven steps lies along i, so Step stays the
						// unit direction.
						rec.Step              = i;
					
						j += i;
					}
				}
			}

			// Now find knights
			for (int i1 = 0; i1 < 8; i1++) 
			{
				i = KnightDirections[i1];

				if (AttackTab.ContainsKey(i & 255)) 
					rec = (AttackRec)AttackTab[i & 255];
				else
					AttackTab.Add(i & 255, rec = new AttackRec()); 
				rec.PieceSet[2 ] = true;
				rec.PieceSet[18] = true;
				rec.Step         = i;
			}

			// Now go with kings
			for (int k = 0; k < 8; k++) 
			{
				// Step is not set here, because figure 5 at step 1 already created every adjacent
				// offset with its direction.
				i = FigureDirections[k];
				if (AttackTab.ContainsKey(i & 255)) 
					rec = (AttackRec)AttackTab[i & 255];
				else
					AttackTab.Add(i & 255, rec = new AttackRec() ); 
				rec.PieceSet[6 ] = true;
				rec.PieceSet[22] = true;
			}  
		
			// i is the colour offset into PieceSet: 0 for the white pawn, then 16 for the black
			// pawn on the second pass.
			i = 0;  
			for (byte p = 0; p <= 1; p++) 
			{
				// White pawn entries sit at offsets 17 and 15, black ones at -15 and -17. Step
				// again comes from the slider pass.
				if (p == 0)
					j = 17;
				else 
					j = -15;
				if (AttackTab.ContainsKey(j & 255)) 
					rec = (AttackRec)AttackTab[j & 255];
				else 
					AttackTab.Add(j & 255, rec = new AttackRec() ); 
				rec.PieceSet[1 + i] = true;
				j -= 2;
				if (AttackTab.ContainsKey(j & 255)) 
					rec = (AttackRec)AttackTab[j & 255];
				else 
					AttackTab.Add(j & 255, rec = new AttackRec() ); 
				rec.PieceSet[1 + i] = true;

				i += 16;
			} 
		
		}

	}
}
