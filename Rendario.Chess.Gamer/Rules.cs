using System.Collections;

namespace Rendario.Chess.Gamer
{
	/// <summary>
	/// Summary description for Rules.
	/// </summary>
	public partial class Rules:Generator
	{
		/// <summary>
		/// Holds boxed byte squares. GenerateMoves replaces the list on every call, so it reflects
		/// only the most recently generated cell.
		/// </summary>
		protected ArrayList moveCells;
		/// <summary>
		/// This contains actually a list of destination squares. 
		/// </summary>
		public byte[] MoveCells
		{
			get
			{
				// Builds a new array on each access. Every element must be a byte or ToArray
				// throws.
				return (byte[])moveCells.ToArray(typeof(byte));
			}
		}
		private RMove lastMove;
		private byte targetIndex;
		private byte targetCell;

		private int uncastling1;
		private int uncastling2;
		private bool bReturnRook;

		/// <summary>
		/// Does the same as init-from of Generator, but
		/// in addition - copies last moves
		/// </summary>
		/// <param name="rules"></param>
		public void InitFrom (Rules rules)
		{
			// Copies the list so the two instances don't share one.
			moveCells = new ArrayList(rules.moveCells);
			lastMove = rules.lastMove;
			targetIndex = rules.targetIndex;
			targetCell = rules.targetCell;
			uncastling1 = rules.uncastling1;
			uncastling2 = rules.uncastling2;
			bReturnRook = rules.bReturnRook;

			base.InitFrom(rules);
		}

		public Rules():base()
		{
		}
		
		/// <summary>
		/// Determines, whether the square is attacked by enemies
		/// </summary>
		/// <param name="cell">The square to check</param>
		/// <returns>Flag</returns>
		public bool IsSqAttacked (byte cell)
		{
			// MakeRMove sets a captured piece's place to 0x88, so a king slot whose place is 0x88
			// counts as not attacked.
			if (cell == 0x88) return false;

			int p = player == PlayerColor.White ? 1 : -1;
			byte b;

			// Check the pawns
			for (int i=0;i<PawnAttackDirections.Length;i++)
			{
				// Looks from the target square in this side's own pawn-attack directions. An enemy
				// pawn found there attacks back along the mirrored diagonal.
				byte cell1 = (byte)(cell+p*PawnAttackDirections[i]);
				// Don't attack the Edge
				if ((cell1 & 0x88) != 0) continue;
				b = board[cell1];
				if (b == Figures.Obstacle) continue;
				if (b == EnemyFigure(Figures.Pawn)) return true;
			}

			// Check the knights
			for (int i=0;i<KnightDirections.Length;i++)
			{
				byte cell1 = (byte)(cell+KnightDirections[i]);
				if ((cell1 & 0x88) != 0) continue;
				b = board[cell1];
				if (b == Figures.Obstacle) continue;
				if (b == EnemyFigure(Figures.Knight)) return true;
			}
			
			// Check the straight lined figures
			for (byte i=0;i<8;i++)
			{

				// Entries 0..7 are used as the eight rays. An enemy piece on the ray counts only
				// if its DirectionsL..DirectionsH range contains this same step k.
				int k = FigureDirections[i];
				byte cell1 = cell;
				int distance = 0;

				for (;;)
				{
					// A step below zero wraps to 0x80..0xFF as a byte, which the 0x88 test
					// rejects; 0x00-16 gives 0xF0.
					cell1=(byte)(cell1+k);
					distance++;
					// Stop scanning in this direction - too far
					if ((cell1 & 0x88) != 0) break;
					b = board[cell1];
					// <(none)> - skip
					if (b==Figures.Obstacle) break;
					if (IsEnemyFigure(cell1))
					{
						byte n = (byte)(b & 15);
						int x = DirectionsL[n], y = DirectionsH[n];
						// The figure has no long directions
						if (x <0 || y <0) break;
						// King can attack only from the adjacent square
						if (n == Figures.King && distance > 1) break;
						// Does the figure move in this direction?
						for (int i1 = x; i1 <= y; i1++)
							if (FigureDirections[i1] == k) return true;
						break;
					}
					// One figure is not enough
					if (b!=0) break;
				}
			}

			return false;
		}

		/// <summary>
		/// Generates the legal destination squares of the figure on the cell
		/// </summary>
		/// <param name="cell"></param>
		public void GenerateMoves (byte cell)
		{
			// Reset the movelist
			moveCells = new ArrayList();
			// No moves for the edge or the empty cell
			if ((cell & 0x88) != 0 || board[cell] == Figures.Obstacle) return;
			byte b=board[cell];
			if (b==0x00) return; 

			byte piece = (byte)(b & 15);
			if (Figures.IsLong[piece])
				// All long-moving figures use a common method
				GenLongFigureMoves(cell, piece);
			else
				// Knights and king are not long-moving figures
				// But we should call the corresponding methods
				switch (piece)
				{
					case Figures.Pawn:
						// Generate pawn moves
						GenPawnMoves(cell);
						break;
					case Figures.Knight:
						// Generate knights moves
						GenKnightMoves(cell);
						break;
					case Figures.King:
						// Generate king moves
						GenKingMoves(cell);
						break;
				}						
		}
		
