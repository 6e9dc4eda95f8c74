/*
 * Checks the CADB reader. Games are written with VolumeWriter into a temporary volume file, then
 * read back through Volume, VolumeArray and Record. The helpers build a game base as a course
 * holds it, with the record size stored in the first record, and read one record per test. The
 * ChessField's elements go to an IGameReader, here a Log that records the order of calls as a
 * string. Each test writes its own file, so the tests share no state.
 */
using System;
using System.Collections;
using System.IO;
using Rendario.Chess.CADB;
using Xunit;
using Record = Rendario.Chess.CADB.Record;

namespace Rendario.Tests
{
	public class CadbTests
	{
		/// <summary>
		/// Records calls as text: R for GameReset, S for GameAddStop and the element type's integer
		/// for each element, which is also kept in Elements for later checks.
		/// </summary>
		class Log : IGameReader
		{
			public string Calls = "";
			public ArrayList Elements = new ArrayList();
			public void GameReset() { Calls += "R"; }
			public void GameAddStop() { Calls += "S"; }
			public void GameAddElement(Element e) { Calls += (int)e.type; Elements.Add(e); }
		}

		static Element El(ElementType type, byte piece, byte from, byte to, string text)
		{
			Element e = new Element();
			e.type = type;
			e.Piece = piece;
			e.From = from;
			e.To = to;
			e.text = text;
			return e;
		}

		/// <summary>
		/// Writes the volume to a fresh temporary file and opens it, so each caller reads exactly
		/// what it just built.
		/// </summary>
		static Volume Write(VolumeWriter vw)
		{
			string file = Path.GetTempFileName();
			vw.Write(file);
			return new Volume(file);
		}

		// a game base as a course holds it: record = key field and game
		static Volume Course()
		{
			Element pos = El(ElementType.Position, 0, 0, 0, null);
			pos.position = new sbyte[128];
			pos.position[0x04] = 6;
			pos.position[0x07] = 4;
			pos.position[0x74] = -6;
			pos.CastlingFlags = 1;
			pos.EnPassantField = 0x55;
			pos.MoveNum = 301;
			// The 300-character text checks that long texts come through whole; the leading
			// character of each text stays in the element's text as written.
			byte[] game = VolumeWriter.Chess(pos, El(ElementType.Move, 4, 0x07, 0x77, null), El(ElementType.OpVar, 0, 0, 0, null),
				El(ElementType.Move, 6, 0x04, 0x06, null), El(ElementType.Text, 0, 0, 0, "\x04long " + new string('x', 300)),
				El(ElementType.ClVar, 0, 0, 0, null), El(ElementType.Text, 0, 0, 0, "\x10<t/>"));
			VolumeWriter vw = new VolumeWriter();
			// Record one has key "1" and the full game with its nested variant and two texts;
			// record two has a null key and a one-move game, which the undefined checks rely on.
			vw.Add("games", VolumeWriter.DataFile(VolumeWriter.Record(VolumeWriter.Text("1"), game),
				VolumeWriter.Record(null, VolumeWriter.Chess(El(ElementType.Move, 1, 0x14, 0x34, null)))));
			return Write(vw);
		}

		static RecordPattern Pattern(int keyFlags)
		{
			// Field 0 is the key and only its flags vary, so a test can compare the same record
			// read with and without the key flag.
			RecordPattern p = new RecordPattern(2);
			p[0] = new FieldInfo { sMeaning = "key", Type = typeof(Field), Flags = keyFlags };
			p[1] = new FieldInfo { sMeaning = "game", Type = typeof(ChessField) };
			return p;
		}

		// what a course's game base does: record size from the first record, then record index + 1
		static Record ReadGame(Volume v, RecordPattern p, int index, IGameReader reader)
		{
			VolumeArray games = new VolumeArray("games", v, 0);
			games.SetRecSize(4);
			games.SetRecSize(games.ReadInt32());
			Record rec = new Record(p);
			rec.SetGameReader(reader);
			// The first record holds the size, so game 0 is record 1.
			games.Seek(index + 1);
			games.ReadTo(rec);
			return rec;
		}

