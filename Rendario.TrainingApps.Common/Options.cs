/*
 * Holds the player options, active language and active user, and persists all of them to one
 * binary file. Each property setter immediately rewrites the whole file through Save. Load first
 * resets to defaults, then reads the fields in the same order Save writes them, and falls back to
 * defaults if any read fails. Null strings are stored as empty and read back as null.
 */
using System;
using System.IO;

/// <summary>
/// Работает с информацией, которую выбрал пользователь
/// при прошлом выходе из программы (выбор шахматного окна,
/// опции окна и языка), а так же позволяет обновлять информацию
/// о новом выборе 
/// </summary>
namespace Rendario.TrainingApps.Common
{
	public class Options
	{
	    private string filename;

		private PlayerOptions playerOptions;
		private string activeLanguage, activeUser;

		public PlayerOptions PlayerOptions 
		{
			get {return playerOptions;}
			set 
			{
				playerOptions = value;
				Save();
			}
		}
		public string ActiveLanguage 
		{
			get {return activeLanguage;}
			set 
			{
				activeLanguage = value;
				Save();
			}
		}
		public string ActiveUser 
		{
			get {return activeUser;}
			set 
			{
				activeUser = value;
				Save();
			}
		}

		/// <summary>
		/// Does not read the file; callers must call Load to get stored values.
		/// </summary>
		public Options(string filename) 
		{
			this.filename = filename;
			SetDefaults();
		}

		/// <summary>
		/// Makes the object return default options after reading
		/// </summary>
		public void SetDefaults() 
		{
			// Default builds a new instance on each access, so Load's field writes never alter a
			// shared object.
			playerOptions = PlayerOptions.Default;
			activeLanguage = null;
			activeUser = null;
		}

		/// <summary>
		/// Saves the current options
		/// </summary>
		public void Save() 
		{
			FileStream fileStream = null;
			BinaryWriter writer = null;
			try 
			{
				// FileMode.Create overwrites any existing file; exceptions are not caught here and
				// reach the caller of Save or of a setter.
				fileStream = new FileStream(filename, FileMode.Create);
				writer = new BinaryWriter(fileStream);
				
				// This write order is the file format, and Load reads the fields in exactly this
				// order.
				writer.Write(playerOptions.InvertBoard);
				writer.Write(playerOptions.ShowHighlighted);
				writer.Write(playerOptions.ShowWindowHeader);
				writer.Write((int)playerOptions.BoardSize);
                
				if (activeLanguage == null)
					writer.Write(String.Empty);
				else
					writer.Write(activeLanguage);

				if (activeUser == null) 
					writer.Write(String.Empty);
				else
					writer.Write(activeUser);

			} 
			finally 
			{
				if (writer != null)
					writer.Close();
			}
		}

		/// <summary>
		/// Reads the options
		/// </summary>
		public void Load() 
		{
			SetDefaults();

			// A missing file leaves the defaults in place.
			if (!File.Exists(filename)) return;

			FileStream fileStream = null;
			BinaryReader reader = null;
			try 
			{
				fileStream = new FileStream(filename, FileMode.Open);
				reader = new BinaryReader(fileStream);

				playerOptions.InvertBoard = reader.ReadBoolean();
				playerOptions.ShowHighlighted = reader.ReadBoolean();
				playerOptions.ShowWindowHeader = reader.ReadBoolean();
				playerOptions.BoardSize = (BoardSize) reader.ReadInt32();
				activeLanguage = reader.ReadString();
				// Turns an empty string back into null, undoing the substitution Save makes.
				if (activeLanguage.Length == 0) activeLanguage = null;
				activeUser = reader.ReadString();
				if (activeUser.Length == 0) activeUser = null;
			} 
			catch 
			{
				SetDefaults();
			} 
			finally 
			{
				if (reader != null)
					reader.Close();
			}
		}
	}
}
