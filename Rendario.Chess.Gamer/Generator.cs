using System;

namespace Rendario.Chess.Gamer
{
	/// <summary>
	/// Summary description for Generator.
	/// </summary>
	public class Generator:GeneratorConsts
	{
		
		/// <summary>
		/// For a square s with (s &amp; 0x88) == 0, board[s] holds the figure code and board[s + 8]
		/// the index of that figure in piece and place.
		/// </summary>
		protected byte[] board;		// 128-squared board (row<<4 | col)
		/// <summary>
		/// Slots 0 to 15 are white and 16 to 31 black. A free slot has piece 0 and place 0x88.
		/// </summary>
		protected byte[] piece;		// Array of pieces
		protected byte[] place;		// Squares of pieces
		protected byte player;		// The player to move
		protected byte enPassant;	// The en'passant square

		protected byte[] startPiece;  // Array of pieces at the beginning
		protected byte[] startPlace;  // Squares of pieces at the beginning
		protected byte startPlayer;	// The player at the beginning
		protected byte startEnPassant;// The en'passant square at the beginning
		
		public byte Player
		{
			get
			{
				return player;
			}
		}

		public byte[] Board
		{
			get
			{
				return board;
			}
		}

		public byte EnPassant
		{
			get
			{
				return enPassant;
			}
		}

		public byte[] Piece
		{
			get
			{
				return piece;
			}
		}

		public byte[] Place
		{
			get
			{
				return place;
			}
		}
		

		public int MovesOffset=0;

		public Generator()
		{
			Init();
		}

		/// <summary>
		/// Shortly initializes a Generator to the state of
		/// another Generator's state
		/// </summary>
		/// <param name="g"></param>
		public void InitFrom (Generator g)
		{
			// Copies the contents, so the two generators share no arrays afterwards.
			for (int i=0;i<128;i++)
				board[i]=g.board[i];

			for (int i=0;i<32;i++)
			{	
				piece[i]=g.piece[i];
				place[i]=g.place[i];
				startPiece[i]=g.startPiece[i];
				startPlace[i]=g.startPlace[i];
			} 

			player=g.player;
			enPassant=g.enPassant;
			startPlayer=g.startPlayer;
			startEnPassant=g.startEnPassant;
			MovesOffset=g.MovesOffset;

		}

		/// <summary>
		/// Forms the board 8x8 from squares array
		/// </summary>
		public void ToBoard ()
		{
			// First of all, clear the board
			for (int i=0;i<128;i++)
				if ((i&0x88)==0)
				{
					// Obstacles on real squares survive. Every other byte, the index half
					// included, is cleared.
					if (board[i]!=Figures.Obstacle)
						board[i]=0;
				}
				else
					board[i]=0;

			// Correcting castling rooks' places
			if ( (piece[Generator.a1RookIndex]==Figures.WCastlingRook && place[Generator.a1RookIndex]!=0x00) ||
				(piece[Generator.h1RookIndex]==Figures.WCastlingRook && place[Generator.h1RookIndex]!=0x07) )
			{
				// If a castling-flagged slot is off its corner, slots a1RookIndex and h1RookIndex
				// swap squares so the flag ends on the rook in the corner. A slot swapped to place
				// 0x88 is emptied in the loop below.
				byte p=place[Generator.a1RookIndex];
				place[Generator.a1RookIndex]=place[Generator.h1RookIndex];
				place[Generator.h1RookIndex]=p;
			}

			if ( (piece[Generator.a8RookIndex]==Figures.BCastlingRook && place[Generator.a8RookIndex]!=0x70) ||
				(piece[Generator.h8RookIndex]==Figures.BCastlingRook && place[Generator.h8RookIndex]!=0x77) )
			{
				byte p=place[Generator.a8RookIndex];
				place[Generator.a8RookIndex]=place[Generator.h8RookIndex];
				place[Generator.h8RookIndex]=p;
			}

			// Now ToBoard itself
			for (int i=0;i<32;i++)
			{
				byte bf=piece[i];

				// Free slots are skipped.
				if (bf==0x00)					// Nil - don't draw it
					continue;

				byte Sq=place[i];	
				if ((Sq&0x88)!=0)				// Edge - don't draw it 
				{
					piece[i]=0;				// a rook slot left empty by the correction above
					continue;
				}
							
				// Converting castling rooks and flagged pawns to plain figures
					switch (bf)
					{
						case Figures.WCastlingRook:
							bf=Figures.WRook;
							break;
						case Figures.BCastlingRook:  
							bf=Figures.BRook;
							break;
						case 0x08:
							bf=Figures.WPawn;
							break;
						case 0x18:  
							bf=Figures.BPawn;
							break;
					}
					board[Sq]=bf;
					// Records the slot number in the index half of the row.
					board[Sq+8]=(byte)i;
			}
			  
		}  

