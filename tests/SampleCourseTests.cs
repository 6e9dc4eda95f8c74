/*
 * Builds the sample course volume from its sources and plays its practice exercises. Build reads
 * every game in sample.pgn and every theme line in sample.toc, then packs them into the volume's
 * info, toc, practice, theory and games files. It writes the volume to a temp file and reads it
 * back. Build also fills the caller's list with one [mode, theme, difficulty, record] array per
 * game, which the playing test reuses instead of reading sample.vol.
 */
using System;
using System.Collections;
using System.IO;
using Rendario.Chess.CADB;
using Rendario.Chess.Gamer;
using Rendario.TrainingApps.Player;
using Rendario.TrainingApps.Player.Tags;
using Xunit;

namespace Rendario.Tests
{
	/// <summary>
	/// Builds the sample course, Rendario.TrainingApps.Common/Courses/sample.vol, from sample.toc and sample.pgn
	/// (WRITE_SAMPLE_COURSE=1 writes it), and plays its exercises.
	/// </summary>
	public class SampleCourseTests
	{
		/// <summary>
		/// Climbs four parent directories from the test run's base directory.
		/// </summary>
		public static string Folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "Rendario.TrainingApps.Common", "Courses");

		// a game read from PGN, given back as the elements of a chess field
		class PgnGame : Nota
		{
			ArrayList elements = new ArrayList();

			void Add(ElementType type, int piece, int from, int to, string text)
			{
				Element e = new Element();
				e.type = type;
				e.Piece = (byte)piece;
				e.From = (byte)from;
				e.To = (byte)to;
				e.text = text;
				elements.Add(e);
			}

			/// <summary>
			/// Clears the element list first, so one PgnGame can be reused after each ReadNextPGN.
			/// </summary>
			public byte[] Chess()
			{
				elements.Clear();
				if (Tags.ContainsKey("FEN"))
				{
					string fen = (string)Tags["FEN"];
					Generator g = new Generator();
					g.LoadFEN(fen);
					Add(ElementType.Position, 0, 0, 0, null);
					Element p = (Element)elements[0];
					p.position = new sbyte[128];
					// Only squares with (i & 0x88) == 0 are on the board; the other entries stay
					// 0. A stored piece with bit 16 set becomes the negative of its low four bits,
					// so 19 (16|3) becomes -3.
					for (int i = 0; i < 128; i++)
						if ((i & 0x88) == 0)
							p.position[i] = (sbyte)((g.Board[i] & 16) != 0 ? -(g.Board[i] & 15) : g.Board[i]);
					// The third FEN field holds castling rights. Each of K, Q, k, q sets bits 0 to
					// 3, so "Kq" gives 9 and "-" gives 0.
					string castling = fen.Split(' ')[2];
					for (int i = 0; i < 4; i++)
						if (castling.IndexOf("KQkq"[i]) >= 0)
							p.CastlingFlags |= (byte)(1 << i);
					p.EnPassantField = g.EnPassant;
					p.MoveNum = MovesOffset;
				}
				// Entry 0 is not added as a move, but its comments still become text elements
				// ahead of the first move. Each text element starts with its comment type as a
				// character.
				for (int i = 0; i < MaxCounter; i++)
				{
					Move mv = (Move)MS[i];
					if (i > 0)
						Add(mv.IsOpen ? ElementType.OpVar : mv.IsClose ? ElementType.ClVar : ElementType.Move, mv.Piece, mv.OldPos, mv.NewPos, null);
					for (int j = 0; j < AntGetCommentCount(i); j++)
						Add(ElementType.Text, 0, 0, 0, (char)AntGetType(i, j) + AntGetComment(i, j));
				}
				return VolumeWriter.Chess((Element[])elements.ToArray(typeof(Element)));
			}
		}

