using System;
using System.Collections;

namespace Rendario.Chess.Gamer
{
	public partial class ObjPos : Rules {
		
		public void InitFrom(ObjPos objpos) {
		
			MS = new ArrayList(objpos.MS);
			Ant = new ArrayList(objpos.Ant);
			MaxCounter=objpos.MaxCounter;
			Counter=objpos.Counter;
			// LC, VStack and ElemsStack are copied into this object's own arrays. The arrays must
			// already have the same sizes.
			objpos.LC.CopyTo(LC,0); 
			LnCur=objpos.LnCur;
			LnTotal=objpos.LnTotal;
			LnChecked=objpos.LnChecked;
			LnStart=objpos.LnStart;
			LnDone=objpos.LnDone;
			objpos.VStack.CopyTo(VStack,0);
			VariantLevel=objpos.VariantLevel;
			objpos.ElemsStack.CopyTo(ElemsStack,0);
			ElemsStackDepth=objpos.ElemsStackDepth;
			InsertDepth=objpos.InsertDepth;
			BoardStatus=objpos.BoardStatus;
			ForceNotation=objpos.ForceNotation;
			NotationFormed=objpos.NotationFormed;
			SeqCount=objpos.SeqCount;
			base.InitFrom(objpos);
		}


		private const int 	FirstStream=2000;//начальный размер потока игры
		private const int 	MaxMove=1000;//предельное число ходов в записи игры
		/// <summary>
		/// VStack and ElemsStack have MaxDepth+1 entries.
		/// </summary>
		private const int 	MaxDepth=127;//предельная глубина изоляции вариантов - показывать только до 127 ходов
		protected ArrayList	MS;//содержит ходы и служебные жетоны
		protected ArrayList Ant;
		public int	MaxCounter;//размер MS в Sdvigah
		public int	Counter;//указатель в потоке
		public int[]	LC= new int[MaxMove+1];//LC[x] - индекс в MS первого хода, следующего за открывающей скобкой, если вперед от x и индекс сразу после закрывающей скобки если назад от x
		public int	LnCur;//указатель на последний ход доски, до которого дошел при разматывании игры (первый ход - это 1)
		public int	LnTotal;//последний номер хода в текущем варианте - его максимально возможный ход и индекс в массиве LC
		protected int	LnChecked;//на сколько ходов уже был проверен обнаруженный переход временно в жесткий
		public int	LnStart;//первый номер хода в текущем варианте
		public int	LnDone;//последний номер хода, на котором фактически была доска
		private struct StackRec {//структура, содержащая индексы MS во время нахождения в каком-то варианте
			public int	StartMv;//начало текущего варианта - для показа
			public int	ThisMv;//текущий ход для этого варианта
			public int	ThisCnt;//запоминаем этот Counter - после выхода данного варианта восстанавливаем
		}
		private StackRec[] VStack= new StackRec[MaxDepth+1];//стек для процедур входа/выхода в варианты
		private int	VariantLevel;//переменная для исполнения VStack
	
		private class BoardCopy {//структура, содержащая копии board,piece,place для возможности отмотки игры назад
			public byte[]	board= new byte[128];//массив фигур
			public byte[]	piece= new byte[32];//кого сколько фигур осталось
			public byte[]	place= new byte[32];//на какой размерности задействованна данная фигура
			public byte	player;//чей ход
			public byte	enPassant;//для взятия на проходе
			
			public BoardCopy() {}	
		}
		private BoardCopy[]	ElemsStack= new BoardCopy[MaxDepth+1];//стек для процедур для последовательных действий
		private int	ElemsStackDepth;//указатель на массив BoardCopy
		private int	InsertDepth;  

		private short	BoardStatus;//показывает что на доске в данный момент 0 - начало, 1 - последний ход варианта, >= 2 - внутренний ход
		private bool	ForceNotation;//формировать ли запись игры сразу при ходах
		protected bool	NotationFormed;//показывает сформирована ли запись игры и что на ней стоит
		
		private	int	SeqCount;  //для хранения переменной в процедурах работы с потоком

		public ObjPos() {
			MS=new ArrayList();
			Ant=new ArrayList();

			// 0x80 equals MaxDepth+1, the size of ElemsStack.
			for (int i=0;i<0x80;ElemsStack[i++]=new BoardCopy());
			ResetCommented();
			ForceNotation=true;
		}

