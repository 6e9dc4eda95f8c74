/*
 * Passes one piece of prompt data (kind, data string and move count) to player.promptManager when
 * executed. Moves defaults to 1 when there is no moves attribute, and an unrecognised kind leaves
 * Kind unchanged.
 */
#region Using Derectives

using System;
using System.Collections;
using System.Xml;

#endregion

namespace Rendario.TrainingApps.Player.Tags
{
	/// <summary>
	/// Summary description for PromptDataTag.
	/// </summary>
	///
	internal class PromptDataTag : Tag
	{
		#region Variables

		public PromptItemKinds Kind;
		public string Data;
		public int Moves;

		#endregion

		#region Constructors

		public PromptDataTag()
			: base(TagTypes.PromptData)
		{ }

		public PromptDataTag(XmlNode node)
			: base(TagTypes.PromptData, node)
		{
			Hashtable mt = GetAttributes(node);
			if (mt == null) return;

			if (mt.ContainsKey("id")) ID = (string)mt["id"];
			if (mt.ContainsKey("kind"))
			{
				string s = ((string)mt["kind"]).ToLower();
				if (s == "markers") Kind = PromptItemKinds.Markers;
				else if (s == "blink") Kind = PromptItemKinds.Blink;
			}
			if (mt.ContainsKey("data")) Data = (string)mt["data"];
			if (mt.ContainsKey("moves")) Moves = Convert.ToInt32((string)mt["moves"]);
		}

		#endregion

		#region Private Methods

		protected override void SetDefaults()
		{
			Kind = PromptItemKinds.None;
			Data = null;
			Moves = 1;

			base.SetDefaults();
		}

		#endregion

		#region Public Methods

		public override bool Execute(XMLPlayer player)
		{
			// Executed makes the work run once, and a second call returns true at once. When
			// CheckID fails, the tag is still marked executed, so the data is skipped for good
			// rather than retried.
			if (Executed) return true;

			if (!CheckID(player))
			{
				Executed = true;
				return Executed;
			}

			player.promptManager.AddData(Kind, Data, Moves);

			Executed = true;
			return Executed;
		}

		#endregion
	}
}
