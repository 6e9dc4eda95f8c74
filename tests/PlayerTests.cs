/*
 * Plays short PGN tasks through XMLPlayer, driven by the XML commands in the game's comments, with
 * Ui in place of the form. Ui logs the player's events in order and answers every command that
 * waits, by calling Continue, until the player waits for the user or ends. Each test feeds moves
 * or answers, then compares the log taken since the last step and the final scores.
 */
using System;
using System.Collections;
using System.IO;
using Rendario.Chess.Gamer;
using Rendario.TrainingApps.Player;
using Rendario.TrainingApps.Player.Tags;
using Xunit;

namespace Rendario.Tests
{
	public class PlayerTests
	{
		// Joins XMLPlayer as PlayerVirtualForm does: the end of an animation, message, prompt or blink calls Continue
		class Ui
		{
			public XMLPlayer Player = new XMLPlayer();
			/// <summary>
			/// The last data sent with each UI command, read back by tests such as the prompt
			/// checks.
			/// </summary>
			public Hashtable Data = new Hashtable();
			public EventArgs Asked;
			ArrayList log = new ArrayList();
			/// <summary>
			/// UI commands still waiting for Continue. BoardRedraw and HidePrompts are not counted.
			/// </summary>
			int pending;

			public Ui(string moves)
			{
				string file = Path.GetTempFileName();
				// A minimal PGN with one tag and the given movetext. The assert makes sure the
				// game parsed before the player gets it.
				File.WriteAllText(file, "[Event \"task\"]\n\n" + moves + "\n");
				Nota nota = new Nota();
				nota.OpenPGNFile(file);
				Assert.Equal(ErrorType.Ok, nota.ReadNextPGN());
				nota.ClosePGNFile();
				Player.TaskStart += delegate(object s, TaskStatusEventArgs e) { log.Add("start " + e.ID); };
				Player.TaskEnd += delegate(object s, TaskStatusEventArgs e) { log.Add("end " + e.ID); };
				Player.AskUser += delegate(object s, EventArgs e) { Asked = e; log.Add(e is MoveEventArgs ? "move?" : "question?"); };
				Player.UICommand += delegate(object s, UIEventArgs e)
				{
					Data[e.Command] = e.Data;
					log.Add(e.Command == UICommands.AnimateMove ? "animate " + ((Move)e.Data).AsString : e.Command.ToString());
					if (e.Command != UICommands.BoardRedraw && e.Command != UICommands.HidePrompts) pending++;
				};
				Player.Gamer = nota;
			}

			/// <summary>
			/// Continue can raise further commands that add to pending, so the loop runs until none
			/// is left.
			/// </summary>
			void Pump() { while (pending > 0) { pending--; Player.Continue(); } }
			public void Start() { Assert.True(Player.StartTask()); Pump(); }
			public void Answer(UserInfo info) { Player.ProvideInfo(info); Pump(); }
			public void Play(string san)
			{
				// The board is rebuilt from the player's current game, so the SAN must be legal at
				// the point the player has reached.
				Rules board = new Rules();
				board.InitFrom(Player.Gamer);
				Move mv = new Move();
				Assert.Equal(ErrorType.Ok, Nota.PGNMove(board, san, ref mv));
				Answer(new MoveInfo(mv));
			}
			public string Take()
			{
				// The log is cleared, so each assert sees only the events since the previous Take.
				string s = String.Join(", ", (string[])log.ToArray(typeof(string)));
				log.Clear();
				return s;
			}
			public int[] Scores() { return new int[] { Player.Score, Player.TotalScore, Player.Penalty }; }
		}

		[Fact]
		public void PracticeTaskAnimatesAsksTakesRightMovesAndEnds()
		{
			Ui ui = new Ui("1. e4 e5 {%17<start id='p1' tasktype='practice' time='single:300' totalscore='10'/>} " +
				"2. Nf3 {%17<movekind kind='important'/>} Nc6 3. Bb5 {%17<movekind/>} {%16<finish/>} a6 *");
			ui.Start();
			// Play begins from the start command after 1...e5: e5 is animated, and Nf3, marked by
			// movekind, is left to the user.
			Assert.Equal("start p1, BoardRedraw, animate e5, move?", ui.Take());
			Assert.IsType<MoveEventArgs>(ui.Asked);
			ui.Play("Nf3");
			Assert.Equal("HidePrompts, Right, animate Nc6, move?", ui.Take());
			ui.Play("Bb5");
			// The finish command before a6 ends the task after Bb5, so a6 is never played. The
			// full 10 of 10 is scored with no penalty.
			Assert.Equal("HidePrompts, Right, end p1", ui.Take());
			Assert.Equal(new int[] { 10, 10, 0 }, ui.Scores());
		}

