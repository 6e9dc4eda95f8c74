/*
 * Plain data holders: a task wraps an exercise subset whose count Length reports, and test and
 * filter variants add theme, type and difficulty bounds.
 */
namespace Rendario.TrainingApps.Common
{
	public class TaskInfo
	{
		public int[] ExerciseSubset;

		public int Length
		{
			get
			{
				return ExerciseSubset.Length;
			}
		}
	}

	public class TestInfo : TaskInfo
	{
		public string ThemeName;
		public ExercisesType ExercisesType;
	}

	public class PracticeInfo : TaskInfo
	{
	}

	public class FilterInfo
	{
		public ExercisesType ExercisesType;
		public short MinDifficulty;
		public short MaxDifficulty;
	}
}
