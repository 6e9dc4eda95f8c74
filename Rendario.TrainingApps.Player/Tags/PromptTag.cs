/*
 * Groups PromptItemTag children into one prompt. It reads only its id here, and PromptPatternTag
 * turns each of these into a Prompt.
 */
#region Using Derectives

using System.Collections;
using System.Xml;

#endregion

namespace Rendario.TrainingApps.Player.Tags
{
	/// <summary>
	/// Summary description for PromptTag.
	/// </summary>
	///
	internal class PromptTag : Tag
	{
		#region Constructors

		public PromptTag()
			: base(TagTypes.Prompt)
		{ }

		public PromptTag(XmlNode node)
			: base(TagTypes.Prompt, node)
		{
			Hashtable mt = GetAttributes(node);
			if (mt == null) return;

			if (mt.ContainsKey("id")) ID = (string)mt["id"];
		}

		#endregion
	}
}
