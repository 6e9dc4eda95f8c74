using System;

namespace Rendario.Chess.CADB
{
	/// <summary>
	/// Represents an element of Endgame Table Bases
	/// </summary>
	public class Element
	{
		/// <summary>
		/// Creates an element
		/// </summary>
		public Element()
		{
		}

		/// <summary>
		/// Type of the element
		/// </summary>
		public ElementType type;

		/// <summary>
		/// Piece type and color of the element (see cadb_chess_interface.doc)
		/// </summary>
		public byte Piece;

		/// <summary>
		/// Square from which piece is moved (see cadb_chess_interface.doc)
		/// </summary>
		public byte From;

		/// <summary>
		/// Square on which move ends (see cadb_chess_interface.doc)
		/// </summary>
		public byte To;

		/// <summary>
		/// Position in tekstual form
		/// </summary>
		public string text;

		/// <summary>
		/// Text position of the element - for debugging
		/// </summary>
		public sbyte[] position;
		/// <summary>
		/// The empty constructor leaves this at zero, and leaves text and position null, until a
		/// caller sets them.
		/// </summary>
		public int MoveNum;

		/// <summary>
		/// flag is castling possible on this side
		/// </summary>
		public byte CastlingFlags;

		/// <summary>
		/// indicates should en passant be taken into account.
		/// If there is there is piece of EnPassantField.pawn on field
		/// EnPassantField then en passant should be taken into account
		/// (see cadb_chess_interface.doc)
		/// </summary>
		public byte EnPassantField;
	}
}
