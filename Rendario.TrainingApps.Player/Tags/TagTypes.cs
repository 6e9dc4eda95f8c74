namespace Rendario.TrainingApps.Player.Tags
{
	/// <summary>
	/// Defines the type of tag from xml-task
	/// </summary>
	internal enum TagTypes
	{
		/// <summary>
		/// corresponds to <tag>...</tag>
		/// </summary>
		Undefined,

		/// <summary>
		/// corresponds to <start>...</start>
		/// </summary>
		Start,

		/// <summary>
		/// corresponds to <onstart>...</onstart>
		/// </summary>
		OnStart,

		/// <summary>
		/// corresponds to <onmove>...</onmove>
		/// </summary>
		OnMove,

		/// <summary>
		/// corresponds to <onfinish>...</onfinish>
		/// </summary>
		OnFinish,

		/// <summary>
		/// corresponds to <finish>...</finish>
		/// </summary>
		Finish,

		/// <summary>
		/// corresponds to <movekind>...</movekind>
		/// </summary>
		MoveKind,

		/// <summary>
		/// corresponds to <question>...</question>
		/// </summary>
		Question,

		/// <summary>
		/// corresponds to <answer>...</answer>
		/// </summary>
		Answer,

		/// <summary>
		/// corresponds to <promptpattern>...</promptpattern>
		/// </summary>
		PromptPattern,

		/// <summary>
		/// corresponds to <promptdata>...</promptdata>
		/// </summary>
		PromptData,

		/// <summary>
		/// corresponds to <prompt>...</prompt>
		/// </summary>
		Prompt,

		/// <summary>
		/// corresponds to <promptitem>...</promptitem>
		/// </summary>
		PromptItem
	}
}
