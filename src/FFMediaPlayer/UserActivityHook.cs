using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace FFMediaPlayer
{
	/// <summary>
	/// System-wide low-level keyboard hook: the media keys are raised as KeyDown with SuppressKeyPress set,
	/// on the thread of the form given to StartKeyboardHook; other keys are passed on.
	/// </summary>
	public class UserActivityHook
	{
		private delegate IntPtr HookProc(int nCode, IntPtr wParam, IntPtr lParam);

		private const int WH_KEYBOARD_LL = 13;
		private const int HC_ACTION = 0;
		private const int WM_KEYDOWN = 0x0100;

		[DllImport("user32.dll", SetLastError = true)]
		private static extern IntPtr SetWindowsHookEx(int idHook, HookProc lpfn, IntPtr hMod, int dwThreadId);
		[DllImport("user32.dll")]
		private static extern IntPtr CallNextHookEx(IntPtr hhk, int nCode, IntPtr wParam, IntPtr lParam);
		[DllImport("user32.dll")]
		private static extern bool UnhookWindowsHookEx(IntPtr hhk);

		public event KeyEventHandler KeyDown;

		// Held so the delegate handed to SetWindowsHookEx is not collected while the hook is set.
		private HookProc hookProc;
		private IntPtr hookHandle;
		private Form form;

		public void StartKeyboardHook(Form form)
		{
			this.form = form;
			hookProc = new HookProc(KeyboardHookProc);
			hookHandle = SetWindowsHookEx(WH_KEYBOARD_LL, hookProc, Marshal.GetHINSTANCE(typeof(UserActivityHook).Module), 0);
			form.Disposed += delegate { UnhookWindowsHookEx(hookHandle); };
		}

		private IntPtr KeyboardHookProc(int nCode, IntPtr wParam, IntPtr lParam)
		{
			if (nCode == HC_ACTION && (int)wParam == WM_KEYDOWN)
			{
				// KBDLLHOOKSTRUCT starts with vkCode.
				Keys key = (Keys)Marshal.ReadInt32(lParam);
				if (key == Keys.MediaPlayPause || key == Keys.MediaNextTrack || key == Keys.MediaPreviousTrack || key == Keys.MediaStop)
				{
					KeyEventArgs e = new KeyEventArgs(key);
					e.SuppressKeyPress = true;
					form.BeginInvoke(KeyDown, this, e);
					return (IntPtr)1;
				}
			}
			return CallNextHookEx(hookHandle, nCode, wParam, lParam);
		}
	}
}
