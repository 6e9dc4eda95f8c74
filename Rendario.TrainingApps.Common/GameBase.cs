using System;
using Rendario.Chess.CADB;
using Rendario.Chess.Gamer;

namespace Rendario.TrainingApps.Common
{
	/// <summary>
	/// Represents the games of a course: the data file "games" of the course volume, a game a record.
	/// </summary>
	public class GameBase
	{
		private string fileName;
		private RecordPattern pattern;

		/// <summary>
		/// Initializes the new instance of the GameBase class.
		/// </summary>
		/// <param name="fileName">The course volume.</param>
		public GameBase(string fileName)
		{
			this.fileName = fileName;
			pattern = new RecordPattern(1);
			pattern[0] = new FieldInfo();
			pattern[0].sMeaning = "game";
			pattern[0].Type = typeof(ChessField);
		}
		/// <summary>
		/// Reads the game stored at <paramref name="index"/>.
		/// </summary>
		/// <returns>The Nota object holding the game.</returns>
		public Nota Read(int index)
		{
			Nota nota = new Nota();
			Volume volume = new Volume(fileName);
			try
			{
				VolumeArray games = new VolumeArray("games", volume, 0);
				games.SetRecSize(4);
				games.SetRecSize(games.ReadInt32());
				Record record = new Record(pattern);
				record.SetGameReader(nota);
				games.Seek(index + 1);
				games.ReadTo(record);
			}
			finally
			{
				volume.FilePointer.Close();
			}
			return nota;
		}
	}
}
