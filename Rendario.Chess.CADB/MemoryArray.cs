using System;
using System.IO;

namespace Rendario.Chess.CADB
{
	/// <summary>
	/// Represents a long array stored in memory
	/// </summary>
	public class MemoryArray : StreamArray
	{
		/// <summary>
		/// Cretes an array
		/// </summary>
		/// <param name="stream">Memory stream used for array</param>
		public MemoryArray(MemoryStream stream):base(stream)
		{
		}

		/// <summary>
		/// Creates an array
		/// </summary>
		/// <param name="ar">Array to copy</param>
		public MemoryArray(AbstractArray ar)
		{
			MemoryStream ms;
			// A byte-array stream cannot grow; an empty source instead gets an expandable stream.
			if (ar.SizeInBytes>0) ms = new MemoryStream(ar.ReadBytes(ar.SizeInBytes));
			else ms = new MemoryStream();
			SetStream(ms);
			// Record size is one byte whatever the source's record size.
			SetRecSize(1);
		}
	}
}