		/// <summary>
		/// Places a figure in the target square in piece/place arrays
		/// </summary>
		/// <param name="figure"></param>
		/// <param name="cell"></param>
		public void PlaceFigure(byte figure, byte cell)
		{
			// Slots for the type come from FirstIndex and LastIndex, moved by 16 for black.
			// Bishops lose one slot at the end or the start by square colour, so each keeps the
			// slot of its colour. When that range is full the pawn range is tried, so a promoted
			// queen can take a free pawn slot. With both full it throws.
			int r;
			int i=figure&15;
			r=figure&16;

			int j=FirstIndex[i]+r;
			int k=LastIndex[i]+r;
			if (i==3)
				if (Utils.GetCellColor(cell)==1) k--; else j++;

			for (int n=0; n<2;n++)
			{
				if (n==1)
				{
					j=FirstIndex[1]+r;
					k=LastIndex[1]+r;
				}
				for (int v=j;v<=k;v++)
					if (piece[v]==0)
					{
						piece[v]=figure;
						place[v]=cell;
						return;
					}
			}

			throw new Exception("Generator::PlaceFigure : General fault");
		}

		public bool TryToSelect (byte pos)
		{
			// True only for a figure of the side to move.
			byte mf=board[pos],
				player1;

			if (mf==0x00 || mf==Figures.Obstacle) 
				return false;
      
			if ((mf&16)==0)
				player1=PlayerColor.White;
			else
				player1=PlayerColor.Black;
			if (player==player1) 
				return true;

			return false;
		}

		public bool HasFigure (byte pos)
		{
			return ((board[pos]!=0x00) && (board[pos]!=Figures.Obstacle));
		}
  
		public void TurnColor () 
		{
			// Colours are 0 and 1.
			player=(byte)((player+1)&1);
		}

