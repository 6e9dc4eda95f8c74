using System;
using System.IO;

namespace Rendario.Chess.CADB
{
	/// <summary>
	/// Represents long array stored in a disk file
	/// </summary>
	public class DiskArray : StreamArray
	{
		/// <summary>
		/// Creates a disk array
		/// </summary>
		/// <param name="filename">Filename of the file containing array</param>
		public DiskArray(String filename)
		{
			// Checked up front so a missing file fails with a message naming it.
			if (!File.Exists(filename)) throw new Exception("File '"+filename+"'doesn't exist");
			// FileMode.Open never creates the file, and this constructor opens it for both reading
			// and writing.
			SetStream(new FileStream(filename, FileMode.Open));
		}
	}
}
