namespace Rendario.TrainingApps.Common
{
	/// <summary>
	/// Represents the type of selected exercises.
	/// </summary>
	public enum ExercisesType
	{
		/// <summary>
		/// New exercises (not solved).
		/// </summary>
		New, 
		/// <summary>
		/// All exercises.
		/// </summary>
		All,
		/// <summary>
		/// Erroneous exercises.
		/// </summary>
		Erroneous
	}
}
