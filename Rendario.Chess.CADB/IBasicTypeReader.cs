namespace Rendario.Chess.CADB
{
	// What IReadable objects read themselves from (the arrays)
	public interface IBasicTypeReader
	{
		/// <summary>
		/// Each call consumes its bytes, so callers must read in the stored order.
		/// </summary>
		int ReadInt32();
		string ReadString(int len);
		string ReadStringZ(int len);
	}
}
