/*
 * Pairs a UI command with its payload; for BoardRedraw the player supplies a Rules object built
 * from the game. Data and CommandArgs read and write the same field, and the constructor leaves
 * Tag null.
 */
using System;

namespace Rendario.TrainingApps.Player
{
	public class UIEventArgs : EventArgs
	{
		internal Tags.Tag Tag;
		private UICommands command;
		private Object data;

		public UIEventArgs(UICommands command, Object data)
		{
			this.command = command;
			this.data    = data;
		}
		
		//================================================================
		public UICommands Command {
			get { return command; }
			set { command = value; }
		}

		//================================================================
		public Object Data {
			get { return data; }
			set { data = value; }
		}

		//================================================================
		public Object CommandArgs {
			get { return data; }
			set { data = value; }
		}

	}
}
