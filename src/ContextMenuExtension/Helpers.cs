/*
 * Declares the native Windows calls the shell extension uses for file attributes, process start,
 * dropped-file and menu handling, COM streams, drag and drop and clipboard formats. It also wraps
 * GetKeyState so the Shift, Ctrl and Alt states can be read as booleans. All members are static
 * and the class holds no state, so they can be called from anywhere in the assembly in any order.
 */
using System;
using System.Reflection.Emit;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace ContextMenuExtension
{
	internal class Helpers
	{		
		#region win32 methods
			[DllImport("kernel32.dll")] 
			internal static extern bool SetCurrentDirectory([ MarshalAs(UnmanagedType.LPTStr) ] string lpPathName );

			/// <summary>
			/// Bit mask to test against the value returned by GetFileAttributes; a nonzero AND with
			/// it marks a folder.
			/// </summary>
			internal const uint FILE_ATTRIBUTE_DIRECTORY = 0x00000010;
			[DllImport("kernel32.dll")] 
			internal static extern uint GetFileAttributes( [ MarshalAs(UnmanagedType.LPTStr) ] string lpPathName );

			[DllImport("kernel32.dll")]
			internal static extern bool CreateProcess(
				string lpApplicationName,
				string lpCommandLine,
				uint lpProcessAttributes,
				uint lpThreadAttributes,
				bool bInheritHandles,				
				uint dwCreationFlags,
				uint lpEnvironment,
				string lpCurrentDirectory,
				StartupInfo lpStartupInfo,
				ProcessInformation lpProcessInformation);

			[DllImport("shell32", CharSet=CharSet.Unicode)] 
			internal static extern uint DragQueryFile(uint hDrop, uint iFile, StringBuilder buffer, int cch);			
			
			[DllImport("user32")] 
			internal static extern uint CreatePopupMenu();

			[DllImport("user32", CharSet=CharSet.Unicode)] 
			internal static extern int MessageBox(int hWnd, string text, string caption, int type);

			[DllImport("user32", CharSet=CharSet.Unicode)] 
			internal static extern int InsertMenuItem(uint hmenu, uint uposition, uint fByPosition, ref MENUITEMINFO mii);
						
			[DllImport("shell32.dll", CharSet=CharSet.Unicode)]
			internal static extern int SHGetPathFromIDList(IntPtr pidlFolder, StringBuilder buffer);

			[DllImport("ole32.dll")]
			internal static extern int OleLoadFromStream(UCOMIStream pStm, ref Guid iidInterface,	[Out, MarshalAs(UnmanagedType.Interface)] out Object ppvObj);

			[DllImport("OLE32.DLL")]
			internal static extern int CreateStreamOnHGlobal(int hGlobalMemHandle, bool fDeleteOnRelease, out UCOMIStream pOutStm);
	
			[DllImport("ole32.dll")]
			internal static extern int RegisterDragDrop(HandleRef hwnd, IDropTarget target);		

			/// <summary>
			/// Bound explicitly to the ANSI entry point, so the format name is marshalled as an
			/// 8-bit string even though the declarations around it use Unicode.
			/// </summary>
			[DllImport("user32.dll", EntryPoint="RegisterClipboardFormatA", ExactSpelling=true, CharSet=CharSet.Ansi)]
			internal static extern int RegisterClipboardFormat(string lpszFormat);		

		#endregion

		#region Keyboard States

			[DllImport("user32.dll", CharSet=CharSet.Auto, ExactSpelling=true)]
			public static extern short GetKeyState(int keyCode);	

			[DllImport("user32.dll", CharSet=CharSet.Auto, ExactSpelling=true)]
			public static extern bool SetKeyboardState(byte[] keys);	

			[DllImport("user32.dll", CharSet=CharSet.Auto, ExactSpelling=true)]
			public static extern bool GetKeyboardState(byte[] keys);	

			/// <summary>
			/// Gets the high order word.
			/// </summary>
			/// <param name="n">The n.</param>
			/// <returns></returns>
			public static int HIWORD(int n)
			{
				// The shift keeps the sign, so the mask is needed for negative input; for example
				// 0x12345678 gives 0x1234, and -1 gives 0xFFFF.
				return (n >> 16) & 0xffff;
			}

			/// <summary>
			/// Gets the low order word.
			/// </summary>
			/// <param name="n">The n.</param>
			/// <returns></returns>
			public static int LOWORD(int n)
			{
				// Keeps the lower 16 bits; 0x12345678 gives 0x5678.
				return n & 0xffff;
			}

			/// <summary>
			/// Gets a value indicating whether [shift pressed].
			/// </summary>
			/// <value><c>true</c> if [shift pressed]; otherwise, <c>false</c>.</value>
			public static bool ShiftPressed
			{
				get
				{
					// GetKeyState returns a short whose high bit is set while the key is down;
					// widened to int it is sign-extended, so a pressed key gives 0xFFFF in the
					// high word and a released key gives 0.
					return HIWORD( GetKeyState( (int)System.Windows.Forms.Keys.ShiftKey) ) == 0xffff;
				}
			}

			/// <summary>
			/// Gets a value indicating whether [control pressed].
			/// </summary>
			/// <value><c>true</c> if [control pressed]; otherwise, <c>false</c>.</value>
			public static bool CtrlPressed
			{
				get
				{					
					return HIWORD( GetKeyState((int)System.Windows.Forms.Keys.ControlKey) ) == 0xffff;
				}
			}

			/// <summary>
			/// Gets a value indicating whether [alt pressed].
			/// </summary>
			/// <value><c>true</c> if [alt pressed]; otherwise, <c>false</c>.</value>
			public static bool AltPressed
			{
				get
				{
					// Keys.Menu is the virtual key for Alt; the test is the same as for Shift.
					return HIWORD( GetKeyState((int)System.Windows.Forms.Keys.Menu) ) == 0xffff;
				}
			}

		#endregion		
	}	
}
