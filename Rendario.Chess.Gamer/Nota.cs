using System;
using System.IO;
using System.Text;
using System.Drawing;
using System.Collections;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Rendario.Chess.CADB;

namespace Rendario.Chess.Gamer
{
	public enum ErrorType {Ok=0, Invalid=1, Syntax=2, Wait=3, EOF=4};

	public struct AntTypes {
		public const byte Short=2,ShortBefore=3,Long=4,LongBefore=5,
			Markers=14,MarkersBefore=15,
			Tutor=16,TutorBefore=17;
	}

	public struct CellColor {
		public const byte White=0,Black=1;
	}


	/// <summary>
	/// Game record kept as a move stream MS with bracket tokens around variations. Reads and writes
	/// PGN text. Each MS slot has a matching Ant slot holding that slot's comments.
	/// </summary>
	public class Nota: Anot, IGameReader
	{
		// игровые константы
		private static string nbrqStr="NBRQnbrq";
		/// <summary>
		/// Holds lowercase letters too, so a token starting with 'b' reaches both the pawn branch
		/// and the piece branch of PGNMove.
		/// </summary>
		private static string nbrqkStr="NBRQKnbrqk";
		/// <summary>
		/// 'O' is here so castling tokens start a move. Digits are handled separately because a
		/// digit can also begin a move number or a result.
		/// </summary>
		private static string moveFirstLetter="abcdefghABCDEFGHnbrqkNBRQKO";
		/// <summary>
		/// Matches one whole line such as [Event "x"]. The single \s also accepts the tab that
		/// SavePGN writes.
		/// </summary>
		private static string tagRegExStr="^\\[(?<tag>\\w+)\\s\\u0022(?<value>.*)\\u0022\\]$";
		private static Regex tagRegEx=new Regex(tagRegExStr);

		// SqPc values of the variant brackets
		private const ushort OpenBracketSqPc=OpenBracket;
		private const ushort CloseBracketSqPc=CloseBracket;

		private string resultStr;

		private Hashtable tags;
		public Hashtable Tags{get{return tags;}}
		
		// конструктор
		public Nota() {
			tags=new Hashtable();
			// The Setup tag is present by default. It is lost once ReadNextPGN clears the tags.
			tags.Add("Setup","0");
		}

		public override void ResetCommented() {			
			base.ResetCommented();
			resultStr=null;
			if(tags!=null) {
				tags.Clear();
				tags.Add("Setup","0");
			}
		}


		private StreamWriter writer=null;
		private StreamReader reader=null;

		private const int LineLen=80;
		private int written;

		//++++++++++++++++++ функции по обработке писания файлов +++++++++++++
		// отдельные части записи файла в формате PGN
		public void OpenWriter(string filename) {
			writer=File.CreateText(filename);
			written=0;
		}

		public void CloseWriter() {
			if(writer!=null) writer.Close();
			writer=null;
		}

		public void AppendWriter(string str) {
			// Wraps before a line would reach LineLen. With written=77, "Nf3 " gives 77+4=81, so
			// it starts a new line and written becomes 4.
			if(written+str.Length>=LineLen) {
				writer.WriteLine();
				writer.Write(str);
				written=str.Length;
			} else {
				writer.Write(str);
				written+=str.Length;
			}
		}
		

		//+++++++++++++++++++ функции по обработке чтения файлов +++++++++++++		
		// find the index of the bracket closing the one at start
		private int FindAccordingBracket(int start) {
			// start must point at an open bracket so that the count goes to 1 on the first step.
			int bracket=0; // open brackets count
			for(int i=start;i<=MaxCounter;i++) {
				Move mv=(Move) MS[i];

				if(mv.SqPc==OpenBracketSqPc) bracket++;
				else if(mv.SqPc==CloseBracketSqPc) bracket--;

				if(bracket==0) return i;
			}
			return -1; // never happen
		}

		/// <summary>
		/// n is a half-move number, with odd n for White. Variations are stored just before the
		/// move they replace, so they are queued and printed after that move.
		/// </summary>
		public void LnWritePGN(int start,int end,int moveNumber) {
			Queue vars=new Queue();
			int n=moveNumber;
			bool fst=true;

			for(int i=start;i<=end;i++) {
				// повтор кода LnGotoMove
				Move mv=(Move)MS[i];
				if(mv.SqPc==OpenBracketSqPc) {
					int var_close=FindAccordingBracket(i);
					vars.Enqueue(new Point(i,var_close));
					// Jumps to the closing bracket. The loop's i++ then resumes after the whole
					// variation.
					i=var_close;
					continue;
				}

				// write the move
				if(n % 2==1) AppendWriter(((n+1)/2).ToString()+'.');
				else if(fst) AppendWriter(((n+1)/2).ToString()+"...");
				fst=false;							
				
				AppendWriter(mv.AsString+" ");

				// scan for variants (if need write comments here)
				while(vars.Count>0) {
					Point vbounds=(Point)vars.Dequeue();

					AppendWriter("( ");					
					// The variation replaces this move, so it keeps the same half-move number n.
					LnWritePGN(vbounds.X+1,vbounds.Y-1,n);
					AppendWriter(") ");
				}

				n++;
			}
		}

