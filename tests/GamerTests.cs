/*
 * Checks the chess core: Rules for legal destinations and short notation, Nota for reading,
 * writing and walking PGN games and for building a game from CADB elements, and EPDFile for
 * positions. Squares are 0x88 bytes made from names by Utils.LetterDigitToByte, with the file in
 * the low three bits and the rank in the upper nibble. Play follows the order the board uses:
 * source flags before the move, mate flags after it, then the side turns. Games are compared as
 * MSString, a flat text that lists each variant before the move it replaces.
 */
using System;
using System.IO;
using Rendario.Chess.CADB;
using Rendario.Chess.Gamer;
using Xunit;

namespace Rendario.Tests
{
	public class GamerTests
	{
		static byte Sq(string s) { return Utils.LetterDigitToByte(s[0], s[1]); }

		static string Cells(Rules r, string from)
		{
			r.GenerateMoves(Sq(from));
			// Turns each destination byte back into a name: b & 7 is the file and b >> 4 the rank,
			// so 0x34 gives e4; sorting fixes the order.
			string[] s = Array.ConvertAll(r.MoveCells, delegate(byte b) { return "" + (char)('a' + (b & 7)) + (char)('1' + (b >> 4)); });
			Array.Sort(s);
			return string.Join(" ", s);
		}

		static Rules Fen(string fen)
		{
			Rules r = new Rules();
			r.LoadFEN(fen);
			return r;
		}

		// plays a move as the board does and returns its short notation
		static string Play(Rules r, string from, string to)
		{
			// FormSourceFlags runs before MakeMove, while the source square is still filled, and
			// FormMateFlags runs after it on the new position; TurnColor then gives the move to
			// the other side.
			Move mv = r.SquaresToMove(Sq(from), Sq(to));
			r.FormSourceFlags(ref mv);
			r.MakeMove(mv);
			r.FormMateFlags(ref mv);
			r.TurnColor();
			return mv.AsString;
		}

		static string Temp(string text)
		{
			string file = Path.GetTempFileName();
			File.WriteAllText(file, text);
			return file;
		}

		[Fact]
		public void RulesListLegalDestinations()
		{
			Rules r = new Rules();
			r.SetInitialPosition();
			for (int color = 0; color < 2; color++)
			{
				int total = 0;
				// 0x88 squares run up to 0x77, and sq & 0x88 drops the bytes that are off the
				// board. TryToSelect keeps only pieces of the side to move, and each side has 20
				// moves at the start.
				for (byte sq = 0; sq < 0x78; sq++)
					if ((sq & 0x88) == 0 && r.TryToSelect(sq))
					{
						r.GenerateMoves(sq);
						total += r.MoveCells.Length;
					}
				Assert.Equal(20, total);
				r.TurnColor();
			}
			Assert.Equal("a3 a4", Cells(r, "a2"));
			Assert.Equal("f3 h3", Cells(r, "g1"));
			Assert.False(r.TryToSelect(Sq("e7")));

			// castling only where the rights and the squares allow
			Assert.Equal("c1 d1 d2 e2 f1 f2 g1", Cells(Fen("r3k2r/8/8/8/8/8/8/R3K2R w KQkq -"), "e1"));
			Assert.Equal("d1 d2 e2 f1 f2 g1", Cells(Fen("r3k2r/8/8/8/8/8/8/R3K2R w Kq -"), "e1"));
			Assert.Equal("c1 d1 d2 e2 f1 f2", Cells(Fen("r3k2r/8/8/8/8/8/8/R3K2R w Qk -"), "e1"));
			Assert.Equal("d7 d8 e7 f7 f8 g8", Cells(Fen("r3k2r/8/8/8/8/8/8/R3K2R b k -"), "e8"));
			Assert.Equal("c8 d7 d8 e7 f7 f8", Cells(Fen("r3k2r/8/8/8/8/8/8/R3K2R b q -"), "e8"));
			// no castling through an attacked square, nor out of check
			Assert.Equal("c1 d1 f2", Cells(Fen("4k3/8/8/8/8/8/5r2/R3K2R w KQ -"), "e1"));
			// The rook on e8 gives check, so neither castling is offered.
			Assert.Equal("d1 d2 f1 f2", Cells(Fen("4r2k/8/8/8/8/8/8/R3K2R w KQ -"), "e1"));
			// a pinned figure has no move, en passant, promotion square
			Assert.Equal("", Cells(Fen("4k3/4r3/8/8/8/8/4B3/4K3 w - -"), "e2"));
			Assert.Equal("d6 e6", Cells(Fen("4k3/8/8/3pP3/8/8/8/4K3 w - d6"), "e5"));
			// Taking en passant would empty the fifth rank between the rook on a5 and the king on
			// h5, so only e6 remains.
			Assert.Equal("e6", Cells(Fen("4k3/8/8/r2pP2K/8/8/8/8 w - d6"), "e5"));
			Assert.Equal("b8", Cells(Fen("4k3/1P6/8/8/8/8/8/4K3 w - -"), "b7"));
		}