		// volume files: info (name), toc (themes: level, first and total exercises, first and total examples, name[64]),
		// practice (difficulty, game), theory (game), games (records of one chess field)
		// games gets each game's mode, theme, difficulty and record
		static byte[] Build(ArrayList games)
		{
			string[] toc = File.ReadAllLines(Path.Combine(Folder, "sample.toc"));
			PgnGame pgn = new PgnGame();
			pgn.OpenPGNFile(Path.Combine(Folder, "sample.pgn"));
			// Reads until EOF; any result other than Ok fails the test.
			for (ErrorType r; (r = pgn.ReadNextPGN()) != ErrorType.EOF; )
			{
				Assert.Equal(ErrorType.Ok, r);
				games.Add(new object[] { pgn.Tags["Mode"], pgn.Tags["Theme"], pgn.Tags["Difficulty"], VolumeWriter.Record(pgn.Chess()) });
			}
			pgn.ClosePGNFile();
			int n = toc.Length - 1;
			int[] level = new int[n + 1], exercises = new int[n + 1], examples = new int[n + 1];
			MemoryStream practice = new MemoryStream(), theory = new MemoryStream(), themes = new MemoryStream();
			BinaryWriter pw = new BinaryWriter(practice), tw = new BinaryWriter(theory), cw = new BinaryWriter(themes);
			// Runs n + 1 times so exercises[n] and examples[n] hold the totals, which serve as the
			// end bound for the last themes.
			for (int i = 0; i <= n; i++)
			{
				// A practice entry is 8 bytes (difficulty and game index), a theory entry 4 bytes
				// (game index).
				exercises[i] = (int)practice.Length / 8;
				examples[i] = (int)theory.Length / 4;
				if (i == n)
					break;
				// Counts the leading tabs and adds one, so "\t\tName" is level 3.
				level[i] = toc[i + 1].Length - toc[i + 1].TrimStart('\t').Length + 1;
				for (int g = 0; g < games.Count; g++)
				{
					object[] game = (object[])games[g];
					// A game whose Theme matches no toc line is left out of practice and theory
					// but still gets a record in games.
					if ((string)game[1] != toc[i + 1].Trim())
						continue;
					if ((string)game[0] == "practice")
						pw.Write(Convert.ToInt32(game[2]));
					((string)game[0] == "practice" ? pw : tw).Write(g);
				}
			}
			for (int i = 0; i < n; i++)
			{
				int end = i + 1;	// the next theme out of i's subthemes
				while (end < n && level[end] > level[i])
					end++;
				// Entries are written in toc order, so the differences span the theme and all its
				// subthemes. For levels 1, 2, 2, 1, theme 0 has end 3 and counts exercises[3] -
				// exercises[0].
				foreach (int v in new int[] { level[i], exercises[i], exercises[end] - exercises[i], examples[i], examples[end] - examples[i] })
					cw.Write(v);
				byte[] name = new byte[64];
				// CopyTo throws if the encoded name is longer than 64 bytes.
				VolumeWriter.Text(toc[i + 1].Trim()).CopyTo(name, 0);
				cw.Write(name);
			}
			VolumeWriter vw = new VolumeWriter();
			vw.Add("info", VolumeWriter.Text(toc[0]));
			vw.Add("toc", themes.ToArray());
			vw.Add("practice", practice.ToArray());
			vw.Add("theory", theory.ToArray());
			byte[][] records = new byte[games.Count][];
			for (int g = 0; g < games.Count; g++)
				records[g] = (byte[])((object[])games[g])[3];
			vw.Add("games", VolumeWriter.DataFile(records));
			string file = Path.GetTempFileName();
			vw.Write(file);
			return File.ReadAllBytes(file);
		}

		[Fact]
		public void ShippedSampleCourseIsBuiltFromItsSource()
		{
			byte[] built = Build(new ArrayList());
			string vol = Path.Combine(Folder, "sample.vol");
			// With WRITE_SAMPLE_COURSE=1 the test overwrites sample.vol before comparing, so it
			// then passes.
			if (Environment.GetEnvironmentVariable("WRITE_SAMPLE_COURSE") == "1")
				File.WriteAllBytes(vol, built);
			Assert.Equal(File.ReadAllBytes(vol), built);
		}

		// each exercise, read back as the program reads a game, starts, takes its right moves and ends with its full score
		[Fact]
		public void SampleExercisesPlayToTheirEnd()
		{
			ArrayList games = new ArrayList();
			Build(games);
			int played = 0;
			foreach (object[] game in games)
			{
				if ((string)game[0] != "practice")
					continue;
				Nota nota = new Nota();
				ChessField field = new ChessField();
				field.GameReader = nota;
				field.ReadFrom(new MemoryArray(new MemoryStream((byte[])game[3])));
				XMLPlayer player = new XMLPlayer();
				int pending = 0, ended = 0;
				bool asked = false;
				// Every command except redraws and prompt hiding counts as a step that needs one
				// Continue call.
				player.UICommand += delegate(object s, UIEventArgs e) { if (e.Command != UICommands.BoardRedraw && e.Command != UICommands.HidePrompts) pending++; };
				player.AskUser += delegate { asked = true; };
				player.TaskEnd += delegate { ended++; };
				player.Gamer = nota;
				Assert.True(player.StartTask());
				// Handles queued commands before answering a request for a move. The exercise is
				// done when nothing is queued and no answer is awaited.
				while (pending > 0 || asked)
					if (pending > 0)
					{
						pending--;
						player.Continue();
					}
					else
					{
						asked = false;
						// Answers with the move from the loaded game itself.
						player.ProvideInfo(new MoveInfo(nota.LnMove()));
					}
				Assert.Equal(1, ended);
				Assert.Equal(player.TotalScore, player.Score);
				played++;
			}
			// The sample course is expected to hold exactly eight practice games.
			Assert.Equal(8, played);
		}
	}
}