		public virtual void ResetCommented() {
			SetInitialPosition();
			Counter=0;
			LnCur=0;
			LnDone=0;
			LnTotal=0;
			LnChecked=MaxMove;
			LnStart=1;
			// An empty game is "( )": MS[0] and MS[1] are the outer brackets, and LC[1] points at
			// the closing one.
			MaxCounter=1;
			VariantLevel=0;
			BoardStatus=0;
			MS.Clear();
			MS.Add(new Move(GeneratorConsts.OpenBracket,0,0));
			MS.Add(new Move(GeneratorConsts.CloseBracket,0,0));

			Ant.Clear();
			Ant.Add(null);
			Ant.Add(null);
			LC[0]=0;
			LC[1]=1;
			ResetAnnotations();

			LnGotoAB(0,true);//Начало игры
			ElemsStackDepth=0;
			NotationFormed = true;
		}

		public void ResetAnnotations() {
            for (int i=0; i < Ant.Count; i++) {
                Ant[i] = null;
            }
        }

		//добавляет ход в массив mv после очередного хода на позиции LnDone - писать после хода (после=true) или до (false)
		public void LnAddAB(ref Move mv, bool after) {
			bool ch=false;
			// When the board is after the current move, the new move goes into the next line slot.
			if (LnDone==LnCur)Counter=LC[LnCur+=1];
			if (LnDone>=LnTotal) {//движение позиции вперед - добавляем еще 1 ход в окончание данного варианта
				LnTotal=LnDone+1;
				// At the line end, LC[LnTotal+1] must keep pointing at ')'. Sdvig below shifts it
				// past the inserted slot, while LC[LnCur] stays on the new slot. Example:
				// LC=[0,1,2,3] becomes [0,1,2,3,4].
				LC[LnTotal+1]=LC[LnTotal];//elem(LnTotal+1) - это скобка ')'
				Sdvig(1);
			} else { 
				// Inside the line the existing move is overwritten and nothing is inserted.
				LnChecked=LnDone+1;//позиция назад - если меняем ход, который был переставлен в жесткий - отменяем переход на следующий вариант
				ch=true;
			}
			if (ForceNotation) FormSourceFlags(ref mv);
			if (after)	{
				MakeMove(mv);
				if (ForceNotation)FormMateFlags(ref mv);
				LnDone+=1;
			}
			else if (ForceNotation) {
				// For a move stored "before", mate flags are computed on a saved copy of the
				// board, which is then restored.
				SaveState();
				MakeMove(mv);
				FormMateFlags(ref mv);
				LoadState();
			}
			
			MS[Counter]=mv;
			Ant[Counter]=null;
							
			if (!ch) { //нигде дальше хода не закреплен
			}
			// + binds tighter than &, so this is (LnDone+MovesOffset)&1.
			player=(byte)(LnDone+MovesOffset &1);
		}
		
		/// <summary>
		/// Stores a move without playing it and without forming flags.
		/// </summary>
		public void LnAddB(ref Move mv) {
			if (LnDone==LnCur)Counter=LC[LnCur+=1];
			if (LnDone>=LnTotal) {
				LnTotal=LnDone+1;
				LC[LnTotal+1]=LC[LnTotal];
				Sdvig(1);
			} 
			else LnChecked=LnDone+1;
			
			MS[Counter]=mv;
			Ant[Counter]=null;
			player=(byte)(LnDone+MovesOffset &1);
		}

		public void LnAdd(ref Move mv) {
			LnAddAB(ref mv, true);
			if (BoardStatus==0)LnGotoAB(LnCur+1,false);
		}

		public void LnGoto(int LnNew) {
			BoardStatus=1;
			LnGotoAB(LnNew, true);
		}	

		//двигает указатель на номер хода LnNew вперед или назад после или до текущего хода
		public void LnGotoAB(int LnNew, bool after) {
			int LnMv=0;//последний сделанный ход
			if (LnNew<0) return;
			// A target past the line end is clamped to the position after the last move.
			if (LnNew>LnTotal) { 
				LnNew=LnTotal+1;
				after=false;
			}
			LnCur=LnNew;
			Counter=LC[LnNew];
			if (after)LnMv=LnCur; else LnMv=LnCur-1;
			// The board cannot step back, so it is reset and the moves are replayed.
			if (LnDone>LnMv) {
				LnDone=0;
                SetStartPosition();
			}
			if (LnMv-LnDone == 1) {
				MakeMove((Move)MS[LC[LnMv]]);
				player=(byte)(LnMv + MovesOffset & 1);
				LnDone = LnMv;
			} else MakeMoves(LnMv);
		}

