/*
 * Holds process-wide settings in one static Hashtable, created by the static constructor before
 * any member runs; lookups of absent keys return null.
 */
using System.Collections;

namespace Rendario.TrainingApps.Common
{
	public enum Target
	{
		Pocket,
		Emu,
		Desktop,
		WM
	}

	public class Config
	{
		static Hashtable data;

		public static void AddValue(string key, object value)
		{
			// The first value for a key wins; later adds of that key are ignored.
			if (!data.ContainsKey(key))
				data[key] = value;
		}

		public static object GetValue(string key)
		{
			try
			{
				return data[key];
			}
			catch
			{
				return null;
			}
		}

		public static string GetString(string key)
		{
			return (string)GetValue(key);
		}

		static Config()
		{
			data = new Hashtable();
		}
	}
}
