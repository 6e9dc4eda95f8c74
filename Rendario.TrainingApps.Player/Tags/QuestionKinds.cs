namespace Rendario.TrainingApps.Player.Tags
{
	/// <summary>
	/// Defines kinds of question
	/// </summary>
	public enum QuestionKinds
	{
		/// <summary>
		/// text quest
		/// </summary>
		Edit,

		/// <summary>
		/// quest with variants
		/// </summary>
		Select
	}
}