		//Сделать все ходы от LnDone+1 по Last и восстановить содержание доски
		private void MakeMoves(int Last) {
			if (Last<0) Last=0;
			// The check on Last!=0 lets a call with 0 always reset to the start position.
			if (LnDone==Last && Last!=0)return;
			Move mv;
			int k=LnDone+1;
			if (k>Last) { k=1; LnDone=0; }
			if (LnDone==0) SetStartPosition();
			if (Last>0) { 
				for (int i=k;i<=Last;i++) {
					mv=(Move)MS[LC[i]];
					MakeMove(mv);
				}
			}
			player=(byte)(Last + MovesOffset & 1);
			LnDone=Last;	
		}
		//возвращает массив состоящий из строк с первыми ходами вариантов очередного хода
		public string[] VariantFirstMoves() {
			string[] OVar;
			// Entry 0 is the line's own next move. The variation first moves follow in reverse
			// stream order.
			int cnt= LC[LnCur+1]-1;
			int Vcnt= 0;
			Move mv;
			ushort sqpc;
			OVar = new string[QuantityOfVariants(false)+1];
			int l=0;
			OVar[l++]=((Move)(MS[LC[LnCur+1]])).AsString;
			for (int i=cnt;i>=0;i--) {
				mv=(Move)(MS[i]);
				sqpc=mv.SqPc;
				if (Vcnt==0 && sqpc!=GeneratorConsts.CloseBracket) {
					break;
				}
				if (sqpc==GeneratorConsts.CloseBracket)Vcnt++;
				else if  (mv.SqPc==GeneratorConsts.OpenBracket) {
					Vcnt--;
					if (Vcnt==0) OVar[l++]=((Move)(MS[(i+1)])).AsString;
				}
			}
			return OVar;
		}
	
		//указывает стоит ли указатель позиции на первом ходе варианта
		public bool FirstMoveInVariant() {return (LnStart==LnCur)&&(VariantLevel>0);}

		//переходит в новый вариант посля очередного хода NumVar - это любой из доступных вариантов на данный момент
		public void IntoVariant(int NumVar) {
			// This call also sets SeqCount to the first move inside the first variation. It must
			// run before SeqCount is read below.
			int VarCnt=QuantityOfVariants();
			if (NumVar<0 || NumVar>VarCnt) return;
			int cnt=SeqCount-1;
			// Each step skips one variation group. NumVar is counted from 1.
			for (int i=1;i<NumVar;i++) cnt=FindCloseVar(cnt)+1;
			SeqCount=cnt+1;
			// A variation replaces the move at LnCur, so the line steps back one move.
			LnCur--;
			Counter=LC[LnCur];
			if (LnCur<LnDone) {
				LnDone=0;
				SetStartPosition();
			}
			SeqIntoVariant();
			LnGotoAB(LnStart,false);
		}

		//возвращает количество вариантов для очередного хода
		public int QuantityOfVariants() {
			return QuantityOfVariants(true);
		}

		public int QuantityOfVariants(bool after) {
			int cnt;
			if (after) cnt = LC[LnCur]-1;
			else cnt = LC[LnCur+1]-1;
			if (cnt<=0) return 0;
			int c=0;
			while(((Move)MS[cnt]).SqPc==GeneratorConsts.CloseBracket) {
				c++;
				cnt=FindOpenVar(cnt-1)-1;
			}
			// cnt ends just before the first '(', so cnt+2 is that variation's first move.
			SeqCount=cnt+2;
			return c;
		}

		//входим в текущий вариант посля очередного хода - устанавливаем интерфейс и последовательность 
		private void SeqIntoVariant() {
			PushStack();
			Counter=SeqCount;
			LnStart=LnCur+1;
			ScanForward(LnStart,Counter);
		}
		
		//выходим в предыдущий вариант после текущего варианта
		private void SeqFromVariant() {
			CloseVariantBefore();
			LnGoto(LnCur+1);
		}

		public void FromVariant() {
			SeqFromVariant();
		}

		//Создание вариантов
		//Добавляем скобки перед следующим ходом данного варианта и переходим на него
		public void LnOpen() {
			if (LnCur>0) LnGotoAB(LnCur-1, true);
			else LnGotoAB(LnCur, true);
			OpenVariantAfter();	
		}
		//Создание вариантов
		//Добавляем скобки перед следующим ходом и переходим на предыдущий вариант
		public void LnClose() {
			CloseVariantBefore();
			BoardStatus=1;
			LnGotoAB(LnCur+1, true);
		}