		/// <summary>
		/// Sets the new move and all properties
		/// Tests, whether the king is checked
		/// </summary>
		/// <param name="from">The source square for the move</param>
		/// <param name="to">The destination square</param>
		private void AddMove (byte from, byte to)
		{
			// MakeRMove overwrites lastMove, so the caller's value is saved here and put back.
			RMove lm = lastMove;
			MakeRMove(from, to);
			// Find the king
			byte king = place[15+16*player];
			// If king is not checked, add the move to list
			if (!IsSqAttacked(king))
				moveCells.Add(to);
			// Every MakeRMove must be undone before the next one, because targetCell, targetIndex,
			// uncastling1/2 and bReturnRook hold one move only.
			UndoRMove();

			// Restore the last move
			lastMove=lm;
		}

		/// <summary>
		/// Makes a trial move on the board, which UndoRMove takes back.
		/// The player to move stays the same
		/// </summary>
		/// <param name="from">The source square for the move</param>
		/// <param name="to">The destination square</param>
		private void MakeRMove (byte from, byte to)
		{
			// board[sq+8] lies in the off-board half of the 0x88 row and holds the slot index of
			// the piece on sq. place maps that index back to its square.
			byte index=board[from+8];
			byte fig=board[from];
			// The en'passant capture takes the pawn beside
			targetCell=to;
			if ((fig&15)==Figures.Pawn && enPassant!=0 && to==enPassant)
				targetCell=(byte)((from&0x70)|(to&7));
			targetIndex=board[targetCell+8];
			lastMove=new RMove(from,to,fig,board[targetCell]);
			if (lastMove.target!=0)
			{
				board[targetCell]=0;
				board[targetCell+8]=0;
				// 0x88 keeps the captured slot off the board until UndoRMove restores it.
				place[targetIndex]=0x88;
			}
			board[from]=0;
			board[from+8]=0;
			board[to]=fig;
			board[to+8]=index;
			place[index]=to;

			// The moving king or castling rook takes the castling ability
			uncastling1=-1;
			uncastling2=-1;
			// r is the colour bit (0 or 16), which picks that side's slots 12 and 13.
			int r=fig&16;
			if ((fig&15)==Figures.King)
			{
				// A king move removes castling from both rooks. uncastling1/2 record which slots
				// UndoRMove gives it back to.
				if ((piece[12+r]&15)==Figures.CastlingRook) {uncastling1=12+r; piece[12+r]=(byte)(Figures.Rook|r);}
				if ((piece[13+r]&15)==Figures.CastlingRook) {uncastling2=13+r; piece[13+r]=(byte)(Figures.Rook|r);}
			}
			else if ((piece[index]&15)==Figures.CastlingRook)
			{
				uncastling1=index;
				piece[index]=(byte)(Figures.Rook|r);
			}

			// Castling moves the rook too
			bReturnRook=(fig&15)==Figures.King && (from-to==2 || to-from==2);
			if (bReturnRook)
			{
				// The rook comes from the corner on the king's side and lands between the king's
				// squares. 0x04->0x06 gives rf 0x07, rt 0x05; 0x04->0x02 gives rf 0x00, rt 0x03.
				int rf=(to&0x70)|(to>from ? 7 : 0), rt=(from+to)>>1;
				board[rt]=board[rf];
				board[rt+8]=board[rf+8];
				place[board[rt+8]]=(byte)rt;
				board[rf]=0;
				board[rf+8]=0;
			}
		}

		/// <summary>
		/// Takes back the trial move of MakeRMove
		/// </summary>
		private void UndoRMove ()
		{
			byte from=lastMove.from, to=lastMove.to;
			// Read before board[to+8] is cleared below.
			byte index=board[to+8];
			if (bReturnRook)
			{
				int rf=(to&0x70)|(to>from ? 7 : 0), rt=(from+to)>>1;
				board[rf]=board[rt];
				board[rf+8]=board[rt+8];
				place[board[rf+8]]=(byte)rf;
				board[rt]=0;
				board[rt+8]=0;
			}
			if (uncastling1>=0) piece[uncastling1]=(byte)(piece[uncastling1]|Figures.CastlingRook);
			if (uncastling2>=0) piece[uncastling2]=(byte)(piece[uncastling2]|Figures.CastlingRook);

			board[from]=lastMove.figure;
			board[from+8]=index;
			place[index]=from;
			// to is emptied before the capture is restored, because for an ordinary capture
			// targetCell equals to. For en passant they differ.
			board[to]=0;
			board[to+8]=0;
			if (lastMove.target!=0)
			{
				board[targetCell]=lastMove.target;
				board[targetCell+8]=targetIndex;
				place[targetIndex]=targetCell;
			}
		}

