#region Using Derectives

using System;

#endregion

namespace Rendario.TrainingApps.Player
{
	/// <summary>
	/// Time given for a task, from the "time" attribute of the start tag:
	/// "seconds", "single:seconds" (full time) or "all:seconds" (every chapter).
	/// </summary>
	public class TaskTime
	{
		private TimeTypes type;
		private int seconds;

		/// <summary>
		/// "all:90" gives AllTime with 90 seconds. "90" and "single:90" both give SingleTime. A
		/// non-numeric last part throws FormatException.
		/// </summary>
		public TaskTime(string time)
		{
			string[] parts = time.Split(':');
			type = TimeTypes.SingleTime;
			if (parts[0].Trim().ToLower() == "all") type = TimeTypes.AllTime;
			seconds = Convert.ToInt32(parts[parts.Length - 1]);
		}
	}
}
