#region Using Derectives

using System;

#endregion

namespace Rendario.TrainingApps.Player
{
	#region Delegates

	public delegate void TaskStatusEventHandler(object sender, TaskStatusEventArgs e);

	#endregion

	#region TaskStatusEventArgs Class

	/// <summary>
	/// Summary description for TaskStatusEventArgs.
	/// </summary>
	public class TaskStatusEventArgs : EventArgs
	{
		public TaskStatusEventArgs(bool status)
		{
			this.status = status;
		}

		public bool Status { get { return status; } set { status = value; } }

		private bool status;
	}

	#endregion
}
