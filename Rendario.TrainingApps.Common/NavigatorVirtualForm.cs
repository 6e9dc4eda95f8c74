/*
 * Builds one tree per course from the content manager, shows only the tree picked in the combo
 * box, and lays out a toolbar and a menu whose practice, theory and test entries depend on whether
 * that course has exercises or examples. Practice and theory ask the task manager to start at the
 * selected node, and if it accepts, the form closes with OK. Test opens a test sub-form, and its
 * OK result is handled in OnChildClose, which starts the test and closes this form. The fields
 * activeTree, cancelVisible and the three mode flags are shared state that RebuildToolbar and
 * GetCustomMenuItems read, so they must be set before either runs.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

using Rendario.Utility;
using Rendario.Controls;

namespace Rendario.TrainingApps.Common
{
	/// <summary>
	/// Represents the form wich allows to select course, chapter and exercise from a tree. 
	/// </summary>
	public class NavigatorVirtualForm: VirtualForm
	{
		private ComboBox combo;
		private TreeView[] trees;
		/// <summary>
		/// Index into trees of the visible tree, or -1 when the combo index matches no tree; every
		/// click handler checks for -1 before indexing.
		/// </summary>
		private int activeTree;

		private Button menuButton;
		private ImageButton cancelButton, practiceButton, theoryButton, testButton, statsButton, filterButton;

		private MenuItem miCancel, miSeparator1, miPractice, miTheory,
		                 miTest, miSeparator2, miStats, miFilter;

		/// <summary>
		/// These flags drive both the toolbar positions and the menu entries. The three mode flags
		/// are recomputed on each course change; cancelVisible becomes true after a task starts and
		/// false after a filter is applied.
		/// </summary>
		private bool cancelVisible = false, practiceVisible = false, 
		             theoryVisible = false, testVisible = false;

		private ContentManager contentManager;
		private TaskManager taskManager;
		private StatisticsVirtualForm statsForm;
		private FilterVirtualForm filterForm;
	    private TestVirtualForm testForm;

		/// <summary>
		/// Gets or sets value indicating whether cancel option should be displayed.
		/// </summary>
		public bool CancelVisible 
		{
			get {return cancelVisible;}
			set {cancelVisible = value;}
		}
        
        /// <summary>
        /// Initializes a new instance of the <see cref="Rendario.TrainingApps.Common.NavigatorVirtualForm"/> class.
        /// </summary>
        /// <param name="manager"><see cref="Rendario.Utility.VirtualFormManager"/> object representing host
		/// environment for this form.</param>
		/// <param name="contentManager"><see cref="Rendario.TrainingApps.Common.ContentManager"/> object 
		/// associated with this form.</param>
		/// <param name="taskManager"><see cref="Rendario.TrainingApps.Common.TaskManager"/> object associated
		/// with this form.</param>
		public NavigatorVirtualForm(VirtualFormManager manager, ContentManager contentManager, 
			AccountManager accountManager, TaskManager taskManager) : base(manager)
		{
			this.contentManager = contentManager;
			this.taskManager = taskManager;

			// Order matters: setting combo.SelectedIndex inside InitCombo fires
			// combo_SelectedIndexChanged, which indexes trees and calls RebuildToolbar, which
			// reads cancelButton, so trees and buttons must already exist.
			InitTrees();
			InitButtons();
			InitCombo();


			// On the WM target every tree is 25 pixels shorter.
			if (Precompile.Target == Target.WM)
				foreach (TreeView tree in trees) 
					tree.Height -= 25;
			// alloc resources for subforms
			statsForm = new StatisticsVirtualForm(manager, contentManager, accountManager);
			statsForm.Parent = this;
			filterForm = new FilterVirtualForm(manager, contentManager);
			filterForm.Parent = this;
            // OnChildClose identifies closed sub-forms by comparing them with these references, so
            // each sub-form is created once and reused.
            testForm = new TestVirtualForm(manager, contentManager, accountManager);
            testForm.Parent = this;
		}

		/// <summary>
		/// Closes all navigation panels and restores default configuration.
		/// </summary>
		public void Restart()
		{
			// Selects the first course; its tree is shown through combo_SelectedIndexChanged when
			// the index actually changes.
			combo.SelectedIndex = 0;
            
			for (int i=0; i<trees.Length; i++)
			{
				trees[i].CollapseAll();
				// Requires each course tree to have at least one top-level node, otherwise
				// Nodes[0] throws.
				trees[i].SelectedNode = trees[i].Nodes[0];
			}
		}

		private void InitCombo()
		{
			combo = new ComboBox();
			combo.Location = new Point(2,2);
			combo.Size  = new Size(Manager.Host.Width-4, 20);

			// Combo item i and trees[i] both come from course i in the same order; the change
			// handler relies on this to map the selected index to a tree.
			for (int i=0; i<contentManager.CourseCount; i++)
				combo.Items.Add(contentManager.GetCourse(i).Name);

			combo.SelectedIndexChanged += new EventHandler(combo_SelectedIndexChanged);
			AddControl(combo);
			// Requires at least one course, because setting index 0 on an empty combo box throws.
			combo.SelectedIndex = 0;
		}

		private void InitButtons()
		{
			// Load images for toolbar
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(Manager.Host.GetType());
			ImageList imageList = new ImageList();

			// Images are added in the order cancel, practice, theory, test, stats, filter,
			// matching the indexes 0 to 5 used below.
			imageList.Images.Add((Image)resources.GetObject("resource5"));
			imageList.Images.Add((Image)resources.GetObject("resource6"));
			imageList.Images.Add((Image)resources.GetObject("resource7"));
			imageList.Images.Add((Image)resources.GetObject("resource8"));
			imageList.Images.Add((Image)resources.GetObject("resource11"));
			imageList.Images.Add((Image)resources.GetObject("resource12"));
			imageList.ImageSize = new Size(21, 17);

			menuButton = new Button();
			cancelButton = new ImageButton();
			practiceButton = new ImageButton();
			theoryButton = new ImageButton();
			testButton = new ImageButton();
			statsButton = new ImageButton();
			filterButton = new ImageButton();
			
			// All buttons share one row 49 pixels above the host's bottom edge. The Left values
			// set here are only initial, because RebuildToolbar repositions the image buttons.
			menuButton.Location = new Point(2, Manager.Host.Bottom - 47 - 2);
			menuButton.Size = new Size(51, 22);
			menuButton.Text = "Menu";
			menuButton.Click += new EventHandler(Manager.MenuClickHandler);

			cancelButton.Location = new Point(57, Manager.Host.Bottom - 47 - 2);
			cancelButton.Size = new Size(25, 22);
			cancelButton.Image = imageList.Images[0];
			cancelButton.Click += new EventHandler(cancelButton_Click);
	
			practiceButton.Location = new Point(86, Manager.Host.Bottom - 47 - 2);
			practiceButton.Size = new Size(25, 22);
			practiceButton.Image = imageList.Images[1];
			practiceButton.Click += new EventHandler(practiceButton_Click);

			theoryButton.Location = new Point(113, Manager.Host.Bottom - 47 - 2);
			theoryButton.Size = new Size(25, 22);
			theoryButton.Image = imageList.Images[2];
			theoryButton.Click += new EventHandler(theoryButton_Click);

			testButton.Location = new Point(140, Manager.Host.Bottom - 47 - 2);
			testButton.Size = new Size(25, 22);
			testButton.Image = imageList.Images[3];
			testButton.Click += new EventHandler(testButton_Click);
			
			statsButton.Location = new Point(169, Manager.Host.Bottom - 47 - 2);
			statsButton.Size = new Size(25, 22);
			statsButton.Image = imageList.Images[4];
			statsButton.Click += new EventHandler(statsButton_Click);
			
			filterButton.Location = new Point(196, Manager.Host.Bottom - 47 - 2);
			filterButton.Size = new Size(25, 22);
			filterButton.Image = imageList.Images[5];
			filterButton.Click += new EventHandler(filterButton_Click);

			AddControl(menuButton);
			AddControl(cancelButton);
			AddControl(practiceButton);
			AddControl(theoryButton);
			AddControl(testButton);
			AddControl(statsButton);
			AddControl(filterButton);
		}

		/// <summary>
		/// Builds the menu from the same flags as the toolbar. For example, with cancel hidden and
		/// only practice and test available, it yields Practice, Test, separator, Statistics,
		/// Filter.
		/// </summary>
		protected override MenuItem[] GetCustomMenuItems()
		{
			System.Collections.ArrayList items = new System.Collections.ArrayList();

			// New items are created on every call, so texts reflect the current locale and
			// handlers are never attached twice to the same item.
			InitMenu();

			if (cancelVisible) 
			{
				items.Add(miCancel);
				items.Add(miSeparator1);
			}

			if (practiceVisible || theoryVisible || testVisible)
			{
				if (practiceVisible) items.Add(miPractice);
				if (theoryVisible) items.Add(miTheory);
				if (testVisible) items.Add(miTest);
				items.Add(miSeparator2);
			}
			items.Add(miStats);
			items.Add(miFilter);

			return (MenuItem[])items.ToArray(typeof(MenuItem));
		}

		private void InitMenu()
		{
			miCancel = new MenuItem();
			miSeparator1 = new MenuItem();
			miPractice = new MenuItem();
			miTheory = new MenuItem();
			miTest = new MenuItem();
			miSeparator2 = new MenuItem();
			miStats = new MenuItem();
			miFilter = new MenuItem();
			
			miSeparator1.Text = "-";
			miSeparator2.Text = "-";

			// Menu items reuse the button click handlers, so the menu and the toolbar behave
			// identically.
			miCancel.Click += new EventHandler(cancelButton_Click);
			miPractice.Click += new EventHandler(practiceButton_Click);
			miTheory.Click += new EventHandler(theoryButton_Click);
			miTest.Click += new EventHandler(testButton_Click);
			miStats.Click += new EventHandler(statsButton_Click);
			miFilter.Click += new EventHandler(filterButton_Click);

			LocaleManager locale = Manager.LocaleManager;
			miCancel.Text = locale["CANCEL"];
			miPractice.Text = locale["PRACTICE"];
			miTheory.Text = locale["THEORY"];
			miTest.Text = locale["TEST"];
			miStats.Text = locale["STATISTICS"];
			miFilter.Text = locale["FILTER"];
		}
        
		/// <summary>
		/// Only the Menu button text is refreshed here; the menu item texts are read from the
		/// locale each time InitMenu runs.
		/// </summary>
		protected override void OnLanguageChanged()
		{
			base.OnLanguageChanged ();

			LocaleManager locale = Manager.LocaleManager;
			menuButton.Text = locale["MENU"];
		}

		// Initializes the panel containing the exercises in trees
		private void InitTrees()
		{
			// Load images for trees
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(Manager.Host.GetType());
			ImageList imageList = new ImageList();

			imageList.Images.Add((Image)resources.GetObject("resource"));
			imageList.Images.Add((Image)resources.GetObject("resource1"));
			// Image index 1 is applied to every tree and node below; index 0 is never assigned.
			imageList.ImageSize = new Size(14, 14);

			int num = contentManager.CourseCount;

			trees = new TreeView[num]; // initialize trees' array

			for (int i=0; i<num; i++) // fill trees' array with course roots
			{
				trees[i] = new TreeView();
				trees[i].ShowPlusMinus = false;
				trees[i].ShowRootLines = false;
				trees[i].ImageList = imageList;
				trees[i].ImageIndex = 1;
				// All trees share one location and size; only the active one is visible.
				trees[i].Location = new Point(2,24);
				trees[i].Size  = new Size(Manager.Host.Width-4, Manager.Host.Height-49);
				trees[i].Visible = false;

				// The course root itself is not shown; its children become the top-level nodes of
				// the tree.
				TreeNode root = contentManager.GetCourse(i).Root;
				foreach(TreeNode node in root.Nodes) 
				{
					node.ImageIndex = 1;
					node.SelectedImageIndex = 1;
					trees[i].Nodes.Add(node);
				}
				AddControl(trees[i]);
			}
		}
		
		/// <summary>
		/// Also called from OnShow with a null sender to reapply the current selection.
		/// </summary>
		private void combo_SelectedIndexChanged(object sender, EventArgs e)
		{
			int index = combo.SelectedIndex;
			// Stays -1 if no tree matches, for example when SelectedIndex is -1, and this disables
			// the practice, theory and test handlers.
			activeTree = -1;
			for (int i=0; i<trees.Length; i++)	
				if (i == index) 
				{
					trees[i].Visible = true;
					trees[i].Focus();
					activeTree = i;

					// Test availability uses the same exercise count as practice; theory depends
					// on the example count.
					practiceVisible = contentManager.GetCourse(i).TotalExercises > 0;
					theoryVisible = contentManager.GetCourse(i).TotalExamples > 0;
					testVisible = contentManager.GetCourse(i).TotalExercises > 0;

					RebuildToolbar();
				}
				else trees[i].Visible = false; // hide another trees

		}
		
		/// <summary>
		/// Checks if node is extabled and selects corresbonding task in training mode.
		/// </summary>
		/// <param name="node"><see cref="System.Windows.Forms.TreeNode"/> object which represents
		/// selected node.</param>
		private void TryToSelect(TreeNode node)
		{
			// On false the form stays open. On success the tree selection is synced to the task
			// manager's active node, and cancelVisible lets the next OnShow offer Cancel and
			// restore that node.
			if (taskManager.StartPractice(activeTree, node))
			{
				trees[activeTree].SelectedNode = taskManager.ActiveNode;
				DialogResult = DialogResult.OK;
				cancelVisible = true;
				Close();
			} 
		} 

		/// <summary>
		/// Checks if node is enabled and selects corresbonding task in theory mode.
		/// </summary>
		/// <param name="node"><see cref="System.Windows.Forms.TreeNode"/> object which represents
		/// selected node.</param>
		private void TryToSelectForTheory(TreeNode node)
		{
			if (taskManager.StartTheory(activeTree, node))
			{
				trees[activeTree].SelectedNode = taskManager.ActiveNode;
				DialogResult = DialogResult.OK;
				CancelVisible = true;
				Close();
			}
		}

        /// <summary>
        /// Checks if node is enabled and selects corresbonding task in test mode.
        /// </summary>
        /// <param name="node"><see cref="System.Windows.Forms.TreeNode"/> object which represents
        /// selected node.</param>
        private void TryToSelectForTest(TreeNode node)
        {
			// SelectedNode is null when nothing is selected in the tree.
			if (node == null) return; 

			// Statistics come from the content manager's active course rather than from
			// activeTree; a total of zero means there is nothing to test.
			ThemeStatistics stats = contentManager.ActiveCourse.GetThemeStatistics(node);

			if (stats.Total == 0) return; // no exercises to test

			// The test form's result is processed in OnChildClose after it closes.
			testForm.LoadData(node.Text, stats);
			testForm.Show();
        }

		protected override void OnShow()
		{
			base.OnShow();
			// Reapplies the combo selection so tree visibility and mode flags match the current
			// course; the extra RebuildToolbar also covers the case where no tree matched and the
			// handler skipped it.
			combo_SelectedIndexChanged(null, EventArgs.Empty);
			RebuildToolbar();

			// After a task was started, the tree is collapsed and reselects the task manager's
			// active node.
			if (cancelVisible)
			{
				trees[activeTree].CollapseAll();
				trees[activeTree].SelectedNode = taskManager.ActiveNode;
			}
			
		}

		protected override void OnChildClose (VirtualForm form)
		{
			if (form == testForm) 
			{
				if (form.DialogResult == DialogResult.OK)
				{
					// Passes the test form's TestInfo for the active course, then closes this form
					// with OK, like the practice and theory paths.
					taskManager.StartTest(activeTree, (form as TestVirtualForm).TestInfo);
					DialogResult = DialogResult.OK;
					CancelVisible = true;
					Close();
				}
			}
			else if (form == filterForm) 
			{
				if (form.DialogResult == DialogResult.OK)
				{
					// Applying a filter clears cancelVisible, so the next toolbar and menu offer
					// no Cancel.
					taskManager.Filter = ((FilterVirtualForm) form).FilterInfo;
					CancelVisible = false;
				}
			}
		}

		private void RebuildToolbar()
		{
			// Lays buttons out left to right from x=57. Example with bw=25, cancel, practice and
			// theory shown: cancel 57, practice 86, theory 113; the group end 140 becomes
			// 138+4=142, so stats is at 142 and filter at 169.
			int bw = cancelButton.Width;
			int buttonSpace = 2;
			int groupSpace = 4;
			int left = 57;

			if (cancelVisible) 
			{
				cancelButton.Left = left;
				left += bw + groupSpace;
			}

			if (practiceVisible || theoryVisible || testVisible)
			{
				if (practiceVisible)
				{
					practiceButton.Left = left;
					left += bw + buttonSpace;
				}
				if (theoryVisible) 
				{
					theoryButton.Left = left;
					left += bw + buttonSpace;
				}
				if (testVisible)
				{
					testButton.Left = left;
					left += bw + buttonSpace;
				}

				// Buttons within a group are 2 pixels apart and groups are 4 pixels apart.
				left -= buttonSpace; // to eliminate last unnecessary buttonSpace
				left += groupSpace;
			}

			statsButton.Left = left;
			left += bw + buttonSpace;

			filterButton.Left = left;

			// Stats and filter are never hidden here; they always follow the other groups.
			cancelButton.Visible = cancelVisible;
			practiceButton.Visible = practiceVisible;
			theoryButton.Visible = theoryVisible;
			testButton.Visible = testVisible;        
			ForceMenuChanged();  
		}

		// Event handler for 'Cancel' button
		private void cancelButton_Click(object sender, EventArgs args)
		{
			// Closing with Cancel lets the host tell this apart from a started task, which closes
			// with OK.
			this.DialogResult = DialogResult.Cancel;
			this.Close();
		}

		// Event handler (practiceButton.Click)
		private void practiceButton_Click(object sender, EventArgs args)
		{
			if (activeTree != -1) 
			{
				TreeNode node = trees[activeTree].SelectedNode;
				TryToSelect(node); 
			}
		}

		// Event handler (theoryButton.Click)
		private void theoryButton_Click(object sender, EventArgs args)
		{
			if (activeTree != -1)
			{
				TreeNode node = trees[activeTree].SelectedNode;
				TryToSelectForTheory(node);
			}
		}

        // Event handler (testButton.Click)
        private void testButton_Click(object sender, EventArgs args)
        {
            if (activeTree != -1)
            {
                TreeNode node = trees[activeTree].SelectedNode;
                TryToSelectForTest(node);
            }
        }
        
		// Event handler (statsButton.Click)
		private void statsButton_Click(object sender, EventArgs args)
		{
			// Statistics are reloaded before every show so they reflect progress made since the
			// last time.
			statsForm.ReloadData();
			statsForm.Show();
		}

		// Event handler (filterButton.Click)
		private void filterButton_Click(object sender, EventArgs args)
		{
			filterForm.Show();
		} 
	}
}
