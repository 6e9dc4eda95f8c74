/*
 * Event data for task start and end. One constructor fills ID and Caption and leaves Status false;
 * the other sets only Status and leaves ID and Caption null. XMLPlayer raises TaskStart and
 * TaskEnd with the ID and caption form.
 */
using System;

namespace Rendario.TrainingApps.Player
{
	public class TaskStatusEventArgs : EventArgs
	{
		String id;
		String caption;
		bool status;

		public TaskStatusEventArgs(String id, String caption)
		{
			this.id      = id;
			this.caption = caption;
		}

		public TaskStatusEventArgs(bool status)
		{
			this.status = status;
		}


		//================================================================
		public String ID {
			get { return id; }
			set { id = value; }
		}


		//================================================================
		public String Caption {
			get { return caption; }
			set { caption = value; }
		}


		//================================================================
		public bool Status {
			get { return status; }
			set { status = value; }
		}

	}
}
