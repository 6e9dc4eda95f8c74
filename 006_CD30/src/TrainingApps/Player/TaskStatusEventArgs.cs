using System;

namespace Rendario.TrainingApps.Player
{
	public class TaskStatusEventArgs : EventArgs
	{
		String id;
		String caption;

		public TaskStatusEventArgs(String id, String caption)
		{
			this.id      = id;
			this.caption = caption;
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

	}
}
