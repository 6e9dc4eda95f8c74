using System;

namespace Rendario.Chess.Gamer {
	/// <summary>
	/// Контейнер для хода.
	/// </summary>
	public struct RMove {
		/// <summary>
		/// Squares are row &lt;&lt; 4 | column, as Text reads them back.
		/// </summary>
		public	byte from, to;
		public	byte figure, target;

		public RMove(string str) {
			// The low 4 bits drop the black flag 16, so "N" and "n" both give 2. str needs at
			// least 5 characters, and a letter not in Codes fails on the cast.
			figure = (byte)((byte)Figures.Codes[str[0]] & 0xF);
			target = 0;
			from   = Utils.LetterDigitToByte(str[1], str[2]);
			to     = Utils.LetterDigitToByte(str[3], str[4]);
		}

		public RMove(byte from, byte to, byte figure, byte target) {
			this.from		= from;
			this.to			= to;
			this.figure		= figure;
			this.target		= target;
		}

		/// <summary>
		/// Возвращает хода как строку.
		/// </summary>
		public string Text {
			get {
				// Symbols is keyed by boxed bytes, so the key must stay a byte; an int key would
				// not match.
				char symbol = (char)Figures.Symbols[figure];

				// Square 0x25 gives file 'f' (5) and rank '3' (2 + 1).
				char	lFrom = (char)('a'+from%16);
				char	dFrom = (char)('1'+from/16);
				char	lTo   = (char)('a'+to%16);
				char	dTo   = (char)('1'+to/16);

				string fmt="{0}{1}{2}{3}{4}";
				object[] arr = new object[] {symbol, lFrom, dFrom, lTo, dTo};
				return String.Format(fmt, arr);
			}
		}
	}
	
	public partial class EPDEntryObsolete : Generator {//Instances of this class represent entries in EPD-file
		protected RMove	bestMove;
		protected string id;
		protected int	points;

		public int Points {
			get {return points;}
		}


		public EPDEntryObsolete(string str):base() {
			// Stays 10 unless a "points" command sets it.
			points = defaultPoints;
			int i=LoadFEN(str);
			if (i>str.Length) return;	// No commands in entry
			int state=0;	// 0 - begin, 1 - command, 2 - between command and param, 3 - param
			System.Text.StringBuilder sbCommand=null;
			string command = null;
			System.Text.StringBuilder sbParam = null;
			string param = null;
			for (;i<str.Length;i++) {
				char ch=str[i];
				switch (state) {
					case 0: // outside comment
						if (ch!=' ') {
							state=1;
							sbCommand=new System.Text.StringBuilder();
							sbCommand.Append(ch);
						}
						break;
					case 1: // in comment wait for end
						if (ch==' ') {
							command=sbCommand.ToString();
							state=2;
						} else sbCommand.Append(ch);
						break;
					case 2: // between command and parameter
						if (ch!=' ') {
							state=3;
							sbParam=new System.Text.StringBuilder();
							sbParam.Append(ch);
						}
						break;
					case 3: // in parameter wait for end
						if (ch==';') {
							param=sbParam.ToString();
							state=0;
							// Commands act in line order, so a repeated command overrides the
							// earlier one.
							ProcessCommand(command,param);
						} else sbParam.Append(ch);
						break;
					default:
						throw new Exception("EPDEntry::EPDEntry : Error reading .EPD file");
				}
			}
		}
						
		public bool IsRightMove(byte from, byte to) {
			// Only the squares are compared, not the piece or a promotion.
			if (bestMove.from==from && bestMove.to==to) return true;
			else return false;
		}

		// Takes the best move ("bm" as figure, source and destination, e.g. Ng1f3),
		// the id and the points of the entry
		protected void ProcessCommand(string command, string param) {
			switch (command) {
				case "bm":
					bestMove=new RMove(param);
					break;
				case "id":
					id=param;
					break;
				case "points":
					// A non-numeric value throws FormatException.
					points=Convert.ToInt32(param);
					break;
			}
		}

		private static int defaultPoints=10;
	}
}