		[Fact]
		public void WrongMovesRedrawShowPromptsInTurnThenPlayTheRightMove()
		{
			Ui ui = new Ui("1. e4 e5 {%17<start id='p2' totalscore='10'/>} 2. Nf3 {%17<promptpattern><prompt/>" +
				"<prompt><promptitem kind='markers'/></prompt><prompt><promptitem kind='blink'/></prompt></promptpattern>} " +
				"{%17<promptdata kind='markers' data='#S(8/8/8/8/8/5DS2/8/6DS1)'/>} {%17<movekind/>} Nc6 3. Bb5 {%17<movekind/>} *");
			ui.Start();
			Assert.Equal("start p2, BoardRedraw, animate e5, move?", ui.Take());
			ui.Play("d4");
			// The first wrong move shows the markers prompt with the promptdata string. The second
			// shows the blink item.
			Assert.Equal("HidePrompts, Wrong, BoardRedraw, ShowPrompt, move?", ui.Take());
			PromptItem item = ((Prompt)ui.Data[UICommands.ShowPrompt]).items[0];
			Assert.Equal(PromptItemKinds.Markers, item.kind);
			Assert.Equal("#S(8/8/8/8/8/5DS2/8/6DS1)", item.data);
			ui.Play("Nc3");
			Assert.Equal("HidePrompts, Wrong, BoardRedraw, ShowPrompt, move?", ui.Take());
			item = ((Prompt)ui.Data[UICommands.ShowPrompt]).items[0];
			Assert.Equal(PromptItemKinds.Blink, item.kind);
			Assert.Equal((byte)0x06, item.data);
			ui.Play("d4");
			// After the third wrong move no prompt is left: the player plays Nf3 itself, then the
			// reply Nc6, and asks for the next move.
			Assert.Equal("HidePrompts, Wrong, BoardRedraw, HidePrompts, animate Nf3, animate Nc6, move?", ui.Take());
			ui.Play("Bb5");
			Assert.Equal("HidePrompts, Right, end p2", ui.Take());
			// Three wrong moves leave a penalty of 3 and a score of 2 of 10.
			Assert.Equal(new int[] { 2, 10, 3 }, ui.Scores());
		}

		[Fact]
		public void QuestionsAskAndTakeAnswers()
		{
			Ui ui = new Ui("1. e4 {%17<start id='q1' totalscore='4'/>} {%17<question kind='select' text='Which? Какой?'>" +
				"<answer value='d4'/><answer value='e4' right='true'/></question>} " +
				"{%17<question text='Reply?'><answer value='e5' right='true'/></question>} e5 *");
			ui.Start();
			Assert.Equal("start q1, BoardRedraw, question?", ui.Take());
			QuestionEventArgs q = (QuestionEventArgs)ui.Asked;
			Assert.Equal(QuestionKinds.Select, q.Kind);
			// Non-ASCII text in the comment comes through the PGN reader unchanged.
			Assert.Equal("Which? Какой?", q.Text);
			Assert.Equal(new string[] { "d4", "e4" }, q.Answers);
			ui.Answer(new QuestionInfo(0));
			// The wrong select answer shows the right answer and moves on to the next question.
			// That question has no kind, and it comes back as Edit.
			Assert.Equal("HidePrompts, Wrong, HidePrompts, ShowRightAnswer, question?", ui.Take());
			Assert.Equal("e4", ui.Data[UICommands.ShowRightAnswer]);
			Assert.Equal(QuestionKinds.Edit, ((QuestionEventArgs)ui.Asked).Kind);
			ui.Answer(new QuestionInfo("e5"));
			// After the last question the player animates the moves that follow (e4, e5) and ends,
			// scoring 2 of 4 with one penalty.
			Assert.Equal("HidePrompts, Right, animate e4, animate e5, end q1", ui.Take());
			Assert.Equal(new int[] { 2, 4, 1 }, ui.Scores());

			// a question nested in <start><onstart> is asked once
			ui = new Ui("1. e4 {%17<start id='q2' totalscore='2'><onstart><question text='Plan?'>" +
				"<answer value='e5' right='true'/></question></onstart></start>} e5 *");
			ui.Start();
			Assert.Equal("start q2, BoardRedraw, question?", ui.Take());
			ui.Answer(new QuestionInfo("e5"));
			// A question inside onstart is asked once. After the right answer the task plays on to
			// its end without asking again.
			Assert.Equal("HidePrompts, Right, animate e4, animate e5, end q2", ui.Take());
		}
	}
}
