/*
 * Reads AbstractArray's bytes from a stream: SetStream sizes the array from the stream's length
 * with one-byte records until SetRecSize changes them, and Seek places the stream at the record
 * number times the record size.
 */
using System;
using System.IO;

namespace Rendario.Chess.CADB
{
	/// <summary>
	/// Represents an array kept in a stream
	/// </summary>
	public class StreamArray : AbstractArray
	{
		protected Stream stream;

		public StreamArray()
		{
		}

		public StreamArray(Stream stream)
		{
			SetStream(stream);
		}

		public void SetStream(Stream stream)
		{
			this.stream = stream;
			sizeInBytes = (int)stream.Length;
			SetRecSize(1);
		}

		public override void ReadBytesTo(byte[] target, int offset, int nBytes)
		{
			while (nBytes > 0)
			{
				// Stream.Read may return fewer bytes than asked, so the loop goes on until all are
				// read.
				int n = stream.Read(target, offset, nBytes);
				if (n <= 0) throw new EndOfStreamException("ARRAY_ReadBeyondEnd");
				offset += n;
				nBytes -= n;
			}
		}

		public override void Seek(int pos)
		{
			stream.Position = (long)pos * recordSize;
		}

		public override void Close()
		{
			stream.Close();
		}
	}
}
