using System;
using System.Threading;
using System.Runtime.InteropServices;
using System.Diagnostics;

namespace FFMediaPlayer
{
	/// <summary>
	/// Finds another running FFPlayer copy and brings its main window to the front.
	/// </summary>
	static class SingleApplication
	{

		//
		// Import SetForegroundWindow  API
		//
		[DllImport("User32.dll")]
		private static extern int SetForegroundWindow(IntPtr hWnd);

		//
		// Import ShowWindow API
		//
		private const int SW_RESTORE = 9;

		[DllImport("User32.dll")]
		private static extern int ShowWindow(IntPtr hWnd, int nCmdShow);

		//
		// Import IsIconic API
		//
		[DllImport("User32.dll")]
		private static extern int IsIconic(IntPtr hWnd);

		//
		// Defines
		//
		private static Mutex mutex = null;

		#region Function
		//
		// Singleton app unlock
		//
		public static void Unlock()
		{
			if (mutex != null)
			{
			    mutex.Close();
			}
		}

		private static IntPtr GetCurrentInstanceWindowHandle()
		{
			IntPtr hWnd = IntPtr.Zero;
			Process me = Process.GetCurrentProcess();

			// Processes are matched by name first, then by the executable path ending in
			// FFPlayer.exe.
			Process[] procs = Process.GetProcessesByName("FFPlayer");
			foreach (Process proc in procs)
			{
				try
				{
					// Ignore processes with a different filename
					// We can only create a new Process object when the instance is not me
					if (proc.Id != me.Id)
					if (proc.MainModule.FileName.EndsWith("FFPlayer.exe"))
					{
						// A process with no main window yields zero here, so
						// SwitchToCurrentInstance returns false.
						hWnd = proc.MainWindowHandle;
						break;
					}
				}
				catch
				{
					// The process probably exited and accessing MainModule property threw an exception.
				}
			}
			return hWnd;
		}

		private static bool SwitchToCurrentInstance()
		{
			IntPtr hWnd = GetCurrentInstanceWindowHandle();

			if (hWnd != IntPtr.Zero)
			{
				SwitchToInstance(hWnd);
				return true;
			}
			return false;
		}

		private static void SwitchToInstance(IntPtr hWnd)
		{
			//
			// Restore it if minimized
			//
			if (IsIconic(hWnd) != 0)
			ShowWindow(hWnd, SW_RESTORE);

			//
			// Set foreground
			//
			SetForegroundWindow(hWnd);
		}

		//
		// get current process
		//
		public static IntPtr GetCurrentInstance()
		{
			IntPtr hWnd = GetCurrentInstanceWindowHandle();
			SwitchToInstance(hWnd);
			return hWnd;
		}

		/// <summary>
		/// Returns the other copy's process id after switching to it, or -1 if none is found.
		/// </summary>
		public static int GetCurrentProcess()
		{
			Process proc = FindRunningInstance();
			if (proc != null)
			{
				SwitchToInstance(proc.MainWindowHandle);
				return proc.Id;
			}
			else
			return -1;
		}

		private static Process FindRunningInstance()
		{
			Process me = Process.GetCurrentProcess();

			Process[] procs = Process.GetProcessesByName("FFPlayer");
			foreach (Process proc in procs)
			{
				try
				{
					// Ignore processes with a different filename
					// We can only create a new Process object when the instance is not me
					if (proc.Id != me.Id)
					if (proc.MainModule.FileName.EndsWith("FFPlayer.exe"))
					return proc;
				}
				catch
				{
					// The process probably exited and accessing MainModule property threw an exception.
				}
			}

			return null;
		}
		#endregion Function
	}
}