		//++++++++++++++++++ функции по обработке писания файлов +++++++++++++
		public void SavePGN(string filename) {
			OpenWriter(filename);			

			// tags
			foreach(DictionaryEntry p in tags) {
				string tagname=(string)p.Key;
				string value=(string)p.Value;

				// One tag per line, in Hashtable order, which is not insertion order.
				writer.WriteLine("[{0}\t\"{1}\"]",tagname,value);
			}
			writer.WriteLine();

			// MS[0] and MS[MaxCounter] are the outer brackets, so only the inner range is written.
			// With MovesOffset=0 numbering starts at n=1, a White move.
			LnWritePGN(1,MaxCounter-1, MovesOffset+1);

			// PGN requires a result token. "*" is used when none was read.
			AppendWriter(resultStr!=null?resultStr:"*");

			CloseWriter();
		}						
		

		//++++++++++++++++++ функции по обработке чтения файлов +++++++++++++
		public void OpenPGNFile(string filename) {
			if(!File.Exists(filename))
				throw new ArgumentException("File "+filename+" doesn't exist.");
			// Opening a new file drops any reader already open.
			if(reader!=null) {
				reader.Close();
				reader=null;
			}

			reader=File.OpenText(filename);
		}

		public void ClosePGNFile() {
			if(reader!=null) reader.Close();
			reader=null;
		}

