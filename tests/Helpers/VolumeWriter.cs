using System;
using System.Collections;
using System.IO;
using System.Text;
using Rendario.Chess.CADB;

namespace Rendario.Tests
{
	/// <summary>
	/// Writes a Data Pro volume: header, directory and named files, all in directory 0,
	/// and encodes records and chess fields the way Record and ChessField read them.
	/// </summary>
	public class VolumeWriter
	{
		/// <summary>
		/// Code page 28591 is Latin-1, one byte per char, so a string's length is also its byte
		/// count.
		/// </summary>
		static Encoding latin1 = Encoding.GetEncoding(28591);

		// the longest piece of a file one FAT entry holds
		public int Fragment = 0x10000;
		public string UserSignature = "";
		ArrayList names = new ArrayList(), contents = new ArrayList();

		public void Add(string name, byte[] data)
		{
			names.Add(name);
			contents.Add(data);
		}

		public void Write(string path)
		{
			MemoryStream dir = new MemoryStream();
			using (FileStream fs = new FileStream(path, FileMode.Create))
			{
				BinaryWriter w = new BinaryWriter(fs);
				// Reserves the 512-byte header, which is filled in last: it needs the directory's
				// cluster addresses, known only once the directory is written.
				w.Write(new byte[512]);
				for (int i = 0; i < names.Count; i++)
				{
					byte[] data = (byte[])contents[i];
					Entry(new BinaryWriter(dir), Volume.VolumeFileFlag, data.Length, Blob(w, data), (string)names[i]);
				}
				// The directory goes after every file, because each of its entries holds that
				// file's cluster addresses.
				int[] dirFat = Blob(w, dir.ToArray());
				// Rewinds into the reserved header: a 64-byte signature, a 64-byte format string,
				// then the directory's entry.
				fs.Position = 0;
				Str(w, UserSignature, 64);
				Str(w, "\nData Pro Volume format. Version 1.1", 64);
				Entry(w, Volume.VolumeDirFlag, (int)dir.Length, dirFat, "");
			}
		}

		// FAT clusters (64 entries: heap address, length) then the data; returns the clusters' addresses
		int[] Blob(BinaryWriter w, byte[] data)
		{
			// At most 4 clusters of 64 pieces each, so a blob holds at most 256 pieces (16 MiB
			// with the default Fragment). A larger blob overflows this array.
			int[] fat = new int[4];
			// Both counts round up. For example, 0x18000 bytes give 2 pieces and 1 cluster, and
			// the data starts 512 bytes after the cluster.
			int pieces = (data.Length + Fragment - 1) / Fragment, clusters = (pieces + 63) / 64;
			int heap = (int)w.BaseStream.Position + clusters * 512;
			for (int c = 0; c < clusters; c++)
			{
				fat[c] = (int)w.BaseStream.Position;
				for (int i = c * 64; i < c * 64 + 64; i++)
				{
					// Only the last piece can be short: 0x18000 gives 0x10000, then 0x8000. Unused
					// entries stay (0, 0).
					int len = i < pieces ? Math.Min(Fragment, data.Length - i * Fragment) : 0;
					// The pieces lie back to back after the clusters, so piece i starts at heap +
					// i * Fragment.
					w.Write(len > 0 ? heap + i * Fragment : 0);
					w.Write(len);
				}
			}
			w.Write(data);
			return fat;
		}

		static void Entry(BinaryWriter w, int flags, int size, int[] fat, string name)
		{
			w.Write(0);
			w.Write(flags);
			w.Write(size);
			foreach (int a in fat)
				w.Write(a);
			Str(w, name, Volume.VolumeFNameBufLen);
		}

		static void Str(BinaryWriter w, string s, int len)
		{
			// Zero-padded to len. A string longer than len makes GetBytes throw.
			byte[] b = new byte[len];
			latin1.GetBytes(s, 0, s.Length, b, 0);
			w.Write(b);
		}

		public static byte[] Text(string s)
		{
			return latin1.GetBytes(s);
		}

		// a record: each field its length and bytes, null = undefined
		public static byte[] Record(params byte[][] fields)
		{
			MemoryStream ms = new MemoryStream();
			BinaryWriter w = new BinaryWriter(ms);
			foreach (byte[] f in fields)
			{
				// An empty field writes the same 0 length as null, so the two read back alike.
				w.Write(f == null ? 0 : f.Length);
				if (f != null)
					w.Write(f);
			}
			return ms.ToArray();
		}

		// a data file: records of one length, the first holding that length
		public static byte[] DataFile(params byte[][] records)
		{
			// At least 4 bytes, so the first record can hold the length as an int. Shorter records
			// are zero-padded, e.g. records of 10 and 14 bytes make three 14-byte slots.
			int size = 4;
			foreach (byte[] r in records)
				size = Math.Max(size, r.Length);
			byte[] res = new byte[size * (records.Length + 1)];
			BitConverter.GetBytes(size).CopyTo(res, 0);
			for (int i = 0; i < records.Length; i++)
				records[i].CopyTo(res, size * (i + 1));
			return res;
		}

		// a chess field's bytes
		public static byte[] Chess(params Element[] elements)
		{
			MemoryStream ms = new MemoryStream();
			BinaryWriter w = new BinaryWriter(ms);
			foreach (Element e in elements)
			{
				w.Write((byte)e.type);
				if (e.type == ElementType.Move)
					w.Write(new byte[] { e.Piece, e.From, e.To });
				if (e.type == ElementType.Text)
				{
					// The count is chars, which is also the byte count in Latin-1.
					w.Write((ushort)e.text.Length);
					w.Write(Text(e.text));
				}
				if (e.type == ElementType.Position)
				{
					foreach (sbyte s in e.position)
						w.Write(s);
					w.Write(new byte[] { e.CastlingFlags, e.EnPassantField });
					w.Write((ushort)e.MoveNum);
				}
			}
			return ms.ToArray();
		}
	}
}
