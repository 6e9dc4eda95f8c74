using System;
using System.IO;
using System.Text;

namespace Rendario.Chess.CADB
{
	/// <summary>
	/// Represents an array of records of recordSize bytes
	/// </summary>
	public abstract class AbstractArray : IBasicTypeReader
	{
		// strings are stored a byte a char
		protected static Encoding encoding = Encoding.GetEncoding(28591);

		protected int recordSize;
		protected int sizeInBytes;
		protected int sizeInRecords;
		protected Type recordType;

		public int SizeInBytes { get { return sizeInBytes; } }
		public int SizeInRecords { get { return sizeInRecords; } }
		// Type of the records Read returns, an IReadable
		public Type RecordType { get { return recordType; } set { recordType = value; } }

		public virtual void SetRecSize(int recSize)
		{
			recordSize = recSize;
			// Integer division drops a trailing partial record: 10 bytes with recSize 4 give 2
			// records. A recSize of 0 throws DivideByZeroException.
			sizeInRecords = sizeInBytes / recSize;
		}

		public abstract void ReadBytesTo(byte[] target, int offset, int nBytes);

		// pos is a record number
		public abstract void Seek(int pos);

		// reads the next record as an object of RecordType
		public virtual object Read()
		{
			// Each call builds a new instance, so recordType must implement IReadable and have a
			// public parameterless constructor. The instance reads from a copy of exactly
			// recordSize bytes.
			IReadable obj = (IReadable)Activator.CreateInstance(recordType);
			MemoryArray ar = new MemoryArray(new MemoryStream(ReadBytes(recordSize)));
			obj.ReadFrom(ar);
			return obj;
		}

		public virtual byte ReadByte()
		{
			return ReadBytes(1)[0];
		}

		public virtual int ReadInt32()
		{
			// BitConverter uses the machine's byte order.
			return BitConverter.ToInt32(ReadBytes(4), 0);
		}

		public virtual string ReadString(int len)
		{
			return encoding.GetString(ReadBytes(len));
		}

		public byte[] ReadBytes(int nBytes)
		{
			byte[] res = new byte[nBytes];
			ReadBytesTo(res, 0, nBytes);
			return res;
		}

		// string of len bytes, cut at the first zero
		public string ReadStringZ(int len)
		{
			string s = ReadString(len);
			int end = s.IndexOf('\0');
			return end < 0 ? s : s.Substring(0, end);
		}

		public void ReadTo(IReadable obj)
		{
			obj.ReadFrom(this);
		}

		public virtual void Close()
		{
		}
	}
}