		// read next game. if no more - return EOF
		// Note! if first line of PGN isn't tag - Generator muse be in initial state				
		public ErrorType ReadNextPGN() {
			string str;
			Move mv=default(Move);

			if(reader==null) throw new Exception("ReadNextPGN : Reader object is null");
			// первые строки, вернут PGN тэги
			bool init=true;
			while(true) {
				str=reader.ReadLine();
				if(str==null) {
					// EOF only when the stream ends before any line of this game. Tags with no
					// movetext give Invalid.
					if(init) return ErrorType.EOF; 
					return ErrorType.Invalid; // игра без ходов
				} else if(str.Length==0) break; // видимо конец PGN тэгов, продолж. игра

				// Reset happens on the first header line only. A game that starts with a blank
				// line keeps the current position and tags.
				if(init) {
					init=false;

					// есдли видим первый PGN тэг то nota object должен 
					// быть в инициализированом состоянии
					ResetCommented();					
					// Also removes the default Setup tag.
					tags.Clear();
				}
				
				// Any non-tag line in the header aborts the game. Movetext must follow a blank
				// line.
				Match m=tagRegEx.Match(str);
				if (m.Success) {
					string tag=m.Groups["tag"].Value;
					string tagval=m.Groups["value"].Value;

					// no check for double entry. force entry with new value
					tags[tag]=tagval;
				} else return ErrorType.Invalid;
			}

	
			// прочитать номер первого хода если он задан, для игр продолжения.
			// проблема то в том что в PGN тэгах может и не быть этой информации.
			// если ее нет то считать что белая - FirstMove нумеруется с 0

			// сначала понять есть ли FEN тэг
			bool fen=false;
			if(tags.ContainsKey("FEN")) {
				LoadFEN((string)tags["FEN"]);
				// Sets only the side-to-move parity: 0 for White, 1 for Black. The first move
				// number in the movetext can refine it below.
				MovesOffset=player;
				fen=true;
			}
			
			// читать игровые ходы
			bool endofgame=false;
			StringBuilder comment=new StringBuilder();
			bool commented=false;

			while(true) {
				str=reader.ReadLine();
				// Checked after the read, so the line following the result is consumed. A blank or
				// missing line before a result makes the game Invalid.
				if(endofgame) return ErrorType.Ok;
				else if(str==null || str.Length==0) return ErrorType.Invalid;

				// phase 1. remove coments
				if(commented) comment.Append('\n');
				for(int i=0;i<str.Length && !endofgame;i++) {
					char c=str[i];
					bool firstletter=false, digit=false;

					if(commented) {
						if(c=='}') {
							commented=false;

							// comments are following:
							// [%XX] where XX - two digit new ann number
							// otherwise - comment is considered to be host

							string cstr=comment.ToString();							
							// Example: "{%05text}" is stored as type 5 with text "text". Any other
							// comment is a Long comment stored whole.
							byte type=AntTypes.Long;
							bool host=false;
							if(cstr.Length>=3) {
								char b1=cstr[0];
								char b2=cstr[1];
								char b3=cstr[2];
								if(b1=='%' && Char.IsDigit(b2) && Char.IsDigit(b3)) {
									host=true;	// one IF for comment body
									type=(byte)((b2-48)*10+(b3-48));
								}
							}

							LnAddComment(type, host?(cstr.Substring(3)):cstr); 
						} else comment.Append(c);
						continue;
					} else if(c=='{') { // begin comment						
						commented=true;
						comment=new StringBuilder();;
						continue;
					}

					
					switch(c) {
						// varaint open
						case '[': case '(':
							LnOpen();
							break;

						// variant end. returning fictive value
						case ']': case ')':							
							LnClose();
							break;
							
						case '*': // the game is unfinished. mark as result
							endofgame=true;
							resultStr="*";
							break;
						
						case '$': // nag. nag cannot have more than 3 digits
							// NAGs are skipped. The i-- undoes the last step so the for loop's i++
							// lands on the first non-digit.
							i++;
							while (i<str.Length &&  Char.IsDigit(str[i])) i++;
							// we add 1 to i inside 'for' operator so we need subtract 1
							i--; 
							// there is no EnterNag function for now
							break;
															
						

						default: // maybe move
							if(moveFirstLetter.IndexOf(c)!=-1) firstletter=true;
							else if(Char.IsDigit(c)) digit=true;
							break;
					}
				
					if(endofgame) break;	
					
					if(digit) { // recognition of game results
						// Only the first number after a FEN is used. "12." gives MovesOffset 22,
						// White to move; "12..." gives 23, Black to move. A number with no dot is
						// Invalid.
						if(fen) { // if we have FEN - we can find out offset
							// get int number (there maybe more than one digit in that number)
							int j=i;
							for(;j<str.Length && Char.IsDigit(str[j]);j++);								
							int n=Convert.ToInt32(str.Substring(i,j-i)); // num of moves
							int dots=0; // how much "." signs there were afterwise
							while(j<str.Length && str[j++]=='.') dots++;

							if(dots==1) MovesOffset=2*(n-1);
							else if(dots>1) MovesOffset=2*(n-1)+1;
							else return ErrorType.Invalid;

							// there is no need to find offset 
							fen=false;
						}

						// A lone '0' on the last character is Invalid. A '0' after another digit,
						// as in "10.", is skipped. Otherwise it is either "0-1" or a castling
						// token written with zeros.
						if(c=='0') {
							if(i>str.Length-2) return ErrorType.Invalid;
							else if((i>0 && !Char.IsDigit(str[i-1])) || i==0) {
								if(i<=str.Length-3 && str[i+1]=='-' && str[i+2]=='1') {
									endofgame=true;
									resultStr="0-1";
								}
								else firstletter=true; // castling
							}
						}
						else if(c=='1') {
							// "1-" means 1-0 and "1/" means a draw. "1." falls through as a move
							// number and is ignored.
							if(i>str.Length-2) return ErrorType.Invalid;
							else if(str[i+1]=='-') {
								endofgame=true;
								resultStr="1-0";
							}
							else if(str[i+1]=='/') { // hmm - there could be only "1/2-1/2"
								endofgame=true;
								resultStr="1/2-1/2";
							}
						}
					}
					if(firstletter) { // regular move
						fen=false;						

						// A move token ends at a space, a bracket, a brace or '$'. Those
						// characters are handled on the next pass.
						int nxt=i+1;
						for(;nxt<str.Length;nxt++) {
							char nc=str[nxt];
							if(nc==' ' || nc=='(' || nc==')' || nc=='[' || nc==']' ||
								nc=='{' || nc=='$') break;
						}
						string move=str.Substring(i,nxt-i);
						// nxt-1 is used because the for loop adds 1. The pawn and piece checks
						// below are then skipped for this character.
						i=nxt-1; // next iteration i++, next 'if' below invalid
						// One unparsable move aborts the whole game with Invalid.
						if(PGNMove(move, ref mv) ==ErrorType.Ok) { 
							LnAddAB(ref mv,true);
						} else return ErrorType.Invalid;
					}                    
				}	// loop for printing of chars of line
			} // loop for reading a lines
		}

		/// <summary>
		/// Tags with empty values are left out. Each line is name, two tabs, value.
		/// </summary>
		public string GetTags() {
			if(tags==null) return "";

			StringBuilder re=new StringBuilder();
			foreach(DictionaryEntry p in tags) {
				string tag=(string)p.Key;
				string value=(string)p.Value;
				if(value.Length>0) {
					re.Append((string)p.Key);
					re.Append("\t\t");
					re.Append((string)p.Value);
					re.Append('\n');
				}
			}

			return re.ToString();
		}
	
		//++++++++++++++++++ функции по обработке чтения файлов +++++++++++++
		// str - move without number and comments just valid 

		public ErrorType PGNMove(string str, ref Move mv) {
			return PGNMove(this, str, ref mv);
		}

