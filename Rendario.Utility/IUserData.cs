/*
 * Lets per-user data read and write its own part of the account manager's binary file.
 */
using System.IO;

namespace Rendario.Utility
{
	public interface IUserData
	{
		void LoadFrom(BinaryReader br);
		void SaveTo(BinaryWriter bw);
	}
}