		[Fact]
		public void VolumeReadsDirectoryAndInnerFileAcrossFatClusters()
		{
			// 75 four-byte integers make 300 bytes; the factor 100003 makes every value differ, so
			// a read from a wrong offset shows up.
			byte[] ints = new byte[300];
			for (int i = 0; i < 75; i++)
				BitConverter.GetBytes(i * 100003 - 7).CopyTo(ints, i * 4);
			VolumeWriter vw = new VolumeWriter();
			vw.Fragment = 3;	// 100 FAT entries in two clusters, integers split between them
			vw.UserSignature = "course";
			vw.Add("empty", new byte[0]);
			vw.Add("ints", ints);
			Volume v = Write(vw);
			Assert.Equal("course", v.Header.UserSignature);
			Assert.Equal(2, v.Directory.Length);
			Assert.Equal("ints", v.Directory[1].FName);
			Assert.Equal(300, v.Directory[1].FSize);

			VolumeArray a = new VolumeArray("ints", v, 0);
			a.SetRecSize(4);
			Assert.Equal(75, a.SizeInRecords);
			for (int i = 0; i < 75; i++)
				Assert.Equal(i * 100003 - 7, a.ReadInt32());
			Assert.Equal("ARRAY_ReadBeyondEnd", Assert.Throws<EndOfStreamException>(delegate { a.ReadInt32(); }).Message);
			// Seek counts records: record 70 of 4 bytes starts at byte 280, and the reads after it
			// run on regardless of record borders, through bytes 281 to 284.
			a.Seek(70);
			Assert.Equal(ints[280], a.ReadByte());
			Assert.Equal(new byte[] { ints[281], ints[282], ints[283], ints[284] }, a.ReadBytes(4));
			Assert.Equal("ARRAY_FileNotFound", Assert.Throws<Exception>(delegate { new VolumeArray("none", v, 0); }).Message);
		}

		[Fact]
		public void RecordReadsFieldsAndKeyFieldDecidesUndefined()
		{
			Volume v = Course();
			// With the key flag set, the null key of record two makes the whole record undefined
			// though its game field is defined; without the flag the same record is defined until
			// SetUndefined, which returns the record itself.
			Assert.False(ReadGame(v, Pattern(Masks.KeyFieldFlag), 0, null).IsUndefined());
			Record rec = ReadGame(v, Pattern(Masks.KeyFieldFlag), 1, null);
			Assert.True(rec.IsUndefined());
			Assert.False(rec[1].IsUndefined());
			Assert.False(ReadGame(v, Pattern(0), 1, null).IsUndefined());
			Assert.True(ReadGame(v, Pattern(0), 1, null).SetUndefined().IsUndefined());
		}

		[Fact]
		public void ChessFieldHandsItsElementsToTheGameReader()
		{
			Log log = new Log();
			ReadGame(Course(), Pattern(Masks.KeyFieldFlag), 0, log);
			// R, then the types of the seven elements in writing order, then S; OpVar and ClVar
			// arrive as elements of their own, between the moves.
			Assert.Equal("R5121434S", log.Calls);
			Element pos = (Element)log.Elements[0];
			Assert.Equal(new sbyte[] { 6, 4, -6 }, new sbyte[] { pos.position[0x04], pos.position[0x07], pos.position[0x74] });
			Assert.Equal(new int[] { 1, 0x55, 301 }, new int[] { pos.CastlingFlags, pos.EnPassantField, pos.MoveNum });
			Element mv = (Element)log.Elements[1];
			Assert.Equal(new byte[] { 4, 0x07, 0x77 }, new byte[] { mv.Piece, mv.From, mv.To });
			Assert.Equal("\x04long " + new string('x', 300), ((Element)log.Elements[4]).text);
			Assert.Equal("\x10<t/>", ((Element)log.Elements[6]).text);
		}
	}
}
