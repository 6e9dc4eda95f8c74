/*
 * Holds one prompt item parsed from attributes: a kind and a data string. It has no Execute of its
 * own here; PromptPatternTag reads Kind and Data from these children to build PromptItem objects.
 */
#region Using Derectives

using System;
using System.Collections;
using System.Xml;

#endregion

namespace Rendario.TrainingApps.Player.Tags
{
	/// <summary>
	/// Summary description for PromptItemTag.
	/// </summary>
	///
	internal class PromptItemTag : Tag
	{
		#region Variables

		public PromptItemKinds Kind;
		public string Data;

		#endregion

		#region Constructors

		public PromptItemTag()
			: base(TagTypes.PromptItem)
		{ }

		public PromptItemTag(XmlNode node)
			: base(TagTypes.PromptItem, node)
		{
			Hashtable mt = GetAttributes(node);
			if (mt == null) return;

			if (mt.ContainsKey("id")) ID = (string)mt["id"];
			// Unlike PromptDataTag, this also accepts forcemove; any other kind text leaves Kind
			// unchanged.
			if (mt.ContainsKey("kind"))
			{
				string s = ((string)mt["kind"]).ToLower();
				if (s == "markers") Kind = PromptItemKinds.Markers;
				else if (s == "blink") Kind = PromptItemKinds.Blink;
				else if (s == "forcemove") Kind = PromptItemKinds.ForceMove;
			}
			if (mt.ContainsKey("data")) Data = (string)mt["data"];
		}

		#endregion

		#region Private Methods

		protected override void SetDefaults()
		{
			Kind = PromptItemKinds.None;
			Data = null;

			base.SetDefaults();
		}

		#endregion
	}
}
