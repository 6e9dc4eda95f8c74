/*
 * Keeps a table that maps user names to per-user data objects, saves it to a binary file and
 * tracks one active user. Derived classes create the data objects through
 * CreateEmptyUserDataObject and must call LoadUsers themselves, because the constructor only
 * stores the path. AddUser and the ActiveUserData setter rewrite the whole file through SaveUsers.
 * The file holds a count, then each name followed by whatever its data object writes.
 */
using System;
using System.Collections;
using System.IO;

namespace Rendario.Utility
{
	public class AccountManagerBase
	{
		private string usersFile;

		/// <summary>
		/// Contains (string userName, IUserData userData) pairs
		/// </summary>
		protected Hashtable users;

		public string[] Names
		{
			get	
			{
				string[] res = new string[users.Count];

				int i = 0;
				foreach (DictionaryEntry de in users) res[i++] = (string) de.Key;

				return res;
			}
		}

		private string activeUser;
		public string ActiveUser
		{
			get { return activeUser; }
			set	
			{ 
				// A null name, or one not in the table, clears the active user rather than keeping
				// the previous one.
				if (activeUser == value) return;
				if (value != null && users.ContainsKey(value)) activeUser = value; 
				else activeUser = null	;
			}
		}

		public IUserData ActiveUserData
		{
			get	{ return activeUser == null ? null : (IUserData) users[activeUser]; }
			set	
			{ 
				if (activeUser == null) return;
				users[activeUser] = value;
				SaveUsers();
			}
		}

		public AccountManagerBase(string usersFile)
		{
			users = new Hashtable();
			this.usersFile = usersFile;
		}

		protected void LoadUsers()
		{
			users.Clear();
			if (!File.Exists(usersFile)) return;

			FileStream fs = null;
			BinaryReader br = null;

			try
			{
				fs = new FileStream(usersFile, FileMode.Open);
				br = new BinaryReader(fs);
				// The count read first drives the loop, and a read failure such as a truncated
				// file leaves the table empty.
				int number = br.ReadInt32();
				for (int i=0; i<number; i++)
				{
					string name = br.ReadString();	
					IUserData data = CreateEmptyUserDataObject();
					if (data != null) data.LoadFrom(br);
					users[name] = data;
				}
			}
			catch
			{
				users.Clear();
			}
			finally
			{
				if (br != null) br.Close();
			}
		}

		protected void SaveUsers()
		{
			FileStream fs = null;
			BinaryWriter bw = null;

			try
			{
				fs = new FileStream(usersFile, FileMode.Create);
				bw = new BinaryWriter(fs);
				
				bw.Write(users.Count);
				foreach(DictionaryEntry de in users)
				{
					string name = (string) de.Key;
					IUserData udata = (IUserData) de.Value;
					bw.Write(name);
					// A null data object writes nothing after its name. This matches LoadUsers,
					// which skips LoadFrom when the factory returns null.
					if (udata != null) udata.SaveTo(bw);
				}
			}
			finally
			{
				if (bw != null) bw.Close();
			}

		}

		public void AddUser(string name)
		{
			if (users.ContainsKey(name)) return;
			users.Add(name, CreateEmptyUserDataObject());
			SaveUsers();
		}

		public bool UserExists(string name)
		{
			return users.ContainsKey(name);
		}

		protected virtual IUserData CreateEmptyUserDataObject()
		{
			return null;
		}
	}
}
