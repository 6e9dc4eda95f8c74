/*
 * Holds one answer variant read from an XML element's attributes. QuestionTag scans its AnswerTag
 * children to find the one marked right and uses that child's Value as the expected text.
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
	/// Summary description for AnswerTag.
	/// </summary>
	///
	internal class AnswerTag : Tag
	{
		#region Variables

		public string Value;
		public bool Right;
		public int Score;

		#endregion

		#region Constructors

		public AnswerTag()
			: base(TagTypes.Answer)
		{ }

		public AnswerTag(XmlNode node)
			: base(TagTypes.Answer, node)
		{
			Hashtable mt = GetAttributes(node);
			if (mt == null) return;

			if (mt.ContainsKey("id")) ID = (string)mt["id"];
			// The right attribute is compared case-insensitively; any text other than true or
			// false leaves Right unchanged.
			if (mt.ContainsKey("right"))
			{
				string s = ((string)mt["right"]).ToLower();
				if (s == "true") Right = true;
				else if (s == "false") Right = false;
			}
			if (mt.ContainsKey("value")) Value = (string)mt["value"];
			if (mt.ContainsKey("score")) Score = Convert.ToInt32((string)mt["score"]);
		}

		#endregion

		#region Private Methods

		protected override void SetDefaults()
		{
			Value = null;
			Right = false;
			Score = 0;

			base.SetDefaults();
		}

		#endregion
	}
}