		/// <summary>
		/// Realizes a move (for ChessBoard class only)
		/// </summary>
		/// <param name="mv">Move to perform</param>
		public void MakeMove (Move mv)
		{
			// En passant lasts one move: it is cleared first, and the old square is kept for this
			// move's capture. A double step e2 (0x14) to e4 (0x34) sets it to (0x14 + 0x34) >> 1 =
			// 0x24, e3.
			int oldEP=enPassant;
			enPassant=0x00;
			// A null move only clears en passant.
			if ((mv.SqPc&Masks.Null)!=0) return;

			byte figureType,sOldSq,sNewSq;
			// This is a needed piece, no matter where it is
			figureType=(byte)(mv.EPiece&7);

			// Start-, end squares
			sOldSq=(byte)(mv.OldSq&0x77);
			sNewSq=(byte)(mv.SqPc&0x77);

			byte movPiece, Color, Pc;
			// What moves?
			byte sh = board[sOldSq+8];
			// sh, the slot index, travels with the figure so that place and the index half stay in
			// step.
			movPiece=board[sOldSq];
			// We aren't going to need the Start square
			board[sOldSq]=0x00;
			board[sOldSq+8]=0x00;
			// Figure's color
			Color=(byte)(movPiece & 16);
			
			// What do we run over?
			byte enSq = board[sNewSq];
			// Index of the captured figure
			Pc = board[sNewSq+8];
			
			// Update the position
			board[sNewSq+8]=sh;
			board[sNewSq]=movPiece;
			place[sh]= sNewSq;

			// Kill the enemy
			if (enSq!=0x00)
			{	
				// Mark the needed figure as killed
				piece[Pc]=0;
				// The freed slot gets piece 0 and place 0x88, so PlaceFigure can use it again.
				place[Pc]=0x88;
			}
			else
			// No enemy is here. But, maybe, this is a capture en'passant?
			if (figureType==Figures.Pawn)
			{  
				// That's en'passant!
				if (sNewSq==oldEP)
				{
					// Need this square to kill
					int captSq=((sOldSq & 0x70) | (sNewSq & 7));
					// Find out who is going to die
					sh=board[captSq+8];
					// Kill him
					board[captSq]=0;
					// Mark him as killed
					piece[sh]=0;
					// The pawn removed here stands on the mover's row and the target file: white
					// e5 (0x44) taking on d6 (0x53) removes 0x40 | 3 = 0x43, d5.
					place[sh]=0x88;
				}
				// That's not
				else
					if (Math.Abs(sOldSq-sNewSq)==0x20) // a double forward move?
						enPassant=(byte)((sOldSq+sNewSq)>>1);
				// En'passant square: stands behind the pawn.

				// The pawn move is done
				return;								
			}			
			// Pawn promotion
				if ((movPiece&7)==Figures.Pawn)
				{
					// After the pawn branch above, a pawn arriving here promotes. figureType is
					// the new type and Color adds the side.
					movPiece=(byte)(figureType | Color);
					piece[sh]=movPiece;
					// (Now we correct the board)
					board[sNewSq]=movPiece;
					return;
				}

			switch (figureType)
			{
					// Rook move: the rook loses its castling ability
				case Figures.Rook:
					// Storing a plain rook drops its castling right.
					piece[sh]=(byte)(Figures.Rook | Color);
					break;
					// King move
				case Figures.King:
					// fg is a plain rook of the mover's colour and bw the a-file square of the
					// king's row. A king step of two files is castling.
					byte fg=(byte)(Figures.Rook | Color);
					byte bw=(byte)(sOldSq & 0x70);
					// Check on castling
					if (Math.Abs(sOldSq-sNewSq)==2)
					{
						// Long castling
						if (sNewSq<sOldSq)
						{
							byte sh2;
							// Move the rook from the corner
							sh=board[bw+8];
							// Long castling moves the rook from bw (a-file) to bw + 3 (d-file).
							// The board holds plain rook codes, so the corner test below finds any
							// own rook there, and the flag is cleared in piece only.
							board[bw]=0;
							board[bw+8]=0;
							piece[sh]=fg;
							place[sh]=(byte)(bw+3);
							board[bw+3]=fg;
							board[bw+3+8]=sh;
							// The other rook loses its castling ability
							if (board[bw+7]==fg)
							{
								sh2= board[bw+7+8];
								piece[sh2]=fg;
							}
						}
						else
							// For short castling
						{
							byte sh2;
							// Short castling moves the rook from bw + 7 (h-file) to bw + 5
							// (f-file).
							sh=board[bw+7+8];
							board[bw+7]=0;
							board[bw+7+8]=0;
							piece[sh]=fg;
							place[sh]=(byte)(bw+5);
							board[bw+5]=fg;
							board[bw+5+8]=sh;
							// The other rook loses its castling ability
							if (board[bw]==fg)
							{
								sh2=board[bw+8];
								piece[sh2]=fg;
							}											
						}
					}
					else
						// Both rooks lose their castling ability
					{	
						// Any other king move clears the flags of rooks on both corners.
						if (board[bw]==fg)
						{
							sh=board[bw+8];
							piece[sh]=fg;
						}
						if (board[bw+7]==fg)
						{
							sh=board[bw+7+8];
							piece[sh]=fg;
						}
					}							
					break;
					
			}

		}