		public void SetAB(short NewMode) {
			BoardStatus=NewMode;
			if (BoardStatus==1)	if ((LnCur>LnDone)&&(LnCur<=LnTotal)) MakeMoves(LnCur); else {
							LnDone=0;
							if (LnCur>0)MakeMoves(LnCur-1);
						}
		}

		public Move	LnMove() {
			return (Move) MS[Counter];
		}

		public void OpenVariantAfter() { 
			PushStack(); //из предыдущего варианта, если он был открыт
			Counter=LC[LnCur+1];
			ToStream(new Move(GeneratorConsts.OpenBracket,0,0));
			Counter++;
			ToStream(new Move(GeneratorConsts.CloseBracket,0,0));
			int LnLast=LnCur;
			LnTotal=LnLast;
			LnStart=LnLast+1;
			// The new line shares the moves up to LnCur. The empty "()" was inserted before the
			// next move and LC[LnTotal+1] points at its ')'.
			LC[LnTotal+1]=Counter;
			// With BoardStatus 1, Counter moves back to '('. Otherwise LnCur moves onto the ')'
			// slot.
			if (BoardStatus==1) Counter--;else LnCur++;
			MakeMoves(LnTotal);
		}

		public void CloseVariantBefore() {  
			int Cnt=Counter;
			ushort sqpc;
			do {
				sqpc=((Move)MS[Cnt]).SqPc;
				// Nested variations are jumped whole, so the loop stops only at this variation's
				// own ')'.
				if (sqpc==GeneratorConsts.OpenBracket) Cnt=FindCloseVar(Cnt);
				Cnt++;
			} while (sqpc!=GeneratorConsts.CloseBracket);
			SeqCount=Cnt+1;
			PopStack();
			// Cnt is one past ')'. The outer line's LC is rebuilt from there, and the board is
			// replayed from the start.
			ScanForward(LnCur+1,Cnt);
			LnDone=0;
			if (BoardStatus==1) MakeMoves(LnCur);else MakeMoves(LnCur-1);
		}
		
//входим в вариант появляющийся за очередным ходом.

		public void PushStack() {
			VStack[VariantLevel].StartMv=LnStart; //ход первый в варианте.
			VStack[VariantLevel].ThisMv=LnCur;//текущая позиция в варианте
			VStack[VariantLevel].ThisCnt=Counter;//позиция в потоке мувов.
			// Past MaxDepth the top entry is overwritten instead of growing.
			if (VariantLevel<MaxDepth) VariantLevel++;
		}

//входим в другой вариант
		public void PopStack() {
			VariantLevel--;
			LnStart=VStack[VariantLevel].StartMv;
			LnCur=VStack[VariantLevel].ThisMv;
			Counter=VStack[VariantLevel].ThisCnt;	
		}
		
//раздвигает MS и Ant на n мест в позиции Counter, сдвигая указатели LC после текущего хода
		protected void Sdvig(int n) {
			for (int i=0;i<n;i++) {
				MS.Insert(Counter,NullMove);
				Ant.Insert(Counter,null);
			}
			MaxCounter+=n;
			// Only LC entries after the current move shift by n, so LC[LnCur] keeps pointing at
			// the inserted slot.
			for (int i=LnCur+1;i<=LnTotal+1;i++) if (LC[i]>=Counter) LC[i]+=n;
		}

//пихает выбранный ход mv в Stream (MS)	
		public void ToStream(Move mv) {
			Sdvig(1);
			MS[Counter]=mv;
		}
		
//прокручивает поток ходов от указателя Count
		public void ScanForward(int LnNew, int Count) {
			// Count 0 starts at MS[1] and skips a variation group found there.
			if (Count==0) {
				Count++;
				LnNew++;
				if (VarOpen(Count)) Count=FindCloseVar(Count)+1;
			}
			LnTotal=LnNew-1;
			sbyte Dpth = 0;
			Move mv;
			for(;Count<=MaxCounter;Count++) {
				mv=((Move)MS[Count]);
				if (mv.SqPc==GeneratorConsts.OpenBracket) Dpth+=1;
				else if (mv.SqPc==GeneratorConsts.CloseBracket) { 
					Dpth-=1; 
					// A ')' at depth below zero ends this line. LC[LnTotal+1] then records it.
					if (Dpth<0) break; //перешли к вариантам других счетов
				} else if (Dpth==0) LC[LnTotal+=1]=Count;
			}
			LC[LnTotal+1]=Count;
		}

//находит ближайшую закрывающую круглую скобку, возвращает ее указатель в массиве - самый примитивный варик - без проверки валидности выражения
		public int FindCloseVar(int Count) { 
			ushort sqpc;
			int Dpth=0;
			// Records the deepest nesting met before the matching ')'.
			InsertDepth=0;//если нет закрывающих скобок
			for (int i=Count+1;i<=MaxCounter;i++) {
				sqpc= ((Move)MS[i]).SqPc;
				if (sqpc== GeneratorConsts.OpenBracket) {
					Dpth++;
					if (Dpth>InsertDepth) InsertDepth=Dpth;
				}
				else if (sqpc==GeneratorConsts.CloseBracket) {
					if (Dpth==0) return i;
					Dpth--;
				}
			}
			// 0 when no matching ')' exists.
			return 0;
		}
 //находит ближайшую открывающую круглую скобку, возвращает ее указатель в массиве
		public int FindOpenVar(int Count) { 
			ushort sqpc;
			sbyte Dpth = 0;   
			// Scans back from Count inclusive and returns the '(' enclosing it. 0 if there is
			// none.
			for (int i=Count;i>=0;i--) {
				sqpc = ((Move)MS[i]).SqPc;
				if (sqpc==GeneratorConsts.OpenBracket) {
					Dpth--;
					if (Dpth<0) return i;
				}
				else if (sqpc==GeneratorConsts.CloseBracket) Dpth++;
            }
            return 0;
        }
		