		public static ErrorType PGNMove(Generator g, string str, ref Move mv)
		{
			// чистка
			StringBuilder sb=new StringBuilder();
			for(int i=0;i<str.Length;i++) {
				char c=str[i];

				// Drops separators and annotation marks. "exd5+" becomes "ed5" and "e8=Q" becomes
				// "e8Q". 'O' or 'o' becomes '0', so "O-O" becomes "00".
				if(
					(c >= ' ' && c <= '/') || // square separaters: + = :
					(c >= ':' && c <= '@') || // annotation commands: x ?
					c=='x') ; // other useless staff

				else if(Char.ToUpper(c)=='O') {
					sb.Append('0');
				} else sb.Append(c);
			}
			string pmove=sb.ToString();
			// Removes the "ep" left after the dots of "e.p." were stripped.
			if(pmove.EndsWith("ep")) {
				// Just clear out the "e.p." characters in en-passant
				// captures. This is evidence of an illegal capture, but 
				// we aren't going to report that an error has occurred.
				pmove=pmove.Substring(0,pmove.Length-2);
			}

			// Returns: Invalid for an impossible move, Syntax for a malformed token, Wait when the
			// text fits more than one piece.
			ErrorType result=ErrorType.Invalid;
			int from, to, figure;

			// если нужно то сначала рассмотреть ходы рокировки
			if(pmove.Length==0 || pmove.Length<2) return ErrorType.Invalid;
			else if(pmove.Length>6 || (Char.IsDigit(pmove[0]) && pmove[0]!='0')) 
				return ErrorType.Syntax;

			int other=1-g.Player;
			// 0 for White, 16 for Black. This is the colour bit OR-ed into board piece codes.
			byte myColor=(byte)(g.Player<<4);

			if(pmove[0]=='0') { // castling
				int startEdge; // в какой ветке рокировать: 0 или 112
				// 0x88 board: ranks are 16 apart, so 0 is rank 1 and 112 is rank 8.
				if(g.Player==PlayerColor.White) startEdge=0; else startEdge=8*14;
				

				int cnt=0;
				// Two zeros mean short castling and three mean long castling. Other counts are
				// Invalid.
				for(int i=0;i<pmove.Length;i++) if(pmove[i]=='0') cnt++;

				// The king is assumed on the e-file.
				int finish=startEdge+4; // поле короля
				int rookIndex,rookEndSq, kingTrgSq;

				// проверка правильности структуры хода (размещения фигур) делается приближенно
				// забывается про 960 (по какой такой причине??)
				if(cnt==2) { // короткая рокировка
					if(g.Board[startEdge+7]!=0) {
						// The value at rook square +8 is used as the rook's index into Piece.
						rookIndex=g.Board[startEdge+7+8];
						rookEndSq=startEdge+5;
						kingTrgSq=startEdge+6;
					} else return ErrorType.Invalid;
				} else if(cnt==3) { // длинная рокировка
					if(g.Board[startEdge]!=0) {
						// Long castling also needs the b-file square empty.
						if(g.Board[startEdge+1]!=0) return ErrorType.Invalid; // конем ходить нельзя
						rookIndex=g.Board[startEdge+8];
						rookEndSq=startEdge+3;
						kingTrgSq=startEdge+2;
					} else return ErrorType.Invalid;
				} else return ErrorType.Invalid;

				// The rook must still carry castling rights, and both target squares must be
				// empty.
				if((g.Piece[rookIndex] & 7)==Figures.CastlingRook && // запрещено рокировать через ладью!
					g.Board[kingTrgSq]==0 && g.Board[rookEndSq]==0) { // все на своих местах
					
					// рокировка запрещена если: король под матом, либо король проходит через
					// битое поле, либо конечное положение короля под матом
					if(g.IsSqAttacked(finish,(byte)other,Figures.Queen)  ||
						g.IsSqAttacked(rookEndSq,(byte)other,Figures.King) ||
						g.IsSqAttacked(kingTrgSq,(byte)other,Figures.King))
							return ErrorType.Invalid;

					// Only the king's move is formed.
					mv=g.FormMove(Figures.King,(byte)finish,(byte)kingTrgSq); // king
					return ErrorType.Ok;
				} else return ErrorType.Invalid;
			}

			// analize pawn move
			char c_0=pmove[0];
			char c_1=pmove[1];
			if(c_0>='a' && c_0<='h') { // pawn move
				figure=Figures.Pawn; // pawn
	
				if(c_1>='1' && c_1<='8') {
					to=Utils.LetterDigitToByte(c_0,c_1);
					// 136 has the 0x88 off-board bits set. It marks "no source found" for the
					// (from & 136) test.
					from=136; // off the board

					if(g.Board[to]==0) {
						// One step back from the target. Only a square two steps back on the
						// Step2Squares rank allows a double step.
						int pm=to-GeneratorConsts.PawnDir[g.Player];

						if(g.Board[pm]==(Figures.Pawn | myColor)) from=pm;
						else if(g.Board[pm]==0) {
							pm-=GeneratorConsts.PawnDir[g.Player];
							if(GeneratorConsts.Step2Squares[g.Player]==(pm & 112) &&
								g.Board[pm]==(Figures.Pawn | myColor)) from=pm;
						}

						// исходное поле найдено
						if((from & 136)==0) {
							// Off the promotion rank the token must be exactly two chars. On it, a
							// third piece letter is required, as in "e8Q".
							if((to & 112) !=GeneratorConsts.PPSquares[g.Player]) {
								if(pmove.Length==2) {
									mv=g.FormMove(Figures.Pawn,(byte)from,(byte)to);
									return ErrorType.Ok;
								}
							} else {
								// терять фигуру тоже можно, не сделаю предупреждение 
								if(pmove.Length==3) {
									if(Figures.Codes.ContainsKey(pmove[2]))
										figure=(byte)Figures.Codes[pmove[2]] & 7;
									else return ErrorType.Invalid;

									mv=g.FormMove((byte)figure,(byte)from,(byte)to);
									return ErrorType.Ok;
								}
							}
						}
					}
				} else if(c_1>='a' && c_1<='h') { // взятие
					byte mycolpawn=(byte)(Figures.Pawn | myColor);

					// на 1 или -1
					int difv=Char.ToUpper(c_1)-Char.ToUpper(c_0);
					// A pawn capture needs adjacent files. "ed" gives difv=-1.
					if(Math.Abs(difv)==1) {
						int col=Char.ToUpper(c_1)-'A';
						
						if(pmove.Length==2) { // новый код
							// The source file on the Step2Squares rank. The loop then walks 6
							// ranks forward looking for a capturing pawn.
							int start_row=GeneratorConsts.Step2Squares[g.Player]+col-difv;
							difv+=GeneratorConsts.PawnDir[g.Player];

							for(int i=0;i<6;i++) {
								if(g.Board[start_row]==mycolpawn) {
									to=start_row+difv;
									byte victim=g.Board[to];

									// все проверено теперь в бой!
									if(to==g.EnPassant || 
										(victim!=0 && (victim >> 4)!= g.Player)) {
											// A second pawn that can capture makes the short form
											// ambiguous.
											if(result!=ErrorType.Ok) {
												result=ErrorType.Ok;
												mv=g.FormMove(Figures.Pawn,(byte)start_row,(byte)to);
											}
											else return ErrorType.Wait;
									}
								}
								start_row+=GeneratorConsts.PawnDir[g.Player];
							}
						}

						else { // полный код записи этого хода
							difv+=GeneratorConsts.PawnDir[g.Player];

							if(nbrqStr.IndexOf(pmove[pmove.Length-1])!=-1) {
								// A full form gives the target rank. "ed5": col=3, rank 5 gives
								// 3+(4<<4)=67, the 0x88 d5.
								to=col+GeneratorConsts.PPSquares[g.Player];
							} else if(pmove[2]>='1' && pmove[2]<='8')
								to=col+((pmove[2]-'1') << 4);
							else to=136;
							
							if(to!=136) {
								from=to-difv;
								if((g.Board[to]!=0 && 
									(int)g.Board[to]>>4 == other) || to==g.EnPassant) 
									if(g.Board[from]==mycolpawn) {
										if(nbrqStr.IndexOf(pmove[pmove.Length-1])!=-1) {
											int fig=(byte)Figures.Codes[pmove[pmove.Length-1]]
												& 7 ;
											mv=g.FormMove((byte)fig,(byte)from,(byte)to);
											return ErrorType.Ok;
										} else {
											mv=g.FormMove(Figures.Pawn,(byte)from, (byte)to);
											// No return here, so a lowercase 'b' token can still
											// match a bishop move below.
											result=ErrorType.Ok;
										}
									}
							}
						}
					}
				} else return ErrorType.Invalid;
			}

			// поехали разбираться с гимнами и компотами
			if(nbrqkStr.IndexOf(pmove[0])!=-1) {
				// понять что за фигура
				figure=(byte)Figures.Codes[pmove[0]] & 7;
			} else return result;


			// понять куда
			to=Utils.LetterDigitToByte(pmove[pmove.Length-2],pmove[pmove.Length-1]);
			// The 0x88 check rejects a target that is off the board.
			if((to & 136)!=0) return ErrorType.Invalid;
			else if(g.Board[to]!=0 && 
				(int)g.Board[to]>>4 == g.Player) return ErrorType.Invalid;
			
			// определить все варианты
			string rest=pmove.Substring(1,pmove.Length-3);
			// Disambiguation filters. "Nbd7" leaves only the b-file, and "R1a3" leaves only rank
			// 1.
			bool[] columns=new bool[8], 
				rows=new bool[8];
			
			for(int j=0;j<8;j++) {
				columns[j]=true; rows[j]=true;
			}



			// оставшийся хвост
			switch(rest.Length) {
				case 0:
					break;
				case 1: 
					if(Utils.In18(rest[0]))
					{
						for(int i=0;i<8;i++) rows[i]=false;
						rows[rest[0]-'1']=true;
					} else if(Utils.InAH(rest[0]))
					{
						for(int i=0;i<8;i++) columns[i]=false;
						columns[Char.ToUpper(rest[0])-'A']=true;
					} else return ErrorType.Invalid;
					break;
				case 2:
					if(Utils.InAH(rest[0]))
					{
						for(int i=0;i<8;i++) columns[i]=false;
						columns[Char.ToUpper(rest[0])-'A']=true;
						if(Utils.In18(rest[1]))
						{
							for(int i=0;i<8;i++) rows[i]=false;
							rows[rest[1]-'1']=true;
						} else return ErrorType.Invalid;
					} else return ErrorType.Invalid;
					break;
				default:
					return ErrorType.Invalid;
			}

			// все проверки закончены.
			// проверить все возможные фигуры

			byte pc=(byte)(figure | myColor);
			// Piece indexes 0–15 belong to White and 16–31 to Black.
			int start=0;
			int end=16;
			if(g.Player==PlayerColor.Black) { start+=16; end+=16; }
			
			for(int i=start;i<end;i++)
			{
				if(g.Piece[i]!=0 && g.Board[g.Place[i]]==pc) { // ход возможен
					from=g.Place[i];
					// Masked to a byte so a negative difference still indexes AttackTab. A null
					// entry means no piece travels that vector.
					int dif=to-from & 255;
					GeneratorConsts.AttackRec ta=(GeneratorConsts.AttackRec) GeneratorConsts.AttackTab[dif];
					if(ta!=null && columns[from & 7] && rows[from >> 4] && ta.PieceSet[pc]) {

						// просматриваем все проходные клетки
						int step=ta.Step;
						// Walks the ray and stops at the first occupied square. Only an empty path
						// reaches to.
						int j=from+step;
						while(j!=to && g.Board[j]==0) j+=step;

						if(j==to) {
							// a pinned figure can't go there
							byte taken=g.Board[to];
							// Only Board changes for this test, and it is restored right after.
							// Place still holds the old squares.
							g.Board[from]=0; g.Board[to]=pc;
							// Place[15] or Place[31] is the mover's king square.
							bool pinned=figure!=Figures.King && g.IsSqAttacked(g.Place[15+myColor],(byte)other,Figures.Queen);
							g.Board[from]=pc; g.Board[to]=taken;
							if(pinned) continue;
							if(result==ErrorType.Ok) {
								// Two candidate pieces return Wait, unless the earlier match was
								// the pawn capture.
								if(mv.Piece!=Figures.Pawn) return ErrorType.Wait;
								// An uppercase 'B' prefers the bishop over an earlier pawn match.
								// A lowercase 'b' keeps the pawn.
								if(c_0=='B') { // B-bishop B-pawn, Ph5 xg6
									mv=g.FormMove((byte)figure,(byte)from, (byte)to);
								}
							} else {
								result=ErrorType.Ok;
								mv=g.FormMove((byte)figure,(byte)from, (byte)to);
							}
						}
					}
				}
			}


			return result;
		}


