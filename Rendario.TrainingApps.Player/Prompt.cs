/*
 * Models hints as lists of kind/data items and picks which hint to offer while the user answers.
 * PromptManager walks a pattern of prompts in order, one slot per GetNextPrompt call, and fills
 * the items of each copy from PromptDataContainer. That container keeps the latest data per kind
 * for a limited number of moves, so TimePassed must be called once per move to age it.
 */
using System;
using System.Collections;

namespace Rendario.TrainingApps.Player
{
	// ==========================================================================
	// Prompt class. User can press a prompt button to get it.
	// ==========================================================================
	public class Prompt : ICloneable
	{
		/// <summary>
		/// Null and zero length both count as empty, but Clone reads items.Length and so needs a
		/// non-null array.
		/// </summary>
		public PromptItem[] items;

		public bool IsEmpty {
			get 
			{
				if ( items == null )       return true;
				if ( items.Length == 0 ) return true;
				return false;
			}
		}
		
		/// <summary>
		/// Builds fresh PromptItem objects so GetNextPrompt can overwrite data on the copy without
		/// changing the pattern; each data reference itself is shared, not copied.
		/// </summary>
		public object Clone() {
			Prompt p = new Prompt();
			p.items = new PromptItem[items.Length];
			for (int i = 0; i < items.Length; i++ )
				p.items[i] = new PromptItem(items[i].kind, items[i].data);
			return p;
		}

		/// <summary>
		/// Returns a new instance with a zero-length array on every access.
		/// </summary>
		public static Prompt Empty {
			get {
				Prompt p = new Prompt();
				p.items = new PromptItem[0];
				return p;
			}
		}
	}




	// ==========================================================================
	// PromptItem class. One part of a prompt: a markers string or a cell to blink.
	// ==========================================================================
	public class PromptItem
	{
		public Tags.PromptItemKinds kind;
		public object data;

		public PromptItem(Tags.PromptItemKinds kind, object data) {
			this.kind = kind;
			this.data = data;
		}
	}




	// ==========================================================================
	// Prompt Data Container
	// ==========================================================================
	internal class PromptDataContainer
	{
		/// <summary>
		/// Holds one DataAndTime per prompt item kind.
		/// </summary>
		private Hashtable table;


		public PromptDataContainer() {
			table = new Hashtable();
		}

		/// <summary>
		/// A second call for the same kind replaces the earlier data and restarts its lifetime.
		/// </summary>
		public void AddData(Tags.PromptItemKinds kind, object data, int moves) {
			DataAndTime daData = new DataAndTime(data, moves);
			if ( table.ContainsKey(kind) )
				table[kind] = daData;
			else
				table.Add(kind, daData);
		}

		/// <summary>
		/// Returns false and leaves data untouched when the kind has no live entry.
		/// </summary>
		public bool GetData(Tags.PromptItemKinds kind, ref object data) {
			if ( !table.ContainsKey(kind) )
				return false;
			
			data = ((DataAndTime) table[kind]).data;
			return true;
		}

		/// <summary>
		/// Ages every entry by one move and keeps only those still above zero. For example, an
		/// entry added with moves 2 survives one call and is dropped on the second, while moves 1
		/// or less is dropped on the first. Entries change in place and are copied into a new
		/// table, so nothing is removed during enumeration.
		/// </summary>
		public void TimePassed() {
			Hashtable remaining = new Hashtable();
			foreach(DictionaryEntry entry in table) {
				DataAndTime daData = ((DataAndTime) entry.Value);
				daData.moves--;
				if ( daData.moves > 0 )
					remaining.Add(entry.Key, daData);
			}
			table = remaining;
		}


		private class DataAndTime 
		{
			public object data;
			public int    moves;

			public DataAndTime( object data, int moves )
			{
				this.data   = data;
				this.moves = moves;
			}
		}

	}

	class PromptManager
	{
		/// <summary>
		/// Never empty, because the setter replaces null or empty input with a single empty prompt.
		/// </summary>
		private Prompt[] pattern;
		private PromptDataContainer promptData;
		/// <summary>
		/// Index of the next pattern slot; once it reaches PromptsTotal the pattern is spent.
		/// </summary>
		private int promptsUsed;

		public int PromptsUsed {
			get { return promptsUsed; }
		}

		public int PromptsTotal {
			get { return pattern.Length; }
		}

		public Prompt[] Pattern {
			get { return pattern; }
			set {
				if ( (value == null) || (value.Length == 0) ) {
					pattern    = new Prompt[1];
					pattern[0] = Prompt.Empty;
				}
				else
					pattern = value;
			}
		}
		
		public PromptManager() {
			Clear();
		}

		public void Clear() {
			promptData  = new PromptDataContainer();
			promptsUsed = 0;
			// Assigning null through the setter leaves a one-entry pattern of Prompt.Empty until a
			// real pattern is set.
			Pattern      = null;
		}

		public void TimePassed() {
			promptData.TimePassed();
		}

		public void AddData(Tags.PromptItemKinds kind, object data, int moves) {
			promptData.AddData(kind, data, moves);
		}

		/// <summary>
		/// Rewinds the pattern but keeps timed data, unlike Clear.
		/// </summary>
		public void Reset() {
			promptsUsed = 0;
		}

		/// <summary>
		/// Uses up one slot per call even when the result is null. In a copy of the slot, a
		/// ForceMove item makes the whole result null, a Markers item without data is dropped, and
		/// a Blink item always gets the current move's OldPos. Other kinds keep their data, and a
		/// copy left with no items gives null.
		/// </summary>
		public Prompt GetNextPrompt(XMLPlayer player) {
			if ( PromptsUsed >= PromptsTotal )
				return null;

			Prompt prOrigin = pattern[ promptsUsed++ ];

			ArrayList list = new ArrayList();
			Prompt p = (Prompt) prOrigin.Clone();
			foreach(PromptItem pi in p.items) {
				if ( pi.kind == Tags.PromptItemKinds.ForceMove )
					return null;
				
				object o = null;
				if ( promptData.GetData(pi.kind, ref o) )
					pi.data = o;
				bool itemIsValid = true;
				switch(pi.kind) {
					case Tags.PromptItemKinds.Markers:
						if ( pi.data == null )
							itemIsValid = false;
						break;
					case Tags.PromptItemKinds.Blink:
						pi.data = player.curMove.OldPos;
						break;
				}
				if ( itemIsValid )
					list.Add( pi );
			}

			if ( list.Count == 0 )
				return null;

			Prompt r = new Prompt();
			r.items = (PromptItem[]) list.ToArray(typeof(PromptItem));
			return r;
		}

	}

}
