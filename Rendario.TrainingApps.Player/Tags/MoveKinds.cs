namespace Rendario.TrainingApps.Player.Tags
{
	/// <summary>
	/// Defines kind of move
	/// </summary>
	public enum MoveKinds
	{
		/// <summary>
		/// move that ends current chapter
		/// </summary>
		Important,

		/// <summary>
		/// move that doesn't consider
		/// </summary>
		Alter
	}
}
