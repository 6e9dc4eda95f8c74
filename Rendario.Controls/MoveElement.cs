using System.Drawing;

namespace Rendario.Controls
{
	/// <summary>
	/// Text element of a move, knows the move's counter in the game
	/// </summary>
	public class MoveElement : TextElement
	{
		/// <summary>
		/// The counter lets Notation find this move again after a rebuild and report it as the
		/// selection.
		/// </summary>
		private int counter;

		public int Counter
		{
			get { return counter; }
		}

		public MoveElement(Graphics g, string text, Font font, Brush brush, Point start, int left, int right, int counter)
			: base(g, text, font, brush, start, left, right)
		{
			this.counter = counter;
		}
	}
}
