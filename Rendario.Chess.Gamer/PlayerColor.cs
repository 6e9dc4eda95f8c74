namespace Rendario.Chess.Gamer
{
	/// <summary>
	/// Structure defines the constants used to denote the players color
	/// </summary>
	public struct PlayerColor
	{
		/// <summary>
		/// Constant that is used to denote the white player
		/// </summary>
		public const byte White=0;
		/// <summary>
		/// Constant that is used to denote the black player
		/// </summary>
		public const byte Black=1;
	}
}
