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
			// With records of one byte, Seek positions are byte offsets in the file.
			SetRecSize(1);
		}

		/// <summary>
		/// Reads count objects of type from the byte at position on
		/// </summary>
		public void ReadTo(int position, Type type, IReadable[] buffer, int count)
		{
			// The objects are read back to back from position. buffer must have at least count
			// slots, and each slot gets a new instance.
			Seek(position);
			for (int i = 0; i < count; i++)
				ReadTo(buffer[i] = (IReadable)Activator.CreateInstance(type));
		}

		/// <summary>
		/// Reads nBytes bytes from the byte at position on
		/// </summary>
		public void ReadBytesTo(int position, byte[] target, int offset, int nBytes)
		{
			Seek(position);
			ReadBytesTo(target, offset, nBytes);
		}
	}
}
