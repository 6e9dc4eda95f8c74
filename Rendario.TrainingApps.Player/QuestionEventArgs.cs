/*
 * Carries one question to AskUser handlers: its kind, its text and the answer strings, which
 * OnAskUser copies in order from the question's child answer tags.
 */
using System;
using Rendario.TrainingApps.Player.Tags;

namespace Rendario.TrainingApps.Player
{
	public class QuestionEventArgs : EventArgs
	{
		private String        text;
		private QuestionKinds kind;
		private String[]      answers;

		public QuestionEventArgs() {}

		//================================================================
		public String Text {
			get { return text; }
			set { text = value; }
		}

		//================================================================
		public String[] Answers {
			get { return answers; }
			set { answers = value; }
		}

		//================================================================
		public QuestionKinds Kind {
			get { return kind; }
			set { kind = value; }
		}

	}
}