		/// <summary>
		/// Makes the move on the position and returns it encoded. Pc is the type after the move,
		/// which is the promotion type when a pawn promotes.
		/// </summary>
		protected Move MakeDMove(byte Pc,byte FromSq,byte ToSq)
		{
			Move mv;
			byte pieceFrom;

			int oldEP, CastD, In;

			// En passant is cleared first, so even a null move (FromSq 0xFF) drops it.
			oldEP=enPassant;
			enPassant=0x00;

			// Null move without any actions and updates ("pass turn")
			if (FromSq==0xFF)
				return NullMove;
			// This is a general move
			// Figure in and from the squares
			int Sh=board[FromSq+8];
			pieceFrom=board[FromSq];
			// The destination goes in the low byte and the moving slot in the high byte: slot 5 to
			// 0x25 gives 0x0525.
			mv.SqPc=(ushort)(ToSq|(Sh<<8));
			mv.OldSq=FromSq;
			mv.EPiece=Pc;

			// This is a figure's color, we'll use it in pawns
			CastD=pieceFrom&16;

			// The destination square is no empty
			if (board[ToSq]!=0x00)
			{
				// The captured slot is read here, before board[ToSq + 8] is overwritten below.
				In = board[ToSq+8];
				// Mark the figure as killed
				piece[In]=0x00;
				place[In]=0x88;
				// Denote the capture
				mv.EPiece|=Masks.Capture;
			}
			else
				// Is a pawn involved?
				if (Pc==Figures.Pawn)
				{
					// Perhaps, this is en'passant?
					// Then, in enPassant should be a target En'passant Square
					if (ToSq==oldEP)
					{
						// Form the square with
						// killable pawn using (1)
						int i=(FromSq&0x70)|(ToSq&7);
						// Find out the killable pawn
						In = board[i+8];
						// Kill it
						board[i]=0;
						// And mark in as killed
						piece[In]=0;
						// The captured pawn's square is found as in MakeMove: the mover's row and
						// the target file.
						place[In]=0x88;
						mv.EPiece=0x41;
					}
					// Not en'passant - let's find out, if this is a double step
					else
						if (Math.Abs(FromSq-ToSq)==0x20)
							enPassant=(byte)((FromSq+ToSq)>>1);
				}

			// Now we finished the killation and update everything.
			board[FromSq]=0;
			board[FromSq+8]=0;
			// This must follow the capture step, which reads the old index at this square.
			board[ToSq+8]=(byte)Sh;
			place[Sh]=ToSq;

			// Run for pawns
			if (Pc!=Figures.Pawn)
			{	
				// If this is a pawn white or black - replace it by a higher figure
				if ((pieceFrom&7)==Figures.Pawn)
				{  
					// Update the piece array
					pieceFrom=(byte)(Pc+CastD);
					// A pawn moved with a Pc other than pawn is a promotion to Pc, in the pawn's
					// colour.
					piece[Sh]=pieceFrom;
					// And the board
					board[ToSq]=pieceFrom;
					// denote the promotion
					mv.SqPc|=Masks.Promote;
					return mv;
				}
			}
			// Not a promotion - update the board
			board[ToSq]=pieceFrom;

			switch (Pc)
			{
				// Rook move: the rook loses its castling ability
				case Figures.Rook:
					// As in MakeMove, storing a plain rook drops the castling right.
					piece[Sh]=(byte)(Figures.Rook+CastD);
					break;
				// King move and castling
				case Figures.King:
					// Plain rook of the king's color
					CastD=Figures.Rook|CastD;
					// In is the a-file square of the king's row.
					In=ToSq&0x70;
					if (Math.Abs(FromSq-ToSq)==2)
					{
						//This castling is long
						if (ToSq<FromSq)
						{
							byte otherRook, bu;
							bu=(byte)In;
							otherRook=board[bu+8];
							// Change places
							place[otherRook]=(byte)(bu+3);
							// Update the piece set
							piece[otherRook]=(byte)CastD;
							// Update the board
							board[bu]=0x00;
							board[bu+8]=0x00;
							board[bu+3]=(byte)CastD;
							board[bu+3+8]=otherRook;
							// Board codes are plain rooks, so this finds any own rook on the other
							// corner and clears its flag in piece.
							if (board[bu+7]==CastD) 
							{
								Sh=board[bu+7+8];
								piece[Sh]=(byte)CastD;
							}
						}
						else
						{
							// Short castling
							byte otherRook, bu;
							bu=(byte)In;
							otherRook=board[bu+7+8];
							// Update the places
							place[otherRook]=(byte)(bu+5);
							// Update the pieces
							piece[otherRook]=(byte)CastD;
							// Update the board
							board[bu+7]=0x00;
							board[bu+7+8]=0x00;
							board[bu+5]=(byte)CastD;
							board[bu+5+8]=otherRook;
							if (board[bu]==CastD) 
							{
								Sh=board[bu+8];
								piece[Sh]=(byte)CastD;
							}
						}
					}
					else
					{
						// A regular king move takes the castling
						// ability from both rooks
						if (board[In]==CastD) 
						{
							Sh=board[In+8];
							piece[Sh]=(byte)CastD;
						}
						if (board[In+7]==CastD) 
						{
							Sh=board[In+7+8];
							piece[Sh]=(byte)CastD;
						}
					}
					break;
			}

			// Return constructed move
			return mv;
		} //  MakeDMove
		
