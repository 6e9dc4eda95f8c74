/*
 * Builds the prompt pattern for player.promptManager from child PromptTag elements, each holding
 * PromptItemTag children.
 */
#region Using Derectives

using System.Collections;
using System.Xml;

#endregion

namespace Rendario.TrainingApps.Player.Tags
{
	/// <summary>
	/// Summary description for PromptPatternTag.
	/// </summary>
	///
	internal class PromptPatternTag : Tag
	{
		#region Constructors

		public PromptPatternTag()
			: base(TagTypes.PromptPattern)
		{ }

		public PromptPatternTag(XmlNode node)
			: base(TagTypes.PromptPattern, node)
		{
			Hashtable mt = GetAttributes(node);
			if (mt == null) return;

			if (mt.ContainsKey("id")) ID = (string)mt["id"];
		}

		#endregion

		#region Public Methods

		public override bool Execute(XMLPlayer player)
		{
			if (Executed) return true;

			if (!CheckID(player))
			{
				Executed = true;
				return Executed;
			}

			Prompt[] prompts = null;
			// Every child must be a PromptTag and every grandchild a PromptItemTag, or the casts
			// throw. The first prompt containing a ForceMove item ends the scan, and that prompt
			// and all later ones are dropped: children A, B (with ForceMove) and C give a pattern
			// of just A.
			if (Childs.Count > 0)
			{
				ArrayList al = new ArrayList();
				for (int i = 0; i < Childs.Count; i++)
				{
					PromptTag pt = (PromptTag)Childs[i];
					Prompt p = new Prompt();
					p.items = new PromptItem[pt.Childs.Count];
					bool forceMovePrompt = false;
					for (int j = 0; j < pt.Childs.Count; j++)
					{
						PromptItemTag pit = (PromptItemTag)pt.Childs[j];
						if (pit.Kind == PromptItemKinds.ForceMove)
						{
							forceMovePrompt = true;
							break;
						}
						p.items[j] = new PromptItem(pit.Kind, pit.Data);
					}
					if (forceMovePrompt)
					{
						break;
					}
					al.Add(p);
				}
				// With no prompts collected, Pattern is set to null, replacing any earlier
				// pattern.
				if (al.Count > 0)
					prompts = (Prompt[])al.ToArray(typeof(Prompt));
			}

			player.promptManager.Pattern = prompts;
				
			Executed = true;
			return Executed;
		}

		#endregion
	}
}
