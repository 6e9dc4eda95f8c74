/*
 * Holds Element objects and raises ContentChanged after every insert, remove, set or clear unless
 * BlockEvents is set. ForceContentChanged raises the event even while events are blocked, for
 * example once after a batch of changes. OnValidate rejects anything that isn't an Element, so the
 * cast in the typed indexer holds.
 */
using System;
using System.Collections;

namespace Rendario.Controls
{
	/// <summary>
	/// Event source.
	/// </summary>
	public class ElementCollection : CollectionBase
	{
		// event source
		public event EventHandler ContentChanged;
		// flag for blocking events
		protected bool blockEvents;
		public bool BlockEvents
		{
			get { return blockEvents; }
			set { blockEvents = value; }
		}

		public Element this[int index]
		{
			get { return ((Element)List[index]); }
			set { List[index] = value; }
		}
	
		public int Add(Element value) { return List.Add(value);	}
		public int IndexOf(Element value) { return List.IndexOf(value); }
		public void Insert(int index, Element value) { List.Insert(index, value); }
		public void Remove(Element value) { List.Remove(value); }
		public bool Contains(Element value) { return List.Contains(value); }
	
		protected override void OnInsertComplete(int index, object value)
		{
			OnContentChanged();
		}

		protected override void OnRemoveComplete(int index, object value)
		{
			OnContentChanged();
		}

		protected override void OnSetComplete(int index, object oldValue, object newValue)
		{
			OnContentChanged();
		}

		protected override void OnClearComplete()
		{
			OnContentChanged();
		}

		/// <summary>
		/// CollectionBase calls this before list changes, so values added through the untyped IList
		/// interface are checked too.
		/// </summary>
		protected override void OnValidate(object value)
		{
			if (!(value is Element))
				throw new ArgumentException("value must be of type Element.", "value");
		}

		protected virtual void OnContentChanged()
		{
			if (!blockEvents && ContentChanged != null)
				ContentChanged(this, System.EventArgs.Empty);
		}

		public void ForceContentChanged()
		{
			if (ContentChanged != null)
				ContentChanged(this, System.EventArgs.Empty);
		}
	}
}