		/// <summary>
		/// Does the current square attacked by enemy figures?
		/// </summary>
		/// <param name="Sq">The square to check</param>
		/// <param name="OpCol">The potentially attacking color</param>
		/// <param name="MaxPiece">The potential figure type</param>
		/// <returns>Flag</returns>
		public bool IsSqAttacked (int Sq, byte OpCol, byte MaxPiece)
		{
			// Checks figure types from MaxPiece down to 1 of colour OpCol. Sliders walk each ray
			// until the edge, an Obstacle or the first figure. Other figures test one step, taken
			// backwards when OpCol is white. A square of 0x88 is never attacked.
			int i,pc;
			int j;

			if (Sq==0x88) return false;

			// MaxPiece 5 with OpCol 1 starts at 21, the black queen, and pc drops by one per type.
			pc=MaxPiece+(OpCol<<4);
			for (int n=MaxPiece;n> 0;n--) 
			{
				if (Figures.IsLong[n])
				{	
					for (int i2=FirstAttackStep[n];i2<=LastAttackStep[n];i2++) 
					{
						i=AttackSteps[i2];
						j=Sq+i;
						while (((j & 0x88)==0) && (board[j]!=Figures.Obstacle)) 
						{
							if (board[j]==pc) return true;
							if (board[j]!=0x00)
								break; 
							j+=i;
						}
					}
				}
				else 
				{
					for (int i2=FirstAttackStep[n];i2<=LastAttackStep[n];i2++) 
					{	 
						if (OpCol==PlayerColor.White) j=Sq-AttackSteps[i2]; else j=Sq+AttackSteps[i2];
						if (((j & 0x88)==0) && (board[j]==pc)) return true;
					}
				}
				pc--;
			}

			return false;

		}

		/// <summary>
		/// Forms a move from a piece and its source and destination squares
		/// </summary>
		/// <param name="pc">Figure to move</param>
		/// <param name="from">The source square</param>
		/// <param name="to">The destination square</param>
		/// <returns>Move</returns>
		public Move FormMove (byte pc, byte from, byte to)
		{
			// Only reads the board; the position is not changed.
			if (from==0xFF)
				return NullMove;

			Move mv;
			// The high byte is the slot of the figure on from.
			mv.SqPc=(ushort)(to+(board[from+8]<<8));
			mv.OldSq=from;
			// Pawn squares differ by 16 or 32 going straight but by 15 or 17 going diagonally, so
			// an odd difference marks a capture even onto an empty en passant square: 0x14 to 0x25
			// is -17, and -17 & 1 is 1.
			mv.EPiece=pc;

			// A pawn reaching the last row is promoted
			if ((board[from]&7)==Figures.Pawn)
				if ((to>>4)==0 || (to>>4)==7) mv.SqPc|=Masks.Promote;

			// Capture, also a diagonal pawn's move
			if (board[to]!=0x00 || ((pc&7)==Figures.Pawn && ((from-to)&1)==1))
				mv.EPiece|=Masks.Capture;

			return mv;
		}

