using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using Rendario.Utility;

namespace Rendario.TrainingApps.Common
{
	/// <summary>
	/// The program's window: creates the managers and the virtual forms, which it hosts,
	/// and passes them from one to another
	/// </summary>
	public class MainForm : Form
	{
		private LocaleManager localeManager;
		private Options options;
		private ContentManager contentManager;
		private AccountManager accountManager;
		private TaskManager taskManager;
		private VirtualFormManager formManager;

		private NavigatorVirtualForm navigatorForm;
		private PlayerVirtualForm playerForm;
		private OptionsVirtualForm optionsForm;

		/// <summary>
		/// The active form's menu items, the options and the languages
		/// </summary>
		private ContextMenu menu;

		/// <summary>
		/// Starts the program on the files of its folder
		/// </summary>
		[STAThread]
		static void Main()
		{
			Application.Run(new MainForm(AppDomain.CurrentDomain.BaseDirectory));
		}

		/// <summary>
		/// Creates the window and everything it shows
		/// </summary>
		/// <param name="folder">the folder of the language file, the media, the courses, 
		/// the options and the users</param>
		public MainForm(string folder)
		{
			Text = "Chess Trainer";
			// a font whose lines fit the forms' labels
			Font = new Font("Tahoma", 8);
			StartPosition = FormStartPosition.Manual;
			// the forms are laid out on a Pocket PC screen (240x320) under its header
			FormBorderStyle = FormBorderStyle.None;
			ClientSize = new Size(240, 294);
			Location = new Point(0, 26);

			// The path ends with a separator so file names can be appended. Config keeps the first
			// value given for a key.
			Config.AddValue("MediaPath", Path.Combine(folder, "Media") + Path.DirectorySeparatorChar);
			localeManager = new LocaleManager(Path.Combine(folder, "Languages.txt"));
			options = new Options(Path.Combine(folder, "Options.dat"));
			// The options are loaded before the user and language are taken from them.
			options.Load();

			contentManager = new ContentManager(Path.Combine(folder, "Courses"));
			accountManager = new AccountManager(Path.Combine(folder, "Users.dat"), contentManager);
			taskManager = new TaskManager(contentManager, accountManager);

			// the first start makes its user
			string user = options.ActiveUser == null ? Environment.UserName : options.ActiveUser;
			if (!accountManager.UserExists(user)) accountManager.AddUser(user);
			accountManager.ActiveUser = user;
			options.ActiveUser = user;

			menu = new ContextMenu();
			ContextMenu = menu;
			formManager = new VirtualFormManager(this, localeManager);
			formManager.FormClose += new EventHandler(formManager_FormClose);
			formManager.MenuClick += new EventHandler(formManager_MenuClick);
			formManager.ProvideCustomMenu += new ProvideCustomMenuEventHandler(formManager_ProvideCustomMenu);

			navigatorForm = new NavigatorVirtualForm(formManager, contentManager, accountManager, taskManager);
			playerForm = new PlayerVirtualForm(formManager, contentManager, accountManager, taskManager);
			playerForm.Parent = navigatorForm;
			playerForm.Options = options;
			optionsForm = new OptionsVirtualForm(formManager);

			localeManager.ActiveLanguage = options.ActiveLanguage;
			// Forced so the forms get their texts even when the active language did not change.
			localeManager.ForceLanguageChanged();
			navigatorForm.Show();
			PlaceWindow(options.PlayerOptions.ShowWindowHeader);
		}

		/// <summary>
		/// Places the window as the screen that the forms were laid out for: its bottom at 320,
		/// with a header or on the whole screen
		/// </summary>
		private void PlaceWindow(bool showHeader)
		{
			FormBorderStyle = showHeader ? FormBorderStyle.FixedSingle : FormBorderStyle.None;
			ClientSize = new Size(240, showHeader ? 294 : 320);
			// Without a header the height is 320 and the top is 0. With a header the frame adds to
			// the height, so the top moves up by the frame's size.
			Location = new Point(0, 320 - Height);
		}

		private void formManager_FormClose(object sender, EventArgs e)
		{
			if (sender == navigatorForm)
			{
				// OK starts the task chosen, Cancel returns to the task
				if (navigatorForm.DialogResult == DialogResult.OK) playerForm.Start();
				// The player is shown after either result, but a new task starts only on OK.
				playerForm.Show();
			}
			else if (sender == optionsForm && optionsForm.DialogResult == DialogResult.OK)
			{
				options.PlayerOptions = optionsForm.Options;
				playerForm.Options = options;
				PlaceWindow(options.PlayerOptions.ShowWindowHeader);
			}
		}

		private void formManager_ProvideCustomMenu(object sender, ProvideCustomMenuEventArgs args)
		{
			// The menu is rebuilt for each form: its items, a separator, Options, and then the
			// languages with the active one checked.
			menu.MenuItems.Clear();
			if (args.Items != null)
			{
				foreach (MenuItem item in args.Items) menu.MenuItems.Add(item);
				menu.MenuItems.Add("-");
			}
			if (sender != optionsForm)
				menu.MenuItems.Add(localeManager["OPTIONS"], new EventHandler(miOptions_Click));
			foreach (string language in localeManager.Languages)
				menu.MenuItems.Add(language, new EventHandler(miLanguage_Click)).Checked = (language == localeManager.ActiveLanguage);
		}

		private void formManager_MenuClick(object sender, EventArgs e)
		{
			// The menu opens at the top left of the control that was clicked.
			menu.Show((Control)sender, new Point(0, 0));
		}

		private void miOptions_Click(object sender, EventArgs e)
		{
			// The options form returns to whichever form was active.
			optionsForm.Parent = formManager.ActiveForm;
			optionsForm.Options = options.PlayerOptions;
			optionsForm.Show();
		}

		private void miLanguage_Click(object sender, EventArgs e)
		{
			string language = ((MenuItem)sender).Text;
			localeManager.ActiveLanguage = language;
			options.ActiveLanguage = language;
		}
	}
}
