using System;
using System.Collections;
using System.Windows.Forms;
using Rendario.Chess.CADB;

namespace Rendario.TrainingApps.Common
{
	/// <summary>
	/// Represents a course read from its volume: the name, the table of contents, the exercises, the examples and the games.
	/// </summary>
	public class Course
	{
		// a theme of the file "toc": level, first exercise, total exercises, first example, total examples, name
		private const int ThemeSize = 5 * 4 + 64;

		private string name;
		private TreeNode root;
		private PracticeEntry[] practiceData;
		private TheoryEntry[] theoryData;
		private short minDifficulty;
		private short maxDifficulty;
		private GameBase gameBase;
		/// <summary>
		/// Gets the name of the course.
		/// </summary>
		public string Name { get { return name; } }
		/// <summary>
		/// Gets the root of the table of contents, its nodes are the themes.
		/// </summary>
		public TreeNode Root { get { return root; } }
		/// <summary>
		/// Gets the exercises of the course.
		/// </summary>
		public PracticeEntry[] PracticeData { get { return practiceData; } }
		/// <summary>
		/// Gets the examples of the course.
		/// </summary>
		public TheoryEntry[] TheoryData { get { return theoryData; } }
		/// <summary>
		/// Gets the number of exercises in the course.
		/// </summary>
		public int TotalExercises { get { return practiceData.Length; } }
		/// <summary>
		/// Gets the number of examples in the course.
		/// </summary>
		public int TotalExamples { get { return theoryData.Length; } }
		/// <summary>
		/// Gets the least difficulty of the exercises.
		/// </summary>
		public short MinDifficulty { get { return minDifficulty; } }
		/// <summary>
		/// Gets the greatest difficulty of the exercises.
		/// </summary>
		public short MaxDifficulty { get { return maxDifficulty; } }
		/// <summary>
		/// Gets the games of the course.
		/// </summary>
		public GameBase Base { get { return gameBase; } }
		/// <summary>
		/// Reads the course from the volume <paramref name="fileName"/>.
		/// </summary>
		public Course(string fileName)
		{
			Volume volume = new Volume(fileName);
			try
			{
				VolumeArray info = Open(volume, "info", 1);
				// The whole info array is the course name.
				name = info.ReadString(info.SizeInBytes);

				// An exercise record is 8 bytes: two Int32 values, the difficulty and the game
				// index.
				VolumeArray practice = Open(volume, "practice", 8);
				practiceData = new PracticeEntry[practice.SizeInRecords];
				// Both start at the opposite extreme so the first exercise sets them. With no
				// exercises, min stays Int16.MaxValue and max stays Int16.MinValue.
				minDifficulty = Int16.MaxValue;
				maxDifficulty = Int16.MinValue;
				for (int i = 0; i < practiceData.Length; i++)
				{
					// The difficulty is stored as Int32 and cut to a short.
					practiceData[i].Difficulty = (short) practice.ReadInt32();
					practiceData[i].BaseIndex = practice.ReadInt32();
					minDifficulty = Math.Min(minDifficulty, practiceData[i].Difficulty);
					maxDifficulty = Math.Max(maxDifficulty, practiceData[i].Difficulty);
				}

				VolumeArray theory = Open(volume, "theory", 4);
				theoryData = new TheoryEntry[theory.SizeInRecords];
				for (int i = 0; i < theoryData.Length; i++)
					theoryData[i].BaseIndex = theory.ReadInt32();

				// The toc is read last because it links themes into practiceData and theoryData,
				// which must already exist.
				ReadContents(Open(volume, "toc", ThemeSize));
			}
			finally
			{
				// The volume is closed even when reading fails. GameBase opens the file again on
				// its own.
				volume.FilePointer.Close();
			}
			gameBase = new GameBase(fileName);
		}
		/// <summary>
		/// Gets the exercises of the theme <paramref name="node"/>.
		/// </summary>
		public ThemeStatistics GetThemeStatistics(TreeNode node)
		{
			// The root node has no tag, so passing it throws.
			ThemeTag tag = (ThemeTag) node.Tag;
			ThemeStatistics stats = new ThemeStatistics();
			stats.FirstExercise = tag.FirstExercise;
			stats.Total = tag.TotalExercises;
			return stats;
		}
		/// <summary>
		/// Gets the exercises of the theme number <paramref name="theme"/> of the first level.
		/// </summary>
		public ThemeStatistics GetThemeStatistics(int theme)
		{
			// The theme index counts only the first-level nodes.
			return GetThemeStatistics(root.Nodes[theme]);
		}
		//////////////////////////////////////////////////////////////////////////
		// Private functions
		//////////////////////////////////////////////////////////////////////////
		private static VolumeArray Open(Volume volume, string name, int recordSize)
		{
			VolumeArray array = new VolumeArray(name, volume, 0);
			array.SetRecSize(recordSize);
			return array;
		}
		// themes come in order, each after its parent; an exercise or example belongs to the deepest theme holding it
		private void ReadContents(VolumeArray toc)
		{
			root = new TreeNode(name);
			ArrayList parents = new ArrayList();
			parents.Add(root);
			for (int i = 0; i < toc.SizeInRecords; i++)
			{
				int level = toc.ReadInt32();
				ThemeTag tag = new ThemeTag();
				tag.FirstExercise = toc.ReadInt32();
				tag.TotalExercises = toc.ReadInt32();
				tag.FirstExample = toc.ReadInt32();
				tag.TotalExamples = toc.ReadInt32();
				TreeNode node = new TreeNode(toc.ReadStringZ(64));
				node.Tag = tag;
				((TreeNode) parents[level - 1]).Nodes.Add(node);
				parents.RemoveRange(level, parents.Count - level);
				parents.Add(node);
				// A later, deeper theme overwrites the node set by its parent, so the deepest
				// theme holding an entry wins.
				for (int j = tag.FirstExercise; j < tag.FirstExercise + tag.TotalExercises; j++)
					practiceData[j].TreeNode = node;
				for (int j = tag.FirstExample; j < tag.FirstExample + tag.TotalExamples; j++)
					theoryData[j].TreeNode = node;
			}
		}
	}
}