		/// <summary>
		/// Forms a move from its source and destination squares
		/// </summary>
		/// <param name="from">The source square</param>
		/// <param name="to">The destination square</param>
		/// <returns>Move</returns>
		public Move SquaresToMove (byte from, byte to)
		{
			// The slot's piece code still carries the castling flag, which the board code lacks.
			// Minus 3 turns 7 into 4 and 23 into 20.
			byte fig=piece[board[from+8]];
			// Castling rooks move as plain rooks
			if (fig==Figures.WCastlingRook || fig==Figures.BCastlingRook) fig-=3;
			return FormMove((byte)(fig&7), from, to);
		}

		/// <summary>
		/// Sets the standard initial position of the game
		/// </summary>
		public void SetInitialPosition ()
		{
			for (int i=0;i<32;i++)
			{
				startPiece[i]=initialPiece[i];
				startPlace[i]=initialPlace[i];
			}
			startPlayer=0;
			startEnPassant=0;
			MovesOffset=0;
			SetStartPosition();
		}

		/// <summary>
		/// Restores the position from "game's start" arrays
		/// </summary>
		public void SetStartPosition ()
		{
			for (int i=0;i<32;i++)
			{
				piece[i]=startPiece[i];
				place[i]=startPlace[i];
			}
			player=startPlayer;
			enPassant=startEnPassant;
			// board is rebuilt only here, from piece and place.
			ToBoard();
		}
		
		/// <summary>
		/// Will evaluate a coordinate move object from a squared move
		/// </summary>
		/// <param name="mv">Move to evaluate</param>
		public void FormSourceFlags (ref Move mv)
		{
			int cell, To, In;

			// Masking with 0x77 strips the flag bits and leaves the square.
			cell = (byte)(mv.OldSq&0x77);
			To = (byte)(mv.SqPc&0x77);
			// Attack Source
			int pc = board[cell];

			if ((mv.SqPc&Masks.Null)!=0) 
			{
				mv.EPiece=(byte)(mv.EPiece|Masks.Valid);
				return;
			}

			// For other figures NFlags adds the disambiguation flags to OldSq.
			if ((pc&7)!=1) mv.OldSq = (byte)(mv.OldSq | NFlags(mv)); 
			else
			{
				// There's a pawn marked
				// Search the file for other pawns that can make
				// the same capture
				In=To-cell;
				// A pawn changing file is capturing.
				if ((In&15)!=0)
				{//  Diagonal pawn's move
					
					// Scan the pawn's file from the 2nd row up for white and from the 7th row down
					// for black, 6 rows in all. A black pawn on the c-file starts at 16 + 80 + 2 =
					// 0x62.
					int sq=16;
					if (player==PlayerColor.Black) sq+=80; 
					sq +=cell&7;
					// Scan for the same pawn
					for (int I=1;I<=6;I++)
					{
						// Ignore the selected pawn
						if ((sq!=cell) && (board[sq]==pc)) 
						{
							// Where we should go?
							To=sq+In;
							if (To==enPassant || board[To]!=0) 
							{
								// Another own pawn on this file could capture in the same
								// direction, so OldSq gets 0x80.
								mv.OldSq=(byte)(mv.OldSq|0x80);
								break;
							}
						}
						// Next row
						if (player==PlayerColor.White) sq+=16; else sq-=16;
					}
				}
			}

			mv.EPiece=(byte)(mv.EPiece|Masks.Valid);
		}

