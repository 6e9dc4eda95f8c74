using System;
using System.Collections;
using System.Windows.Forms;
using Rendario.Chess.Gamer;

namespace Rendario.TrainingApps.Common
{
	/// <summary>
	/// Manages the current taskmode and handles exercise change events
	/// </summary>
	public class TaskManager
	{
		private ContentManager contentManager;
		private AccountManager accountManager;
		/// <summary>
		/// Exercise numbers for the current mode. They index PracticeData, or TheoryData in Theory
		/// mode. The field stays null until a Start method succeeds, and ActiveExercise returns -1
		/// until then.
		/// </summary>
		private int[] exerciseSubset;
		private int activeExerciseIndex;
		private TaskMode taskMode;
		private FilterInfo filter;
		private TestInfo testInfo;
		/// <summary>
		/// Gets the information about current test.
		/// </summary>
		public TestInfo TestInfo { get { return testInfo; } }
		/// <summary>
		/// Gets or sets the filter that defines the subset of exercises user want to practice.
		/// </summary>
		public FilterInfo Filter { get { return filter; } set { filter = value; } }
		/// <summary>
		/// Gets the index of current exercise.
		/// </summary>
		public int ActiveExercise { get { return exerciseSubset == null ? -1 : exerciseSubset[activeExerciseIndex]; } }
		/// <summary>
		/// Gets the index of current exercise relative to exercise subset 
		/// (which determined by the current filter) to which it belongs in the current taskmode.
		/// </summary>
		public int ActiveExerciseIndex { get { return activeExerciseIndex; } }
		/// <summary>
		/// Gets the tree node corresponding to the current exercise from the table of contents.
		/// </summary>
		public TreeNode ActiveNode 
		{ 
			get 
			{ 
				// Theory mode reads TheoryData; Practice and Test both read PracticeData.
				return taskMode == TaskMode.Theory ? contentManager.ActiveCourse.TheoryData[ActiveExercise].TreeNode : contentManager.ActiveCourse.PracticeData[ActiveExercise].TreeNode; 
			} 
		}
		/// <summary>
		/// Gets the index of the current position (board diagram) in the course database.
		/// </summary>
		public int ActiveExerciseBaseIndex 
		{ 
			get 
			{ 
				return taskMode == TaskMode.Theory ? contentManager.ActiveCourse.TheoryData[ActiveExercise].BaseIndex : contentManager.ActiveCourse.PracticeData[ActiveExercise].BaseIndex; 
			} 
		}
		/// <summary>
		/// Gets the current taskmode.
		/// </summary>
		public TaskMode TaskMode { get { return taskMode; } }
		/// <summary>
		/// Initializes the new instance of the TaskManager class.
		/// </summary>
		/// <param name="contentManager">An object that handle all training content.</param>
		/// <param name="accountManager">An object that handle all user data.</param>
		public TaskManager(ContentManager contentManager, AccountManager accountManager)
		{
			this.contentManager = contentManager;
			this.accountManager = accountManager;
			this.filter = null;
			this.taskMode = TaskMode.Practice;
		}
		/// <summary>
		/// Reads the Nota object representing active exercise from the course data file.
		/// </summary>
		/// <returns>The Nota object corresponding to the current exercise.</returns>
		public Nota ReadActiveExercise()
		{
			return contentManager.ActiveCourse.Base.Read(ActiveExerciseBaseIndex);
		}
		/// <summary>
		/// Increses the ActiveExerciseIndex.
		/// </summary>
		public void NextExercise()
		{
			// Requires a started task. Stops on the last exercise instead of wrapping around.
			if (activeExerciseIndex >= exerciseSubset.Length - 1)
				return;
			activeExerciseIndex++;
		}
		/// <summary>
		/// Decreses the ActiveExerciseIndex.
		/// </summary>
		public void PrevExercise()
		{
			if (activeExerciseIndex <= 0)
				return;
			activeExerciseIndex--;
		}
		/// <summary>
		/// Make a preparations for practice the exercises in course, which TreeNode corresponding to <paramref name="node"/> parameter.
		/// </summary>
		/// <param name="courseIndex">Course index of the Course, where <paramref name="node"/> was found.</param>
		/// <param name="node">Tree node corresponding to the specific topic in Table of content.</param>
		public bool StartPractice(int courseIndex, TreeNode node)
		{
			// The theme only picks the starting point. The subset covers the whole course, so
			// NextExercise can move past the end of the theme.
			int firstExercise = FindFirstExercise(node);
			if (firstExercise < 0) return false;
			int[] exerciseSubset = GetFilteredSubset(courseIndex);
			// BinarySearch needs the subset in ascending order, which GetFilteredSubset
			// guarantees. If the first exercise was filtered out, ~result is the next larger one:
			// subset {2,5,9} and firstExercise 6 give ~2, so the task starts at 9.
			int activeExerciseIndex = Array.BinarySearch(exerciseSubset, firstExercise);
			if (activeExerciseIndex < 0)
			{
				activeExerciseIndex = ~activeExerciseIndex;
				// No filtered exercise at or after the theme. An empty subset also ends here,
				// since ~0 is 0.
				if (activeExerciseIndex == exerciseSubset.Length) return false;
			}
			// State is changed only after every check passes, so a failed start leaves the
			// previous task intact.
			contentManager.ActiveCourseIndex = courseIndex;
			taskMode = TaskMode.Practice;
			this.exerciseSubset = exerciseSubset;
			this.activeExerciseIndex = activeExerciseIndex;
			return true;
		}
		/// <summary>
		/// Make a preparations for study theory of the course, which tree node corresponding to <paramref name="node"/> parameter.
		/// </summary>
		/// <param name="courseIndex">Course index of the Course, where <paramref name="node"/> was found.</param>
		/// <param name="node">Tree node corresponding to the specific topic in Table of content.</param>
		public bool StartTheory(int courseIndex, TreeNode node)
		{
			int firstExample = FindFirstExample(node);
			if (firstExample < 0) return false;
			contentManager.ActiveCourseIndex = courseIndex;
			taskMode = TaskMode.Theory;
			// The identity array makes subset index equal example number, so firstExample can be
			// used directly as the index.
			this.exerciseSubset = CreateIdentityArray(0, contentManager.ActiveCourse.TotalExamples);
			this.activeExerciseIndex = firstExample;
			return true;
		}
		/// <summary>
		/// Make a preparations for test exercises of the course.
		/// </summary>
		/// <param name="courseIndex">Course index of the Course that required for test.</param>
		/// <param name="info">An object that contains information about test exercises.</param>
		public void StartTest(int courseIndex, TestInfo info)
		{
			contentManager.ActiveCourseIndex = courseIndex;
			taskMode = TaskMode.Test;
			// Test mode always starts at the first element of the subset supplied by info.
			this.exerciseSubset = info.ExerciseSubset;
			this.activeExerciseIndex = 0;
			this.testInfo = info;
		}
		//////////////////////////////////////////////////////////////////////////
		// Private functions
		//////////////////////////////////////////////////////////////////////////
		private TreeNode FindFirstNotNullTag(TreeNode root)
		{
			if (root.Tag != null)
				return root;
			foreach (TreeNode node in root.Nodes)
			{
				TreeNode result = FindFirstNotNullTag(node);
				if (result != null)
					return result;
			}
			return null;
		}
		private int FindFirstExercise(TreeNode node)
		{
			if (node == null)
				return -1;
			TreeNode themeNode = FindFirstNotNullTag(node);
			if (themeNode == null) return -1;
			if (themeNode.Tag == null)
				return -1;
			// Every non-null node tag must be a ThemeTag, or the cast throws InvalidCastException.
			ThemeTag tag = (ThemeTag) themeNode.Tag;
			// A theme with no exercises yields -1 whatever FirstExercise holds.
			if (tag.TotalExercises == 0) return -1;
			return tag.FirstExercise;
		}
		private int FindFirstExample(TreeNode node)
		{
			if (node == null)
				return -1;
			TreeNode themeNode = FindFirstNotNullTag(node);
			if (themeNode == null) return -1;
			if (themeNode.Tag == null)
				return -1;
			ThemeTag tag = (ThemeTag) themeNode.Tag;
			if (tag.TotalExamples == 0) return -1;
			return tag.FirstExample;
		}
		/// <summary>
		/// Example: (3, 4) gives {3, 4, 5, 6}.
		/// </summary>
		private static int[] CreateIdentityArray(int start, int size)
		{
			int[] a = new int[size];
			for (int i = 0; i < size; i++)
				a[i] = start + i;
			return a;
		}
		private int[] GetFilteredSubset(int courseIndex, int firstExercise, int totalExercises)
		{
			Course course = contentManager.GetCourse(courseIndex);
			
			if (filter == null)
				return CreateIdentityArray(firstExercise, totalExercises);
			
			// Scores are indexed by exercise number, like PracticeData. Score -1 means never
			// solved.
			ExerciseStatus[] scores = accountManager.ActiveUserStats.Statistics[courseIndex];
			ArrayList result = new ArrayList();
			for (int i = firstExercise; i < totalExercises; i++)
			{
				int difficulty = course.PracticeData[i].Difficulty;
				// Both difficulty bounds are inclusive.
				if (difficulty < filter.MinDifficulty || difficulty > filter.MaxDifficulty)
					continue;
				switch (filter.ExercisesType)
				{
					case ExercisesType.All:
						result.Add(i);
						break;
					case ExercisesType.New:
						if (scores[i].Score == -1)
							result.Add(i);
						break;
					case ExercisesType.Erroneous:
						// Solved at least once but with a penalty recorded.
						if (scores[i].Score >= 0 && scores[i].Penalty > 0)
							result.Add(i);
						break;
				}
			}
			// Built in ascending order, which the BinarySearch in StartPractice depends on.
			return (int[]) result.ToArray(typeof(int));
		}
		private int[] GetFilteredSubset(int courseIndex)
		{
			// The range starts at 0 and runs to the course total, so every exercise is examined.
			return GetFilteredSubset(courseIndex, 0, contentManager.GetCourse(courseIndex).TotalExercises);
		}
		/// <summary>
		/// Saves the <paramref name="status"/> of active exercise made by user.
		/// </summary>
		public void SaveActiveExerciseStatus(ExerciseStatus status)
		{
			// Saved under the exercise number, not the position within the subset.
			accountManager.SaveExerciseStatus(null, contentManager.ActiveCourseIndex, ActiveExercise, status);
		}
		/// <summary>
		/// Determines objectively whether the current test ended.
		/// </summary>
		/// <returns>True if user made last move in the test; otherwise false.</returns>
		public bool TestEnded()
		{
			// True while the last element of the subset is active, whether or not it has been
			// answered.
			return activeExerciseIndex == exerciseSubset.Length - 1;
		}
	}
}