		[Fact]
		public void MovesAreWrittenInShortNotation()
		{
			Rules r = new Rules();
			r.SetInitialPosition();
			// Fool's mate: the fourth move is marked as mate.
			Assert.Equal("f3 e5 g4 Qh4#", Play(r, "f2", "f3") + " " + Play(r, "e7", "e5") + " " + Play(r, "g2", "g4") + " " + Play(r, "d8", "h4"));
			// Two knights can reach d2, so the file is added; two rooks on the a-file need the
			// rank instead.
			Assert.Equal("Nbd2", Play(Fen("4k3/8/8/8/8/8/8/1N2KN2 w - -"), "b1", "d2"));
			Assert.Equal("R1a3", Play(Fen("4k3/8/8/R7/8/8/8/R3K3 w - -"), "a1", "a3"));
			Assert.Equal("Ra8+", Play(Fen("4k3/8/8/8/8/8/8/R3K3 w - -"), "a1", "a8"));
			Assert.Equal("exd5", Play(Fen("4k3/8/8/3p4/4P3/8/8/4K3 w - -"), "e4", "d5"));
			Assert.Equal("exd6", Play(Fen("4k3/8/8/3pP3/8/8/8/4K3 w - d6"), "e5", "d6"));
			r = Fen("7k/8/8/8/8/8/8/4K2R w K -");
			// Castling is written with zeros and moves the rook to f1; the same Rules then plays
			// black's reply.
			Assert.Equal("0-0", Play(r, "e1", "g1"));
			Assert.Equal(Figures.Rook, r.Board[Sq("f1")]);
			Assert.Equal("Kg7", Play(r, "h8", "g7"));

			// the board sets the promotion figure
			r = Fen("4k3/1P6/8/8/8/8/8/4K3 w - -");
			Move mv = r.SquaresToMove(Sq("b7"), Sq("b8"));
			Assert.True(mv.FPromotion);
			// SquaresToMove flags the promotion but leaves the figure to the caller: 248 clears
			// the low three bits of EPiece, where the figure goes.
			mv.EPiece = (byte)((mv.EPiece & 248) | Figures.Queen);
			r.FormSourceFlags(ref mv);
			r.MakeMove(mv);
			r.FormMateFlags(ref mv);
			// The short form drops the source square and the equals sign; the full form keeps
			// both.
			Assert.Equal("b8Q+", mv.AsString);
			Assert.Equal("b7b8=Q", mv.FullString);
			Assert.Equal(Figures.Queen, r.Board[Sq("b8")]);
			// stalemate
			r = Fen("k7/8/1Q6/8/8/8/8/4K3 w - -");
			// MakeMove and FormMateFlags alone are enough here: after Kd2 the black king on a8 has
			// no move and is not in check.
			mv = r.SquaresToMove(Sq("e1"), Sq("d2"));
			r.MakeMove(mv);
			r.FormMateFlags(ref mv);
			Assert.True(mv.FStaleMate);
			// the check of either side, whoever is to move
			r = Fen("4k3/8/8/8/8/8/K7/4R3 w - -");
			// IsPlayerCheck tests the named colour, not the side to move.
			Assert.True(r.IsPlayerCheck(PlayerColor.Black));
			Assert.False(r.IsPlayerCheck(PlayerColor.White));
		}

