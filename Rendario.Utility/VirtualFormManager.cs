/*
 * Coordinates the virtual forms that share one host Form. It keeps them in a list, hides all the
 * others when one is shown, sets the host title, and relays show, close and menu events to the
 * application. Menu updates go from a form's MenuChanged to ProvideCustomMenu, carrying the active
 * form's items. A language change from the LocaleManager is passed on to every registered form.
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace Rendario.Utility
{
	public delegate void ProvideCustomMenuEventHandler(object sender, ProvideCustomMenuEventArgs args);

	/// <summary>
	/// Carries the active form's menu items to ProvideCustomMenu handlers; Items is null when the
	/// form supplies none.
	/// </summary>
	public class ProvideCustomMenuEventArgs :EventArgs 
	{
		private MenuItem[] items;
		public MenuItem[] Items
		{
			get { return items; }
			set { items = value; }
		}
		public ProvideCustomMenuEventArgs() : base() { items = null; }
	}


	public class VirtualFormManager
	{
		private Form host;
		public Form Host
		{
			set { host = value; }
			get { return host; }
		}

		private ArrayList forms;

		public event EventHandler FormClose;
		public event EventHandler FormShow;
		public event EventHandler MenuClick;
		public event ProvideCustomMenuEventHandler ProvideCustomMenu;

		public VirtualForm ActiveForm
		{
			get 
			{
				// The first visible form in registration order counts as active.
				foreach(VirtualForm vf in forms)
					if (vf.Visible) return vf;
				return null;
			}
		}

		private LocaleManager localeManager = null;
		public LocaleManager LocaleManager
		{
			get { return localeManager; }
		}

		public VirtualFormManager(Form host)
		{
			forms = new ArrayList();
			Host = host;				
			
			// make sure everything defined
			localeManager = null;
		}

		public VirtualFormManager(Form host, LocaleManager localeManager) : this(host)
		{
			this.localeManager = localeManager;
			localeManager.LanguageChanged += new EventHandler(localeManager_LanguageChanged);		
		}

		public void AddForm(VirtualForm form)
		{
			if (forms.Contains(form)) return;
			form.Manager = this;
			form.Visible = false;
			form.MenuChanged += new EventHandler(form_MenuChanged);
			forms.Add(form);
		}
		
		/// <summary>
		/// With a parent, ShowForm on the parent hides this form. Without one, the form is simply
		/// hidden.
		/// </summary>
		public void CloseForm(VirtualForm form)
		{
			// show parent form or nothing
			if (form.Parent != null) form.Parent.Show();
			else form.Visible = false;
			this.OnFormClose(form);
		}

		public void ShowForm(VirtualForm form)
		{
			// Other forms are hidden first so the host holds only this form's controls. A null
			// caption leaves the title unchanged.
			foreach(VirtualForm vf in forms)
				if (vf != form) vf.Visible = false;
			if (form.Caption != null) Host.Text = form.Caption;
			form.Visible = true;
			this.OnFormShow(form);
		}

		protected void OnFormClose(VirtualForm who)
		{
			if (FormClose != null) FormClose(who, EventArgs.Empty);
		}

		public void OnFormShow(VirtualForm who)
		{
			if (FormShow != null) FormShow(who, EventArgs.Empty);
		}

		private void localeManager_LanguageChanged(object sender, EventArgs e)
		{
			foreach(VirtualForm vf in forms)
				vf.ForceLanguageChanged();
		}

		public void MenuClickHandler(object sender, EventArgs args)
		{
			// raise the event again
			if (MenuClick != null) MenuClick(sender, args);
		}

		private void form_MenuChanged(object sender, EventArgs e)
		{
			VirtualForm vform = sender as VirtualForm;

			// if it is active - invoke the event
			if (vform == ActiveForm)
			{
				// Only the active form's menu is forwarded, and changes from hidden forms are
				// ignored.
				ProvideCustomMenuEventArgs pcm = new ProvideCustomMenuEventArgs();
				pcm.Items = vform.MenuItems;
				if (ProvideCustomMenu != null) ProvideCustomMenu(sender, pcm);
			}
		}
	}
}