		/// <summary>
		/// Generates the legal pawn's moves
		/// </summary>
		/// <param name="cell">The square, which the pawn occupies</param>
		private void GenPawnMoves (byte cell)
		{
			// Temporary variable
			byte b;
			// Provides the direction
			byte p,pp;
			int p1,p2;
			// this is for check destination
			if (player == PlayerColor.White)
			{
				// p1 flips the direction for Black. p2 is the rank (cell>>4) from which a two-step
				// is allowed.
				p1 = 1; p2 = 1;
			}
			else
			{
				p1 = -1; p2 = 6;
			}

			// Forward moves
			pp = (byte)(cell+p1*PawnMoveDirections[0]);
			p  = (byte)(cell+p1*PawnMoveDirections[1]);
			// Only a square holding 0 is empty. The two-step is tried only when the single step is
			// free.
			if (((pp & 0x88) == 0 && board[pp] == 0))
			{
				AddMove(cell, pp);
				// Check the 2-steps
				if ((p & 0x88) == 0 && cell >> 4 == p2 && board[p] == 0)
					AddMove(cell, p);
			}

			// Attack directions
			for (int i = 0; i < PawnAttackDirections.Length; i++)
			{
				p = (byte)(cell+p1*PawnAttackDirections[i]);
				// Never ever attack the edge
				if ((p & 0x88) != 0) continue;
				b = board[p];
				if (b == Figures.Obstacle) continue;
				// Will appear only with the enemy figure
				// Or with the en'passant square
				if (IsEnemyFigure(p) || (enPassant != 0 && p == enPassant)) 
					AddMove(cell, p); // Attack or eat
			}			 
			
		}

		/// <summary>
		/// Generates the legal knight moves
		/// </summary>
		/// <param name="cell">The square, which the knights occupies</param>
		private void GenKnightMoves (byte cell)
		{
			
			for (int i = 0; i < KnightDirections.Length; i++)
			{
				byte p = (byte) (cell + KnightDirections[i]);
				// The edge is unreachable
				if ((p & 0x88) != 0) continue;
				byte b = board[p];
				// No moves on the border line
				if (b == Figures.Obstacle) continue;
				// Own pieces and Obstacle squares are skipped. AddMove still rejects moves that
				// leave the king attacked.
				if (IsEnemyFigure(p) || b == 0x0) AddMove(cell, p);
			}
		}

		/// <summary>
		/// Generates the legal moves for all figures, which
		/// perform long (sliding) moves
		/// </summary>
		/// <param name="cell">The square, which the figure stands on</param>
		/// <param name="figure">The figure, that stands on that square</param>
		private void GenLongFigureMoves (byte cell, byte figure)
		{
			// No directions for figure? How do you move?
			int j1 = DirectionsL[figure];
			int j2 = DirectionsH[figure];
			
			if (j1 < 0 || j2 < 0) return;

			// Go for all directions
			for (int j=j1;j<=j2;j++)
			{
				// i accumulates the ray offset, so each step is measured from the starting cell.
				int i=0;
				byte cell1;
				for (;;)
				{
					// Increase the shift
					i += FigureDirections[j];
					cell1=(byte)(cell+i);
					// Off-table
					if ((cell1&0x88)!=0) break;
					// Edge!
					byte piece=board[cell1];
					if (piece==Figures.Obstacle) break;
					// Any figure
					//  Empty square - go on
					if (piece==0x00) AddMove(cell,cell1);
					// Figure - attack or kill
					else
					{
						// The ray ends at the first occupied square. It is added only when it
						// holds an enemy.
						if (IsEnemyFigure(cell1))
						{
							AddMove(cell,cell1);
							break;
						}
						break;
					}
				}
			}

		}