		/// <summary>
		/// Three games: one with a typed comment and nested variants, one from a FEN with black to
		/// move, and one whose illegal Ke3 makes ReadNextPGN return Invalid.
		/// </summary>
		const string Pgn = "[Event \"Test\"]\n[White \"A\"]\n\n1. e4 {%16<task/>} e5 (1... c5 2. Nf3 (2. c3) d6) 2. Nf3 {good} Nc6\n3. Bb5 a6 *\n\n"
			+ "[FEN \"r3k3/8/8/8/8/8/8/4K2R b Kq - 0 1\"]\n\n1... O-O-O 2. O-O Rd2 3. Rf8+ Rd8 *\n\n[Event \"Bad\"]\n\n1. e4 e5 2. Ke3 *\n";
		const string Notation = "[...] 1.e4 e5 (1...c5 2.Nf3 (2.c3) d6) 2.Nf3 good Nc6 3.Bb5 a6";

		/// <summary>
		/// Flattens notation elements to text, putting each variant in parentheses and recursing
		/// into nested ones; Substring(1) drops the leading space.
		/// </summary>
		static string Flat(ElementData[] els)
		{
			string s = "";
			foreach (ElementData ed in els)
				if (ed is VariantsElementData)
					foreach (ElementData[] v in ((VariantsElementData)ed).Variants) s += " (" + Flat(v) + ")";
				else s += " " + ed.Text;
			return s.Substring(1);
		}

		static Nota ReadPgn(string text)
		{
			Nota n = new Nota();
			n.OpenPGNFile(Temp(text));
			Assert.Equal(ErrorType.Ok, n.ReadNextPGN());
			return n;
		}

