using System;

namespace Rendario.Chess.CADB
{
	/// <summary>
	/// Represents an array of long values stored in disk file
	/// </summary>
	public class LongDiskArray : DiskArray
	{
		/// <summary>
		/// Creates an array
		/// </summary>
		/// <param name="filename">Filename of the file containing array</param>
		public LongDiskArray(String filename):base(filename)
		{
			// Records are four bytes wide, the size of a C# int rather than a long.
			SetRecSize(4);
		}
	}
}
