namespace Rendario.TrainingApps.Common
{
	/// <summary>
	/// Represents statistics of one exercise.
	/// </summary>
	public struct ExerciseStatus
	{
		/// <summary>
		/// Score of solved exercise, -1 if not solved.
		/// </summary>
		public short Score;
		/// <summary>
		/// Total possible score for this exercise.
		/// </summary>
		public short Total;
		/// <summary>
		/// Time, spent to solve exercise.
		/// </summary>
		public short Time;
		/// <summary>
		/// Total amount of wrong moves or solutions, seen by user in this exercise.
		/// </summary>
		public short Penalty;
	}
}
