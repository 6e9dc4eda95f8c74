namespace Rendario.TrainingApps.Common
{
	/// <summary>
	/// Contains options specific for chessboard rendering
	/// </summary>
	public class PlayerOptions
	{
		/// <summary>
		/// Indicates whether chess board should be inverted
		/// </summary>
		public bool InvertBoard;
		/// <summary>
		/// Indicates whether hightlighting in exercise is enabled
		/// </summary>
		public bool ShowHighlighted;
		/// <summary>
		/// Indicates chessboard's cell size
		/// </summary>
		public BoardSize BoardSize;
		/// <summary>
		/// Indicates whether the window header should be shown
		/// </summary>
		public bool ShowWindowHeader;

		/// <summary>
		/// Gets the default options
		/// </summary>
		public static PlayerOptions Default
		{
			get
			{
				// A new object is built on each call. This lets Options.Load set its fields
				// without changing the defaults seen by other callers.
				PlayerOptions options = new PlayerOptions();
				options.InvertBoard = true;
				options.ShowHighlighted = false;
				options.BoardSize = BoardSize.Large;
				options.ShowWindowHeader = true;

				return options;
			}
		}
	}
}