		public void Test() {
			OpenPGNFile("games.pgn");
			for(int i=0;i<19;i++) {
				ErrorType res=ReadNextPGN();
				if(res==ErrorType.EOF) {
					MessageBox.Show(i.ToString());
					break;
				}
				if(res!=ErrorType.Ok) {
					MessageBox.Show("Error reading next PGN"+i.ToString());
					break;
				}
			}
			ClosePGNFile();
		}



		//+++++++++++++++++  board core funcrions and for reading/writing files	+++++++
	
		public void GameAddStop() {
			// Closes the stream started by GameReset, then rebuilds the line indexes and check
			// flags from the start.
			NotationFormed=false;
			MS.Add(new Move(GeneratorConsts.CloseBracket,0,0));
			Ant.Add(null); // empty strings aren't memorising
			MaxCounter++;
			Counter=0;
			GotoStart();
			GameFormNotation();
			LnGotoAB(0,true);
		}


		// reset memory
		public void GameReset() {
			ResetCommented();			
			MS.Clear();
			// Only the outer opening bracket is kept, with MaxCounter 0. GameAddStop appends the
			// closing one.
			MS.Add(new Move(GeneratorConsts.OpenBracket,0,0));
			MaxCounter=0;
			Ant.Clear();
			Ant.Add(null); // empty strings aren't memorising
		}