		[Fact]
		public void PgnIsReadAndWritten()
		{
			Nota n = new Nota();
			n.OpenPGNFile(Temp(Pgn));
			Assert.Equal(ErrorType.Ok, n.ReadNextPGN());
			Assert.Equal("A", n.Tags["White"]);
			Assert.Equal("( e4 ( c5 ( c3 ) Nf3 d6 ) e5 Nf3 Nc6 Bb5 a6 ) ", n.MSString);
			Assert.Equal(Notation, Flat(n.NotationElements()));
			// The comment {%16<task/>} after e4 is stored at counter 1 with type 16 and text
			// <task/>.
			Assert.Equal(16, n.AntGetType(1, 0));
			Assert.Equal("<task/>", n.AntGetComment(1, 0));
			string file = Path.GetTempFileName();
			n.SavePGN(file);
			// The saved moves have no comment between them; reading the file again must give the
			// same MSString.
			Assert.Contains("1.e4 e5 ( 1...c5 2.Nf3 ( 2.c3 ) d6 ) 2.Nf3 Nc6 3.Bb5 a6 *", File.ReadAllText(file));
			Assert.Equal(n.MSString, ReadPgn(File.ReadAllText(file)).MSString);

			// a game from a FEN, black to move
			Assert.Equal(ErrorType.Ok, n.ReadNextPGN());
			// MovesOffset 1 marks a game that starts with black, written as 1...; the third game
			// fails on Ke3, and the next read reaches end of file.
			Assert.Equal(1, n.MovesOffset);
			Assert.Equal("( 0-0-0 0-0 Rd2 Rf8+ Rd8 ) ", n.MSString);
			n.SavePGN(file);
			Assert.Contains("1...0-0-0 2.0-0 Rd2 3.Rf8+ Rd8 *", File.ReadAllText(file));
			Assert.Equal(n.MSString, ReadPgn(File.ReadAllText(file)).MSString);
			Assert.Equal(ErrorType.Invalid, n.ReadNextPGN());
			Assert.Equal(ErrorType.EOF, n.ReadNextPGN());
			n.ClosePGNFile();
			// variants at one move keep their order, the result is kept, a line may end after a move number
			n = ReadPgn("[Event \"Two\"]\n\n1. e4 e5 (1... c5) (1... d5) 2. Nf3 1-0\n");
			n.SavePGN(file);
			// Two variants on e5 are saved in the order they were read, and the result 1-0 is
			// kept.
			Assert.Contains("1.e4 e5 ( 1...c5 ) ( 1...d5 ) 2.Nf3 1-0", File.ReadAllText(file));
			// A move number at the end of a line still belongs to the move on the next line.
			Assert.Equal("( 0-0 Kd7 ) ", ReadPgn("[FEN \"4k3/8/8/8/8/8/8/4K2R w K - 0 1\"]\n\n1.\nO-O Kd7 *\n").MSString);

			// moves in short notation against the position
			Move mv = new Move();
			Generator g = new Generator();
			g.LoadFEN("4k3/1P6/8/3pP3/8/8/8/1N2KN1R w K d6");
			// Two knights reach d2, so the bare move returns Wait for more detail, and Nfd2 picks
			// the one on f1.
			Assert.Equal(ErrorType.Wait, Nota.PGNMove(g, "Nd2", ref mv));
			Assert.Equal(ErrorType.Ok, Nota.PGNMove(g, "Nfd2", ref mv));
			Assert.Equal(Sq("f1"), mv.OldPos);
			// a pinned figure needs no disambiguation
			Generator p = new Generator();
			p.LoadFEN("4k3/8/8/b7/8/2N5/8/4K1N1 w - -");
			// The c3 knight is pinned by the bishop on a5, so Ne2 can only mean the g1 knight, and
			// c3 keeps its knight.
			Assert.Equal(ErrorType.Ok, Nota.PGNMove(p, "Ne2", ref mv));
			Assert.Equal(Sq("g1"), mv.OldPos);
			Assert.Equal(Figures.WKnight, p.Board[Sq("c3")]);
			// The later calls on g all succeed as white moves, so the position keeps white to move
			// between calls. exd6 is still en passant and b8=Q a promotion, while O-O is refused
			// with f1 occupied.
			Assert.Equal(ErrorType.Ok, Nota.PGNMove(g, "exd6", ref mv));
			Assert.True(mv.FCaptured);
			Assert.Equal(ErrorType.Ok, Nota.PGNMove(g, "b8=Q", ref mv));
			Assert.Equal("b7b8=Q", mv.FullString);
			Assert.Equal(ErrorType.Invalid, Nota.PGNMove(g, "O-O", ref mv));
			Assert.Equal(ErrorType.Invalid, Nota.PGNMove(g, "e6e7", ref mv));
			Assert.Equal(ErrorType.Ok, Nota.PGNMove(g, "Rh8+", ref mv));
			// no castling out of check, through or into an attacked square
			foreach (string fen in new string[] { "4r1k1/8/8/8/8/8/8/4K2R w K -", "5rk1/8/8/8/8/8/8/4K2R w K -", "4k3/8/b7/8/8/8/8/4K2R w K -",
				"4k3/8/8/8/8/4n3/8/4K2R w K -", "4k3/8/8/8/8/8/6p1/4K2R w K -", "4k2r/8/8/8/8/B7/8/4K3 b k -", "4k3/8/8/8/8/8/8/4K2R w K -" })
			{
				g.LoadFEN(fen);
				// Only the last FEN, where nothing attacks the king or its path, allows O-O. The
				// others give check from e8 or attack f1 with a rook, bishop, knight or pawn, and
				// the black case has a bishop on f8's diagonal.
				Assert.Equal(fen.StartsWith("4k3/8/8/8/8/8/8/") ? ErrorType.Ok : ErrorType.Invalid, Nota.PGNMove(g, "O-O", ref mv));
			}
		}

