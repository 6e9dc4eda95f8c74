/*
 * A page of controls that shares one host Form with other pages; it is shown by adding its
 * controls to the host and hidden by removing them. Its VirtualFormManager registers the page in
 * the constructor and switches between pages, and Show and Close defer to it. Subclasses supply
 * menu items and react to show, close and language changes, which end in MenuChanged so the
 * manager can refresh the menu.
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace Rendario.Utility
{
	public class VirtualForm
	{
		private ArrayList controls;
		private bool visible;
		private string caption;
		private VirtualForm parent;
		private VirtualFormManager manager;
		private DialogResult result;

		public event EventHandler MenuChanged;

		public virtual MenuItem[] MenuItems
		{
			get
			{
				return GetCustomMenuItems();
			}
		}

		protected virtual MenuItem[] GetCustomMenuItems() 
		{
			return null;
		}

		public VirtualForm(VirtualFormManager manager)
		{
			controls = new ArrayList();
			// AddForm sets Manager and hides the form, so manager must not be null here.
			manager.AddForm(this);
		}

		public VirtualFormManager Manager
		{
			get { return manager; }
			set { manager = value; }
		}

		public string Caption
		{
			get { return caption; }
			set 
			{ 
				caption = value;
				// Only a visible form writes its caption to the host title.
				if (visible) manager.Host.Text = caption;
			}
		}

		public VirtualForm Parent
		{
			get { return parent; }
			set { parent = value;	}
		}

		public Control[] Controls
		{
			get { return (Control[]) controls.ToArray(typeof(Control)); }
		}

		public DialogResult DialogResult
		{
			get { return result; }
			set { result = value; }
		}

		public void AddControl(Control control)
		{
			if (!controls.Contains(control))
				controls.Add(control);
		}

		public void RemoveControl(Control control)
		{
			if (controls.Contains(control))
				controls.Remove(control);
		}

		public bool Visible
		{
			get { return visible; }
			set
			{
				// not to mess - call Show function
				Form host = manager.Host;

				// Manager must be set before Visible is assigned, even to its current value.
				// Assigning it moves controls without hiding other forms.
				if (visible == value) return;

				if (value)
				{					
					foreach(Control ctrl in controls) 
						if (!host.Controls.Contains(ctrl)) host.Controls.Add(ctrl);
				}
				else
				{
					foreach(Control ctrl in controls) 
						if (host.Controls.Contains(ctrl)) host.Controls.Remove(ctrl);
				}

				visible = value;
				OnVisibleChanged();

				if (visible) OnShow();
				else OnClose();
			}
		}

		public void Show()
		{
			if (manager != null) manager.ShowForm(this);
		}

		public void Close()
		{
			if (manager != null) 
			{
				manager.CloseForm(this);
				
				// The parent is notified only after the manager has shown it in this form's place.
				if (parent != null) parent.OnChildClose(this);
			}
		}

		protected virtual void OnChildClose(VirtualForm form) 
		{
		}

		protected virtual void OnShow()
		{
			// menu must be redefined
			OnMenuChanged();
		}

		protected virtual void OnClose()
		{
		}

		protected virtual void OnVisibleChanged()
		{
		}

		protected virtual void OnLanguageChanged()
		{
			// may be redefined in child forms
			OnMenuChanged();
		}

		public void ForceLanguageChanged()
		{
			OnLanguageChanged();	
		}

		public void ForceMenuChanged()
		{
			OnMenuChanged();
		}

		protected virtual void OnMenuChanged()
		{
			if (MenuChanged != null) MenuChanged(this, EventArgs.Empty);
		}
	}
}