		public void GameAddElement(Element e) {
			switch(e.type) {
				case ElementType.Move:
					MS.Add(MakeDMove(e.Piece, e.From, e.To));
					Ant.Add(null);
					MaxCounter++;
					player=(byte)(1-player);
					break;
				case ElementType.OpVar:
					// Every OpVar must be matched by a ClVar so SaveState and LoadState stay
					// balanced. The stack holds 128 levels.
					SaveState(); // save state before OpenBracket
					MS.Add(new Move(GeneratorConsts.OpenBracket,0,0));
					Ant.Add(null); //
					MaxCounter++;

					// never touch player info because bracet are open and ignored while moving ahead
					break;
				case ElementType.ClVar:
					MS.Add(new Move(GeneratorConsts.CloseBracket,0,0));
					Ant.Add(null);
					MaxCounter++;

					//never touch player info because bracet are close and ignored while moving forth
					LoadState(); // restore state after CloseBracket
					break;
				case ElementType.Text:
					// The first character of the text is the comment type and the rest is the
					// comment.
					byte type=(byte) e.text[0];
					string res=e.text.Substring(1);;

					AntAddComment(MaxCounter,type,res);
					break;
				case ElementType.Position:
					VPutPosition(e);
					break;
				default:
					break;
			}

		}

		// кода очень мало на самом деле
		protected void VPutPosition(Element e) {
			for(int i=0;i<128;i++) {
				sbyte pc=e.position[i];
				// On-board entries: a negative value is a Black piece and gets the 16 colour bit.
				// Off-board entries are copied unchanged.
				if((i & 136)==0 && pc<0) board[i]=(byte)(-pc | 16); // -1 black, +1 white
				else board[i]=(byte) pc;
			}

			FastBoard2Pieces(e.CastlingFlags);
			enPassant=e.EnPassantField;

			MovesOffset=e.MoveNum;
			// An odd move offset means Black moves first.
			if(MovesOffset % 2 == 1) player=PlayerColor.Black; else player= PlayerColor.White;

			CopyToStartArrays();
		}
		
	
		private struct Interval {
			public int Low,High;
		}
	
