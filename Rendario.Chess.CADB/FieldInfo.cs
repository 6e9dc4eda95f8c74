using System;

namespace Rendario.Chess.CADB
{
	// Describes a field of a RecordPattern
	public class FieldInfo : ICloneable
	{
		public string sMeaning;
		public Type Type;	// class of the field: Field, ChessField
		public int Flags;	// Masks

		public object Clone()
		{
			// This is a shallow copy, so the clone shares the same Type object.
			return MemberwiseClone();
		}
	}
}
