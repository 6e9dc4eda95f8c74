/*
 * Shows a Notation control below a header naming the exercise number, with a Menu button and a
 * Back button. Back closes the form, whether chosen from the button or the menu. Callers fill the
 * control through the Notation property and set ExerciseNumber, whose setter rebuilds the header
 * text from the locale. OnLanguageChanged reassigns the stored number to re-translate the header.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Rendario.Utility;
using Rendario.Controls;

namespace Rendario.TrainingApps.Common
{
	/// <summary>
	/// Represents the form which displays the notation of an exercise.
	/// </summary>
	public class NotationVirtualForm: VirtualForm
	{
		private Notation notation;
		private Label headerLabel;
		private MenuItem miBack;

		private Button menuButton;
		private ImageButton backButton;

		private int exerciseNumber;
		/// <summary>
		/// Write-only; it uses headerLabel, so it works only after InitControls has run in the
		/// constructor.
		/// </summary>
		public int ExerciseNumber
		{
			set 
			{
				exerciseNumber = value;
				// Localized word, a space, then the number; for example, number 7 yields the
				// EXERCISE text followed by " 7".
				headerLabel.Text = Manager.LocaleManager["EXERCISE"] + ' ' + exerciseNumber;
			}
		}

		public Notation Notation 
		{
			get {return notation;}
		}

		public NotationVirtualForm(VirtualFormManager manager) : base(manager) 
		{
			// A fixed caption until OnLanguageChanged replaces it with the localized NOTATION
			// text.
			Caption = "Notation";
			InitControls();
			InitButtons();
		}

		protected override MenuItem[] GetCustomMenuItems() 
		{
			System.Collections.ArrayList items = new System.Collections.ArrayList();

			// A new item is created per call, so its text follows the current locale.
			miBack = new MenuItem();
			miBack.Click += new EventHandler(backButton_Click);
			miBack.Text = Manager.LocaleManager["BACK"];
			items.Add(miBack);
			
			return (MenuItem[])items.ToArray(typeof(MenuItem));
		}

		protected override void OnLanguageChanged()
		{
			base.OnLanguageChanged ();

			LocaleManager locale = Manager.LocaleManager;
			Caption = locale["NOTATION"];
			menuButton.Text = locale["MENU"];
			// Reassigning the stored number rebuilds the header in the new language.
			ExerciseNumber = exerciseNumber;
		}

		// Initializes control on the form
		private void InitControls()
		{
			notation = new Notation();

			// Placed at y=22, just below the 20-pixel header at y=2.
			notation.Location = new Point(2,22);
			notation.Size  = new Size(Manager.Host.Width-4, Manager.Host.Height-49);
			notation.BackColor = Color.PapayaWhip;
			AddControl(notation);

			headerLabel = new Label();
			headerLabel.Location = new Point(2,2);
			headerLabel.Size  = new Size(Manager.Host.Width-4, 20);
			headerLabel.Font = new Font("System", 10, FontStyle.Bold);
			headerLabel.ForeColor = Color.Firebrick;
			AddControl(headerLabel);
		}

		private void InitButtons()
		{
			// Load images for toolbar
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(Manager.Host.GetType());
			ImageList imageList = new ImageList();

			imageList.Images.Add((Image)resources.GetObject("resource10"));
			imageList.ImageSize = new Size(29, 16);

			menuButton = new Button();
			menuButton.Location = new Point(2, Manager.Host.Bottom - 47 - 2);
			menuButton.Size = new Size(51, 22);
			menuButton.Text = "Menu";
			menuButton.Click += new EventHandler(Manager.MenuClickHandler);
			AddControl(menuButton);

			backButton = new ImageButton();
			backButton.Location = new Point(57, Manager.Host.Bottom - 47 - 2);
			backButton.Size = new Size(38, 22);
			backButton.Image = imageList.Images[0];
			backButton.Click += new EventHandler(backButton_Click);
			AddControl(backButton);
		}

		// Event handler (backButton.Click)
		private void backButton_Click (object sender, EventArgs e)
		{
			this.Close();
		}

	}
}
