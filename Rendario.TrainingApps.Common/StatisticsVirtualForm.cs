/*
 * Shows the active user's results for one course as a cascade of three combos. Picking a course
 * lists only the themes where the user has at least one scored exercise. Picking a theme fills the
 * solved-count and success bars and lists those exercises, and picking an exercise shows its
 * score, success, penalty and time. Each handler refills the next combo and selects its first
 * entry, or calls the next handler directly when nothing is left. ReloadData starts the cascade,
 * and themeIndices and exerciseIndices translate combo positions back into theme node numbers and
 * course-wide exercise numbers.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.Resources;

using Rendario.Utility;
using Rendario.Controls;
using NineRays.Instrumentation;

namespace Rendario.TrainingApps.Common
{
	public class StatisticsVirtualForm : VirtualForm
	{
		private Label themeStaticLabel;
		private ComboBox themeCombo;
		private Label courseStaticLabel;
		private ComboBox courseCombo;
		private Label solvedStaticLabel;
		private Label successStaticLabel;
		private Label solvedLabel;
		private Label successLabel;
		private Level solvedLevel;
		private Level successLevel;
		private Label exerciseStaticLabel;
		private ComboBox exerciseCombo;
		private Label scoreStaticLabel;
		private Label penaltyStaticLabel;
		private Label timeStaticLabel;
		private Label exerciseSuccessStaticLabel;
		private Button menuButton;
		private ImageButton backButton;
		private Label scoreLabel;
		private Label exerciseSuccessLabel;
		private Label penaltyLabel;
		private Label timeLabel;

		private MenuItem miBack;

		private AccountManager accountManager;
		private ContentManager contentManager;

		/// <summary>
		/// Course-wide exercise numbers, one per exerciseCombo entry in the same order; rebuilt by
		/// the theme handler.
		/// </summary>
		private int[] exerciseIndices;
		/// <summary>
		/// Child-node positions under the course root, one per themeCombo entry, needed because
		/// themes with no scored exercise are left out of the combo.
		/// </summary>
		private int[] themeIndices;

		public StatisticsVirtualForm(VirtualFormManager manager, ContentManager contentManager,
			AccountManager accountManager) : base(manager)
		{
			Caption = "Statistics";

			this.contentManager = contentManager;
			this.accountManager = accountManager;

			// Captions set in InitControls are English; OnLanguageChanged replaces them with
			// localized text.
			InitControls();
			InitButtons();
		}

		/// <summary>
		/// Builds a single Back menu item wired to the same handler as the back button, so both
		/// close the form.
		/// </summary>
		protected override System.Windows.Forms.MenuItem[] GetCustomMenuItems()
		{
			ArrayList menus = new ArrayList();
			miBack = new MenuItem();
			miBack.Click += new EventHandler(backButton_Click);
			miBack.Text = Manager.LocaleManager["BACK"];
			menus.Add(miBack);

			return (MenuItem[])menus.ToArray(typeof(MenuItem));
		}

		protected override void OnLanguageChanged()
		{
			base.OnLanguageChanged ();

			LocaleManager lm = Manager.LocaleManager;
			menuButton.Text = lm["MENU"];
			Caption = lm["STATISTICS"];
			courseStaticLabel.Text = lm["COURSE"] + ':';
			themeStaticLabel.Text = lm["THEME"] + ':';
			solvedStaticLabel.Text = lm["EXERCISES_SOLVED"] + ':';
			successStaticLabel.Text = lm["SUCCESS"] + ':';
			exerciseStaticLabel.Text = lm["EXERCISE"] + ':';
			scoreStaticLabel.Text = lm["SCORE"] + ':';
			exerciseSuccessStaticLabel.Text = lm["SUCCESS"] + ':';
			penaltyStaticLabel.Text = lm["PENALTY"] + ':';
			timeStaticLabel.Text = lm["TIME"] + ':';

			// Rebuilding the lists through the course handler resets both selections to the first
			// entry, so the user's choices are saved here and put back afterwards.
			int ti = themeCombo.SelectedIndex;
			int ei = exerciseCombo.SelectedIndex;

			// Rerun with a null sender so the theme and exercise lists and labels are rebuilt with
			// the new language's FROM and EXERCISE words.
			courseCombo_SelectedIndexChanged(null, EventArgs.Empty);
			
			themeCombo.SelectedIndex = ti;
			exerciseCombo.SelectedIndex = ei;
		}

		private void InitControls()
		{
			courseStaticLabel = new Label();
			courseStaticLabel.Location = new Point(2, 2);
			courseStaticLabel.Size = new Size(200, 17);
			courseStaticLabel.Font = new Font("System", 10, FontStyle.Bold);
			courseStaticLabel.ForeColor = Color.MediumBlue;
			courseStaticLabel.Text = "Course:";
			AddControl(courseStaticLabel);

			courseCombo = new ComboBox();
			courseCombo.Location = new Point(2, 20);
			courseCombo.Size = new Size(Manager.Host.Width - 4, 20);
			courseCombo.SelectedIndexChanged += new EventHandler(courseCombo_SelectedIndexChanged);
			AddControl(courseCombo);

			themeStaticLabel = new Label();
			themeStaticLabel.Location = new Point(2, 47);
			themeStaticLabel.Size = new Size(200, 17);
			themeStaticLabel.Font = new Font("System", 10, FontStyle.Bold);
			themeStaticLabel.ForeColor = Color.MediumBlue;
			themeStaticLabel.Text = "Theme:";
			AddControl(themeStaticLabel);

			themeCombo = new ComboBox();
			themeCombo.Location = new Point(2, 65);
			themeCombo.Size = new Size(Manager.Host.Width - 4, 20);
			themeCombo.SelectedIndexChanged += new EventHandler(themeCombo_SelectedIndexChanged);
			AddControl(themeCombo);

			solvedStaticLabel = new Label();
			solvedStaticLabel.Location = new Point(2, 90);
			solvedStaticLabel.Size = new Size(150, 17);
			solvedStaticLabel.Font = new Font("System", 10, FontStyle.Bold);
			solvedStaticLabel.ForeColor = Color.MediumBlue;
			solvedStaticLabel.Text = "Exercises solved:";
			AddControl(solvedStaticLabel);

			successStaticLabel = new Label();
			successStaticLabel.Location = new Point(2, 130);
			successStaticLabel.Size = new Size(80, 17);
			successStaticLabel.Font = new Font("System", 10, FontStyle.Bold);
			successStaticLabel.ForeColor = Color.MediumBlue;
			successStaticLabel.Text = "Success:";
			AddControl(successStaticLabel);

			// Twenty color bands, each covering the next 5 units of a 0 to 100 scale: band i ends
			// at (i+1)*5, so band 0 ends at 5 and band 19 at 100. Inactive bands step from grey 40
			// to grey 154 and active bands from green 125 to green 239, 6 per band. Both levels
			// share these arrays.
			ColorSection[] colorsInactive = new ColorSection[20];
			ColorSection[] colorsActive = new ColorSection[20];
			for (int i = 0; i < 20; i++)
			{
				colorsInactive[i] = new ColorSection(Color.FromArgb(40 + i * 6, 40 + i * 6, 40 + i * 6), (decimal)((i + 1) * 5));
				colorsActive[i] = new ColorSection(Color.FromArgb(0, 125 + i * 6, 0), (decimal)((i + 1) * 5));
			}

			solvedLevel = new Level();
			solvedLevel.Location = new Point(-13, 105);
			solvedLevel.Size = new Size(Manager.Host.Width - 4 + 20 + 9, 20);
			solvedLevel.BackColor = Color.Khaki;
			solvedLevel.TicksPosition = SliderElementsPosition.None;
			solvedLevel.BarWidth = 12;
			solvedLevel.ValuePosition = SliderElementsPosition.None;
			solvedLevel.LabelsPosition = SliderElementsPosition.None;
			// Display-only bar; the theme handler sets its Value to the solved percentage.
			solvedLevel.IsIndicatorOnly = true;
			solvedLevel.Divisions = 15;
			// Twenty divisions, one per color band.
			solvedLevel.Divisions = 20;
			solvedLevel.InactiveColorSection = colorsInactive;
			solvedLevel.ActiveColorSection = colorsActive;
			AddControl(solvedLevel);

			solvedLabel = new Label();
			solvedLabel.Location = new Point(160, 90);
			solvedLabel.Size = new Size(78, 17);
			solvedLabel.Font = new Font("System", 10, FontStyle.Bold);
			solvedLabel.ForeColor = Color.Black;
			// This startup text is overwritten whenever a theme is chosen or cleared.
			solvedLabel.Text = "90 from 150";
			solvedLabel.TextAlign = ContentAlignment.TopRight;
			AddControl(solvedLabel);

			successLevel = new Level();
			successLevel.Location = new Point(-13, 145);
			successLevel.Size = new Size(Manager.Host.Width - 4 + 20 + 9, 20);
			successLevel.BackColor = Color.Khaki;
			successLevel.TicksPosition = SliderElementsPosition.None;
			successLevel.BarWidth = 12;
			successLevel.ValuePosition = SliderElementsPosition.None;
			successLevel.LabelsPosition = SliderElementsPosition.None;
			successLevel.IsIndicatorOnly = true;
			successLevel.Divisions = 20;
			successLevel.InactiveColorSection = colorsInactive;
			successLevel.ActiveColorSection = colorsActive;
			AddControl(successLevel);

			successLabel = new Label();
			successLabel.Location = new Point(100, 130);
			successLabel.Size = new Size(Manager.Host.Width - 2 - 100, 20);
			successLabel.Font = new Font("System", 10, FontStyle.Bold);
			successLabel.ForeColor = Color.Black;
			successLabel.Text = "100%";
			successLabel.TextAlign = ContentAlignment.TopRight;
			AddControl(successLabel);

			exerciseStaticLabel = new Label();
			exerciseStaticLabel.Location = new Point(2, 175);
			exerciseStaticLabel.Size = new Size(102, 17);
			exerciseStaticLabel.Font = new Font("System", 10, FontStyle.Bold);
			exerciseStaticLabel.ForeColor = Color.Firebrick;
			exerciseStaticLabel.Text = "Exercise:";
			AddControl(exerciseStaticLabel);

			exerciseCombo = new ComboBox();
			exerciseCombo.Location = new Point(104, 174);
			exerciseCombo.Size = new Size(Manager.Host.Width - 2 - 104, 20);
			exerciseCombo.SelectedIndexChanged += new EventHandler(exerciseCombo_SelectedIndexChanged);
			AddControl(exerciseCombo);

			scoreStaticLabel = new Label();
			scoreStaticLabel.Location = new Point(2, 197);
			scoreStaticLabel.Size = new Size(102, 17);
			scoreStaticLabel.Font = new Font("System", 10, FontStyle.Bold);
			scoreStaticLabel.ForeColor = Color.Firebrick;
			scoreStaticLabel.Text = "Score:";
			AddControl(scoreStaticLabel);

			exerciseSuccessStaticLabel = new Label();
			exerciseSuccessStaticLabel.Location = new Point(2, 214);
			exerciseSuccessStaticLabel.Size = new Size(102, 17);
			exerciseSuccessStaticLabel.Font = new Font("System", 10, FontStyle.Bold);
			exerciseSuccessStaticLabel.ForeColor = Color.Firebrick;
			exerciseSuccessStaticLabel.Text = "Success:";
			AddControl(exerciseSuccessStaticLabel);
			
			penaltyStaticLabel = new Label();
			penaltyStaticLabel.Location = new Point(2, 231);
			penaltyStaticLabel.Size = new Size(102, 17);
			penaltyStaticLabel.Font = new Font("System", 10, FontStyle.Bold);
			penaltyStaticLabel.ForeColor = Color.Firebrick;
			penaltyStaticLabel.Text = "Penalty:";
			AddControl(penaltyStaticLabel);
			
			timeStaticLabel = new Label();
			timeStaticLabel.Location = new Point(2, 248);
			timeStaticLabel.Size = new Size(102, 17);
			timeStaticLabel.Font = new Font("System", 10, FontStyle.Bold);
			timeStaticLabel.ForeColor = Color.Firebrick;
			timeStaticLabel.Text = "Time:";
			AddControl(timeStaticLabel);
			
			// The value labels for the selected exercise start empty and are filled by the
			// exercise handler.
			scoreLabel = new Label();
			scoreLabel.Location = new Point(104, 197);
			scoreLabel.Size = new Size(100, 17);
			scoreLabel.Font = new Font("System", 10, FontStyle.Bold);
			scoreLabel.ForeColor = Color.Black;
			AddControl(scoreLabel);
			
			exerciseSuccessLabel = new Label();
			exerciseSuccessLabel.Location = new Point(104, 214);
			exerciseSuccessLabel.Size = new Size(102, 17);
			exerciseSuccessLabel.Font = new Font("System", 10, FontStyle.Bold);
			exerciseSuccessLabel.ForeColor = Color.Black;
			AddControl(exerciseSuccessLabel);
			
			penaltyLabel = new Label();
			penaltyLabel.Location = new Point(104, 231);
			penaltyLabel.Size = new Size(100, 17);
			penaltyLabel.Font = new Font("System", 10, FontStyle.Bold);
			penaltyLabel.ForeColor = Color.Black;
			AddControl(penaltyLabel);
			
			timeLabel = new Label();
			timeLabel.Location = new Point(104, 248);
			timeLabel.Size = new Size(100, 17);
			timeLabel.Font = new Font("System", 10, FontStyle.Bold);
			timeLabel.ForeColor = Color.Black;
			AddControl(timeLabel);
		}

		private void InitButtons()
		{
			// The back-arrow image is read from the host form type's resources; the image list
			// sizes it to 29 by 16 pixels.
			ResourceManager rm = new ResourceManager(Manager.Host.GetType());
			ImageList imageList = new ImageList();
			imageList.Images.Add((Image)rm.GetObject("resource10"));
			imageList.ImageSize = new Size(29, 16);

			menuButton = new Button();
			// Both buttons sit 49 pixels above the host's bottom edge, side by side from the left.
			menuButton.Location = new Point(2, Manager.Host.Bottom - 47 - 2);
			menuButton.Size = new Size(51, 22);
			menuButton.Text = "Menu";
			// Opening the menu is left to the manager's shared handler.
			menuButton.Click += new EventHandler(Manager.MenuClickHandler);
			AddControl(menuButton);

			backButton = new ImageButton();
			backButton.Location = new Point(57, Manager.Host.Bottom - 47 - 2);
			backButton.Size = new Size(38, 22);
			backButton.Image = imageList.Images[0];
			backButton.Click += new EventHandler(backButton_Click);
			AddControl(backButton);
		}

		private void backButton_Click(object sender, EventArgs e)
		{
			Close();
		}

		public void ReloadData()
		{
			// some courses can be deleted since last opening of the window
			courseCombo.Items.Clear();
			for (int i = 0; i < contentManager.CourseCount; i++)
			{
				Course c = contentManager.GetCourse(i);
				courseCombo.Items.Add(c.Name);
			}

			// This assignment fires courseCombo_SelectedIndexChanged, which drives the whole
			// refresh. An index outside the rebuilt list makes the ComboBox throw.
			courseCombo.SelectedIndex = contentManager.ActiveCourseIndex;
		}

		private void courseCombo_SelectedIndexChanged(object sender, EventArgs e)
		{
			int courseIndex = courseCombo.SelectedIndex;
			// With no course selected, the theme combo is emptied and the course-level bars and
			// labels are blanked.
			if (courseIndex == -1)
			{
				themeCombo.Items.Clear();

				solvedLabel.Text = null;
				successLabel.Text = null;
				solvedLevel.Value = 0;
				successLevel.Value = 0;
			}
			else
			{
				// fill exercise themes
				themeCombo.Items.Clear();
				
				Course c = contentManager.GetCourse(courseIndex);
				TreeNode root = c.Root;
				UserStatistics us = accountManager.ActiveUserStats;
				ArrayList themeIndices = new ArrayList();
				// A theme is listed only if at least one of its exercises has a score of 0 or
				// more; the exercise handler treats a negative score as not solved. Statistics
				// rows are addressed by course index and then by the theme's FirstExercise plus an
				// offset.
				for(int i = 0; i < root.Nodes.Count; i++)
				{
					ThemeStatistics ts = c.GetThemeStatistics(i);
					bool found = false;
					for(int j = 0; j < ts.Total; j++)
						if(us.Statistics[courseIndex][ts.FirstExercise + j].Score >= 0)
						{
							found = true;
							break;
						}

					if(found)
					{
						themeIndices.Add(i);
						themeCombo.Items.Add(root.Nodes[i].Text);
					}
				}

				// Combo position k maps to theme node themeIndices[k]: with themes 0 and 2 listed,
				// picking the second entry yields node 2.
				this.themeIndices = (int[])themeIndices.ToArray(typeof(int));

				// Clear left the index at -1, so selecting 0 is a change and fires the theme
				// handler.
				if(themeCombo.Items.Count > 0)
					themeCombo.SelectedIndex = 0;
				else
				{
					// With nothing to select, the index stays -1 and no event would fire, so the
					// handler is called directly to blank the stats and the exercise list.
					themeCombo.SelectedIndex = -1;
					themeCombo_SelectedIndexChanged(null, EventArgs.Empty);
				}
			}
		}

		private void themeCombo_SelectedIndexChanged(object sender, EventArgs e)
		{
			LocaleManager lm = Manager.LocaleManager;
			string from = lm["FROM"];
			string exercise = lm["EXERCISE"];

			int courseIndex = courseCombo.SelectedIndex;
			int themeIndex = themeCombo.SelectedIndex;
			// An empty course or theme selection clears everything below it, including the
			// exercise details through a direct call.
			if(courseIndex == -1 || themeIndex == -1)
			{
				solvedLabel.Text = null;
				successLabel.Text = null;
				solvedLevel.Value = 0;
				successLevel.Value = 0;

				exerciseCombo.Items.Clear();
				exerciseCombo.SelectedIndex = -1;
				exerciseCombo_SelectedIndexChanged(null, EventArgs.Empty);
			}
			else
			{
				// Converts the combo position to a theme node number before its statistics are
				// read.
				themeIndex = themeIndices[themeIndex];
				
				// fill list of solved exercises
				Course c = contentManager.GetCourse(courseIndex);
				ThemeStatistics ts = c.GetThemeStatistics(themeIndex);
				UserStatistics us = accountManager.ActiveUserStats;
				int found = 0;
				int scoreSum = 0;
				int totalSum = 0;
				
				ArrayList exerciseIndices = new ArrayList();
				exerciseCombo.Items.Clear();
				// Only exercises with a score of 0 or more are counted, summed and listed. Entries
				// carry the 1-based course-wide number: FirstExercise 10 and j 2 give the EXERCISE
				// word followed by 13.
				for(int j = 0; j < ts.Total; j++)
				{
					ExerciseStatus es = us.Statistics[courseIndex][ts.FirstExercise + j];
					if(es.Score >= 0)
					{
						found++;
						scoreSum += es.Score;
						totalSum += es.Total;

						exerciseIndices.Add(ts.FirstExercise + j);
						exerciseCombo.Items.Add(string.Format(" {1} {0}", ts.FirstExercise + 1 + j, exercise));
					}
				}

				this.exerciseIndices = (int[])exerciseIndices.ToArray(typeof(int));

				// The solved share divides by every exercise in the theme, so 3 listed out of 12
				// gives 25. Success uses summed scores over summed totals of the listed exercises
				// only, so 18 of 24 gives 75. The int cast truncates both.
				int solvedPercent = (int)(100.0 * found / ts.Total);
				int successPercent = (int)(100.0 * scoreSum / totalSum);
				// Success is floored at 0 before it reaches the label and the bar.
				if(successPercent < 0)
					successPercent = 0;

				// Shows the found count, the localized FROM word, then the theme's total.
				solvedLabel.Text = string.Format("{0} {2} {1}", found, ts.Total, from);
				successLabel.Text = string.Format("{0}%", successPercent);
				solvedLevel.Value = solvedPercent;
				successLevel.Value = successPercent;

				if(exerciseCombo.Items.Count > 0)
					exerciseCombo.SelectedIndex = 0;
				else
				{
					exerciseCombo.SelectedIndex = -1;
					exerciseCombo_SelectedIndexChanged(null, EventArgs.Empty);
				}
			}
		}

		private void exerciseCombo_SelectedIndexChanged(object sender, EventArgs e)
		{
			LocaleManager lm = Manager.LocaleManager;
			string from = lm["FROM"];
			string notSolved = lm["NOT_SOLVED"];

			int exerciseIndex = exerciseCombo.SelectedIndex;
			// The range is checked against exerciseIndices as well as the combo, so an empty
			// selection or an unmapped entry only clears the four labels.
			if(exerciseIndex < 0 || exerciseIndex >= exerciseIndices.Length)
			{
				scoreLabel.Text = null;
				exerciseSuccessLabel.Text = null;
				penaltyLabel.Text = null;
				timeLabel.Text = null;
			}
			else
			{
				// Maps the combo position to a course-wide exercise number for the statistics
				// lookup.
				exerciseIndex = exerciseIndices[exerciseIndex];
				// fill stats for selected exercise, if it is not null
				UserStatistics us = accountManager.ActiveUserStats;
				int courseIndex = courseCombo.SelectedIndex;
				ExerciseStatus es = us.Statistics[courseIndex][exerciseIndex];
				if(es.Score >= 0)
				{
					// Per-exercise success is score over total, truncated: 7 of 9 gives 77.
					int successPercent = (int)(100.0 * es.Score / es.Total);

					scoreLabel.Text = string.Format("{0} {2} {1}", es.Score, es.Total, from);
					exerciseSuccessLabel.Text = string.Format("{0}%", successPercent);
					penaltyLabel.Text = es.Penalty.ToString();
					// Time is cast to whole seconds and formatted by Utils.SecondsToString.
					timeLabel.Text = Utils.SecondsToString((int)es.Time);
				}
				else
				{
					// A negative score marks the exercise as not solved, so every field shows the
					// localized NOT_SOLVED text.
					scoreLabel.Text = notSolved;
					exerciseSuccessLabel.Text = notSolved;
					penaltyLabel.Text = notSolved;
					timeLabel.Text = notSolved;
				}
			}
		}
	}
}