		public string AnnotatedMoveString(int counter, int halfmoveNumber, bool isFirstMove) {
			StringBuilder sb=new StringBuilder();
			int moveNumber=(halfmoveNumber / 2)+1;

			if(isFirstMove) {
				sb.Append(moveNumber);
				if(halfmoveNumber % 2 == 0) sb.Append(". ");
				else sb.Append("... ");
			}
			else if(halfmoveNumber % 2 == 0) {
				sb.Append(moveNumber);
				sb.Append(". ");
			}
			
			// write move
			Move mv=(Move)MS[counter];
			sb.Append(mv.AsString);

			int num_comments=AntGetCommentCount(counter);
			int n;
			for(n=0;n<num_comments;n++) // short comment are before move
				if(AntGetType(counter,n)==AntTypes.Short)
					sb.Append(AntGetComment(counter,n));
			for(n=0;n<num_comments;n++) // long comments are after move
				if(AntGetType(counter,n)==AntTypes.Long) {
					sb.Append(' ');
					sb.Append(AntGetComment(counter,n));
				}

			// write variants
			Stack vars=new Stack();
			// find variants and push them onto stack
			Interval el=new Interval();
			// Each (...) group directly before this move is a variation of it. The stack pops them
			// back in stream order.
			int k1=counter-1;
			int brackets=0;
			bool variant=false;
			for(;k1>=0;k1--) {
				Move lm=(Move)MS[k1];
				if(!variant) { // если еще не начал скан вариантов то вепред
					if(!lm.IsClose) break;
					// если на старте next move == null - значит уж был в ходе сканирования
					// выход сделан выше

					el=new Interval();
					el.High=k1;
					brackets++;
					variant=true;
				} // если начали скан вединения вариантов то, см. код далее
				else if(lm.IsOpen) {
					brackets--;
					if(brackets==0) {
						el.Low=k1;
						vars.Push(el);
						variant=false;
					}
				} else if(lm.IsClose) brackets++;
			}

			// end1 start end2 => reverse write
			while(vars.Count>0) {
				Interval iv=(Interval)vars.Pop();
				sb.Append(" (");
					
				// write this variant
				int var_brackets=0;
				int moveInVariant=0;
				for(int i=iv.Low+1;i<iv.High;i++) {
					Move mv_it=(Move)MS[i];
					if(mv_it.IsOpen) var_brackets++;
					else if(mv_it.IsClose) var_brackets--;
					else if(var_brackets==0) { // main line variant

						// Every variation starts with the half-move number of the move it
						// replaces.
						sb.Append(AnnotatedMoveString(i,halfmoveNumber+moveInVariant,moveInVariant==0));
						moveInVariant++;
						sb.Append(' ');
					}
				}
				// here added space
				sb.Remove(sb.Length-1,1);
				sb.Append(')');
			}

			return sb.ToString();
		}


