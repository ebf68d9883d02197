using System;
using System.Drawing;
using System.Text;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.ComponentModel;

namespace ContextMenuExtension
{
	/// <summary>
	/// One entry of the shell menu. Lookups match on the commandId given at construction; menuId
	/// only records the id this item was given when inserted.
	/// </summary>
	public class ContextMenuItem
	{
		#region Variables

		private int menuId;
		private int commandId;
		protected string text=string.Empty;
		private string help=string.Empty;

		#endregion Variables
	
		#region Functions

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="text">The caption of the menu item</param>
		/// <param name="help">Displayed in the menu's status bar, when the item is selected.</param>
		/// <param name="commandId">ID of the menu item. -1 for submenus</param>
		public ContextMenuItem(string text,string help,int commandId)
		{
			this.text=text;
			this.help=help;
			this.commandId=commandId;
		}

		/// <summary>
		/// Constructor
		/// </summary>
		public ContextMenuItem()
		{
		}

		/// <summary>
		/// Inserts the menu item into the shell context menu
		/// </summary>
		/// <param name="hMenu">HMENU: Handle to the context menu</param>
		/// <param name="position">Position where to insert the item</param>
		/// <param name="id">The first command ID to use</param>
		public virtual void InsertMenuItem(UInt32 hMenu,ref UInt32 position,ref int id)
		{		
			MENUITEMINFO mif=new MENUITEMINFO();
			mif.fMask=(uint) (MIIM.STATE | MIIM.ID | MIIM.TYPE);
			// The menu gets the running id from the caller, not commandId, so the two need not be
			// equal.
			mif.wID=id;			
			mif.fType = (uint)MFT.STRING;
			mif.dwTypeData =text;
			// cch is the caption length in characters, without a terminator.
			mif.cch=(uint)text.Length;
			mif.fState=(uint)MFS.ENABLED;
			mif.cbSize=(uint)Marshal.SizeOf(mif);

			Helpers.InsertMenuItem(hMenu,position,1, ref mif);
			// Both counters are by ref, so the next item continues from here. With a first id of
			// 100, three items take 100, 101 and 102 and the caller is left with 103.
			menuId=id++;
			position++;
		}
		
		/// <summary>
		/// Searches by ID for this menu item
		/// </summary>
		/// <param name="commandId">The ID to search for</param>
		/// <returns>returns the menu item, if found, null otherwise</returns>
		public virtual ContextMenuItem GetMenuItemWithId(int commandId)
		{
			// This is an exact match only; a derived item can override this to search its own
			// children.
			if (this.commandId==commandId) return this;
			return null;		
		}

		#endregion Functions
	
		#region Properties
		
		//Property Text
		public string Text
		{
			get {return text;}
		}

		//Property Help
		public string Help
		{
			get {return help;}
		}

		//Property CommandId
		public int CommandId
		{
			get {return commandId;}
		}

		#endregion Properties

	}

	/// <summary>
	/// Abstract base for the shell extension. Initialize runs first and stores the drop handle and
	/// folder. QueryContextMenu reads the file list from that handle, so it depends on Initialize
	/// having run.
	/// </summary>
	public abstract class ContextMenuWrapper : IShellExtInit, IContextMenu, IDropTarget
	{
		private delegate void OnMenuItemClickDelegate(ContextMenuItem item);
		private delegate void OnOpenFilesDelegate(string[] files, bool shift, bool ctrl);

		/// <summary>
		/// This is the CF_HDROP handle taken in Initialize. It stays zero if the shell passed no
		/// data object.
		/// </summary>
		private UInt32 m_hDrop;

		#region Properties

		private ContextMenuItem[] menuItems;
		//Property MenuItems
		public ContextMenuItem[] MenuItems
		{
			get{return menuItems;}
			set{menuItems=value;}
		}

		private string folder;
		//Property Folder
		public string Folder
		{
			get{return folder;}
		}

