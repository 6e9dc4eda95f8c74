namespace Rendario.TrainingApps.Common
{
	/// <summary>
	/// Represents the mode of the task.
	/// </summary>
	public enum TaskMode
	{
		/// <summary>
		/// Practice mode contains exercises, each solution is checked, statistics is saved, comments and hints are available.
		/// </summary>
		Practice,
		/// <summary>
		/// Theory mode contains example games to study, each move can be checked, statistics is not saved, comments and hints are available.
		/// </summary>
		Theory,
		/// <summary>
		/// Test mode contains exercises, each solution is checked, statistics is saved, comments and hints are not available.
		/// </summary>
		Test
	}
}
