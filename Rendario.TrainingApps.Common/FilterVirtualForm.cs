/*
 * A filter screen lets the user turn exercise filtering on or off, pick which exercises to include
 * (new, all or erroneous), and pick a difficulty range built from the courses held by the content
 * manager. The constructor builds the controls, fills both difficulty lists and disables the
 * choices while the checkbox is clear. Each time the form is shown it snapshots the current
 * choices. Back restores that snapshot and closes with Cancel, while OK keeps the choices and
 * closes with OK. Callers then read FilterInfo, and the two combo handlers keep the lower bound
 * from passing the upper one.
 */
#region system namespaces
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.Resources;

#endregion

#region Rendario namespaces
using Rendario.Utility;
using Rendario.Controls;
#endregion

namespace Rendario.TrainingApps.Common
{
	public class FilterVirtualForm : VirtualForm
	{
		private CheckBox		useFilterBox;

		private Label			exerciseStaticLabel;
		private Panel			exercisePanel;
		private RadioButton		newButton;
		private RadioButton		allButton;
		private RadioButton		errButton;

		private Label			diffStaticLabel;
		private Label			diffFromLabel;
		private Label			diffToLabel;
		private ComboBox		diffFromCombo;
		private ComboBox		diffToCombo;

		private MenuItem miOk;
		private MenuItem miBack;
		private Button				menuButton;
		private ImageButton			backButton;
		private ImageButton			okButton;

		private ContentManager contentManager;

		/// <summary>
		/// Snapshot written by SaveSettings on every show and written back by RestoreSettings when
		/// the user goes back.
		/// </summary>
		private bool		saveUseFilters;
		private ExercisesType	saveExercisesType;
		private short		saveMinDiff;
		private short		saveMaxDiff;


		/// <summary>
		/// Built fresh from the controls on each read, and null while filtering is off; the casts
		/// rely on the combo items being boxed shorts as FillComboBoxes adds them.
		/// </summary>
		public FilterInfo FilterInfo
		{
			get
			{
				if(!useFilterBox.Checked) return null;
				FilterInfo fi = new FilterInfo();
				if(newButton.Checked) fi.ExercisesType = ExercisesType.New;
				else if(allButton.Checked) fi.ExercisesType = ExercisesType.All;
				else fi.ExercisesType = ExercisesType.Erroneous;
				fi.MinDifficulty = (short) diffFromCombo.SelectedItem;
				fi.MaxDifficulty = (short) diffToCombo.SelectedItem;
				return fi;
			}
		}


		/// <summary>
		/// Controls must exist before defaults are set and lists filled, and EnableControls runs
		/// last so the unchecked default leaves every choice disabled.
		/// </summary>
		public FilterVirtualForm(VirtualFormManager manager, ContentManager contentManager) : base(manager)
		{
			Caption = "Filter";
			this.contentManager = contentManager;
			InitControls();
			InitButtons();
			useFilterBox.Checked = false;
			allButton.Checked = true;
			FillComboBoxes();
			EnableControls();
		}

		/// <summary>
		/// Takes the lowest MinDifficulty and highest MaxDifficulty over all courses, then lists
		/// values from that minimum upward in steps of 10 while they do not pass the maximum. For
		/// example, courses spanning 10–40 and 20–75 give items 10, 20, … 70; 75 itself is not
		/// listed because the next step, 80, exceeds it.
		/// </summary>
		private void FillComboBoxes()
		{
			short minDiff = Int16.MaxValue;
			short maxDiff = Int16.MinValue;
			for(int i=0; i<contentManager.CourseCount; i++) 
			{
				short tempMinDiff = contentManager.GetCourse(i).MinDifficulty;
				short tempMaxDiff = contentManager.GetCourse(i).MaxDifficulty;
				if(tempMinDiff < minDiff) minDiff = tempMinDiff;
				if(tempMaxDiff > maxDiff) maxDiff = tempMaxDiff;
			}
			diffFromCombo.Items.Clear();
			diffToCombo.Items.Clear();
			for(short i=minDiff; i<=maxDiff; i+=10)
			{
				diffFromCombo.Items.Add(i);
				diffToCombo.Items.Add(i);
			}
			// From starts at the lowest item and To at the highest, so the default range covers
			// every listed difficulty.
			diffFromCombo.SelectedIndex = 0;
			diffToCombo.SelectedIndex = diffToCombo.Items.Count - 1;
		}

		/// <summary>
		/// The OK and Back menu entries share the image buttons' click handlers, so menu and
		/// buttons behave the same.
		/// </summary>
		protected override MenuItem[] GetCustomMenuItems()
		{
			ArrayList items = new ArrayList();
			miOk = new MenuItem();
			miBack = new MenuItem();
			miOk.Click += new EventHandler(okButton_Click);
			miBack.Click += new EventHandler(backButton_Click);
			miOk.Text = Manager.LocaleManager["OK"];
			miBack.Text = Manager.LocaleManager["BACK"];	
			items.Add(miOk);
			items.Add(miBack);
			return (MenuItem[]) items.ToArray(typeof(MenuItem));
		}

