/*
 * Turns off the screen saver and keeps the display awake, then puts back the earlier settings. The
 * first call to DisableScreenSaving stores the current screen saver flag and the old thread
 * execution state in static fields and sets the disabled flag. Later calls only reapply both
 * settings. RestoreScreenSaving writes back the stored values and clears the flag.
 */
using System;

namespace CorePlayer
{
	public class ScreenSaverPreventer
	{
		[System.Runtime.InteropServices.DllImport("Kernel32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
		static extern UInt32 SetThreadExecutionState(UInt32 esFlags);
		
		const UInt32 ES_SYSTEM_REQUIRED=1;
		const UInt32 ES_DISPLAY_REQUIRED=2;
		const UInt32 ES_USER_PRESENT=4;
		const UInt32 ES_CONTINUOUS=0x80000000;

		[System.Runtime.InteropServices.DllImport("user32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
		static extern bool SystemParametersInfo(UInt32 uAction, UInt32 uParam, ref UInt32 lpvParam, UInt32 flags);

		const int SPI_GETSCREENSAVERACTIVE=16;
		const int SPI_SETSCREENSAVERACTIVE=17;
		const int SPIF_SENDWININICHANGE=0x2;
		
		static bool disabled = false;
		static UInt32 prevState;
		static UInt32 prevActive;
		static bool usePowerPolicies = false;
		
		private ScreenSaverPreventer()
		{
		}

		public static void DisableScreenSaving()
		{

			if (!disabled)
			{
				UInt32 tempState = 0;
				SystemParametersInfo(SPI_GETSCREENSAVERACTIVE, 0, ref prevActive, 0);
				SystemParametersInfo(SPI_SETSCREENSAVERACTIVE, 0, ref tempState, 0);
				
				if (!usePowerPolicies)
				prevState = SetThreadExecutionState(ES_CONTINUOUS|ES_DISPLAY_REQUIRED);
				
				disabled = true;
			}
			else
			{
				// Repeat calls leave prevState and prevActive untouched, so a later restore still
				// returns to the state from before the first call.
				SetThreadExecutionState(ES_CONTINUOUS|ES_DISPLAY_REQUIRED);
				UInt32 tempState = 0;
				SystemParametersInfo(SPI_SETSCREENSAVERACTIVE, 0, ref tempState, 0);
			}
		}
		public static void RestoreScreenSaving()
		{
			if (disabled)
			{
				SystemParametersInfo(SPI_SETSCREENSAVERACTIVE, prevActive, ref prevActive, 0);
				
				if (!usePowerPolicies)
				SetThreadExecutionState(prevState);
	
				disabled = false;
			}
		}
	}
}
