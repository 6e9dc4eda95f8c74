namespace Rendario.TrainingApps.Player.Tags
{
	/// <summary>
	/// Defines the type of prompt item
	/// </summary>
	public enum PromptItemKinds
	{
		/// <summary>
		/// defines valid prompt item
		/// </summary>
		None,

		/// <summary>
		/// markers
		/// </summary>
		Markers,

		/// <summary>
		/// blinking
		/// </summary>
		Blink,

		/// <summary>
		/// prompt containing move that forced player to enter
		/// </summary>
		ForceMove
	}
}
