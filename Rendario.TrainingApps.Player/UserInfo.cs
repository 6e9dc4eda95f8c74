/*
 * Wraps the reply that ProvideInfo hands to the player, where an asking tag takes it once through
 * GetInfo. QuestionInfo holds either an answer number or an answer text, depending on the
 * constructor, and leaves the other at 0 or null. MoveInfo holds a Move.
 */
using Rendario.Chess.Gamer;
using Rendario.TrainingApps.Player.Tags;

namespace Rendario.TrainingApps.Player
{
	// ==========================================================================
	//  UserInfo = abstract class used to pass user's input
	// ==========================================================================
	public class UserInfo
	{
		public UserInfo() {}
	}

	public class QuestionInfo : UserInfo
	{
		private int    answerNum;
		private string answerValue;

		public QuestionInfo(int num) {
			answerNum = num;
		}

		public QuestionInfo(string val) {
			answerValue = val;
		}

		public int AnswerNum {
			get { return answerNum; }
			set { answerNum = value; }
		}

		public string AnswerText {
			get { return answerValue; }
			set { answerValue = value; }
		}
	}

	public class MoveInfo : UserInfo
	{
		private Move move;

		public MoveInfo(Move move) {
			this.move = move;
		}

		public Move UserMove {
			get { return move; }
			set { move = value; }
		}
	}
}
