using System.Windows.Forms;

namespace Rendario.TrainingApps.Common
{
	/// <summary>
	/// Represents an exercise of the course.
	/// </summary>
	public struct PracticeEntry
	{
		/// <summary>
		/// Difficulty of the exercise.
		/// </summary>
		public short Difficulty;
		/// <summary>
		/// Index of the exercise's game in the course database.
		/// </summary>
		public int BaseIndex;
		/// <summary>
		/// Tree node of the theme the exercise belongs to.
		/// </summary>
		public TreeNode TreeNode;
	}

	/// <summary>
	/// Represents an example game of the course theory.
	/// </summary>
	public struct TheoryEntry
	{
		/// <summary>
		/// Index of the example's game in the course database.
		/// </summary>
		public int BaseIndex;
		/// <summary>
		/// Tree node of the theme the example belongs to.
		/// </summary>
		public TreeNode TreeNode;
	}
}