		/// <summary>
		/// This is filled only in QueryContextMenu, so Files is still unset while InitializeMenu
		/// runs.
		/// </summary>
		private string[] files;
		//Property Files
		public string[] Files
		{
			get{return files;}
		}
		#endregion Properties

		/// <summary>
		/// Constructor.
		/// </summary>
		protected ContextMenuWrapper()
		{
		}
		
		/// <summary>
		/// Called before the context menu is displayed.
		/// </summary>
		protected abstract void OnQueryContextMenu();

		/// <summary>
		/// Called upon Initialize.
		/// </summary>
		protected abstract void InitializeMenu();

		/// <summary>
		/// Called when a menu item is chosen.
		/// </summary>
		/// <param name="item">The clicked menu item</param>
		protected abstract void OnMenuItemClick(ContextMenuItem item);		

		/// <summary>
		/// Called when files are opened inline
		/// </summary>
		/// <param name="files">List of files supplied by the shell</param>
		/// <param name="shift">shift key state</param>
		/// <param name="ctrl">ctrl key state</param>
		protected abstract void OnOpenFiles(string[] files, bool shift, bool ctrl);

		/// <summary>
		/// This method is called before the context menu is shown.
		/// </summary>
		/// <param name="hMenu">Handle to the context's menu</param>
		/// <param name="iMenu">Position where to insert items</param>
		/// <param name="idCmdFirst">The lowest command ID that can be used</param>
		/// <param name="idCmdLast">The highest command ID that can be used.</param>
		/// <param name="uFlags">This is set to 0, unless I've specified something different in the registry key</param>
		int IContextMenu.QueryContextMenu(UInt32 hMenu, UInt32 iMenu, int idCmdFirst, int idCmdLast, UInt32 uFlags)
		{
			int nMenuItemsAdded=0;

			try
			{
				// Items are added only for a plain menu (no low-nibble flags) or when CMF_EXPLORE
				// is set. Any other request adds nothing and returns 0.
				if ((uFlags & 0xF)==0 || (uFlags & (uint)CMF.EXPLORE) != 0)
				{
					// Index UInt32.MaxValue asks DragQueryFile for the file count instead of a
					// name.
					UInt32 fileCount=Helpers.DragQueryFile(m_hDrop, UInt32.MaxValue, null, 0);
					files=new String[fileCount];
					for (int i=0;i<fileCount;i++)
					{
					        // With a null buffer the length comes back without the terminator, so
					        // one is added. For "C:\a.mp4" the length is 8 and the capacity is 9.
					        UInt32 charCount = Helpers.DragQueryFile (m_hDrop, (UInt32) i, null, 0) + 1;

                        		StringBuilder fileName = new StringBuilder ((int) charCount);

					        Helpers.DragQueryFile (m_hDrop, (UInt32) i, fileName, fileName.Capacity);

					        files[i] = fileName.ToString ();
					}

					// This runs after Files is filled and before insertion, so a derived class can
					// choose MenuItems from the selection.
					OnQueryContextMenu();

					//Insert the menuItem
					int nextCommand=CreateMenuItems(hMenu,iMenu, idCmdFirst);

					//Return an HRESULT value with the severity set to SEVERITY_SUCCESS. 
					//Set the code value to the offset of the largest command identifier that was assigned, plus one. 
					nMenuItemsAdded=nextCommand-idCmdFirst;
				}
			}
			catch (Exception)
			{
				// -1 has the failure bit set, so the shell treats the menu as not extended.
				return -1;
			}
						
			return(nMenuItemsAdded);
		}

