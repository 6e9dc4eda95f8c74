using System;
using Rendario.Utility;

namespace Rendario.TrainingApps.Common
{
	/// <summary>
	/// Handles the users and their statistics, kept in the users file.
	/// </summary>
	public class AccountManager : AccountManagerBase
	{
		private ContentManager contentManager;
		/// <summary>
		/// Gets the statistics of the active user, null if there is no active user.
		/// </summary>
		public UserStatistics ActiveUserStats { get { return (UserStatistics) ActiveUserData; } }
		/// <summary>
		/// Initializes the new instance of the AccountManager class and reads the users file.
		/// </summary>
		/// <param name="usersFile">The users file.</param>
		/// <param name="contentManager">The courses the statistics are kept for.</param>
		public AccountManager(string usersFile, ContentManager contentManager) : base(usersFile)
		{
			this.contentManager = contentManager;
			// Set before LoadUsers, in case loading makes user data through
			// CreateEmptyUserDataObject, which needs it.
			LoadUsers();
		}
		/// <summary>
		/// Saves the <paramref name="status"/> of an exercise made by <paramref name="user"/>, the active user if null.
		/// </summary>
		public void SaveExerciseStatus(string user, int course, int exercise, ExerciseStatus status)
		{
			// With no user given and no active user, nothing is stored.
			if (user == null)
				user = ActiveUser;
			if (user == null)
				return;
			((UserStatistics) users[user]).Statistics[course][exercise] = status;
			// Every status change writes the whole users file.
			SaveUsers();
		}
		/// <summary>
		/// A new user's statistics are laid out from the courses of contentManager.
		/// </summary>
		protected override IUserData CreateEmptyUserDataObject()
		{
			return new UserStatistics(contentManager);
		}
	}
}
