namespace Rendario.TrainingApps.Common
{
	/// <summary>
	/// Represents size of board and pieces.
	/// </summary>
	public enum BoardSize
	{		
		/// <summary>
		/// Represents small board.
		/// </summary>
		Small,
		/// <summary>
		/// Represents medium board.
		/// </summary>
		Medium,
		/// <summary>
		/// Represents large board.
		/// </summary>
		Large
	}
}