		/// <summary>
		/// When the user chooses a menu item that was registered by your shell extension, the shell sends the WM_COMMAND message to the owner window. See Handling Menu Messages. The shell then calls GetCommandString with the idCmd parameter set to the offset value of the menu item.
		/// </summary>
		/// <param name="idCmd">ID of the command</param>
		/// <param name="uFlags">Can be one of: GCS_HELPTEXTA, GCS_HELPTEXTW, GCS_VALIDATEA, GCS_VALIDATEW, GCS_VERBA, or GCS_VERBW</param>
		/// <param name="pwReserved">Do not use</param>
		/// <param name="commandString">Address of a null-terminated string buffer that receives the string. If uFlags is set to GCS_VERBA or GCS_VERBW, pwszName points to a null-terminated Unicode string even in the non-Unicode version of this method. </param>
		/// <param name="cchMax">Size of the buffer specified by pszName</param>
		void IContextMenu.GetCommandString(int idCmd, UInt32 uFlags, int pwReserved, IntPtr commandString, int cchMax)
		{
			ContextMenuItem item=GetItemWithId(idCmd);
			if (item!=null)
			{
				// Validate requests match no case and leave the buffer untouched.
				switch (uFlags)
				{
					case (uint)GCS.VERBA:
						FillCommandString(commandString,item.Text, cchMax,false);
						break;
					case (uint)GCS.VERBW:
						FillCommandString(commandString,item.Text, cchMax,true);
						break;
					case (uint)GCS.HELPTEXTA:
						FillCommandString(commandString,item.Help, cchMax, false);
						break;
					case (uint)GCS.HELPTEXTW:
						FillCommandString(commandString,item.Help, cchMax, true);
						break;
				}
			}
		}

		/// <summary>
		/// Called by the shell after the user has chosen a menu item that was registered by your handler. 
		/// </summary>
		/// <param name="pici">Pointer to a structure that contains information about the command</param>
		void IContextMenu.InvokeCommand(IntPtr pici)
		{
			try
			{
				// The struct is resolved by its full name. Renaming it or moving its namespace
				// makes this fail, and the catch silently drops the click.
				Type commandInfoType=Type.GetType("ContextMenuExtension.INVOKECOMMANDINFO");									
				INVOKECOMMANDINFO commandInfo=(INVOKECOMMANDINFO)Marshal.PtrToStructure(pici,commandInfoType);
				ContextMenuItem item=GetItemWithId(commandInfo.verb);
				if (item!=null)
				{
					(new OnMenuItemClickDelegate(OnMenuItemClick)).BeginInvoke(item,null,null);
				}
			}
			catch(Exception)
			{
			}
		}

		/// <summary>
		/// Initialize function
		/// </summary>
		/// <param name="pidlFolder">Address of an ITEMIDLIST structure that identifies the folder that contains the item</param>
		/// <param name="lpdobj">Pointer to an IDataObject interface object that can be used to retrieve the object's data</param>
		/// <param name="hKeyProgID">A registry key handle that can be used to retrieve the item's file class</param>
		/// <returns>S_OK on success, -1 on failure.</returns>
		int IShellExtInit.Initialize(IntPtr pidlFolder, IntPtr lpdobj, UInt32 hKeyProgID)
		{
			try
			{
				// A null data object still returns S_OK, but Folder keeps its old value and
				// InitializeMenu is not called.
				if (lpdobj!=IntPtr.Zero)
				{
					IDataObject dataObject=(IDataObject)Marshal.GetObjectForIUnknown(lpdobj);
				
					//CLIPBOARD FORMAT DATA DESCRIPTION									
					//Container for a description of the supplied data.
					FORMATETC format=new FORMATETC();
					format.cfFormat=CLIPFORMAT.CF_HDROP;
					format.ptd=0;
					format.dwAspect = DVASPECT.DVASPECT_CONTENT;
					// An lindex of -1 asks for all of the data, not one piece of it.
					format.lindex = -1;
					format.tymed = TYMED.TYMED_HGLOBAL;
														
					//STORAGE MEDIUM DATA 
					//STGMEDIUM: Container for storage medium data and the method used to transfer that data.
					STGMEDIUM medium=new STGMEDIUM();
				
					//Retrieves data described by the specified FORMATETC structure
					dataObject.GetData(ref format,out medium);
					// Only the handle is kept; the file names are read from it later.
					m_hDrop=medium.hGlobal;
					if (pidlFolder!=IntPtr.Zero)
					{
						// 4096 characters is the path buffer handed to SHGetPathFromIDList.
						StringBuilder path=new StringBuilder(4096);
						Helpers.SHGetPathFromIDList(pidlFolder, path);
						folder=path.ToString();
					}
					else
						folder=null;

					// Folder is already set here, but Files is not.
					InitializeMenu();
				}
			}			
			catch(Exception)
			{
				return -1;
			}
			return((int)HRESULT.S_OK);
		}