		public bool VarOpen(int Count) {
			return ((Move)MS[Count]).SqPc==GeneratorConsts.OpenBracket;
		}
		public bool VarClose(int Count) {
			return ((Move)MS[Count]).SqPc==GeneratorConsts.CloseBracket;
		}	

		public int LnCounter(int LnNum) {
			if (LnNum>=LnStart) return LC[LnNum];
			else if (LnNum==(LnStart-1)) {
				// The move before the variation's start, found by skipping the sibling groups that
				// sit before it.
				int Cnt = LC[LnStart]-1;
				while(((Move)MS[Cnt]).SqPc==GeneratorConsts.CloseBracket) Cnt=FindOpenVar(Cnt-1)-1;
				return Cnt;
			} else return 0;
		}

		public int LnOpenCounter() {
			if (((Move)MS[Counter]).SqPc==GeneratorConsts.CloseBracket) return FindOpenVar(Counter-1);
			else return FindOpenVar(Counter);
		}

		public int LnCloseCounter() {
			return LC[LnCur+1];
		}

		public void GoToPosition(int Count, bool after) {
			ArrayList mainline=new ArrayList();
			ArrayList preline=new ArrayList();
			int StrtCnt=-1;
			int j=Count;
			if (Count==0) {
				j=1;
				after=true;
			}
			sbyte Depth = 0;
			Move mv;
			// Forward pass: moves at depth 0 up to and including the closing bracket of Count's
			// line.
			for (int i=j;i<=MaxCounter;i++) {
				mv=((Move)MS[i]);
				if (mv.SqPc==GeneratorConsts.OpenBracket) {
					Depth++;
				} else if (mv.SqPc==GeneratorConsts.CloseBracket) {
					if (Depth>0) Depth--;
					else {mainline.Add(i);break;}
				} else if (Depth==0) {
					mainline.Add(i);
				}
			}
			Depth = 0;
			// Backward pass: crossing an enclosing '(' continues into the parent line, which
			// leaves out the move the variation replaces.
			for (int i=j;i>=0;i--) {
				mv=(Move)MS[i];
				if (mv.SqPc==GeneratorConsts.CloseBracket) {
					Depth++;
				} else if (mv.SqPc==GeneratorConsts.OpenBracket) {
					if (Depth>0) Depth--;
					else if (StrtCnt<0) StrtCnt=i+1;
				} else if (Depth==0) {
					preline.Add(i);
				}
			}
			// MS[0], the outer '(', is always LC[0].
			preline.Add(0);
			// Both lists hold Count, and the last entry is ')'. For "( m1 m2 )" with Count=2:
			// mainline [2,3] and preline [2,1,0] give LnTotal=2.
			LnTotal=mainline.Count+preline.Count-3;
			
			int LnN=0;
			for (int i=preline.Count-1;i>=0;i--) {
				LC[LnN++]=(int)preline[i];
			}
			for (int i=1;i<mainline.Count;i++) {
				LC[LnN++]=(int)mainline[i];
			}
			for (int i=0;i<(LnTotal+2);i++) {
				if (LC[i]==StrtCnt) {LnStart=i;break;}
			}
			Counter=LC[1];
			LnCur=1;
			LnDone=0;
			SetStartPosition();
			int LnNmb =0;
			for (int i=0;i<(LnTotal+2);i++) {
				if (LC[i]==Count) {LnNmb=i;break;}
			}
			LnGotoAB(LnNmb,after);	
		}

