using System;
using System.Collections;

namespace Rendario.Chess.Gamer
{
	/// <summary>
	/// Summary description for GeneratorConsts.
	/// </summary>
	public class GeneratorConsts
	{
		protected class AttackRec
		{
			public bool[] PieceSet = new bool[32];
			public int    Step     = 0;
		}
		
		// Square of a1 rook
		protected const int a1RookSquare = 0x0D;
		// Square of h1 rook
		protected const int h1RookSquare = 0x0C;
		// Square of a8 rook
		protected const int a8RookSquare = 0x1D;
		// Square of h8 rook 
		protected const int h8RookSquare = 0x1C;

		// Initial player
		protected const byte initialPlayer = 0;
		// Initial en'passant cell
		protected const byte initialEnPassant = 0x00;

		// First figure-determined point in the nH2L table
		protected static int[] FirstSquare = new int[]{1, 0, 2, 3, 4, 5, 6, 9, 17, 25, 11, 13, 0, 0, 7, 8};
		// Last figure-determined point in the nH2L table
		protected static int[] LastSquare = new int[]{1, 1, 2, 3, 4, 5, 6, 9, 24, 24, 12, 14, 1, 1, 7, 8};
		// First direction
		protected static int[] DirectionsL = new int[]{-1, -1, 0, 2, 1, 0, 3, -1, -1, -1, 5, 5, -1, -1, -1, -1};
		// Last direction
		protected static int[] DirectionsH = new int[]{-1, -1, 0, 2, 1, 1, 7, -1, -1, -1, 6, 6, -1, -1, -1, -1};
		// Figure directions
		protected static int[] FigureDirections = new int[]{14, 2, -2, -14, 31, 17, -17, -31};
		// Pawn forward directions
		protected static int[] PawnMoveDirections = new int[]{16, 32};
		// Pawn attack directions
		protected static int[] PawnAttackDirections = new int[]{15, 17};
		// Knights directions
		protected static int[] KnightDirections = new int[]{33, 18, -14, -31, -33, -18, 14, 31};
		
		// nG definition. Gi1[i] and Gi2[i] give beginning and end of series 
		// in CalcAttackedForSq
		protected static int[]  Gi1 = new int[]{61, 58, 60, 45, 53, 40, 24,   1, 2, 6,  8, 12, 20, 21, 22, 23, 
												61, 60, 62, 45, 53, 48, 24,   1, 2, 6,  8, 12, 20, 21, 22, 23};
		protected static int[]  Gi2 = new int[]{62, 59, 60, 52, 61, 47, 31,  23, 3, 7, 13, 20, 21, 22, 22, 23,
												62, 61, 62, 52, 61, 51, 31,  23, 3, 7, 13, 20, 21, 22, 22, 23};
		protected static int[]  QqCC = new int[]{0, 14, 2, -2, -14, -31, -17, 17, 31, 33, 18, 8, 7, 16, 15, -15, -16, -7, -8, -18, -33}; 
		
		// Cell shifts for pieces. QqCC[nG[i]] forms a table of legal moves
		protected static int[]  PawnDir  = new int[]{13, 15, 14, 0, 15, 16, 17};
		protected static int[]  Step2Squares = new int[]{0, 24, 24, 24, 16, 16, 24, 24};
		protected static int[]  PPSquares = new int[]{72, 89, 1, 9, 25, 144, 128, 137, 153, 201};

		// Initial set of game pieces
		protected static byte[] initialPiece = new byte[]{ 0x01, 0x02, 0x03, 0x04, Figures.Flags.King, 0x05,
															   0x06, 0x07, 0x09, 0x09, 0x09, 0x09, 0x09, 0x09,
															   0x09, 0x09, 0x0B, 0x0B, 0x0A, 0x0A, 0x0C, 0x0D,
															   0x11, 0x12, 0x13, 0x14, Figures.Flags.King, 0x15,
															   0x16, 0x17};

		// Positions of pieces at the initial move from initialPiece.
		protected static byte[] initialPlace = new byte[]{0x00, 0x0E, 0x01, 0x02, Figures.Flags.King, 0x03,
															  0x0F, 0x10, 0x08, 0x09, 0x0A, 0x0B, 0x0C, 0x0D,
															  0x10, 0x11, 0x18, 0x19, 0x1A, 0x1B, 0x1C, 0x1D,
															  0x70, 0x7E, 0x71, 0x72, Figures.Flags.King, 0x73,
															  0x7F, 0x00};
		
		protected static Move OpenBracket = new Move(0x0100, 0xFF, (byte)Figures.Codes['('],0,0);
		protected static Move CloseBracket = new Move(0x0000, 0xFF, (byte)Figures.Codes[')'],0,0);
		// Empty move
		protected static Move NullMove = new Move(0,0);
		// Hashtable of pieces attacking a cell
		protected static Hashtable AttackTab = new Hashtable();

		
			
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
					for (int st = 1; st <= 7; st++) 
					{
						if (AttackTab.ContainsKey(j & 255)) 
							rec = (AttackRec)AttackTab[j & 255];
						else
							AttackTab.Add(j & 255, rec = new AttackRec()); 
						rec.PieceSet[sd     ] = true;
						rec.PieceSet[sd + 16] = true;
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
				i = FigureDirections[k];
				if (AttackTab.ContainsKey(i & 255)) 
					rec = (AttackRec)AttackTab[i & 255];
				else
					AttackTab.Add(i & 255, rec = new AttackRec() ); 
				rec.PieceSet[6 ] = true;
				rec.PieceSet[22] = true;
			}  
		
			i = 0;  
			for (byte p = 0; p <= 1; p++) 
			{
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