		[Fact]
		public void GameIsWalkedThrough()
		{
			Nota n = ReadPgn(Pgn);
			// Counters number the tokens of MSString from 0, parentheses included: 1 is e4, 3 is
			// c5, 7 is the Nf3 inside the variant, 10 is e5 and 11 is the main Nf3.
			n.GoToPosition(10, true);
			Assert.Equal("e5", n.LnMove().AsString);
			Assert.Equal(Figures.BPawn, n.Board[Sq("e5")]);
			Assert.Equal(PlayerColor.White, n.Player);
			// LnGotoNext plays the next move of the line; two steps back skip the variant and
			// reach e4, with e5 gone from the board.
			n.LnGotoNext(true);
			Assert.Equal(11, n.Counter);
			Assert.Equal(Figures.WKnight, n.Board[Sq("f3")]);
			Assert.Equal(PlayerColor.Black, n.Player);
			n.LnGotoPrev(true);
			n.LnGotoPrev(true);
			Assert.Equal("e4", n.LnMove().AsString);
			Assert.Equal(0, n.Board[Sq("e5")]);

			// inside a variant
			n.GoToPosition(7, true);
			Assert.Equal(Figures.BPawn, n.Board[Sq("c5")]);
			Assert.Equal(Figures.WKnight, n.Board[Sq("f3")]);
			Assert.Equal(0, n.Board[Sq("e5")]);
			// the player's walk: move by move to the end of the line
			n.GoToPosition(3, false);
			string moves = "";
			for (; n.LnCur <= n.LnTotal; n.LnGotoAB(n.LnCur + 1, false))
				moves += n.LnMove().AsString + " ";
			Assert.Equal("c5 Nf3 d6 ", moves);

			n.GoToPosition(0, true);
			n.LnGotoAB(2, false);
			Assert.Equal(1, n.QuantityOfVariants());
			// IntoVariant puts the line on c5 with the board before that move, e4 played but c5
			// not yet; FromVariant returns to e5 on the main line.
			n.IntoVariant(1);
			Assert.Equal("c5", n.LnMove().AsString);
			Assert.Equal(Figures.WPawn, n.Board[Sq("e4")]);
			Assert.Equal(0, n.Board[Sq("c5")]);
			n.FromVariant();
			Assert.Equal("e5", n.LnMove().AsString);
			Assert.Equal(Figures.BPawn, n.Board[Sq("e5")]);

			// a copy walks on its own
			Nota c = new Nota();
			// InitFrom copies the game, and moving the copy leaves the original at counter 10 with
			// f3 empty.
			c.InitFrom(n);
			c.LnGotoNext(true);
			Assert.Equal(11, c.Counter);
			Assert.Equal(Figures.WKnight, c.Board[Sq("f3")]);
			Assert.Equal(10, n.Counter);
			Assert.Equal(0, n.Board[Sq("f3")]);
		}

