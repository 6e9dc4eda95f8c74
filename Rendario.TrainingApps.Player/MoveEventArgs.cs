/*
 * Empty event data, raised through AskUser when a movekind tag asks the user.
 */
using System;

namespace Rendario.TrainingApps.Player
{
	public class MoveEventArgs : EventArgs
	{
		public MoveEventArgs() {}
	}
}
