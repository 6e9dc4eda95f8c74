namespace Rendario.TrainingApps.Player
{
	/// <summary>
	/// This defines types of UI commands used in XMLPlayer to create TrainingApp UI.
	/// </summary>
	public enum UICommands
	{
		/// <summary>
		/// redraw the current board position
		/// </summary>
		BoardRedraw,

		/// <summary>
		/// animate the lastMove
		/// </summary>
		AnimateMove,

		/// <summary>
		/// inform user that the answer is right
		/// </summary>
		Right,

		/// <summary>
		/// inform user that the answer is wrong
		/// </summary>
		Wrong,

		/// <summary>
		/// show markers from the prompt pattern that corresponds to number of failed attempts
		/// </summary>
		ShowPrompt,

		/// <summary>
		/// hide all markers on the board
		/// </summary>
		HidePrompts,

		/// <summary>
		/// show the right answer
		/// </summary>
		ShowRightAnswer,
	}
}
