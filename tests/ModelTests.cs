/*
 * Builds the model over its own copy of the sample volume, with the user ann added and made
 * active, and checks the course tree, its exercise and example ranges, and how TaskManager steps
 * through exercises in practice, theory and test modes. Results go through AccountManager into a
 * temporary users file. A second AccountManager opened on the same file shows what was written.
 * The constructor runs once for each test, so every test starts with fresh files and no results.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Rendario.Chess.Gamer;
using Rendario.TrainingApps.Common;
using Xunit;

namespace Rendario.Tests
{
	// The program's model on the sample course: TaskManager over ContentManager and AccountManager
	public class ModelTests
	{
		ContentManager content;
		AccountManager accounts;
		TaskManager tasks;
		Course course;
		/// <summary>
		/// GetTempFileName creates this file empty. Each AccountManager in the tests opens the same
		/// path, so results saved by one can be read back by another.
		/// </summary>
		string users = Path.GetTempFileName();

		public ModelTests()
		{
			// A new folder holding only sample.vol, so the ContentManager sees one course at index
			// 0 and writes nothing into the shared sample folder.
			string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			Directory.CreateDirectory(dir);
			File.Copy(Path.Combine(SampleCourseTests.Folder, "sample.vol"), Path.Combine(dir, "sample.vol"));
			content = new ContentManager(dir);
			course = content.GetCourse(0);
			accounts = new AccountManager(users, content);
			accounts.AddUser("ann");
			accounts.ActiveUser = "ann";
			tasks = new TaskManager(content, accounts);
		}

		/// <summary>
		/// Subtheme j under top-level theme i of the course tree.
		/// </summary>
		TreeNode Theme(int i, int j) { return course.Root.Nodes[i].Nodes[j]; }

		// moves and comments of a game
		static string Text(Nota game)
		{
			// Two separately read games are different objects, so they are compared through this
			// string: the moves plus every comment at counters 0 to MaxCounter inclusive, each
			// with its type.
			string s = game.MSString;
			for (int i = 0; i <= game.MaxCounter; i++)
				for (int j = 0; j < game.AntGetCommentCount(i); j++)
					s += " " + i + ":" + game.AntGetType(i, j) + game.AntGetComment(i, j);
			return s;
		}

		static Nota PgnGame(int index)
		{
			Nota game = new Nota();
			game.OpenPGNFile(Path.Combine(SampleCourseTests.Folder, "sample.pgn"));
			// ReadNextPGN runs index + 1 times, so index 0 gives the first game of sample.pgn.
			for (int i = 0; i <= index; i++)
				game.ReadNextPGN();
			game.ClosePGNFile();
			return game;
		}

		static ExerciseStatus Status(int score, int penalty)
		{
			ExerciseStatus s = new ExerciseStatus();
			s.Score = (short)score;
			// Total and Time are fixed so that two statuses built with the same score and penalty
			// compare equal.
			s.Total = 10;
			s.Time = 30;
			s.Penalty = (short)penalty;
			return s;
		}

		[Fact]
		public void CourseHasItsContentsExercisesAndExamples()
		{
			Assert.Equal("Sample course", course.Name);
			Assert.Equal(new string[] { "Material", "Attack on the king" }, new string[] { course.Root.Nodes[0].Text, course.Root.Nodes[1].Text });
			Assert.Equal("Mates", Theme(1, 1).Text);
			Assert.Equal(8, course.TotalExercises);
			Assert.Equal(3, course.TotalExamples);
			Assert.Equal(10, course.MinDifficulty);
			Assert.Equal(60, course.MaxDifficulty);
			ThemeTag material = (ThemeTag)course.Root.Nodes[0].Tag;
			// Material holds exercises 0 to 3 and examples 0 and 1, so exercise 3
			// (PracticeData[3]) falls in its second subtheme.
			Assert.Equal(new int[] { 0, 4, 0, 2 }, new int[] { material.FirstExercise, material.TotalExercises, material.FirstExample, material.TotalExamples });
			Assert.Same(Theme(0, 1), course.PracticeData[3].TreeNode);
			Assert.Same(Theme(1, 1), course.TheoryData[2].TreeNode);
			ThemeStatistics attack = course.GetThemeStatistics(1), mates = course.GetThemeStatistics(Theme(1, 1));
			// Attack covers exercises 4 to 7, ending at TotalExercises 8, and Mates is its last
			// three (5 to 7). The only example in Attack is example 2.
			Assert.Equal(new int[] { 4, 4, 5, 3 }, new int[] { attack.FirstExercise, attack.Total, mates.FirstExercise, mates.Total });
		}

		[Fact]
		public void PracticeFromThemeReadsTheStoredGameSavesTheResultAndSteps()
		{
			// Practice on the second Material subtheme opens at its first exercise, 2, so that
			// subtheme holds exercises 2 and 3.
			Assert.True(tasks.StartPractice(0, Theme(0, 1)));
			Assert.Equal(TaskMode.Practice, tasks.TaskMode);
			Assert.Equal(2, tasks.ActiveExercise);
			Assert.Same(Theme(0, 1), tasks.ActiveNode);
			Assert.Equal(Text(PgnGame(tasks.ActiveExerciseBaseIndex)), Text(tasks.ReadActiveExercise()));
			tasks.SaveActiveExerciseStatus(Status(7, 1));
			tasks.NextExercise();
			tasks.NextExercise();
			// Stepping goes 2, 3, 4 and does not stop at the theme it started in: exercise 4 is
			// the first of Attack, so ActiveNode moves to Theme(1, 0).
			Assert.Equal(4, tasks.ActiveExercise);
			Assert.Same(Theme(1, 0), tasks.ActiveNode);
			tasks.PrevExercise();
			Assert.Equal(3, tasks.ActiveExercise);

			// A fresh manager reading the file shows the status was saved at once. Exercise 3 was
			// visited but never saved, so its Score is still -1.
			AccountManager reloaded = new AccountManager(users, content);
			reloaded.ActiveUser = "ann";
			Assert.Equal(Status(7, 1), reloaded.ActiveUserStats.Statistics[0][2]);
			Assert.Equal(-1, reloaded.ActiveUserStats.Statistics[0][3].Score);
			reloaded.ActiveUser = null;
			Assert.Null(reloaded.ActiveUserData);
		}

		[Fact]
		public void TheoryStartsAtTheThemesFirstExampleWithItsMarkers()
		{
			// Theme(1, 0) has no examples, since example 2 belongs to Mates, so theory cannot
			// start there.
			Assert.False(tasks.StartTheory(0, Theme(1, 0)));
			Assert.True(tasks.StartTheory(0, Theme(1, 1)));
			Assert.Equal(TaskMode.Theory, tasks.TaskMode);
			// In theory mode ActiveExercise holds the example index.
			Assert.Equal(2, tasks.ActiveExercise);
			Assert.Same(Theme(1, 1), tasks.ActiveNode);
			Nota game = tasks.ReadActiveExercise();
			Assert.Equal("#S(8/5DODODO/8/8/8/8/8/8)", game.GetMarkersComment(1));
			Assert.Equal(1, game.Player);
		}

		[Fact]
		public void TestRunsItsSetToTheEnd()
		{
			TestInfo info = new TestInfo();
			info.ExerciseSubset = new int[] { 1, 6 };
			tasks.StartTest(0, info);
			Assert.Equal(TaskMode.Test, tasks.TaskMode);
			// Only the subset's exercises are visited, in order. TestEnded turns true on reaching
			// the last one, before it is left.
			Assert.Equal(1, tasks.ActiveExercise);
			Assert.False(tasks.TestEnded());
			tasks.NextExercise();
			Assert.Equal(6, tasks.ActiveExercise);
			Assert.True(tasks.TestEnded());
		}

		[Fact]
		public void FilterRestrictsPracticeByDifficultyAndResult()
		{
			FilterInfo filter = new FilterInfo();
			filter.ExercisesType = ExercisesType.All;
			filter.MinDifficulty = 30;
			filter.MaxDifficulty = 40;
			tasks.Filter = filter;
			Assert.True(tasks.StartPractice(0, course.Root.Nodes[0]));
			int[] seen = new int[4];
			for (int i = 0; i < 4; i++, tasks.NextExercise())
				seen[i] = tasks.ActiveExercise;
			// Material exercises 1 and 3 are in the difficulty range 30 to 40. The next match, 6,
			// lies outside Material. Once there is no further match, NextExercise keeps 6.
			Assert.Equal(new int[] { 1, 3, 6, 6 }, seen);
			// Passing null here saves for ann: exercise 1 gets a partial score and exercise 6 a
			// full one.
			accounts.SaveExerciseStatus(null, 0, 1, Status(5, 2));
			accounts.SaveExerciseStatus(null, 0, 6, Status(10, 0));
			// The filter object is changed after assignment, and the next StartPractice uses the
			// new type: New skips 1 and picks 3, Erroneous picks 1.
			filter.ExercisesType = ExercisesType.New;
			Assert.True(tasks.StartPractice(0, course.Root.Nodes[0]));
			Assert.Equal(3, tasks.ActiveExercise);
			filter.ExercisesType = ExercisesType.Erroneous;
			Assert.True(tasks.StartPractice(0, course.Root.Nodes[0]));
			Assert.Equal(1, tasks.ActiveExercise);
			// No exercise in Mates passes the Erroneous filter within the range, so practice does
			// not start.
			Assert.False(tasks.StartPractice(0, Theme(1, 1)));
		}

		[Fact]
		public void UsersFileKeepsEveryUserWhenTheCoursesChange()
		{
			accounts.AddUser("bob");
			accounts.SaveExerciseStatus("bob", 0, 7, Status(3, 2));
			accounts.SaveExerciseStatus(null, 0, 0, Status(10, 0));
			string empty = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			Directory.CreateDirectory(empty);
			// With an empty courses folder the manager still keeps both users from the file.
			AccountManager none = new AccountManager(users, new ContentManager(empty));
			Assert.True(none.UserExists("ann") && none.UserExists("bob"));
			AccountManager same = new AccountManager(users, content);
			same.ActiveUser = "bob";
			Assert.Equal(Status(3, 2), same.ActiveUserStats.Statistics[0][7]);
			// Ann's save at exercise 0 did not reach bob, whose exercise 0 is still unsolved.
			Assert.Equal(-1, same.ActiveUserStats.Statistics[0][0].Score);
		}
	}
}
