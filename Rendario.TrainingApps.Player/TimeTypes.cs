namespace Rendario.TrainingApps.Player
{
	/// <summary>
	/// Defines the way of time measuring used in practice task
	/// </summary>
	public enum TimeTypes
	{
		/// <summary>
		/// full time is measured
		/// </summary>
		SingleTime,

		/// <summary>
		/// time is measured separately for every chapter in practice task of quiz task
		/// </summary>
		AllTime
	}
}