		/// <summary>
		/// Generates the legal moves of the king
		/// </summary>
		/// <param name="cell">The square, the king is standing on</param>
		private void GenKingMoves (byte cell)
		{
			int k;
			byte cell1;

			// Usual moves
			for (int j=0; j<8;j++)
			{
				k=FigureDirections[j];
				cell1=(byte)(cell+k);
				// Off-table
				if ((cell1 & 0x88) != 0) continue;
				// Edge!
				byte fig=board[cell1];
				if (fig==Figures.Obstacle) continue;
				// Any figure
				//  Empty square - go on
				if (IsEnemyFigure(cell1) || fig == 0) AddMove(cell, cell1);
			}
			
			// Long castling
			byte between;
			byte kingTo;
			// Slot 13 is the long-side rook and slot 12 the short-side. player*0x70 selects rank 0
			// or rank 7.
			if ((piece[13+player*16]&15)==Figures.CastlingRook)
			{
				between = (byte)(1+player*0x70);
				kingTo = (byte)(2+player*0x70);
				byte bm = (byte)(3+player*0x70);
				// 1. Free squares between king and rook.
				bool hm = true;
				// Long castling needs files 1, 2 and 3 empty, but only files 2, 3 and the king's
				// square unattacked. File 1 may be attacked.
				hm &= board[between] == 0x00 && board[kingTo] == 0x00 && board[bm] == 0x00;
				// 2. No check on the king's and its passed squares
				hm &= !IsSqAttacked(kingTo) && !IsSqAttacked(bm) && !IsSqAttacked(cell);
				// 3. Drop a move to the board
				// If at least 1 rule is violated - do nothing
				if (hm)
					AddMove(cell, kingTo);
			}
			// Short castling
			if ((piece[12+player*16]&15)==Figures.CastlingRook)
			{
				between = (byte)(5+player*0x70);
				kingTo = (byte)(6+player*0x70);
				bool hm = true;
				hm &= board[between] == 0x00 && board[kingTo] == 0;
				// AddMove tests the landing square again after the trial move.
				hm &= !IsSqAttacked(cell) && !IsSqAttacked(between) && !IsSqAttacked(kingTo);
				if (hm)
					AddMove(cell, kingTo);
			}
		}

		// Determines, whether the current position is checked-mate,
		// stale-mate or neither of two.
		public void FormMateFlags (ref Move mv)
		{
			// Let us switch colors manually
			player = (byte)(1 - player);
			
			// IsAnyMove replaces moveCells as a side effect.
			bool anyMove=IsAnyMove(player);
			if (IsCheck())
				// If the move is found for the current player
				// and he is under the check
				// add the check flag
				if (anyMove)
					mv.EPiece |= 0x20;
				// Otherwise, if there's no move at all,
				// add the mate flag
				else
					mv.EPiece |= Masks.Mate;
			else
				// If there no moves for the current player, what
				// can he do? Yep, we have the Stalemate
				if (!anyMove)
					mv.EPiece |= 0x10;

			player = (byte)(1 - player);
		}

		/// <summary>
		/// Checks, whether the player in question has a move, that
		/// leaves his king alive
		/// </summary>
		/// <param name="color"></param>
		/// <returns></returns>
		public bool IsAnyMove (byte color)
		{
			int j=0, n=16;
			// Slots 0..15 belong to White and 16..31 to Black.
			if (color == PlayerColor.Black) {j = 16; n += 16;}
			for (int i=j;i<n;i++)
			{
				// A slot value of 0 means no piece. The first piece with any legal destination
				// ends the search.
				if (piece[i]!=0)
				{
					GenerateMoves(place[i]);
					if (MoveCells.Length!=0)
						return true;
				}
			}
			return false;
		}

		/// <summary>
		/// A Generator version of FormMate
		/// Determines, whether the position is checkmate, stalemate or
		/// neither of the two.
		/// </summary>
		/// <param name="mv">Move to form</param>
		public void FormPlayerMateFlags (ref Move mv)
		{
			// Unlike FormMateFlags, this tests player as it stands, with no colour flip.
			bool anyMove=IsAnyMove(player); 
			if (IsPlayerCheck(player))
				// If the move is found for the current player
				// and he is under the check
				// add the check flag
				if (anyMove)
					mv.EPiece|=0x20;
				// Otherwise, if there's no move at all,
				// add the mate flag
				else
					mv.EPiece|=Masks.Mate;
			else
				// If there no moves for the current player, what
				// can he do? Yep, we have the Stalemate
				if (!anyMove)
					mv.EPiece|=0x10;
		}
		#region Check procedures

		/// <summary>
		/// Determines, whether the king of the player to move is checked
		/// </summary>
		/// <returns>Flag</returns>
		public bool IsCheck ()
		{
			
			byte kingCell = place[15 + 16 * player];
			byte kingPiece = piece[15 + 16 * player];
			// Returns false when the king slot holds no king.
			if ((kingPiece&7)!=Figures.King) 
				return(false);

			return( IsSqAttacked(kingCell) );
		}

		/// <summary>
		/// Determines, whether the given player
		/// is checked
		/// </summary>
		/// <param name="pl">Player to check</param>
		/// <returns>Flag (bool)</returns>
		public bool IsPlayerCheck (byte pl)
		{
			int i = 15+16*pl;

			if ((piece[i]&7) != Figures.King) return false;

			return( IsSqAttacked(place[i], (byte)(1-pl), Figures.Queen ));
		}
		#endregion
	}
}
