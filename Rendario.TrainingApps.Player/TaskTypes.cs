namespace Rendario.TrainingApps.Player
{
	/// <summary>
	/// Defines the type of the task used by playMode
	/// </summary>
	public enum TaskTypes
	{
		/// <summary>
		/// training
		/// </summary>
		Theory,

		/// <summary>
		/// drill
		/// </summary>
		Practice
	}
}