		public ElementData[] MoveElements(int level, int counter, int halfmoveNumber, bool isFirstMove) {
			StringBuilder sb=new StringBuilder();
			ArrayList ret=new ArrayList();
			int num_comments;

			// Counter 0 is the game header. It is shown as "[...]" with the comments of slot 0
			// around it.
			if(counter==0) {
				// return only PGN tags
				num_comments=AntGetCommentCount(0);
				for(int j=0;j<num_comments;j++)
					if(AntGetType(0,j)==AntTypes.LongBefore) 
						ret.Add(new ElementData(AntGetComment(0,j)));
				ret.Add(new MoveElementData("[...]",counter));
				for(int j=0;j<num_comments;j++)
					if(AntGetType(0,j)==AntTypes.Long)
						ret.Add(new ElementData(AntGetComment(0,j)));

				return (ElementData[])ret.ToArray(typeof(ElementData));
			}



			int moveNumber=(halfmoveNumber / 2)+1;
			Move mv=(Move)MS[counter];

			// write move
			if(!mv.IsNull)
				if(isFirstMove) {
					// A null move gets no move number.
					sb.Append(moveNumber);
					if(halfmoveNumber % 2 == 0) sb.Append("."); else sb.Append("...");
				}
				else if(halfmoveNumber % 2 == 0) {
					sb.Append(moveNumber);
					sb.Append(".");
				}
			sb.Append(mv.AsString);

			num_comments=AntGetCommentCount(counter);
			int i;

			for(i=0;i<num_comments;i++) { // short comments
				byte type=AntGetType(counter,i);
				if(type==AntTypes.Short || type==AntTypes.ShortBefore)
					sb.Append(AntGetComment(counter,i));
			}

			for(i=0;i<num_comments;i++) // long comments before the move
				if(AntGetType(counter,i)==AntTypes.LongBefore) 
					ret.Add(new ElementData(AntGetComment(counter,i)));

			ret.Add(new MoveElementData(sb.ToString(),counter));

			// write long comments after the move
			sb=new StringBuilder();

			for(i=0;i<num_comments;i++)			
				if(AntGetType(counter,i)==AntTypes.Long)
					ret.Add(new ElementData(AntGetComment(counter,i)));


			// write variants
			Stack vars=new Stack();
			// find variants and push them onto stack
			Interval el=new Interval();
			int k1=counter-1;
			int brackets=0;
			bool variant=false;
			for(;k1>=0;k1--) {
				Move lm=(Move)MS[k1];
				if(!variant) { // если еще не начал скан вариантов то вепред
					if(!lm.IsClose) break;
					// если на старте next move == null - значит уж был в ходе сканирования
					// выход сделан выше

					el=new Interval();
					el.High=k1;
					brackets++;
					variant=true;
				} // если начали скан вединения вариантов то, см. код далее
				else if(lm.IsOpen) {
					brackets--;
					if(brackets==0) {
						el.Low=k1;
						vars.Push(el);
						variant=false;
					}
				} else if(lm.IsClose) brackets++;
			}

			// end1 start end2 => reverse write
			if(vars.Count>0) {
				VariantsElementData ed=new
					VariantsElementData(vars.Count);
				int val_num=0;

					while(vars.Count>0)
				{
					Interval iv=(Interval)vars.Pop();
					
					// write this variant
					int var_brackets=0;
					int moveInVariant=0;
					ArrayList vals=new ArrayList();
					for(int j=iv.Low+1;j<iv.High;j++) {
						Move mv_it=(Move)MS[j];
						if(mv_it.IsOpen) var_brackets++;
						else if(mv_it.IsClose) var_brackets--;
						else if(var_brackets==0) { // main line variant
							vals.AddRange(MoveElements(level+1,j,halfmoveNumber+moveInVariant,moveInVariant==0));
							moveInVariant++;
						}
					}
					ed.Variants[val_num++]=(ElementData[])vals.ToArray(typeof(ElementData));
				}

				ret.Add(ed);
			}

			return (ElementData[])ret.ToArray(typeof(ElementData));
		}

		public ElementData[] NotationElements() {
			ArrayList ret=new ArrayList();
			bool f=true;

			ret.AddRange(MoveElements(0,0,0,true));

			// Only parity is taken, so numbering starts at move 1 even after an offset.
			int halfmove_num=startPlayer % 2;
			int brackets=0;
			for(int j=1;j<MaxCounter;j++) {
				Move mv=(Move)MS[j];
				if(mv.IsOpen) brackets++;
				else if(mv.IsClose) brackets--;
				else if(brackets==0) {
					ret.AddRange(MoveElements(0,j,halfmove_num,f));					
					f=false;
					halfmove_num++;
				}
			}

			return (ElementData[])ret.ToArray(typeof(ElementData));
		}


		/// <summary>
		/// Characters of Short comments that are keys in variants are turned into separate Long
		/// comments. The remaining text stays as the Short comment.
		/// </summary>
		public void TranslateShortComments(Hashtable variants) {			
			for(int j=0;j<=MaxCounter;j++) {
				ArrayList sub=new ArrayList();
				ArrayList indxs=new ArrayList();
				int num_comments=AntGetCommentCount(j);
				for(int i=0;i<num_comments;i++) if(AntGetType(j,i)==AntTypes.Short) {
					string c=AntGetComment(j,i);
					StringBuilder sb=new StringBuilder();
					foreach (char ch in c) if(variants.ContainsKey(ch)) sub.Add(variants[ch]);
											   else sb.Append(ch);

					// A Short comment made only of mapped characters is removed.
					if(sb.Length == 0) indxs.Add(i); // add to removed indexes variant
					else AntChangeComment(j,i,sb.ToString());;
				}

				// indxs is ascending, so removing from the end keeps the earlier indexes valid.
				indxs.Reverse(); // we must remove from end to ease of access
				foreach(int it in indxs)
					AntRemoveComment(j,it);

				foreach(string s in sub) AntAddComment(j, AntTypes.Long, s);
			}
		}
	}
}