		/// <summary>
		/// Finds out, whether other figures of the same kind can reach
		/// the destination square, and returns the disambiguation flags
		/// </summary>
		/// <param name="mv"></param>
		/// <returns></returns>
		protected int NFlags (Move mv)
		{
			int cell,step,In;
			byte To,From,Pc;
			int  Disambig;

			// This is a general move, in fact
			// TO - destination square
			To = mv.NewPos;
			// FROM - source square
			cell = mv.OldPos;
			// Pc is the type with the colour bit of the side to move.
			Pc  = (byte)(mv.Piece|(player<<4));

			// Here we'll count the pieces
			Disambig=0;
			int i=0,n=15;
			// Only the mover's slots are searched, 0 to 15 or 16 to 31.
			if (player==PlayerColor.Black) {i+=16; n+=16;}
			// Run on all pieces in this PieceSet 
			for (int i1=i;i1<=n;i1++) 
				if (piece[i1] != 0x00) 
				{
					From = place[i1];
					// Here we'll count the pieces
					if (board[From] == Pc)
					{
						// Filter it out by storing the old square
						if (From != cell) 
						{
							int key;
							// Count the delta: if it's a figure, that can attack 
							// that square, than it might!
							key = (To-From)&0x0FF;

							// This thing quickly finds out who can attack the square
							AttackRec rec = (AttackRec)AttackTab[key];
							if (rec != null && rec.PieceSet[Pc])
							{
								step=rec.Step;
								// The walk from From goes by step through empty squares. Reaching
								// To means this figure can also move there.
								In=(byte)(From+step);
								while ((In!=To) && (board[In] == 0x00)) In+=step;
								// The same file as the moving figure needs the rank digit;
								// otherwise the file letter is needed.
								if (In==To)
									if ((cell&7)==(From&7)) Disambig |= Masks.Digit; 
										else Disambig |= Masks.Letter;
							} // rec!=null
						} // From != cell
					} // board[From] == Pc
				} // piece[i1] != NoPiece
			
			return Disambig;
		}

		/// <summary>
		/// Determines, whether the cell contains enemy figure.
		/// Used in castling
		/// </summary>
		/// <param name="cell">Cell to check</param>
		/// <returns></returns>
		protected bool IsEnemyFigure (byte cell)
		{ 
			// Judged against the side to move.
			if ((board[cell]==0x00) || (board[cell]==Figures.Obstacle)) 
				return(false);
			else
			{
				if (player==PlayerColor.White)
					return( (board[cell] & 16) == 16);
				else
					return( (board[cell] & 16)==0 );
			}

		}  

		/// <summary>
		/// Determines, what kind of figure is the cell's enemy.
		/// Used in castling
		/// </summary>
		/// <param name="figure">Figure to translate</param>
		/// <returns></returns>
		protected byte EnemyFigure (byte figure)
		{
			// Adds the black bit when white is to move.
			if (player==PlayerColor.White) 
				return((byte)(figure+16)); 
			else 
				return(figure);
		}

		/// <summary>
		/// Creates and clears the arrays
		/// </summary>
		private void Init ()
		{ 
			//Board first
			board = new byte[128];
			//Piece
			piece = new byte[32];
			//Place
			place = new byte[32];

			//Startposition
			startPiece = new byte[32];
			startPlace = new byte[32];
			
			// Every slot starts free. New arrays are zero, so the board starts empty.
			for (int i=0;i<32;i++)
			{
				piece[i]=0;
				place[i]=0x88;
			}
		}

