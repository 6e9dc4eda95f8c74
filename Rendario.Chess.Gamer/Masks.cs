namespace Rendario.Chess.Gamer
{
	/// <summary>
	/// Structure defines the constants used for masking of different parts of the 
	/// short move word
	/// </summary>
	public struct Masks
	{
		/// <summary>
		/// Mask for the bit that determines if the pawn are promoted after the move in the 16-bit representation
		/// </summary>
		public const int Promote=8;
		/// <summary>
		/// Mask for the bit that determines if the move word contains no movement information
		/// </summary>
		public const int Null=128;
		/// <summary>
		/// Mask for the bits that determine if the opening bracket was found during the dempressing the text move notation
		/// </summary>
		public const int Open=14<<12;
		/// <summary>
		/// Mask for the bits that determine if the closing bracket was found during the dempressing the text move notation
		/// </summary>
		public const int Close=15<<12;
		/// <summary>
		/// Mask for the capture bit in the 8-bit representation of the move word
		/// </summary>
		public const byte Capture=64;
		/// <summary>
		/// Mask for the bits that determine if the mating signs were found during the dempressing the text move notation
		/// </summary>
		public const byte Mate=3<<4;
		/// <summary>
		/// Mask for the bit that determines if the moved was found in the list of valid move during the dempressing the text move notation
		/// </summary>
		public const byte Valid=128;
		/// <summary>
		/// Mask for the bit that determines if the first symbol is a letter in the algebraic or text coordinates of the square
		/// </summary>
		public const byte Letter=8;
		/// <summary>
		/// Maskfor the bit that determines if the first symbol is a digit in the algebraic or text coordinates of the square
		/// </summary>
		public const byte Digit=128;
	}
}
