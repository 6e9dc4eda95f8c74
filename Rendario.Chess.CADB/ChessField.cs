namespace Rendario.Chess.CADB
{
	// A field holding a game: its elements one after another, each a type byte (ElementType) and
	// Move: Piece, From, To; OpVar, ClVar: nothing; Text: length (2 bytes) and the text;
	// Position: 128 squares (sbyte, black pieces negative), CastlingFlags, EnPassantField, MoveNum (2 bytes)
	public class ChessField : Field
	{
		// gets the game when the field is read
		public IGameReader GameReader;

		public override void ReadFrom(IBasicTypeReader ar)
		{
			base.ReadFrom(ar);
			// An undefined field, or one without a reader, reports nothing, and GameReset is not
			// called either.
			if (data == null || GameReader == null)
				return;
			GameReader.GameReset();
			int p = 0;
			while (p < data.Length)
			{
				Element e = new Element();
				// Types other than Move, Text and Position carry no bytes after the type byte.
				e.type = (ElementType)data[p++];
				switch (e.type)
				{
					case ElementType.Move:
						e.Piece = (byte)data[p++];
						e.From = (byte)data[p++];
						e.To = (byte)data[p++];
						break;
					case ElementType.Text:
						int len = Word(ref p);
						// The stored length must stay inside data, or Substring throws.
						e.text = data.Substring(p, len);
						p += len;
						break;
					case ElementType.Position:
						e.position = new sbyte[128];
						for (int i = 0; i < 128; i++)
							e.position[i] = (sbyte)data[p++];
						e.CastlingFlags = (byte)data[p++];
						e.EnPassantField = (byte)data[p++];
						e.MoveNum = Word(ref p);
						break;
				}
				// Each element goes to the reader as soon as it is decoded, and GameAddStop
				// follows the last one.
				GameReader.GameAddElement(e);
			}
			GameReader.GameAddStop();
		}

		// 2 bytes, low first
		private int Word(ref int p)
		{
			p += 2;
			// Bytes 0x34 then 0x12 give 0x1234.
			return data[p - 2] | data[p - 1] << 8;
		}
	}
}
