namespace Rendario.TrainingApps.Common
{
	/// <summary>
	/// Represents statistics of the current theme.
	/// </summary>
	public struct ThemeStatistics
	{
		/// <summary>
		/// Total number of exercises in theme.
		/// </summary>
		public int Total;
		/// <summary>
		/// Number of the first exercise in theme.
		/// </summary>
		public int FirstExercise;
	}
}
