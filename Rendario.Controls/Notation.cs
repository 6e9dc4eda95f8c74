using System;
using System.Drawing;
using System.Windows.Forms;
using Rendario.Chess.Gamer;

namespace Rendario.Controls
{
	/// <summary>
	/// Shows the moves, comments and variants of a game
	/// </summary>
	public class Notation : AbstractContainer
	{
		private Nota gamer;
		private int maxCounter;

		private static Brush moveBrush = new SolidBrush(Color.Black);
		private static Brush variantBrush = new SolidBrush(Color.Navy);
		private static Brush commentBrush = new SolidBrush(Color.DarkGreen);
		private const int margin = 2;
		private const int variantIndent = 10;

		public Notation()
		{
			AutoScroll = true;
		}

		/// <summary>
		/// The game; a new game shows no moves until MaxCounter says so
		/// </summary>
		public Nota Gamer
		{
			get { return gamer; }
			set
			{
				gamer = value;
				maxCounter = 0;
				Rebuild(-1);
			}
		}

		/// <summary>
		/// The main line is shown up to the move with this counter
		/// </summary>
		public int MaxCounter
		{
			get { return maxCounter; }
			set
			{
				maxCounter = value;
				Rebuild(SelectedCounter);
			}
		}

		/// <summary>
		/// Counter of the selected move, -1 if none
		/// </summary>
		public int SelectedCounter
		{
			get
			{
				MoveElement el = Elements.SelectedElement as MoveElement;
				return (el == null) ? -1 : el.Counter;
			}
			set
			{
				Elements.SelectedElement = FindMove(value);
				ScrollToSelected();
			}
		}

		private MoveElement FindMove(int counter)
		{
			foreach (Element el in Elements)
				if (el is MoveElement && ((MoveElement)el).Counter == counter)
					return (MoveElement)el;
			return null;
		}

		protected override void OnResize(EventArgs e)
		{
			// The bars are set up by the base first, so the rebuild below lays out against the new
			// size.
			base.OnResize(e);
			// The layout depends on the width, so it is redone, keeping the selected move.
			if (gamer != null) Rebuild(SelectedCounter);
		}

		// makes the elements again, keeping the selected move
		private void Rebuild(int selected)
		{
			// Events stay blocked while the list is emptied and refilled, so listeners get a
			// single change from ForceContentChanged.
			Elements.BlockEvents = true;
			Elements.Clear();
			if (gamer != null)
			{
				ElementData[] data = gamer.NotationElements();
				int count = data.Length;
				// Only the elements before the first move past maxCounter are laid out. Comments
				// and variants that come after that move stay hidden too.
				for (int i = 0; i < data.Length; i++)
					if (data[i] is MoveElementData && ((MoveElementData)data[i]).Counter > maxCounter)
					{
						count = i;
						break;
					}
				Graphics g = Graphics.FromImage(buffer);
				AddElements(g, data, count, new Point(margin, margin), margin, new Font(Font, FontStyle.Bold));
				g.Dispose();
			}
			// The old elements are gone, so the selection is looked up again by counter. A move
			// that is no longer shown leaves nothing selected.
			Elements.SelectedElement = FindMove(selected);
			Elements.BlockEvents = false;
			Elements.ForceContentChanged();
		}

		// lays out the elements from p, returns the end point; moveFont is bold in the main line
		private Point AddElements(Graphics g, ElementData[] data, int count, Point p, int left, Font moveFont)
		{
			// The right edge always leaves room for the vertical scroll bar, whether or not it is
			// shown.
			int right = Width - SystemInformation.VerticalScrollBarWidth - margin;
			// Only the main line gets a bold font, so boldness picks black for main-line moves and
			// navy for variant moves.
			Brush brush = (moveFont.Bold) ? moveBrush : variantBrush;
			for (int i = 0; i < count; i++)
			{
				TextElement el;
				if (data[i] is MoveElementData)
					el = new MoveElement(g, data[i].Text, moveFont, brush, p, left, right, ((MoveElementData)data[i]).Counter);
				else if (data[i] is VariantsElementData)
				{
					// simple variants go on in the line in brackets, others each on its own line
					VariantsElementData v = (VariantsElementData)data[i];
					bool simple = v.IsSimple();
					foreach (ElementData[] line in v.Variants)
					{
						int l = left;
						if (!simple)
						{
							l = left + variantIndent;
							// A variant that is not simple starts one font height down, indented
							// from the current margin.
							p = new Point(l, p.Y + moveFont.Height);
						}
						p = Add(new TextElement(g, "(", Font, variantBrush, p, l, right));
						// All of a variant is shown, whatever maxCounter is. Its moves use the
						// plain Font, so variants nested in it are navy too.
						p = AddElements(g, line, line.Length, p, l, Font);
						p = Add(new TextElement(g, ")", Font, variantBrush, p, l, right));
					}
					// After variants that are not simple, the line goes on below them at its own
					// margin.
					if (!simple) p = new Point(left, p.Y + moveFont.Height);
					// The brackets have already moved p, so the shared Add below is skipped.
					continue;
				}
				else
					el = new TextElement(g, data[i].Text, Font, commentBrush, p, left, right);
				p = Add(el);
			}
			return p;
		}

		private Point Add(TextElement el)
		{
			Elements.Add(el);
			return el.EndPoint;
		}
	}
}
