/*
 * Runs the real MainForm on a temporary folder holding Languages.txt and the sample course, and
 * drives it as a user would. Wait pumps the message loop until a condition holds. Controls are
 * found by walking the visible control tree, menu items are clicked through the form's context
 * menu, and board moves are sent as mouse-up events at cell centres. Saved results are checked by
 * reading Users.dat and Options.dat from the folder with fresh managers. Restart reopens the form
 * on the same folder to test what was restored.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Rendario.Controls;
using Rendario.TrainingApps.Common;
using Xunit;

// Windows Forms under Mono keeps one X connection and GDI+ state for all threads: tests that open windows run one at a time
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Rendario.Tests
{
	// The program as Main starts it, on a copy of its files with the sample course, driven through its menu,
	// the forms' controls and the board
	public class ProgramTests : IDisposable
	{
		/// <summary>
		/// Each test's own folder, removed with everything in it by Dispose.
		/// </summary>
		string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
		MainForm host;

		public ProgramTests()
		{
			string bin = AppDomain.CurrentDomain.BaseDirectory;
			Directory.CreateDirectory(Path.Combine(dir, "Courses"));
			File.Copy(Path.Combine(bin, "Languages.txt"), Path.Combine(dir, "Languages.txt"));
			File.Copy(Path.Combine(bin, "Courses", "sample.vol"), Path.Combine(dir, "Courses", "sample.vol"));
			// Media is not copied: its path in the build output is given to Config, ending with a
			// separator.
			Config.AddValue("MediaPath", Path.Combine(bin, "Media") + Path.DirectorySeparatorChar);
			Restart();
		}

		public void Dispose()
		{
			host.Dispose();
			Directory.Delete(dir, true);
		}

		void Restart()
		{
			// The new form reads the same folder, so options and language saved by the old one are
			// loaded again.
			if (host != null) host.Dispose();
			host = new MainForm(dir);
			host.Show();
			Wait(delegate { return false; }, 100);
		}

		static bool Wait(Func<bool> done, int ms)
		{
			// Polls every 10 ms, pumping events meanwhile. The final call means a condition met at
			// the deadline still counts. With a condition that never holds, it just pumps events
			// for ms milliseconds.
			DateTime end = DateTime.Now.AddMilliseconds(ms);
			while (!done() && DateTime.Now < end)
			{
				Application.DoEvents();
				System.Threading.Thread.Sleep(10);
			}
			return done();
		}

		static bool Wait(Func<bool> done) { return Wait(done, 10000); }

		// the visible controls of the window of a type, at any depth, from the top left
		ArrayList All(Type type, Control parent)
		{
			ArrayList found = new ArrayList();
			foreach (Control c in parent.Controls)
				if (c.Visible)
				{
					if (type.IsInstanceOfType(c)) found.Add(c);
					// Hidden controls are skipped together with all their children.
					found.AddRange(All(type, c));
				}
			return found;
		}

		T Find<T>() where T : Control { ArrayList a = All(typeof(T), host); return a.Count == 0 ? null : (T)a[0]; }
		ComboBox Combo(int i) { return (ComboBox)All(typeof(ComboBox), host)[i]; }
		/// <summary>
		/// Found again on each use, because the form swaps its controls as the mode changes.
		/// </summary>
		TreeView Tree { get { return Find<TreeView>(); } }

		Control Shown(string text)
		{
			// Messages such as "Wrong!" are detected as visible controls with exactly that text.
			foreach (Control c in All(typeof(Control), host)) if (c.Text == text) return c;
			return null;
		}

		string[] MenuTexts()
		{
			ArrayList texts = new ArrayList();
			foreach (MenuItem item in host.ContextMenu.MenuItems) texts.Add(item.Text);
			return (string[])texts.ToArray(typeof(string));
		}

		void Menu(string text)
		{
			foreach (MenuItem item in host.ContextMenu.MenuItems)
				if (item.Text == text)
				{
					item.PerformClick();
					// Pumps events for 50 ms so the click's effects show. An unknown item fails,
					// listing the menu as it stands.
					Wait(delegate { return false; }, 50);
					return;
				}
			Assert.Fail("no menu item " + text + " in " + String.Join("|", MenuTexts()));
		}

		// starts practice, theory or test on a theme of the navigator's tree
		void Open(string mode, int theme, int subtheme)
		{
			// A negative subtheme selects the whole theme node.
			Tree.SelectedNode = subtheme < 0 ? Tree.Nodes[theme] : Tree.Nodes[theme].Nodes[subtheme];
			Menu(mode);
		}

		// waits until the player has played its moves and prompts and waits for the user's
		Board Idle()
		{
			Board board = Find<Board>();
			// The board is locked while the player animates. It may unlock between steps and lock
			// again, so after a 300 ms pause the unlock is checked once more.
			Assert.True(Wait(delegate { return !board.Locked; }));
			Wait(delegate { return false; }, 300);
			Assert.True(Wait(delegate { return !board.Locked; }));
			return board;
		}

		// a move by mouse when the board waits for it
		void Move(string from, string to)
		{
			Board board = Idle();
			// The board has a 2 px border, so for a width of 194 each cell is 24 px. e4 then maps
			// to x = 4*24+12 = 108 and y = (8-4)*24+12 = 108, with rank 8 at the top.
			int cell = (board.Width - 2) / 8;
			foreach (string sq in new string[] { from, to })
				typeof(Control).GetMethod("OnMouseUp", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(board,
					new object[] { new MouseEventArgs(MouseButtons.Left, 1, (sq[0] - 'a') * cell + cell / 2, ('8' - sq[1]) * cell + cell / 2, 0) });
		}

		// solves the first exercise (Captures: exd5 after 1.e4 d5) after wrong moves
		void SolveFirst(params string[] wrong)
		{
			Open("Practice", 0, 0);
			// Wrong moves come in from/to pairs, and each must show "Wrong!" before the next.
			for (int i = 0; i < wrong.Length; i += 2)
			{
				Move(wrong[i], wrong[i + 1]);
				Assert.True(Wait(delegate { return Shown("Wrong!") != null; }));
			}
			Move("e4", "d5");
			Assert.True(Wait(delegate { return Shown("End of exercise") != null; }));
		}

		ExerciseStatus Saved(int exercise)
		{
			// Fresh managers read the saved file. The program's user is the account name, and
			// index 0 is the only course.
			AccountManager accounts = new AccountManager(Path.Combine(dir, "Users.dat"), new ContentManager(Path.Combine(dir, "Courses")));
			accounts.ActiveUser = Environment.UserName;
			return accounts.ActiveUserStats.Statistics[0][exercise];
		}

		[Fact]
		public void NavigatorShowsTheCoursesTheThemesAndTheButtonsTheCourseAllows()
		{
			Assert.Equal(new object[] { "Sample course" }, new ArrayList(Combo(0).Items).ToArray());
			Assert.Equal("Material", Tree.Nodes[0].Text);
			Assert.Equal("Promotion", Tree.Nodes[0].Nodes[1].Text);
			Assert.Equal("Attack on the king", Tree.Nodes[1].Text);
			// Five image buttons are visible, and item 8, English, is checked by default.
			Assert.Equal(5, All(typeof(ImageButton), host).Count);
			Assert.Equal(new string[] { "Practice", "Theory", "Test", "-", "Statistics", "Filter", "-", "Options", "English", "Russian" }, MenuTexts());
			Assert.True(host.ContextMenu.MenuItems[8].Checked);
		}

		[Fact]
		public void PracticeAnswersMovesWithPromptsAndSavesTheResult()
		{
			Open("Practice", 0, 0);
			Assert.Equal("Exercise 1", host.Text);
			Move("g1", "f3");
			Assert.True(Wait(delegate { return Shown("Wrong!") != null; }));
			Board board = Find<Board>();
			// After a wrong move the board shows the prompt's markers once it unlocks.
			Assert.True(Wait(delegate { return !board.Locked && board.Markers != null; }));
			Move("e4", "d5");
			Assert.True(Wait(delegate { return Shown("Right!") != null; }));
			Assert.NotNull(Shown("1.exd5 "));
			Assert.True(Wait(delegate { return Shown("End of exercise") != null; }));
			Assert.NotNull(Shown("5/10"));
			// One wrong move gives 5 of 10 with penalty 1. Exercise 1 was never saved, so its
			// Score is still -1.
			Assert.Equal(new int[] { 5, 10, 1 }, new int[] { Saved(0).Score, Saved(0).Total, Saved(0).Penalty });
			Assert.Equal(-1, Saved(1).Score);
		}

		[Fact]
		public void NextAndPreviousExercise()
		{
			Open("Practice", 0, 0);
			Menu("Next exercise");
			Assert.Equal("Exercise 2", host.Text);
			Move("d5", "c7");
			Assert.True(Wait(delegate { return Shown("Right!") != null; }));
			Assert.True(Wait(delegate { return Shown("1.Nc7+ Kd7 ") != null; }));
			Menu("Previous exercise");
			Assert.Equal("Exercise 1", host.Text);
			// Lets the player finish its moves before Dispose closes the form.
			Idle();
		}

		[Fact]
		public void TheoryShowsTheExampleWithItsNotationMovesAndMarkers()
		{
			Open("Theory", 0, 0);
			Assert.Equal("Example 1", host.Text);
			Board board = Find<Board>();
			Notation notation = Find<Notation>();
			Assert.True(notation.MaxCounter > 9);
			for (int i = 0; i < 5; i++) Menu("Next move");
			Assert.Equal(5, notation.SelectedCounter);	// 3.Bb5 with its two lines
			Assert.Equal(2, board.Markers.Length);
			Assert.IsType<LineMarker>(board.Markers[1]);
			foreach (Rendario.Controls.Element e in notation.Elements)
				if (e is MoveElement && ((MoveElement)e).Counter == 9)	// 5.Nxe5, its cross and line
					notation.Elements.TryToSelect(e.Bounds.X + 1, e.Bounds.Y + 1);
			Assert.Equal(9, notation.SelectedCounter);
			Assert.IsType<CellMarker>(board.Markers[0]);
			Menu("Previous move");
			// Markers follow the selected move: a line at 3.Bb5, a cell marker at 5.Nxe5.
			Assert.Equal(8, notation.SelectedCounter);
		}

		[Fact]
		public void TestBuildsItsSetRunsItAndShowsTheResults()
		{
			// A negative subtheme opens the test dialog for the whole Material theme.
			Open("Test", 0, -1);
			Assert.NotNull(Find<NineRays.Instrumentation.Slider>());
			Assert.NotNull(Shown("4"));	// the theme's exercises
			Combo(1).SelectedIndex = 0;	// difficulty up to 10: the first exercise only
			Assert.NotNull(Shown("1"));
			Menu("OK");
			Assert.Equal("Exercise 1/1", host.Text);
			bool shown = false;
			Timer closer = new Timer();
			closer.Interval = 100;
			// Every 100 ms the timer checks the open windows and closes the results window when it
			// appears, so Move can return and shown tells that it came up.
			closer.Tick += delegate
			{
				foreach (Form f in new ArrayList(Application.OpenForms))
					if (f.Text == "Test results") { shown = true; f.Close(); }
			};
			closer.Start();
			Move("e4", "d5");
			Assert.True(Wait(delegate { return shown; }));
			closer.Stop();
			// Solved without a wrong move, so the test result is the full 10.
			Assert.Equal(10, Saved(0).Score);
			Assert.NotNull(Find<TreeView>());
		}

		[Fact]
		public void StatisticsShowTheCourseThemeAndExercise()
		{
			SolveFirst("g1", "f3");
			Menu("Navigator");
			Menu("Statistics");
			Assert.Equal("Sample course", Combo(0).Text);
			Assert.Equal("Material", Combo(1).Text);
			Assert.Equal(" Exercise 1", Combo(2).Text);
			// One of Material's 4 exercises is solved, at 5 of 10 after one wrong move, which is
			// 50%.
			Assert.NotNull(Shown("1 of 4"));
			Assert.NotNull(Shown("5 of 10"));
			Assert.NotNull(Shown("50%"));
			Menu("Back");
			Assert.NotNull(Find<TreeView>());
		}

		[Fact]
		public void FilterRestrictsPractice()
		{
			Menu("Filter");
			Find<CheckBox>().Checked = true;
			// The minimum difficulty of 20 excludes exercise 1, so practice opens at exercise 2.
			Combo(0).SelectedIndex = 1;	// difficulty from 20
			Menu("OK");
			Open("Practice", 0, 0);
			Assert.Equal("Exercise 2", host.Text);
			Idle();
		}

		[Fact]
		public void NotationFormShowsTheExercisesMoves()
		{
			SolveFirst();
			Menu("Notation");
			Assert.NotNull(Shown("Exercise 1"));
			string moves = "";
			foreach (Rendario.Controls.Element e in Find<Notation>().Elements)
				if (e is MoveElement) moves += ((MoveElement)e).Text;
			Assert.Contains("exd5", moves);
			Menu("Back");
			Assert.NotNull(Find<Board>());
		}

		[Fact]
		public void BoardSizeButtonCyclesTheBoardAndSavesIt()
		{
			Open("Practice", 0, 0);
			Menu("Board size");
			// The width is 8 cells plus the 2 px border. The first press gives 24 px cells, saved
			// as Medium in Options.dat.
			Assert.Equal(8 * 24 + 2, Find<Board>().Width);
			Assert.NotNull(Find<Notation>());
			Options saved = new Options(Path.Combine(dir, "Options.dat"));
			saved.Load();
			Assert.Equal(BoardSize.Medium, saved.PlayerOptions.BoardSize);
			Menu("Board size");
			Assert.Equal(8 * 18 + 2, Find<Board>().Width);
			Menu("Board size");
			// Pressing again gives 18 px cells, then 30 px. At the largest size the notation is no
			// longer shown.
			Assert.Equal(8 * 30 + 2, Idle().Width);
			Assert.Null(Find<Notation>());
		}

		[Fact]
		public void OptionsAreAppliedSavedAndRestored()
		{
			Assert.Equal(294, host.ClientSize.Height);
			Menu("Options");
			((CheckBox)Shown("Show window header")).Checked = false;
			((CheckBox)Shown("Show tips")).Checked = true;
			Menu("OK");
			// Hiding the header makes the window borderless, and the client height grows from 294
			// to 320.
			Assert.Equal(320, host.ClientSize.Height);
			Assert.Equal(FormBorderStyle.None, host.FormBorderStyle);
			Restart();
			// After restarting, the window opens at the same size with no header, so its bottom
			// lies at 320.
			Assert.Equal(320, host.Bottom);
			Menu("Options");
			Assert.False(((CheckBox)Shown("Show window header")).Checked);
			Assert.True(((CheckBox)Shown("Show tips")).Checked);
			Assert.DoesNotContain("Options", MenuTexts());
		}

		[Fact]
		public void LanguageSwitchIsSavedAndRestored()
		{
			Menu("Russian");
			Assert.NotNull(Shown("Меню"));
			Assert.Contains("Практика", MenuTexts());
			Restart();
			Assert.NotNull(Shown("Меню"));
			// Item 9, the Russian entry, stays checked after the restart.
			Assert.True(host.ContextMenu.MenuItems[9].Checked);
		}
	}
}
