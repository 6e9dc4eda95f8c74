/*
 * Asks the user to play a move and checks it against player.curMove. The constructor reads kind,
 * time, score and penalty from attributes. The overridden actions raise UI commands on the player,
 * and right or forced answers also record the gamer's counter and step to the next line.
 */
#region Using Derectives

using System;
using System.Collections;
using System.Xml;
using Rendario.Chess.Gamer;

#endregion

namespace Rendario.TrainingApps.Player.Tags
{
	/// <summary>
	/// Summary description for MoveKindTag.
	/// </summary>
	///
	internal class MoveKindTag : AskingTag
	{
		#region Variables

		public MoveKinds Kind;
		public int Time;
		public int Score;
		public int Penalty;

		#endregion

		#region Constructors

		public MoveKindTag()
			: base(TagTypes.MoveKind)
		{ }

		public MoveKindTag(XmlNode node)
			: base(TagTypes.MoveKind, node)
		{
			Hashtable mt = GetAttributes(node);
			if (mt == null) return;

			if (mt.ContainsKey("id")) ID = (string)mt["id"];
			if (mt.ContainsKey("kind"))
			{
				string s = ((string)mt["kind"]).ToLower();
				if (s == "important") Kind = MoveKinds.Important;
				else if (s == "alter") Kind = MoveKinds.Alter;
			}
			if (mt.ContainsKey("time")) Time = Convert.ToInt32((string)mt["time"]);
			if (mt.ContainsKey("score")) Score = Convert.ToInt32((string)mt["score"]);
			if (mt.ContainsKey("penalty")) Penalty = Convert.ToInt32((string)mt["penalty"]);
		}

		#endregion

		#region Private Methods

		protected override void SetDefaults()
		{
			Kind = MoveKinds.Important;
			Time = 0;
			Score = 0;
			Penalty = 0;

			base.SetDefaults();
		}

		#endregion

		#region Protected Methods
		
		protected override bool RightAnswerActions(XMLPlayer player)
		{
			// Counter is read before LnGotoAB advances LnCur by one, so lastCounter holds the
			// value from before the step.
			player.curBoardMoveMade = true;
			player.lastCounter = player.gamer.Counter;
			player.gamer.LnGotoAB(player.gamer.LnCur + 1, false);
			player.OnUICommand(UICommands.Right, null);

			return true;
		}

		protected override bool WrongAnswerActions(XMLPlayer player)
		{
			player.OnUICommand(UICommands.Wrong, null);

			return true;
		}

		protected override bool ForceAnswerActions(XMLPlayer player)
		{
			player.lastCounter = player.gamer.Counter;
			player.OnUICommand(UICommands.AnimateMove, player.curMove);

			player.gamer.LnGotoAB(player.gamer.LnCur + 1, false);
			player.curBoardMoveMade = true;

			return true;
		}

		/// <summary>
		/// Only this action returns false; it just redraws the board.
		/// </summary>
		protected override bool WrongRecoverActions(XMLPlayer player)
		{
			player.OnUICommand(UICommands.BoardRedraw, null);

			return false;
		}

		/// <summary>
		/// A move matches when both squares equal those of curMove, and for a promotion the EPiece
		/// must match too. For example, the right squares with FPromotion set and a different
		/// EPiece give false; without FPromotion, EPiece is not compared.
		/// </summary>
		protected override bool CheckAnswer(XMLPlayer player, UserInfo info)
		{
			Move userMove = ((MoveInfo)info).UserMove;

			if (userMove.OldPos == player.curMove.OldPos && userMove.NewPos == player.curMove.NewPos)
				if (userMove.FPromotion && userMove.EPiece != player.curMove.EPiece)
					return false;
				else
					return true;
			else
				return false;
		}

		#endregion
	}
}