		/// <summary>
		/// Called when a drag operation enters the Shell folder. 
		/// </summary>
		/// <param name="pDataObj">Pointer to an IDataObject interface that/ contains the data being transferred.</param>
		/// <param name="grfKeyState">Current state of the modifier keys as represented in the MK enumeration</param>
		/// <param name="pt">Cursor location in screen coordinates.</param>
		/// <param name="pdwEffect">Pointer to a DWORD value that contains the drag-and-drop effect flags. (DROPEFFECT enum)</param>
		/// <returns></returns>
		public int DragEnter(IDataObject pDataObj,int grfKeyState,Int64 pt,out UInt32 pdwEffect)
		{
			// Copy is offered whatever the data object holds; the format is checked only in Drop.
			pdwEffect=(uint)DROPEFFECT.COPY;
			return 0;
		}

		/// <summary>
		/// Called repeatedly in a drag-and-drop operation as long as the object being dragged remains within the Shell folder. 
		/// </summary>
		/// <param name="grfKeyState">Current state of the modifier keys as represented in the MK enumeration.</param>
		/// <param name="pt">Cursor location in screen coordinates.</param>
		/// <param name="pdwEffect">Pointer to a DWORD value that contains the drag-and-drop effect flags. </param>
		/// <returns></returns>
		public int DragOver(int grfKeyState, Int64 pt, out UInt32 pdwEffect)
		{
			pdwEffect=(uint)DROPEFFECT.COPY;
			return 0;
		}

		/// <summary>
		/// Called when the drag operation for the Shell object was cancelled or when the object was dropped. 
		/// </summary>
		/// <returns></returns>
		public int DragLeave()
		{			
			return 0;
		}

		/// <summary>
		/// Called when the file is dragged into our folder
		/// </summary>
		/// <param name="pDataObj">Pointer to an IDataObject interface that/ contains the data being transferred.</param>
		/// <param name="grfKeyState">Current state of the modifier keys as represented in the MK enumeration</param>
		/// <param name="pt">Cursor location in screen coordinates.</param>
		/// <param name="pdwEffect">Pointer to a DWORD value that contains the drag-and-drop effect flags. (DROPEFFECT enum)</param>
		/// <returns></returns>
		public int Drop(IDataObject pDataObj, int grfKeyState, Int64 pt, ref UInt32 pdwEffect)
		{
			try
			{
				//CLIPBOARD FORMAT DATA DESCRIPTION									
				//Container for a description of the supplied data.
				FORMATETC format=new FORMATETC();
				format.cfFormat=CLIPFORMAT.CF_HDROP;
				format.ptd=0;
				format.dwAspect = DVASPECT.DVASPECT_CONTENT;
				format.lindex = -1;
				format.tymed = TYMED.TYMED_HGLOBAL;

				//Check if any files of our wanted format is supported.
				int hr=pDataObj.QueryGetData(ref format);
				// S_OK (0) means CF_HDROP is available. Any other format is ignored and Drop still
				// returns 0, with no effect performed.
				pdwEffect=(uint)DROPEFFECT.NONE;
				if (hr==(int)HRESULT.S_OK)
				{
					//STORAGE MEDIUM DATA 
					//STGMEDIUM: Container for storage medium data and the method used to transfer that data.
					STGMEDIUM medium=new STGMEDIUM();
				
					//Retrieves data described by the specified FORMATETC structure
					pDataObj.GetData(ref format,out medium);

					UInt32 fileCount=Helpers.DragQueryFile(medium.hGlobal, UInt32.MaxValue, null, 0);

					string[] files=new String[fileCount];
					for (int i=0;i<fileCount;i++)
					{
					        UInt32 charCount = Helpers.DragQueryFile (medium.hGlobal, (UInt32) i, null, 0) + 1;

                        		StringBuilder fileName = new StringBuilder ((int) charCount);

					        Helpers.DragQueryFile (medium.hGlobal, (UInt32) i, fileName, fileName.Capacity);

					        files[i] = fileName.ToString ();
					}

					// The keys held at the drop come in grfKeyState (MK_SHIFT 4, MK_CONTROL 8), not in
					// this thread's key state, which is the host's own under Mono.
					int keys=grfKeyState & 0xC;
					(new OnOpenFilesDelegate(OnOpenFiles)).BeginInvoke(files, keys==4, keys==8, null, null);
					// The files are copied into the playlist; the source keeps them.
					pdwEffect=(uint)DROPEFFECT.COPY;
				}
			}
			catch
			{
				return -1;
			}
	
			return 0;
		}

