/*
 * An element collection that tracks at most one selected element, keeps each element's Selected
 * flag in step and raises SelectedChanged when the selection changes.
 */
using System;

namespace Rendario.Controls
{
	public class SelectableElementCollection : ElementCollection
	{
		private Element selectedElement;
		public event System.EventHandler SelectedChanged;
		public Element SelectedElement
		{
			get
			{
				return selectedElement;
			}
			set
			{
				if (selectedElement==value)
					return;

				if (selectedElement!=null)
					selectedElement.Selected=false;

				// Only a member of the collection can be selected; any other value clears the
				// selection, and the event still fires.
				if (Contains(value))
				{
					selectedElement=value;
					selectedElement.Selected=true;
				}
				else
					selectedElement=null;

				OnSelectedChanged();
			}
		}

		public SelectableElementCollection() : base() 
		{
			selectedElement=null;
		}

		/// <summary>
		/// Selects the first element in list order whose hit test passes; a miss keeps the current
		/// selection.
		/// </summary>
		public void TryToSelect(int x, int y)
		{
			Element element=null;
			foreach (Element e in List)
				if (e.HitTest(x, y))
				{
					element=e;
					break;
				}
			if (element!=null)
				SelectedElement=element;
		}

		protected virtual void OnSelectedChanged()
		{
			if (!blockEvents && SelectedChanged!=null) 
				SelectedChanged(this, System.EventArgs.Empty);
		}

		protected override void OnContentChanged()
		{
			// Clears the selection when its element has left the collection.
			if (selectedElement!=null && !Contains(selectedElement))
				SelectedElement=null;

			base.OnContentChanged();
		}

	}
}
