/*
 * Declares the COM interfaces, structures and enums that a shell extension and its host share:
 * init, context menu, drop target and data object. The declarations follow the Win32 layouts and
 * numbering, and ShellHost's Program calls them in Explorer's order. Methods marked PreserveSig
 * hand back the HRESULT as an int. The others turn a failing HRESULT into a .NET exception. The
 * separator class shows how a menu item advances the insert position.
 */
using System;
using System.Runtime.InteropServices;

namespace ContextMenuExtension
{
	#region Interfaces

	/// <summary>
	/// Initialize receives the folder's item id list, a raw pointer to the selection's data object
	/// and a registry key handle; ShellHost passes 0 for the key.
	/// </summary>
	[ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("000214e8-0000-0000-c000-000000000046")]
	public interface IShellExtInit
	{
		[PreserveSig]
		int Initialize(IntPtr pidlFolder, IntPtr lpdobj, UInt32 hKeyProgID);
	}

	/// <summary>
	/// Under PreserveSig, QueryContextMenu's result comes back as a plain int, and ShellHost reads
	/// it as the number of items added.
	/// </summary>
	[ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("000214e4-0000-0000-c000-000000000046")]
	public interface IContextMenu
	{
		[PreserveSig]
		int QueryContextMenu(UInt32 hMenu, UInt32 iMenu, int idCmdFirst, int idCmdLast, UInt32 uFlags);
		/// <summary>
		/// pici points to a CMINVOKECOMMANDINFO in unmanaged memory; a failing HRESULT here
		/// surfaces as an exception.
		/// </summary>
		void InvokeCommand(IntPtr pici);
		/// <summary>
		/// The string is written into the caller's buffer of cchMax characters; uFlags takes a GCS
		/// value that picks verb or help text, ANSI or Unicode.
		/// </summary>
		void GetCommandString(int idCmd, UInt32 uFlags, int pwReserved, IntPtr commandString, int cchMax);
	}

	/// <summary>
	/// The pointer position is a POINTL passed by value as one 64-bit integer, x in the low half
	/// and y in the high half.
	/// </summary>
	[ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("00000122-0000-0000-c000-000000000046")]
	public interface IDropTarget
	{
		[PreserveSig]
		int DragEnter(IDataObject pDataObj, int grfKeyState, Int64 pt, out UInt32 pdwEffect);
		[PreserveSig]
		int DragOver(int grfKeyState, Int64 pt, out UInt32 pdwEffect);
		[PreserveSig]
		int DragLeave();
		[PreserveSig]
		int Drop(IDataObject pDataObj, int grfKeyState, Int64 pt, ref UInt32 pdwEffect);
	}

	/// <summary>
	/// The OLE IDataObject up to QueryGetData; GetDataHere only keeps the vtable order.
	/// </summary>
	[ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("0000010e-0000-0000-c000-000000000046")]
	public interface IDataObject
	{
		/// <summary>
		/// HDropData fills only tymed and hGlobal of the returned medium.
		/// </summary>
		void GetData(ref FORMATETC format, out STGMEDIUM medium);
		void GetDataHere(ref FORMATETC format, ref STGMEDIUM medium);
		[PreserveSig]
		int QueryGetData(ref FORMATETC format);
	}

	#endregion Interfaces

	#region Structures

	/// <summary>
	/// cfFormat is a 16-bit field through its enum, so sequential layout pads it to 4 bytes as the
	/// native FORMATETC does.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct FORMATETC
	{
		public CLIPFORMAT cfFormat;
		public uint ptd;
		public DVASPECT dwAspect;
		public int lindex;
		public TYMED tymed;
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct STGMEDIUM
	{
		public TYMED tymed;
		public UInt32 hGlobal;
	}

	/// <summary>
	/// cbSize must be set from Marshal.SizeOf before the struct is passed, as the separator does;
	/// dwTypeData marshals as a Unicode string pointer because of CharSet.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet=CharSet.Unicode)]
	public struct MENUITEMINFO
	{
		public uint cbSize;
		public uint fMask;
		public uint fType;
		public uint fState;
		public int wID;
		public IntPtr hSubMenu;
		public IntPtr hbmpChecked;
		public IntPtr hbmpUnchecked;
		public IntPtr dwItemData;
		public string dwTypeData;
		public uint cch;
		public IntPtr hbmpItem;
	}

	/// <summary>
	/// CMINVOKECOMMANDINFO up to lpVerb, which holds the command offset in its low word.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct INVOKECOMMANDINFO
	{
		/// <summary>
		/// Program sets cbSize to the marshalled size of this shortened layout.
		/// </summary>
		public uint cbSize;
		public uint fMask;
		public IntPtr hwnd;
		public int verb;
	}

	/// <summary>
	/// Named only by Helpers.CreateProcess, which nothing calls.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public class StartupInfo
	{
	}

	[StructLayout(LayoutKind.Sequential)]
	public class ProcessInformation
	{
	}

	#endregion Structures

	#region Enums

	/// <summary>
	/// Backed by ushort to match the WORD cfFormat of FORMATETC.
	/// </summary>
	public enum CLIPFORMAT : ushort
	{
		CF_HDROP = 15
	}

	public enum DVASPECT : uint
	{
		DVASPECT_CONTENT = 1
	}

	public enum TYMED : uint
	{
		TYMED_HGLOBAL = 1
	}

	[Flags]
	public enum MIIM : uint
	{
		STATE = 0x1,
		ID = 0x2,
		TYPE = 0x10
	}

	public enum MFT : uint
	{
		STRING = 0x0,
		SEPARATOR = 0x800
	}

	public enum MFS : uint
	{
		ENABLED = 0x0
	}

	[Flags]
	public enum CMF : uint
	{
		EXPLORE = 0x4
	}

	/// <summary>
	/// Each W value is its A value with the Unicode bit 0x4 set.
	/// </summary>
	public enum GCS : uint
	{
		VERBA = 0x0,
		HELPTEXTA = 0x1,
		VERBW = 0x4,
		HELPTEXTW = 0x5
	}

	public enum HRESULT
	{
		S_OK = 0
	}

	/// <summary>
	/// ShellHost calls Drop only when DragOver reports an effect other than NONE.
	/// </summary>
	public enum DROPEFFECT : uint
	{
		NONE = 0,
		COPY = 1
	}

	#endregion Enums

	/// <summary>
	/// A separator line at the next position. It takes no command id and is never found by id.
	/// </summary>
	public class ContextMenuItemSeparator : ContextMenuItem
	{
		/// <summary>
		/// position moves on by one slot, while id stays unchanged, so the next item reuses the
		/// same command id.
		/// </summary>
		public override void InsertMenuItem(UInt32 hMenu, ref UInt32 position, ref int id)
		{
			MENUITEMINFO mif=new MENUITEMINFO();
			mif.fMask=(uint)MIIM.TYPE;
			mif.fType=(uint)MFT.SEPARATOR;
			mif.cbSize=(uint)Marshal.SizeOf(mif);
			Helpers.InsertMenuItem(hMenu, position, 1, ref mif);
			position++;
		}

		public override ContextMenuItem GetMenuItemWithId(int commandId)
		{
			return null;
		}
	}
}