		#region Helper Functions

		/// <summary>
		/// Creates Menu Items
		/// </summary>
		/// <param name="hMenu">Menu handle</param>
		/// <param name="position">The position of the first new item. Zero indexed.</param>
		/// <param name="firstCmd">The first ID number of the new items</param>
		/// <returns>Returns the ID after the last menuitem in the tree</returns>
		private int CreateMenuItems(UInt32 hMenu,UInt32 position,int firstCmd)
		{
			// With no items, nothing is inserted and firstCmd comes back unchanged, so
			// QueryContextMenu reports 0.
			if (menuItems!=null)
			{
				foreach(ContextMenuItem item in menuItems)
				{
					item.InsertMenuItem(hMenu, ref position, ref firstCmd);
				}
			}
			// This is one past the last id assigned, which makes the difference from idCmdFirst
			// the item count.
			return firstCmd;
		}
				
		/// <summary>
		/// Searches the menu tree for the item with a specific ID
		/// </summary>
		/// <param name="id">ID to look for</param>
		/// <returns>Returns the menu item found. Null otherwise.</returns>
		private ContextMenuItem GetItemWithId(int id)
		{
			ContextMenuItem item=null;
			// MenuItems must be set before the shell calls GetCommandString or InvokeCommand.
			foreach(ContextMenuItem mi in menuItems)
			{
				item=mi.GetMenuItemWithId(id);
				// The first match wins, so a duplicate commandId resolves to the earliest item.
				if (item!=null) break;
			}
			return item;
		}

		/// <summary>
		/// Fills the command description with a Unicode or ANSI description.
		/// </summary>
		/// <param name="commandString">The pointer of the command string. Is passed to us by the OS</param>
		/// <param name="text">The text to fill in.</param>
		/// <param name="maxSize">Maximum number of bytes allowed in commandString</param>
		/// <param name="unicode">Should we fill the string or the wstring?</param>
		private void FillCommandString(IntPtr commandString, string text, int maxSize, bool unicode)
		{
			if (unicode)
			{
				// For maxSize 10, at most 3 characters are kept, then two nulls are added: 5
				// UTF-16 units, or 10 bytes.
				if (text.Length>maxSize/2-2)
				{
					text=text.Substring(0,maxSize/2-2);
				}
				text+='\0';
				text+='\0';
				byte[] bytes=System.Text.Encoding.Unicode.GetBytes(text);							
				Marshal.Copy(bytes,0,commandString,bytes.Length);
			}
			else
			{				
				// ANSI bytes, always ending in '\0'. For maxSize 5 and an 8-character text, 4
				// characters plus '\0' remain.
				if (text.Length>maxSize-1)
				{
					text=text.Substring(0,maxSize-1);
				}
				text+='\0';
				byte[] bytes=System.Text.Encoding.Default.GetBytes(text);
				Marshal.Copy(bytes,0,commandString,bytes.Length);
			}
		}
		#endregion Helper Functions
	}
}
