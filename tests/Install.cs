using System;
using Microsoft.Win32;

namespace FFPlayer.Tests
{
	static class Install
	{
		/// <summary>
		/// The installer's part: the test output, with the skins beside it, is the install path.
		/// </summary>
		internal static void WriteInstallPath()
		{
			using (RegistryKey key = Registry.Users.CreateSubKey(@".DEFAULT\SOFTWARE\DraneRa\FFPlayer"))
				key.SetValue("InstallPath", AppDomain.CurrentDomain.BaseDirectory);
		}
	}
}