		/// <summary>
		/// Replaces the English defaults set in InitControls with localized texts, appending a
		/// colon to the two section headings.
		/// </summary>
		protected override void OnLanguageChanged()
		{
			base.OnLanguageChanged();

			LocaleManager localeManager = Manager.LocaleManager;

			Caption				= localeManager["FILTER"];
			menuButton.Text		= localeManager["MENU"];

			useFilterBox.Text	= localeManager["USE_FILTER"];

			exerciseStaticLabel.Text	= localeManager["EXERCISES"] + ':';
			newButton.Text		= localeManager["NEW_EXERCISES"];
			allButton.Text		= localeManager["ALL_EXERCISES"];
			errButton.Text		= localeManager["ERRONEOUS_EXERCISES"];

			diffStaticLabel.Text	= localeManager["DIFFICULTY"] + ':';
			diffFromLabel.Text	= localeManager["FROM2"];
			diffToLabel.Text	= localeManager["TO"];

			okButton.Text		= localeManager["APPLY"];
		}

		/// <summary>
		/// Controls use fixed pixel positions. The three radio buttons go into exercisePanel rather
		/// than the form, so they form one group in which checking one clears the others.
		/// </summary>
		private void InitControls()
		{
			useFilterBox = new CheckBox();
			useFilterBox.Location = new Point(2, 5);
			useFilterBox.Size = new Size(230, 20);
			useFilterBox.Text = "Use exercise filter";
			useFilterBox.Font = new Font("System", 10, FontStyle.Bold);
			// Keeps the enabled state of the choices in step with the checkbox.
			useFilterBox.CheckStateChanged += new EventHandler(useFilterBox_CheckStateChanged);
			AddControl(useFilterBox);

			exerciseStaticLabel = new Label();
			exerciseStaticLabel.Location = new Point(2, 35);
			exerciseStaticLabel.Size = new Size(200, 17);
			exerciseStaticLabel.Font = new Font("System", 10, FontStyle.Bold);
			exerciseStaticLabel.ForeColor = Color.MediumBlue;
			exerciseStaticLabel.Text = "Exercises:";
			AddControl(exerciseStaticLabel);

			exercisePanel = new Panel();
			exercisePanel.Location = new Point(0, 52);
			exercisePanel.Size = new Size(240, 58);
			exercisePanel.BackColor = Color.Khaki;
			AddControl(exercisePanel);

			newButton = new RadioButton();
			newButton.Location = new Point(2, 2);
			newButton.Size = new Size(200, 17);
			newButton.Font = new Font("System", 10, FontStyle.Bold);
			newButton.ForeColor = Color.MediumBlue;
			newButton.Text = "New exercises (not solved)";
			exercisePanel.Controls.Add(newButton);

			allButton = new RadioButton();
			allButton.Location = new Point(2, 20);
			allButton.Size = new Size(200, 17);
			allButton.Font = new Font("System", 10, FontStyle.Bold);
			allButton.ForeColor = Color.MediumBlue;
			allButton.Text = "All exercises";
			exercisePanel.Controls.Add(allButton);

			errButton = new RadioButton();
			errButton.Location = new Point(2, 38);
			errButton.Size = new Size(200, 17);
			errButton.Font = new Font("System", 10, FontStyle.Bold);
			errButton.ForeColor = Color.MediumBlue;
			errButton.Text = "Erroneous exercises";
			exercisePanel.Controls.Add(errButton);

			diffStaticLabel = new Label();
			diffStaticLabel.Location = new Point(2, 114);
			diffStaticLabel.Size = new Size(200, 17);
			diffStaticLabel.Font = new Font("System", 10, FontStyle.Bold);
			diffStaticLabel.ForeColor = Color.MediumBlue;
			diffStaticLabel.Text = "Difficulty:";
			AddControl(diffStaticLabel);

			diffFromLabel = new Label();
			diffFromLabel.Location = new Point(2, 134);
			diffFromLabel.Size = new Size(47, 17);
			diffFromLabel.Font = new Font("System", 10, FontStyle.Bold);
			diffFromLabel.ForeColor = Color.Black;
			diffFromLabel.TextAlign = ContentAlignment.TopRight;
			diffFromLabel.Text = "from";
			AddControl(diffFromLabel);

			diffFromCombo = new ComboBox();
			diffFromCombo.Location = new Point(52, 133);
			diffFromCombo.Size = new Size(40, 17);
			diffFromCombo.SelectedIndexChanged += new EventHandler(diffFromCombo_SelectedIndexChanged);
			AddControl(diffFromCombo);

			diffToLabel = new Label();
			diffToLabel.Location = new Point(94, 134);
			diffToLabel.Size = new Size(41, 17);
			diffToLabel.Font = new Font("System", 10, FontStyle.Bold);
			diffToLabel.ForeColor = Color.Black;
			diffToLabel.TextAlign = ContentAlignment.TopRight;
			diffToLabel.Text = "to";
			AddControl(diffToLabel);

			diffToCombo = new ComboBox();
			diffToCombo.Location = new Point(136, 133);
			diffToCombo.Size = new Size(40, 17);
			diffToCombo.SelectedIndexChanged += new EventHandler(diffToCombo_SelectedIndexChanged);
			AddControl(diffToCombo);
		}