		/// <summary>
		/// Loads a standard FEN to generator
		/// </summary>
		/// <param name="str">String to load from</param>
		/// <returns>Number of bytes read</returns>
		public int LoadFEN (string str)
		{
			// Reads only the board, side, castling and en passant fields. Returns the index just
			// after the en passant field.
			int cell=0, row=7, i=0, k;

			// Clear everything
			for (i=0;i<32;i++)
			{
				piece[i]=0;
				place[i]=0x88;
			}

			for (i=0;i<str.Length;i++)
			{
				char x=str[i];

				// Digits determine a row of empty cells.
				if (x>='1' && x<='8') 
				{
					// A digit skips that many empty squares.
					k=(int)x-0x30;
					cell+=(byte)k;
				}
					// Next row
				else if (x=='/') 
				{
					cell=0;
					row--;
				}
					// Pieces
				else  
				{	
					// A character not in Codes fails on the cast.
					PlaceFigure((byte)Figures.Codes[x],Utils.ColRowToByte(cell,row));
					cell++;
				}

				// Well, we've reached the last square
				if ((cell==8) && (row==0)) 
				{
					break;
				}

			}                                                                 
		
			// i is on the last board character: "...R w KQkq -" puts i on 'R', and i + 2 on 'w'.
			i+=2; // Points to the player
			if (str[i]=='w') player=PlayerColor.White;

			else player=PlayerColor.Black;

			// Now at the first castling character.
			i+=2;

			// The string is loaded,
			// still there is castling info
			int k2=str.IndexOf(' ',i);
			// The castling field must be followed by a space. With none, k2 is -1 and Substring
			// throws.
			string castString = str.Substring(i,k2-i);
			// The right goes to the index of its rook (12 h-file, 13 a-file), ToBoard puts the rook there
			for (k=0;k<castString.Length;k++) 
			{
				switch (castString[k])
				{
					case 'K':
						// If the h1 rook is in slot 12 or 13, slot 12 gets the flag. ToBoard then
						// swaps squares so that slot 12 stands on h1.
						if (place[12]==0x07) piece[12]=Figures.WCastlingRook;
						else 
							if (place[13]==0x07) piece[12]=Figures.WCastlingRook;
							else break;
						break;
					case 'Q':
						if (place[12]==0x00) piece[13]=Figures.WCastlingRook;
						else 
							if (place[13]==0x00) piece[13]=Figures.WCastlingRook;
							else break;
						break;
					case 'k':
						if (place[28]==0x77) piece[28]=Figures.BCastlingRook;
						else 
							if (place[29]==0x77) piece[28]=Figures.BCastlingRook;
							else break;
						break;
					case 'q':
						if (place[28]==0x70) piece[29]=Figures.BCastlingRook;
						else 
							if (place[29]==0x70) piece[29]=Figures.BCastlingRook;
						break;
				}
			}
			// i moves past the space after the castling field.
			i+=k2-i+1;

			k2=str.IndexOf(' ',i);
			// The en passant field may end the string.
			if (k2<0) k2=str.Length;
			string enp=str.Substring(i,k2-i);

			// 0 stands for no en passant square, as MakeMove uses it.
			if (enp!="-")
				enPassant=Utils.LetterDigitToByte(enp[0],enp[1]);
			else 
				enPassant=0;

			// The board is loaded.
			ToBoard();
			// Copy everything to game's start
			CopyToStartArrays();
			// The start arrays copied above already hold the rook slots that ToBoard corrected.
			i=k2;

			// EPDEntry reads its commands from this index.
			return i;
		}
		
		/// <summary>
		/// Copies data to "game's start" arrays
		/// </summary>
		protected void CopyToStartArrays ()
		{
			// Copy everything to init positions
			for (int i=0;i<32;i++)
			{
				startPiece[i]=piece[i];
				startPlace[i]=place[i];
			}
			// Copy enPassant square
			startEnPassant=enPassant;
			// Is it white or black that moves?
			startPlayer=player;
		}
		
		/// <summary>
		/// Restores standard-style arrays from a board
		/// </summary>
		protected void FastBoard2Pieces (byte castlings)
		{
			// First, clear the arrays
			for (int i=0;i<32;i++)
			{
				// Rebuilds piece and place from board codes. In castlings, bit 1 flags slot 12, 2
				// slot 13, 4 slot 28 and 8 slot 29, the slots LoadFEN gives K, Q, k and q.
				piece[i]=0;
				place[i]=0x88;
			}

			// Scan the board from 1st to 8th row
			// from left to right
			{
				byte x;
				for (int i=0;i<=0x77;i++) 
					// Scan row by row, forget empty ones
					if ((i&0x88)==0) 
					{
						// Scanning rows 1 to 8 left to right decides which slot each figure gets.
						x=board[i];
						if (x!=0) 
							// This take the hardest part - restoring
							// the piece indexes
							PlaceFigure(x,(byte)i);
					}
			}
			// Restore the castling abilities
			if ((castlings&1)!=0) piece[12]=Figures.WCastlingRook;
			if ((castlings&2)!=0) piece[13]=Figures.WCastlingRook;
			if ((castlings&4)!=0) piece[28]=Figures.BCastlingRook;
			if ((castlings&8)!=0) piece[29]=Figures.BCastlingRook;

			// Rebuilds board, the index half included, and moves flagged rooks onto their corners.
			ToBoard();
		}

	} 
}
