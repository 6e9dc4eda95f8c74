#region Using Derectives

using System;

#endregion

namespace Rendario.TrainingApps.Player
{
	#region Delegates

	public delegate void UIEventHandler(object sender, UIEventArgs e);

	#endregion

	#region UIEventArgs Class

	/// <summary>
	/// Summary description for UIEventArgs.
	/// </summary>
	public class UIEventArgs : EventArgs
	{
		public Tags.Tag Tag;
		public UICommands Command;
		public object CommandArgs;
	}

	#endregion
}
