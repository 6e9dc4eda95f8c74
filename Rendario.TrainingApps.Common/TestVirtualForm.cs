/*
 * Builds the settings screen that picks which exercises of the active course go into a test: the
 * current theme or the whole course, new, all or erroneous exercises, a difficulty range, and how
 * many to take. LoadData must run before the form is used. It stores the theme, resets the choices
 * and calls FillForm. FillForm matches the user's statistics against the course practice data,
 * collects the matching exercise indices in exerciseSubset, and sizes the slider to that count.
 * Each radio-button or combo change runs FillForm again. After OK, the caller reads TestInfo,
 * whose ExerciseSubset randomly cuts the list down to the slider value.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Resources;
using System.Windows.Forms;
using Rendario.Controls;
using Rendario.Utility;
using NineRays.Instrumentation;

namespace Rendario.TrainingApps.Common
{
	public class TestVirtualForm : VirtualForm
	{
		/// <summary>
		/// Builds a new TestInfo on each read. ThemeName is copied from themeLabel, which holds
		/// either the theme name or the localized all-themes text. Erroneous is the fallback
		/// whenever neither the new nor the all button is checked.
		/// </summary>
		public TestInfo TestInfo
		{
			get
			{
				TestInfo testInfo = new TestInfo();
				testInfo.ThemeName = themeLabel.Text;
				if (this.newButton.Checked)
					testInfo.ExercisesType = ExercisesType.New;
				else if (this.allButton.Checked)
					testInfo.ExercisesType = ExercisesType.All;
				else 
					testInfo.ExercisesType = ExercisesType.Erroneous;
				testInfo.ExerciseSubset = this.ExerciseSubset;
				return testInfo;
			}
		}

		/// <summary>
		/// Returns null if FillForm has never filled the list, for example when there is no active
		/// user.
		/// </summary>
		private int[] ExerciseSubset 
		{
			get
			{
				if (exerciseSubset == null)
					return null;
				// The slider value is how many indices to keep; count is fixed before the loop, so
				// count - number random removals are made.
				int number = (int) numberLevel.Value;
				int i, count = exerciseSubset.Count;
				// Example: 25 matches and a slider at 10 give 15 removals, each at a random
				// position in the shrinking list, leaving 10 indices in their original ascending
				// order. If number is at least count, nothing is removed.
				for (i = 0; i < count - number; i++)
				{					
					int index = random.Next(0, exerciseSubset.Count);
					// The removals change the stored list itself, so a second read starts from the
					// already shortened list until FillForm rebuilds it.
					exerciseSubset.RemoveAt(index);
				}
				return (int[]) exerciseSubset.ToArray(typeof (int));
			}
		}

		/// <summary>
		/// A single static generator is shared by every instance of the form.
		/// </summary>
		private static Random random = new Random();
		private Label themeStaticLabel;
		private Label themeLabel;
		private Panel themePanel;
		private RadioButton curThemeButton;
		private RadioButton allThemesButton;
		private Label exerciseStaticLabel;
		private RadioButton newButton;
		private RadioButton allButton;
		private RadioButton errButton;
		private Label diffStaticLabel;
		private Label diffFromLabel;
		private Label diffToLabel;
		private ComboBox diffFromCombo;
		private ComboBox diffToCombo;
		private Label numberStaticLabel;
		private Label numberLabel;
		private Slider numberLevel;
		private Button menuButton;
		private ImageButton backButton;
		private ImageButton okButton;
		private MenuItem miOk, miBack;
		private AccountManager accountManager;
		private ContentManager contentManager;
		/// <summary>
		/// themeName and themeStats are set by LoadData and describe the theme used when the
		/// current-theme button is checked.
		/// </summary>
		private String themeName;
		private ThemeStatistics themeStats;
		/// <summary>
		/// Indices into the active course's exercises that pass the current filters; FillForm
		/// rebuilds it on every filter change.
		/// </summary>
		private ArrayList exerciseSubset;

		public TestVirtualForm(VirtualFormManager manager, ContentManager contentManager, AccountManager accountManager) : base(manager)
		{
			base.Caption = "Test";
			this.contentManager = contentManager;
			this.accountManager = accountManager;
			// InitControls must run first, because FillComboBoxes fills combos that InitControls
			// creates. Setting the combo selections there raises their change handlers, which can
			// already run FillForm.
			InitControls();
			InitButtons();
			FillComboBoxes();
		}

		/// <summary>
		/// Fills both difficulty combos with one shared scale that covers every course, not just
		/// the active one.
		/// </summary>
		private void FillComboBoxes()
		{
			short minAllDifficulty = Int16.MaxValue;
			short maxAllDifficulty = Int16.MinValue;
			for (int i = 0; i < contentManager.CourseCount; i++)
			{
				short minDifficulty = contentManager.GetCourse(i).MinDifficulty;
				short maxDifficulty = contentManager.GetCourse(i).MaxDifficulty;
				if (minDifficulty < minAllDifficulty)
					minAllDifficulty = minDifficulty;
				if (maxDifficulty > maxAllDifficulty)
					maxAllDifficulty = maxDifficulty;
			}
			
			diffFromCombo.Items.Clear();
			diffToCombo.Items.Clear();
			// Steps of 10 start at the lowest minimum. Example: a lowest minimum of 5 and a
			// highest maximum of 37 give 5, 15, 25, 35, so the top value itself is not listed
			// unless it falls on a step.
			for (short diff = minAllDifficulty; diff <= maxAllDifficulty; diff += 10)
			{
				diffFromCombo.Items.Add(diff);
				diffToCombo.Items.Add(diff);
			}
			// Choosing the first and last entries selects the widest difficulty range.
			diffFromCombo.SelectedIndex = 0;
			diffToCombo.SelectedIndex = diffToCombo.Items.Count - 1;
		}

		/// <summary>
		/// The OK and Back menu items reuse the button handlers, so the menu closes the form with
		/// the same DialogResult as the buttons.
		/// </summary>
		protected override MenuItem[] GetCustomMenuItems()
		{
			ArrayList list = new ArrayList();
			this.miOk = new MenuItem();
			this.miOk.Click += new System.EventHandler(this.okButton_Click);
			this.miOk.Text = Manager.LocaleManager["OK"];
			list.Add(this.miOk);
			this.miBack = new MenuItem();
			this.miBack.Click += new System.EventHandler(this.backButton_Click);
			this.miBack.Text = Manager.LocaleManager["BACK"];
			list.Add(this.miBack);
			return (MenuItem[]) list.ToArray(typeof (MenuItem));
		}

		protected override void OnLanguageChanged()
		{
			base.OnLanguageChanged();
			LocaleManager locale = Manager.LocaleManager;
			base.Caption = locale["TEST"];
			this.menuButton.Text = locale["MENU"];
			this.themeStaticLabel.Text = locale["THEME"] + ":";
			// The theme label is relabelled only in all-themes mode; in current-theme mode it
			// shows the theme name, which is not a locale key.
			if (this.allThemesButton.Checked)
				this.themeLabel.Text = locale["ALL_THEMES_IN_COURSE"];
			this.curThemeButton.Text = locale["CURRENT_THEME"];
			this.allThemesButton.Text = locale["ALL_THEMES"];
			this.exerciseStaticLabel.Text = locale["EXERCISES"] + ":";
			this.newButton.Text = locale["NEW_EXERCISES"];
			this.allButton.Text = locale["ALL_EXERCISES"];
			this.errButton.Text = locale["ERRONEOUS_EXERCISES"];
			this.numberStaticLabel.Text = locale["NUMBER_OF_EXERCISES"] + ":";
			this.diffStaticLabel.Text = locale["DIFFICULTY"] + ":";
			this.diffFromLabel.Text = locale["FROM2"];
			this.diffToLabel.Text = locale["TO"];
			this.okButton.Text = locale["START_TEST"];
		}

		public void LoadData(string themeName, ThemeStatistics themeStats)
		{
			this.themeName = themeName;
			this.themeStats = themeStats;
			themeLabel.Text = themeName;
			curThemeButton.Checked = true;
			allButton.Checked = true;
			// The handlers are detached so that resetting both combos does not run FillForm or the
			// range clamping partway through. FillForm then runs once with the full range and the
			// default radio choices.
			diffFromCombo.SelectedIndexChanged -= new System.EventHandler(this.diffFromCombo_SelectedIndexChanged);
			diffToCombo.SelectedIndexChanged -= new System.EventHandler(this.diffToCombo_SelectedIndexChanged);
			diffFromCombo.SelectedIndex = 0;
			diffToCombo.SelectedIndex = diffToCombo.Items.Count - 1;
			diffFromCombo.SelectedIndexChanged += new System.EventHandler(this.diffFromCombo_SelectedIndexChanged);
			diffToCombo.SelectedIndexChanged += new System.EventHandler(this.diffToCombo_SelectedIndexChanged);
			FillForm();
			// Must follow FillForm, which sets the slider Maximum that this reads.
			InitNumberLevelValue();
		}

		/// <summary>
		/// Sets the default test size: 10 exercises, or every match when fewer than 10 are
		/// available.
		/// </summary>
		private void InitNumberLevelValue()
		{
			if (numberLevel.Maximum > 10) 
				numberLevel.Value = 10;
			else
				numberLevel.Value = numberLevel.Maximum;
		}

		/// <summary>
		/// Clamps the current value before the maximum shrinks. With no matches, Maximum becomes 1
		/// and the slider is disabled, so the range is never empty; its end label then reads 0.
		/// </summary>
		private void SetupNumberLevel(int maximum)
		{
			if (numberLevel.Value > maximum) 
				numberLevel.Value = maximum;
			if (maximum == 0)
			{
				maximum++;
				numberLevel.Enabled = false;
			}
			else
				numberLevel.Enabled = true;
			numberLevel.Maximum = maximum;
			string[] labels = new string[2];
			labels[0] = "  0";
			if (numberLevel.Enabled)
				labels[1] = maximum.ToString();
			else
				labels[1] = "0";
			// Longer numbers get more trailing spaces: 150 becomes "150" followed by four spaces,
			// and 5 becomes "5" followed by one space.
			if (maximum > 999)
				labels[1] += "      ";
			else if (maximum > 99)
				labels[1] += "    ";
			else if (maximum > 9)
				labels[1] += "  ";
			else
				labels[1] += " ";
			numberLevel.Labels = labels;
		}

		/// <summary>
		/// Recomputes exerciseSubset from the current filters and resizes the slider. With no
		/// active user it returns early and leaves the list and slider as they were.
		/// </summary>
		private void FillForm()
		{
			UserStatistics userStats = accountManager.ActiveUserStats;
			if (userStats == null)
				return;

			// Statuses are indexed by exercise position within the active course, the same index
			// used for PracticeData entries.
			ExerciseStatus[] statuses = userStats.Statistics[contentManager.ActiveCourseIndex];
			exerciseSubset = new ArrayList();

			int first, last;
			if (curThemeButton.Checked)
			{
				themeLabel.Text = themeName;
				// The range is half-open: FirstExercise 40 with Total 12 covers indices 40 to 51.
				first = themeStats.FirstExercise;
				last = themeStats.FirstExercise + themeStats.Total;
			}
			else
			{
				themeLabel.Text = Manager.LocaleManager["ALL_THEMES_IN_COURSE"];
				first = 0;
				last = contentManager.ActiveCourse.TotalExercises;
			}
			
			// The combos hold boxed short values, so the casts must be to short; both difficulty
			// bounds are inclusive.
			short minDifficulty = (short) diffFromCombo.SelectedItem;
			short maxDifficulty = (short) diffToCombo.SelectedItem;
			PracticeEntry[] entries = contentManager.ActiveCourse.PracticeData;

			if (newButton.Checked)
			{
				for (int i = first; i < last; i++)
				{
					// New means unsolved, shown by a score of -1.
					if (statuses[i].Score == -1 && entries[i].Difficulty >= minDifficulty
						&& entries[i].Difficulty <= maxDifficulty)
						exerciseSubset.Add(i);
				}
			}
			else if (allButton.Checked)
			{
				for (int i = first; i < last; i++)
				{
					if (entries[i].Difficulty >= minDifficulty && entries[i].Difficulty <= maxDifficulty)
						exerciseSubset.Add(i);
				}
			}
			else
			{
				for (int i = first; i < last; i++)
				{
					// Erroneous means solved (score 0 or more) but with at least one wrong move or
					// solution counted as penalty.
					if (statuses[i].Score >= 0 && statuses[i].Penalty > 0 && entries[i].Difficulty >= minDifficulty
						&& entries[i].Difficulty <= maxDifficulty)
						exerciseSubset.Add(i);
				}
			}
			
			SetupNumberLevel(exerciseSubset.Count);
		}

		/// <summary>
		/// Creates every control at fixed pixel positions. SetupNumberLevel later overwrites the
		/// slider's Labels and Maximum, and numberLevel_ValueChanged overwrites the count label
		/// text.
		/// </summary>
		private void InitControls()
		{
			themeStaticLabel = new Label();
			themeStaticLabel.Location = new Point(2, 2);
			themeStaticLabel.Size = new Size(200, 17);
			themeStaticLabel.Font = new Font("System", 10.0F, FontStyle.Bold);
			themeStaticLabel.ForeColor = Color.MediumBlue;
			themeStaticLabel.Text = "Theme:";			
			AddControl(themeStaticLabel);
			themeLabel = new Label();
			themeLabel.Location = new Point(2, 20);
			themeLabel.Size = new Size(Manager.Host.Width - 4, 17);
			themeLabel.Font = new Font("System", 10.0F, FontStyle.Bold);
			themeLabel.ForeColor = Color.Firebrick;
			themeLabel.Text = "1. Annihilation of defence";
			AddControl(themeLabel);
			themePanel = new Panel();
			themePanel.Location = new Point(0, 40);
			themePanel.Size = new Size(Manager.Host.Width, 43);
			themePanel.BackColor = Color.Khaki;
			AddControl(themePanel);
			// The two theme radio buttons sit on themePanel rather than the form, so they form
			// their own group apart from the three exercise-type buttons.
			curThemeButton = new RadioButton();
			curThemeButton.Location = new Point(2, 2);
			curThemeButton.Size = new Size(200, 17);
			curThemeButton.Font = new Font("System", 10.0F, FontStyle.Bold);
			curThemeButton.ForeColor = Color.MediumBlue;
			curThemeButton.Text = "Current theme";
			curThemeButton.Click += new System.EventHandler(themeButton_Click);
			themePanel.Controls.Add(curThemeButton);
			allThemesButton = new RadioButton();
			allThemesButton.Location = new Point(2, 20);
			allThemesButton.Size = new Size(200, 17);
			allThemesButton.Font = new Font("System", 10.0F, FontStyle.Bold);
			allThemesButton.ForeColor = Color.MediumBlue;
			allThemesButton.Text = "All themes";
			allThemesButton.Click += new System.EventHandler(themeButton_Click);
			themePanel.Controls.Add(allThemesButton);
			exerciseStaticLabel = new Label();
			exerciseStaticLabel.Location = new Point(2, 82);
			exerciseStaticLabel.Size = new Size(200, 17);
			exerciseStaticLabel.Font = new Font("System", 10.0F, FontStyle.Bold);
			exerciseStaticLabel.ForeColor = Color.MediumBlue;
			exerciseStaticLabel.Text = "Exercises:";
			AddControl(exerciseStaticLabel);
			newButton = new RadioButton();
			newButton.Location = new Point(2, 101);
			newButton.Size = new Size(220, 17);
			newButton.Font = new Font("System", 10.0F, FontStyle.Bold);
			newButton.ForeColor = Color.MediumBlue;
			newButton.Text = "New exercises (not solved)";
			newButton.Click += new System.EventHandler(exerciseButton_Click);
			AddControl(newButton);
			allButton = new RadioButton();
			allButton.Location = new Point(2, 119);
			allButton.Size = new Size(220, 17);
			allButton.Font = new Font("System", 10.0F, FontStyle.Bold);
			allButton.ForeColor = Color.MediumBlue;
			allButton.Text = "All exercises";
			allButton.Click += new System.EventHandler(exerciseButton_Click);
			AddControl(allButton);
			errButton = new RadioButton();
			errButton.Location = new Point(2, 137);
			errButton.Size = new Size(220, 17);
			errButton.Font = new Font("System", 10.0F, FontStyle.Bold);
			errButton.ForeColor = Color.MediumBlue;
			errButton.Text = "Erroneous exercises";
			errButton.Click += new System.EventHandler(exerciseButton_Click);
			AddControl(errButton);
			diffStaticLabel = new Label();
			diffStaticLabel.Location = new Point(2, 158);
			diffStaticLabel.Size = new Size(200, 17);
			diffStaticLabel.Font = new Font("System", 10.0F, FontStyle.Bold);
			diffStaticLabel.ForeColor = Color.MediumBlue;
			diffStaticLabel.Text = "Difficulty:";
			AddControl(diffStaticLabel);
			diffFromLabel = new Label();
			diffFromLabel.Location = new Point(2, 178);
			diffFromLabel.Size = new Size(47, 17);
			diffFromLabel.Font = new Font("System", 10.0F, FontStyle.Bold);
			diffFromLabel.ForeColor = Color.Black;
			diffFromLabel.TextAlign = ContentAlignment.TopRight;
			diffFromLabel.Text = "from";
			AddControl(diffFromLabel);
			diffFromCombo = new ComboBox();
			diffFromCombo.Location = new Point(52, 178);
			diffFromCombo.Size = new Size(40, 17);
			diffFromCombo.SelectedIndexChanged += new System.EventHandler(this.diffFromCombo_SelectedIndexChanged);
			AddControl(diffFromCombo);
			diffToLabel = new Label();
			diffToLabel.Location = new Point(94, 178);
			diffToLabel.Size = new Size(41, 17);
			diffToLabel.Font = new Font("System", 10.0F, FontStyle.Bold);
			diffToLabel.ForeColor = Color.Black;
			diffToLabel.TextAlign = ContentAlignment.TopRight;
			diffToLabel.Text = "to";
			AddControl(diffToLabel);
			diffToCombo = new ComboBox();
			diffToCombo.Location = new Point(136, 178);
			diffToCombo.Size = new Size(40, 17);
			diffToCombo.SelectedIndexChanged += new System.EventHandler(this.diffToCombo_SelectedIndexChanged);
			AddControl(diffToCombo);
			numberStaticLabel = new Label();
			numberStaticLabel.Location = new Point(2, 198);
			numberStaticLabel.Size = new Size(200, 17);
			numberStaticLabel.Font = new Font("System", 10.0F, FontStyle.Bold);
			numberStaticLabel.ForeColor = Color.MediumBlue;
			numberStaticLabel.Text = "Number of exercises:";
			AddControl(numberStaticLabel);
			numberLabel = new Label();
			numberLabel.Location = new Point(177, 198);
			numberLabel.Size = new Size(57, 17);
			numberLabel.Font = new Font("System", 10.0F, FontStyle.Bold);
			numberLabel.ForeColor = Color.Black;
			numberLabel.Text = "90";
			numberLabel.TextAlign = ContentAlignment.TopRight;
			AddControl(numberLabel);
			numberLevel = new Slider();
			numberLevel.Location = new Point(-10, 214);
			numberLevel.Size = new Size(Manager.Host.Width - 4 + 20 + 9 - 6, 46);
			numberLevel.BackColor = Color.Khaki;
			numberLevel.TicksPosition = SliderElementsPosition.Double;
			numberLevel.BarWidth = 12;
			numberLevel.Step = 1;
			numberLevel.ValuePosition = SliderElementsPosition.Right;
			numberLevel.LabelsPosition = SliderElementsPosition.Double;
			numberLevel.ValueChanged += new System.EventHandler(this.numberLevel_ValueChanged);
			numberLevel.Labels = new string[5] {"  0", "250", "500", "750", "1217      "}			;
			numberLevel.Minimum = 0;
			numberLevel.Maximum = 1217;
			AddControl(numberLevel);
		}

		private void InitButtons()
		{
			// Images come from the host type's resources: the first image goes on the back button,
			// the second on the OK button.
			ResourceManager resources = new ResourceManager(Manager.Host.GetType());
			ImageList buttonImages = new ImageList();
			buttonImages.Images.Add((Image) resources.GetObject("resource10"));
			buttonImages.Images.Add((Image) resources.GetObject("resource17"));
			buttonImages.ImageSize = new Size(29, 16);
			
			menuButton = new Button();
			// All three buttons share one row, 49 pixels above the host's bottom edge.
			menuButton.Location = new Point(2, Manager.Host.Bottom - 47 - 2);
			menuButton.Size = new Size(51, 22);
			menuButton.Text = "Menu";
			// The menu button is wired to the manager's handler, not to this form.
			menuButton.Click += new EventHandler(this.Manager.MenuClickHandler);
			AddControl(menuButton);
			backButton = new ImageButton();
			backButton.Location = new Point(57, Manager.Host.Bottom - 47 - 2);
			backButton.Size = new Size(38, 22);
			backButton.Image = buttonImages.Images[0];
			backButton.Click += new System.EventHandler(this.backButton_Click);
			AddControl(backButton);
			okButton = new ImageButton();
			okButton.Location = new Point(97, Manager.Host.Bottom - 47 - 2);
			okButton.Size = new Size(38, 22);
			okButton.Image = buttonImages.Images[1];
			okButton.Click += new System.EventHandler(this.okButton_Click);
			AddControl(okButton);
		}

		private void backButton_Click(object sender, EventArgs e)
		{
			// Cancel tells the caller not to start a test.
			DialogResult = DialogResult.Cancel;
			Close();
		}

		private void themeButton_Click(object sender, EventArgs e)
		{
			FillForm();
		}

		private void exerciseButton_Click(object sender, EventArgs e)
		{
			FillForm();
		}

		private void numberLevel_ValueChanged(object sender, EventArgs e)
		{			
			int number = (int) numberLevel.Value;
			numberLabel.Text = Convert.ToString(number);
			// Disables starting a test with zero exercises, which is the only value possible when
			// the slider is disabled.
			okButton.Enabled = number > 0;
		}

		private void okButton_Click(object sender, EventArgs e)
		{
			// After OK the caller is expected to read TestInfo, which performs the random
			// trimming.
			DialogResult = DialogResult.OK;
			Close();
		}

		/// <summary>
		/// Keeps From no higher than To. Example: To is 25 and the user picks 35, so From is set
		/// back to 25. That assignment raises this handler again, and with min equal to max it then
		/// runs FillForm.
		/// </summary>
		private void diffFromCombo_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Both selections can be null while the combos are being filled, before each has a
			// selected item.
			if (diffFromCombo.SelectedItem == null || diffToCombo.SelectedItem == null)
				return;
			short min = (short) diffFromCombo.SelectedItem;
			short max = (short) diffToCombo.SelectedItem;
			if (min > max)
				diffFromCombo.SelectedItem = max;
			else
				FillForm();			
		}

		/// <summary>
		/// Mirror of the From handler: if To drops below From, To is set up to From's value, and
		/// the handler reruns and calls FillForm.
		/// </summary>
		private void diffToCombo_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (diffFromCombo.SelectedItem == null || diffToCombo.SelectedItem == null)
				return;
			short min = (short) diffFromCombo.SelectedItem;
			short max = (short) diffToCombo.SelectedItem;
			if (min > max)
				diffToCombo.SelectedItem = min;			
			else
				FillForm();			
		}
	}
}