		public void LnGotoPrev(bool after) {
			int k = LnCur;
			if (k<=0) return;
			k--;
			GoToPosition(LC[k],after);
		}

		public void LnGotoNext(bool after) {
			int k = LnCur;
			if (k>=LnTotal) return;
			k++;
			GoToPosition(LC[k],after);
		}


//заносим правильный статус доски, расстановку фигур, очередность ходов, статус взятия на проходе в глобальный стек ElemsStack
		protected void SaveState() {
			int i;
			// Each SaveState must be matched by one LoadState. The stack holds 128 entries.
			for (i=0; i<0x80; ElemsStack[ElemsStackDepth].board[i]=board[i++]);
			for (i=0; i<0x20; i++) {
				ElemsStack[ElemsStackDepth].piece[i]=piece[i];
				ElemsStack[ElemsStackDepth].place[i]=place[i];
			}
			ElemsStack[ElemsStackDepth].enPassant=enPassant;
			ElemsStack[ElemsStackDepth++].player=player;
		}

//возвращаем в доску положение, которое она имела до входа в вариант
		protected void LoadState() {
			ElemsStackDepth--;
			int i;
			for (i=0; i<0x80; board[i]=ElemsStack[ElemsStackDepth].board[i++]);
			for (i=0; i<0x20; i++) {
				piece[i]=ElemsStack[ElemsStackDepth].piece[i];
				place[i]=ElemsStack[ElemsStackDepth].place[i];
			}
			enPassant=ElemsStack[ElemsStackDepth].enPassant;
			player=ElemsStack[ElemsStackDepth].player;
		}	

		//переходит к началу текущей игры, не стирая ходы в текущем варианте
		public void GotoStart() {
			// Rebuilds LC for the main line without changing MS.
			ScanForward(0,LC[0]);
			LnCur=0;
			LnStart=1;
			LnDone=0;
			Counter=0;
			VariantLevel=0;
		}

		//корректно расставляет все жетоны поставившего мат + жетоны для шаха
		protected void GameFormNotation() {//Counter - куда записывать текущий ход
			LnGotoAB(LnStart,false);
			for (int i=LnStart;i<=LnTotal;i++) {
				// IntoVariant and FromVariant move Counter, so the slot is saved to write the
				// flags back.
				int Pcnt=Counter;//место текущего хода
				Move mv=(Move)MS[Counter];
				// Source flags need the position before the move is played.
				FormSourceFlags(ref mv);
				int vn=QuantityOfVariants();
				for (int j=1;j<=vn;j++) { 
					IntoVariant(j);
					GameFormNotation();
					FromVariant();
				}
				LnGotoAB(i+1,false);
				// The last move of a line gets mate flags. Every other move only gets bit 32 when
				// the side to move is in check.
				if (i==LnTotal) FormPlayerMateFlags(ref mv);
				else if (IsPlayerCheck(player)) mv.EPiece|=32;
				MS[Pcnt]=mv;
			}
			NotationFormed=true;
		}

		/// <summary>
		/// Brackets are printed as '(' and ')'.
		/// </summary>
		public string MSString {
			get {
				System.Text.StringBuilder ret = new System.Text.StringBuilder();
				foreach (Move mv in MS) {
					switch (mv.SqPc) {
						case GeneratorConsts.OpenBracket:
							ret.Append('(');
							break;
						case GeneratorConsts.CloseBracket:
							ret.Append(')');
							break;
						default:
							ret.Append(mv.AsString);
							break;
					}
					ret.Append(' ');
				}
				return ret.ToString();
			}
		}

		/// <summary>
		/// Moves of the current line only, in order from LC[1].
		/// </summary>
		public string[] GetNota() {
			string[] ret = new string[LnTotal];
			for (int i = 1; i <= LnTotal; i++) {
				ret[i - 1] = ((Move)MS[LC[i]]).AsString;
			} 
			return ret;
		}
	}
}
