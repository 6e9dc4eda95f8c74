using System;

namespace Rendario.Chess.CADB
{
	/// <summary>
	/// Represents an array of bytes stored in the disk file.
	/// </summary>
	public class ByteDiskArray : DiskArray
	{
		/// <summary>
		/// Creates an array
		/// </summary>
		/// <param name="filename">Filename of the file containing array</param>
		public ByteDiskArray(String filename):base(filename)
		{
			SetRecSize(1);
		}
	}
}
