using System;
using System.IO;
using Rendario.Utility;

namespace Rendario.TrainingApps.Common
{
	/// <summary>
	/// Represents the results of a user: the status of each exercise of each course.
	/// </summary>
	public class UserStatistics : IUserData
	{
		/// <summary>
		/// Status of the exercises, by course and exercise; Score -1 if not solved.
		/// </summary>
		public ExerciseStatus[][] Statistics;
		/// <summary>
		/// Initializes the statistics of a user who solved nothing.
		/// </summary>
		/// <param name="contentManager">The courses.</param>
		public UserStatistics(ContentManager contentManager)
		{
			// One array per course, sized to the current exercise count of that course.
			Statistics = new ExerciseStatus[contentManager.CourseCount][];
			for (int i = 0; i < Statistics.Length; i++)
			{
				Statistics[i] = new ExerciseStatus[contentManager.GetCourse(i).TotalExercises];
				// Elements are written in place, so ExerciseStatus must be a value type. Every
				// exercise starts unsolved (-1).
				for (int j = 0; j < Statistics[i].Length; j++)
					Statistics[i][j].Score = -1;
			}
		}
		/// <summary>
		/// Reads the statistics: the number of courses, then for each course the number of exercises and their statuses.
		/// Courses and exercises the courses no longer hold are skipped.
		/// </summary>
		public void LoadFrom(BinaryReader br)
		{
			int courses = br.ReadInt32();
			for (int i = 0; i < courses; i++)
			{
				// Every record is read even when it is dropped, so the stream stays aligned for
				// the next course.
				int exercises = br.ReadInt32();
				for (int j = 0; j < exercises; j++)
				{
					ExerciseStatus status = new ExerciseStatus();
					// Four Int16 values per status, in the same order SaveTo writes them.
					status.Score = br.ReadInt16();
					status.Total = br.ReadInt16();
					status.Time = br.ReadInt16();
					status.Penalty = br.ReadInt16();
					if (i < Statistics.Length && j < Statistics[i].Length)
						Statistics[i][j] = status;
				}
			}
		}
		/// <summary>
		/// Writes the statistics as LoadFrom reads them.
		/// </summary>
		public void SaveTo(BinaryWriter bw)
		{
			// Counts are Int32. The status fields must stay short so the Write overloads match
			// LoadFrom's ReadInt16 calls.
			bw.Write(Statistics.Length);
			foreach (ExerciseStatus[] course in Statistics)
			{
				bw.Write(course.Length);
				foreach (ExerciseStatus status in course)
				{
					bw.Write(status.Score);
					bw.Write(status.Total);
					bw.Write(status.Time);
					bw.Write(status.Penalty);
				}
			}
		}
	}
}