		[Fact]
		public void EpdFileIsRead()
		{
			// Two EPD lines whose operations end with semicolons; the first has a quoted id.
			string file = Temp("rnbqkbnr/pppppppp/8/8/4P3/8/PPPP1PPP/RNBQKBNR b KQkq e3 bm e5; id \"first\";\n4k3/8/8/8/8/8/8/4K2R w K - bm O-O;\n");
			EPDFile f = new EPDFile(file);
			Assert.Equal(2, f.Count);
			EPDEntry e = f.GetEntry(0);
			Assert.Equal(PlayerColor.Black, e.Player);
			Assert.Equal(Sq("e3"), e.EnPassant);
			Assert.Equal(Figures.WPawn, e.Board[Sq("e4")]);
			EPDCommand[] c = e.Commands;
			Assert.Equal("bm e5 id \"first\"", c[0].Command + " " + c[0][0] + " " + c[1].Command + " " + c[1][0]);
			Assert.Equal("O-O", f.GetEntry(1).Commands[0][0]);
			Assert.Throws<ArgumentOutOfRangeException>(delegate { f.GetEntry(2); });

			// entries handed to a reader are not stored
			string moves = "";
			// With a reader, each entry goes to the delegate as it is read, and GetEntry then
			// throws.
			f = new EPDFile(file, delegate(EPDEntry en) { moves += en.Commands[0][0] + " "; });
			Assert.Equal("e5 O-O ", moves);
			Assert.Throws<Exception>(delegate { f.GetEntry(0); });

			EPDEntryObsolete o = new EPDEntryObsolete("4k3/8/8/8/8/8/8/4K1N1 w - - bm Ng1f3; points 5;");
			Assert.True(o.IsRightMove(Sq("g1"), Sq("f3")));
			Assert.Equal(5, o.Points);

			// a reader that fails leaves the file closed
			Assert.Throws<InvalidOperationException>(delegate { new EPDFile(file, delegate(EPDEntry en) { throw new InvalidOperationException(); }); });
			// Opening with FileShare.None succeeds only when no handle to the file is left open.
			new FileStream(file, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Close();
		}

		static Element El(ElementType type, byte piece, string from, string to, string text)
		{
			Element e = new Element();
			e.type = type;
			e.Piece = piece;
			if (from != null) { e.From = Sq(from); e.To = Sq(to); }
			e.text = text;
			return e;
		}

		[Fact]
		public void GameIsBuiltFromCadbElements()
		{
			IGameReader g = new Nota();
			// Elements follow MSString order. Each OpVar opens a variant before the move it
			// replaces and ClVar ends it. A text's first character gives its comment type, 0x10
			// being the 16 of %16.
			g.GameReset();
			g.GameAddElement(El(ElementType.Move, 1, "e2", "e4", null));
			g.GameAddElement(El(ElementType.Text, 0, null, null, "\x10<task/>"));
			g.GameAddElement(El(ElementType.OpVar, 0, null, null, null));
			g.GameAddElement(El(ElementType.Move, 1, "c7", "c5", null));
			g.GameAddElement(El(ElementType.OpVar, 0, null, null, null));
			g.GameAddElement(El(ElementType.Move, 1, "c2", "c3", null));
			g.GameAddElement(El(ElementType.ClVar, 0, null, null, null));
			g.GameAddElement(El(ElementType.Move, 2, "g1", "f3", null));
			g.GameAddElement(El(ElementType.Move, 1, "d7", "d6", null));
			g.GameAddElement(El(ElementType.ClVar, 0, null, null, null));
			g.GameAddElement(El(ElementType.Move, 1, "e7", "e5", null));
			g.GameAddElement(El(ElementType.Move, 2, "g1", "f3", null));
			g.GameAddElement(El(ElementType.Text, 0, null, null, "\x04good"));
			g.GameAddElement(El(ElementType.Move, 2, "b8", "c6", null));
			g.GameAddElement(El(ElementType.Move, 3, "f1", "b5", null));
			g.GameAddElement(El(ElementType.Move, 1, "a7", "a6", null));
			g.GameAddStop();
			Nota n = (Nota)g, p = ReadPgn(Pgn);
			Assert.Equal(p.MSString, n.MSString);
			// Every counter must carry the same comments and types as the game read from PGN, so
			// the element-built game matches the text one in full.
			for (int i = 0; i <= n.MaxCounter; i++)
			{
				Assert.Equal(p.AntGetCommentCount(i), n.AntGetCommentCount(i));
				Assert.Equal(p.AntGetComment(i, 0), n.AntGetComment(i, 0));
				Assert.Equal(p.AntGetType(i, 0), n.AntGetType(i, 0));
			}
			Assert.Equal(Notation, Flat(n.NotationElements()));
			// AnnotatedMoveString at counter 10 writes e5 together with its variant in PGN form.
			Assert.Equal("e5 (1... c5 2. Nf3 (2. c3) d6)", n.AnnotatedMoveString(10, 1, false));

			// a position element, then check and mate marks
			Element pos = new Element();
			pos.type = ElementType.Position;
			pos.position = new sbyte[128];
			pos.position[Sq("h8")] = -6;
			pos.position[Sq("e1")] = 6;
			pos.position[Sq("a1")] = 4;
			pos.position[Sq("b2")] = 4;
			pos.CastlingFlags = 2;
			g.GameReset();
			g.GameAddElement(pos);
			// The position element sets the start. The third move's source d1 relies on castling
			// having moved the a1 rook there, and the check and mate marks are worked out from the
			// moves alone.
			g.GameAddElement(El(ElementType.Move, 6, "e1", "c1", null));
			g.GameAddElement(El(ElementType.Move, 6, "h8", "g7", null));
			g.GameAddElement(El(ElementType.Move, 4, "d1", "d7", null));
			g.GameAddElement(El(ElementType.Move, 6, "g7", "g8", null));
			g.GameAddElement(El(ElementType.Move, 4, "b2", "b8", null));
			g.GameAddStop();
			Assert.Equal("[...] 1.0-0-0 Kg7 2.Rd7+ Kg8 3.Rb8#", Flat(n.NotationElements()));
		}
	}
}