		private void InitButtons()
		{
			// Back and OK images are loaded from the host type's resources; list index 0 is used
			// for Back and index 1 for OK.
			ResourceManager		rm	= new ResourceManager( Manager.Host.GetType() );
			ImageList		imageList	= new ImageList();
			imageList.Images.Add( (System.Drawing.Image)rm.GetObject("resource10") );
			imageList.Images.Add( (System.Drawing.Image)rm.GetObject("resource17") );
			imageList.ImageSize	= new System.Drawing.Size( 29, 16 );

			menuButton = new Button();
			// All three buttons share one row 49 pixels above the host's bottom edge.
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
		/// Discards every change made since the form was shown by restoring the snapshot, then
		/// closes with Cancel.
		/// </summary>
		private void backButton_Click(object sender, EventArgs e)
		{
			RestoreSettings();
			DialogResult = DialogResult.Cancel;
			Close();
		}

		/// <summary>
		/// Leaves the current choices in place; the caller reads them through FilterInfo.
		/// </summary>
		private void okButton_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.OK;
			Close();
		}
	
		/// <summary>
		/// Pulls From back down to To when it is raised past it. For example, with To at 50,
		/// choosing From 70 resets From to 50. Setting SelectedItem raises this event again, but
		/// the values are then equal, so it stops. The null check skips the test while either list
		/// has no selection yet.
		/// </summary>
		private void diffFromCombo_SelectedIndexChanged(object sender, EventArgs e)
		{
			if(diffFromCombo.SelectedItem == null || diffToCombo.SelectedItem == null) return;
			short selMinDiff = (short) diffFromCombo.SelectedItem;
			short selMaxDiff = (short) diffToCombo.SelectedItem;
			if(selMinDiff > selMaxDiff) diffFromCombo.SelectedItem = selMaxDiff;
		}

		/// <summary>
		/// Mirror of the From handler: lowering To below From pushes To back up to From.
		/// </summary>
		private void diffToCombo_SelectedIndexChanged(object sender, EventArgs e)
		{
			if(diffFromCombo.SelectedItem == null || diffToCombo.SelectedItem == null) return;
			short selMinDiff = (short) diffFromCombo.SelectedItem;
			short selMaxDiff = (short) diffToCombo.SelectedItem;
			if(selMinDiff > selMaxDiff) diffToCombo.SelectedItem = selMinDiff;
		}

		private void useFilterBox_CheckStateChanged(object sender, EventArgs e)
		{
			EnableControls();
		}

		/// <summary>
		/// All five choice controls follow the checkbox, while the bottom buttons stay enabled.
		/// </summary>
		private void EnableControls()
		{
			newButton.Enabled = useFilterBox.Checked;
			allButton.Enabled = useFilterBox.Checked;
			errButton.Enabled = useFilterBox.Checked;
			diffFromCombo.Enabled = useFilterBox.Checked;
			diffToCombo.Enabled = useFilterBox.Checked;
		}

		/// <summary>
		/// Called from OnShow. The casts assume both lists have a selection.
		/// </summary>
		private void SaveSettings()
		{	
			saveUseFilters		= useFilterBox.Checked;
			if(newButton.Checked)		saveExercisesType = ExercisesType.New;
			else if(allButton.Checked)	saveExercisesType = ExercisesType.All;
			else						saveExercisesType = ExercisesType.Erroneous;
			saveMinDiff			= (short) diffFromCombo.SelectedItem;
			saveMaxDiff			= (short) diffToCombo.SelectedItem;
		}

		/// <summary>
		/// To is first moved to the last item so the saved minimum is not clamped against a smaller
		/// current To. For example, with the current range 10–20 and a saved range 50–70, setting
		/// From to 50 first would pull it down to 20. With To at its maximum, From 50 holds, and
		/// then To 70 holds as well.
		/// </summary>
		private void RestoreSettings()
		{
			useFilterBox.Checked = saveUseFilters;
			// Each radio button is set explicitly from the saved type, so exactly one ends up
			// checked.
			newButton.Checked	= (saveExercisesType == ExercisesType.New);
			allButton.Checked	= (saveExercisesType == ExercisesType.All);
			errButton.Checked	= (saveExercisesType == ExercisesType.Erroneous);
			diffToCombo.SelectedIndex = diffToCombo.Items.Count - 1;
			diffFromCombo.SelectedItem = saveMinDiff;
			diffToCombo.SelectedItem = saveMaxDiff;
		}

		/// <summary>
		/// The snapshot is retaken on every show, so Back returns to the state the form was shown
		/// in, not to the constructor defaults.
		/// </summary>
		protected override void OnShow()
		{
			base.OnShow();
			SaveSettings();
		}
	}
}
