/*
 * Converts between square bytes laid out as rank*16 + file and board column/row coordinates, with
 * optional flipping for a board seen from the other side.
 */
using System;
using System.Drawing;

namespace Rendario.Chess.Gamer {
	public struct Utils {
		public static Point ByteToColRow(byte b) {
			int x;
			int y=(int)b / 16;
			x = (int)b % 16; 
			// A file of 8–15 is off the board and gives (-1,-1).
			if (x<0 || x>7 || y<0 || y>7) return new Point(-1,-1);
			return new Point(x,y);
		}

		public static Point ByteToColRow(byte b, bool invert) {
			Point P = ByteToColRow(b);
			if (!invert || P.X<0)return P;
			return new Point(7-P.X,7-P.Y);
		}

		public static byte ColRowToByte(int x, int y) {
			return (byte)(y*16+x);
		}

		public static byte ColRowToByte(int x, int y, bool invert) {
			if (!invert)return (byte)(y*16+x);
			return (byte)((7-y)*16+(7-x));
		}

		/// <summary>
		/// 'e','4' gives x=4, y=3, so 3*16+4 = 52; the characters are not range-checked.
		/// </summary>
		public static byte LetterDigitToByte(char letter, char digit) {
			int x= (int)letter-'a';
			int y= (int)digit-'1';
			return ColRowToByte(x,y);
		}
		
        /// <summary>
        /// Rank plus file even gives 0: a1 (0) → 0, b1 (1) → 1.
        /// </summary>
        public static byte GetCellColor(byte cell) {
            if ((cell / 16 + cell % 16) % 2 == 0) return 0;
            else return 1;
        }

		public static bool In18(char c) {
			return (c>='1') && (c<='8');
		}

		public static bool InAH(char c) {
			c = char.ToUpper(c);
			return (c>='A') && (c<='H');
		}
	}
}
