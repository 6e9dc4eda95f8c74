/*
 * Asks a text or multiple-choice question whose expected answer comes from its AnswerTag children.
 * The constructor stores the index and value of the first child marked right. CheckAnswer compares
 * the user's QuestionInfo against one of these, chosen by Kind, and the answer actions raise
 * Right, Wrong or ShowRightAnswer on the player.
 */
#region Using Derectives

using System;
using System.Collections;
using System.Xml;

#endregion

namespace Rendario.TrainingApps.Player.Tags
{
	/// <summary>
	/// Summary description for QuestionTag.
	/// </summary>
	///
	internal class QuestionTag : AskingTag
	{
		#region Variables

		public QuestionKinds Kind;
		public string Text;
		public int Score;
		public int Penalty;

		private string rightText;
		private int rightNum;

		#endregion

		#region Constructors

		public QuestionTag()
			: base(TagTypes.Question)
		{ }

		public QuestionTag(XmlNode node)
			: base(TagTypes.Question, node)
		{
			Hashtable mt = GetAttributes(node);
			if (mt == null) return;

			if (mt.ContainsKey("id")) ID = (string)mt["id"];
			if (mt.ContainsKey("kind"))
			{
				string s = ((string)mt["kind"]).ToLower();
				if (s == "edit") Kind = QuestionKinds.Edit;
				else if (s == "select") Kind = QuestionKinds.Select;
			}
			if (mt.ContainsKey("text")) Text = (string)mt["text"];
			if (mt.ContainsKey("score")) Score = Convert.ToInt32((string)mt["score"]);
			if (mt.ContainsKey("penalty")) Penalty = Convert.ToInt32((string)mt["penalty"]);

			// Needs Childs filled by the base constructor, and each child must be an AnswerTag.
			// Only the first right answer counts; with none, rightNum stays -1 and rightText stays
			// null.
			rightNum = -1;
			for (int i = 0; i < Childs.Count; i++)
			{
				AnswerTag at = (AnswerTag)Childs[i];
				if (at.Right)
				{
					rightNum = i;
					rightText = at.Value;
					break;
				}
			}
		}

		#endregion

		#region Private Methods

		protected override void SetDefaults()
		{
			Kind = QuestionKinds.Edit;
			Text = null;
			Score = 0;
			Penalty = 0;

			base.SetDefaults();
		}

		#endregion

		#region Protected Methods

		protected override bool CheckAnswer(XMLPlayer player, UserInfo info)
		{
			QuestionInfo qi = (QuestionInfo)info;
			// Edit questions use an exact, case-sensitive string comparison. Select questions
			// compare the chosen index, so AnswerNum 2 is right only when the third answer is
			// marked right.
			if (Kind == QuestionKinds.Edit)
				return qi.AnswerText == rightText;
			else
				return qi.AnswerNum == rightNum;
		}

		protected override bool RightAnswerActions(XMLPlayer player)
		{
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
			player.OnUICommand(UICommands.ShowRightAnswer, rightText);

			return true;
		}

		#endregion
	}
}
