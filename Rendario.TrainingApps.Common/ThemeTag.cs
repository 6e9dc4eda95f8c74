namespace Rendario.TrainingApps.Common
{
	/// <summary>
	/// Represents the exercises and examples of a theme of the table of contents, its subthemes' included.
	/// A TreeNode of the table of contents carries it as its Tag.
	/// </summary>
	public class ThemeTag
	{
		/// <summary>
		/// Number of the first exercise of the theme.
		/// </summary>
		public int FirstExercise;
		/// <summary>
		/// Total number of exercises in the theme.
		/// </summary>
		public int TotalExercises;
		/// <summary>
		/// Number of the first example of the theme.
		/// </summary>
		public int FirstExample;
		/// <summary>
		/// Total number of examples in the theme.
		/// </summary>
		public int TotalExamples;
	}
}
