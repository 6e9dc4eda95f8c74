/*
 * Display formatting: turns a count of seconds into hours:minutes:seconds, and shortens a string
 * with an ellipsis to fit a pixel width.
 */
using System.Drawing;
using System.Text;

namespace Rendario.Utility
{
	public class Utils
	{
		public static string SecondsToString(int time)
		{
			// Hours are neither padded nor wrapped, so 3725 gives 1:02:05.
			int hr = time / 3600;
            int min = time % 3600 / 60;
            int sec = time % 60;

			StringBuilder sb = new StringBuilder();

			sb.Append(hr);
			sb.Append(':');
			
			if (min < 10) sb.Append('0');
			sb.Append(min);

			sb.Append(':');
			if (sec < 10) sb.Append('0');
			sb.Append(sec);

			return sb.ToString();
		}

		public static string DottedString(string str, Graphics g, Font font, int maxWidth)
		{
			if (str == null) return str;
			int strWidth = (int) g.MeasureString(str, font).Width;
			if (strWidth <= maxWidth) return str;
			float symWidth = (float) strWidth / str.Length;
			// Length is estimated from the average character width, less two characters for the
			// ellipsis and two more for bold text.
			int newLen = (int) (maxWidth / symWidth) - 2;
			if (font.Style == FontStyle.Bold) newLen -= 2;
			if (newLen > 0) return str.Substring(0, newLen) + "...";
			return "...";
		}
	}
}
