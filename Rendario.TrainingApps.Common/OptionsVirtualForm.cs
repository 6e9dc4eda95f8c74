/*
 * Builds an options screen, run inside a virtual form manager, where the user toggles board
 * inversion, tips and the window header and picks one of three board sizes. The Options property
 * converts between the controls and a PlayerOptions value in both directions. OnShow snapshots the
 * control states. The back button and Back menu item restore that snapshot and close with Cancel,
 * while the OK paths close with OK and keep the edits. Captions come from the manager's locale
 * table whenever the language changes.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;

using Rendario.Controls;

namespace Rendario.TrainingApps.Common
{
	public class OptionsVirtualForm : Utility.VirtualForm
	{
		/// <summary>
		/// Reads and writes the controls directly, so it reflects unsaved edits while the screen is
		/// open; the setter does not refresh the snapshot taken in OnShow.
		/// </summary>
		public PlayerOptions Options
		{
			get
			{
				PlayerOptions value = new PlayerOptions();

				value.InvertBoard = invertBoardBox.Checked;
				value.ShowHighlighted = showHighlightedBox.Checked;
				value.ShowWindowHeader = showWindowHeaderBox.Checked;

				// Any state with neither Small nor Medium checked, including all three unchecked,
				// reads back as Large.
				if (smallSizeButton.Checked)
					value.BoardSize = BoardSize.Small;
				else if (mediumSizeButton.Checked)
					value.BoardSize = BoardSize.Medium;
				else
					value.BoardSize = BoardSize.Large;

				return value;
			}
			set
			{
				invertBoardBox.Checked = value.InvertBoard;
				showHighlightedBox.Checked = value.ShowHighlighted;
				showWindowHeaderBox.Checked = value.ShowWindowHeader;

				// Each button is set from an equality test, so one of the three known sizes checks
				// exactly that button; any other value unchecks all three, which the getter then
				// reports as Large.
				smallSizeButton.Checked = (value.BoardSize == BoardSize.Small);
				mediumSizeButton.Checked = (value.BoardSize == BoardSize.Medium);
				largeSizeButton.Checked = (value.BoardSize == BoardSize.Large);
			}
		}

		/// <summary>
		/// The controls are created here, so they exist before Options, OnLanguageChanged or OnShow
		/// touch them; the literal caption is replaced by localized text in OnLanguageChanged.
		/// </summary>
		public OptionsVirtualForm(Utility.VirtualFormManager manager)
			: base(manager)
		{
			this.Caption = "Options";
			InitControls();
			InitButtons();
		}

		/// <summary>
		/// Both menu items are recreated on each call and wired to the same handlers as the
		/// on-screen back and OK buttons, so the menu and the buttons behave identically; the order
		/// is OK, then Back.
		/// </summary>
		protected override MenuItem[] GetCustomMenuItems()
		{
			ArrayList list = new ArrayList();

			miOk = new MenuItem();
			miBack = new MenuItem();

			miOk.Click += new EventHandler(okButton_Click);
			miBack.Click += new EventHandler(backButton_Click);

			miOk.Text = Manager.LocaleManager["OK"];
			miBack.Text = Manager.LocaleManager["BACK"];

			list.Add(miOk);
			list.Add(miBack);

			return (MenuItem[])list.ToArray(typeof(MenuItem));
		}

		/// <summary>
		/// Only the controls are relabelled here; the menu items get their text when
		/// GetCustomMenuItems runs, and backButton, an image button, gets no text.
		/// </summary>
		protected override void OnLanguageChanged()
		{
		    base.OnLanguageChanged();

            Utility.LocaleManager localeManager = Manager.LocaleManager;

            Caption = localeManager["OPTIONS"];

            menuButton.Text = localeManager["MENU"];
            invertBoardBox.Text = localeManager["INVERT_BOARD"];
            showHighlightedBox.Text = localeManager["SHOW_TIPS"];
            showWindowHeaderBox.Text = localeManager["SHOW_WINDOW_HEADER"];

            boardSizeLabel.Text = localeManager["BOARD_SIZE"] + ":";

            smallSizeButton.Text = localeManager["SMALL"];
            mediumSizeButton.Text = localeManager["MEDIUM"];
            largeSizeButton.Text = localeManager["LARGE"];

            okButton.Text = localeManager["APPLY"];
		}

        #region Controls ------------------------------------------------------
        private System.Windows.Forms.CheckBox invertBoardBox;
        private System.Windows.Forms.CheckBox showHighlightedBox;
        private System.Windows.Forms.CheckBox showWindowHeaderBox;

        /// <summary>
        /// Putting the radio buttons in their own panel makes them one mutually exclusive group,
        /// separate from the check boxes.
        /// </summary>
        private System.Windows.Forms.Panel boardSizePanel;
        private System.Windows.Forms.Label boardSizeLabel;
        private System.Windows.Forms.RadioButton smallSizeButton, mediumSizeButton, largeSizeButton;

        private void InitControls()
        {
            boardSizeLabel = new Label();
            boardSizeLabel.Location = new Point(2, 5);
            boardSizeLabel.Size = new Size(230, 20);
            boardSizeLabel.Text = "Board size:";
            boardSizeLabel.Font = new Font("System", 10, FontStyle.Bold);
            AddControl(boardSizeLabel);

            boardSizePanel = new Panel();
            boardSizePanel.Location = new Point(5, 25);
            boardSizePanel.Size = new Size(230, 60);
            boardSizePanel.BackColor = Color.Khaki;
            AddControl(boardSizePanel);

            // Locations are relative to the panel; the three rows sit 20 pixels apart and fill its
            // 60-pixel height.
            smallSizeButton = new RadioButton();
            smallSizeButton.Location = new Point(0, 0);
            smallSizeButton.Size = new Size(200, 20);
            smallSizeButton.Text = "Small";
            smallSizeButton.Font = new Font("System", 10, FontStyle.Bold);
            boardSizePanel.Controls.Add(smallSizeButton);

            mediumSizeButton = new RadioButton();
            mediumSizeButton.Location = new Point(0, 20);
            mediumSizeButton.Size = new Size(200, 20);
            mediumSizeButton.Text = "Medium";
            mediumSizeButton.Font = new Font("System", 10, FontStyle.Bold);
            boardSizePanel.Controls.Add(mediumSizeButton);

            largeSizeButton = new RadioButton();
            largeSizeButton.Location = new Point(0, 40);
            largeSizeButton.Size = new Size(200, 20);
            largeSizeButton.Text = "Large";
            largeSizeButton.Font = new Font("System", 10, FontStyle.Bold);
            boardSizePanel.Controls.Add(largeSizeButton);

            // The check boxes start at y=87, just below the panel, which ends at 25+60=85.
            showWindowHeaderBox = new CheckBox();
            showWindowHeaderBox.Location = new Point(2, 87);
            showWindowHeaderBox.Size = new Size(230, 20);
            showWindowHeaderBox.Text = "Show window header";
            showWindowHeaderBox.Font = new Font("System", 10, FontStyle.Bold);
            AddControl(showWindowHeaderBox);

            invertBoardBox = new CheckBox();
            invertBoardBox.Location = new Point(2, 107);
            invertBoardBox.Size = new Size(230, 20);
            invertBoardBox.Text = "Invert board for black";
            invertBoardBox.Font = new Font("System", 10, FontStyle.Bold);
            AddControl(invertBoardBox);

            showHighlightedBox = new CheckBox();
            showHighlightedBox.Location = new Point(2, 127);
            showHighlightedBox.Size = new Size(230, 20);
            showHighlightedBox.Text = "Show tips";
            showHighlightedBox.Font = new Font("System", 10, FontStyle.Bold);
            AddControl(showHighlightedBox);
        }
        #endregion ------------------------------------------------------------

		#region Buttons --------------------------------------------------------
		Button menuButton;
		ImageButton backButton, okButton;
		MenuItem miOk, miBack;

		private void InitButtons()
		{
            // Index 0 of the list becomes the back button's image and index 1 the OK button's.
            ResourceManager resourceManager = new ResourceManager(Manager.Host.GetType());
            ImageList imageList = new ImageList();
            imageList.Images.Add((Image)resourceManager.GetObject("resource10"));
            imageList.Images.Add((Image)resourceManager.GetObject("resource17"));
            imageList.ImageSize = new Size(29, 16);

			menuButton = new Button();
			// All three buttons share one row whose top is Host.Bottom minus 49; if Bottom were
			// 320, the row would start at y=271.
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

			okButton = new ImageButton();
			okButton.Location = new Point(97, Manager.Host.Bottom - 47 - 2);
			okButton.Size = new Size(38, 22);
			okButton.Image = imageList.Images[1];
            okButton.Click += new EventHandler(okButton_Click);
			AddControl(okButton);
		}

		/// <summary>
		/// Restoring before Close puts the controls back to the snapshot, so Options read after a
		/// Cancel returns the values from when the screen was shown.
		/// </summary>
		private void backButton_Click(object sender, EventArgs e)
		{
			RestoreSettings();
			DialogResult = DialogResult.Cancel;
			Close();
		}

		/// <summary>
		/// No restore happens here, so the edited control states stay in place and Options returns
		/// them.
		/// </summary>
		private void okButton_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.OK;
			Close();
		}
		#endregion -------------------------------------------------------------

		#region Settings -------------------------------------------------------
		/// <summary>
		/// The snapshot is filled only by SaveSettings; until the first OnShow these fields hold
		/// false and the default BoardSize value.
		/// </summary>
		private bool saveInvertBoard;

		private bool saveShowHighlighted;
		private bool saveShowWindowHeader;

		private BoardSize saveBoardSize;

		/// <summary>
		/// Uses the same fallback as the Options getter, so a state with no size checked is saved
		/// as Large.
		/// </summary>
		private void SaveSettings()
		{
			saveInvertBoard = invertBoardBox.Checked;
			saveShowHighlighted = showHighlightedBox.Checked;
			saveShowWindowHeader = showWindowHeaderBox.Checked;

			if (smallSizeButton.Checked)
				saveBoardSize = BoardSize.Small;
			else if (mediumSizeButton.Checked)
				saveBoardSize = BoardSize.Medium;
			else
				saveBoardSize = BoardSize.Large;
		}

		private void RestoreSettings()
		{
			invertBoardBox.Checked = saveInvertBoard;
			showHighlightedBox.Checked = saveShowHighlighted;
			showWindowHeaderBox.Checked = saveShowWindowHeader;

			smallSizeButton.Checked = (saveBoardSize == BoardSize.Small);
			mediumSizeButton.Checked = (saveBoardSize == BoardSize.Medium);
			largeSizeButton.Checked = (saveBoardSize == BoardSize.Large);
		}
		#endregion -------------------------------------------------------------

		/// <summary>
		/// The base runs first, then the snapshot is taken, so each showing captures the state at
		/// that moment, including any values set through Options beforehand.
		/// </summary>
		protected override void OnShow()
		{
			base.OnShow();
			SaveSettings();
		}
	}
}
