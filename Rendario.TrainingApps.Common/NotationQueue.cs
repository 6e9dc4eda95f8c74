/*
 * Keeps a rolling window of move-notation strings, writing White moves as "N.move" and a leading
 * Black move as "N...move", and dropping the oldest entries once maxLen full moves are held.
 */
using System.Collections;
using System.Text;

using Rendario.Chess.Gamer;

namespace Rendario.TrainingApps.Common
{
	public class NotationQueue
	{
		ArrayList queue;
		int maxLen;

		int movesInQueue;
		int moveNumber;
		int curColor;

		public NotationQueue(int maxLen)
		{
			queue = new ArrayList();
			this.maxLen = maxLen;

			Restart(PlayerColor.White);
		}

		public void Restart(int startColor)
		{
			queue.Clear();
			movesInQueue = 0;
			moveNumber = 1;
			curColor = startColor;
		}

		public void AddMove(Move mv)
		{
			string s = mv.AsString;
			// At the limit, an odd entry count means the head is a lone move, so one entry goes;
			// otherwise a White and Black pair goes.
			if(movesInQueue == maxLen)
			{
				if(queue.Count % 2 == 1)
					queue.RemoveAt(0);
				else
					queue.RemoveRange(0, 2);
				movesInQueue--;
			}

			string s1;
			if(curColor == PlayerColor.White)
				s1 = string.Format("{0}.{1}", moveNumber, s);
			else
			{
				if(queue.Count == 0)
					s1 = string.Format("{0}...{1}", moveNumber, s);
				else
					s1 = string.Format("{0}", s);

				// Only a Black move completes a full move, so only it advances the move number and
				// the full-move count.
				movesInQueue++;
				moveNumber++;
			}
			curColor = 1 - curColor;

			queue.Add(s1);
		}

		public void RemoveLastMove()
		{
			if(curColor == PlayerColor.White)
			{
				moveNumber--;
				movesInQueue--;
			}

			queue.RemoveAt(queue.Count - 1);
			curColor = 1 - curColor;
		}

		public string AsString
		{
			get
			{
				StringBuilder sb = new StringBuilder();
				foreach(string s in queue)
				{
					sb.Append(s);
					sb.Append(' ');
				}

				return sb.ToString();
			}
		}
	}
}
