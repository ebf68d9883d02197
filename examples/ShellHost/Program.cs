using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using ContextMenuExtension;
using FFMediaPlayer;

namespace ShellHost
{
	/// <summary>
	/// Explorer's part for FF Player's shell extension, which has no Explorer here:
	/// ShellHost open|insert|add|list files...   the context menu, then the chosen command
	/// ShellHost drop [/shift|/ctrl] files...    files dropped on FF Player
	/// </summary>
	class Program
	{
		[DllImport("kernel32.dll")]
		static extern uint GlobalAlloc(uint uFlags, UIntPtr dwBytes);
		[DllImport("kernel32.dll")]
		static extern IntPtr GlobalLock(uint hMem);
		[DllImport("kernel32.dll")]
		static extern bool GlobalUnlock(uint hMem);
		[DllImport("user32.dll")]
		static extern uint CreatePopupMenu();
		[DllImport("shell32.dll", CharSet=CharSet.Unicode)]
		static extern IntPtr ILCreateFromPath(string path);

		const uint GHND=0x42;
		const int MK_SHIFT=4, MK_CONTROL=8;

		/// <summary>
		/// The selection as CF_HDROP: a DROPFILES header (pFiles 20, fWide 1), then the names.
		/// </summary>
		class HDropData : ContextMenuExtension.IDataObject
		{
			uint hDrop;

			public HDropData(string[] files)
			{
				byte[] names=Encoding.Unicode.GetBytes(string.Join("\0", files)+"\0\0");
				hDrop=GlobalAlloc(GHND, (UIntPtr)(20+names.Length));
				IntPtr p=GlobalLock(hDrop);
				Marshal.WriteInt32(p, 0, 20);
				Marshal.WriteInt32(p, 16, 1);
				Marshal.Copy(names, 0, p+20, names.Length);
				GlobalUnlock(hDrop);
			}

			public void GetData(ref FORMATETC format, out STGMEDIUM medium)
			{
				medium.tymed=TYMED.TYMED_HGLOBAL;
				medium.hGlobal=hDrop;
			}

			public void GetDataHere(ref FORMATETC format, ref STGMEDIUM medium)
			{
			}

			public int QueryGetData(ref FORMATETC format)
			{
				return format.cfFormat==CLIPFORMAT.CF_HDROP ? 0 : unchecked((int)0x80040064);
			}
		}

		static void Main(string[] args)
		{
			int keys=args[0]!="drop" ? 0 : args[1]=="/shift" ? MK_SHIFT : args[1]=="/ctrl" ? MK_CONTROL : 0;
			string[] files=new string[args.Length-(keys==0 ? 1 : 2)];
			for (int i=0;i<files.Length;i++)
				files[i]=Path.GetFullPath(args[args.Length-files.Length+i]);
			HDropData data=new HDropData(files);
			object extension=new FFPlayer();

			if (args[0]=="drop")
			{
				// As Explorer: the drop happens only where the target offered an effect while dragging.
				IDropTarget target=(IDropTarget)extension;
				uint effect;
				target.DragEnter(data, keys, 0, out effect);
				target.DragOver(keys, 0, out effect);
				if (effect!=(uint)DROPEFFECT.NONE)
					target.Drop(data, keys, 0, ref effect);
			}
			else
			{
				IntPtr folder=ILCreateFromPath(Path.GetDirectoryName(files[0]));
				((IShellExtInit)extension).Initialize(folder, Marshal.GetIUnknownForObject(data), 0);
				IContextMenu menu=(IContextMenu)extension;
				int count=menu.QueryContextMenu(CreatePopupMenu(), 0, 1, 0x7fff, 0);
				IntPtr text=Marshal.AllocHGlobal(512);
				for (int i=0;i<count;i++)
				{
					menu.GetCommandString(i, (uint)GCS.VERBW, 0, text, 512);
					string verb=Marshal.PtrToStringUni(text);
					menu.GetCommandString(i, (uint)GCS.HELPTEXTW, 0, text, 512);
					Console.WriteLine("{0}: {1} - {2}", i, verb, Marshal.PtrToStringUni(text));
				}
				INVOKECOMMANDINFO info=new INVOKECOMMANDINFO();
				info.cbSize=(uint)Marshal.SizeOf(info);
				info.verb=Array.IndexOf(new string[] {"open", "insert", "add"}, args[0]);
				if (info.verb<0) return;
				IntPtr pici=Marshal.AllocHGlobal((int)info.cbSize);
				Marshal.StructureToPtr(info, pici, false);
				menu.InvokeCommand(pici);
			}
			// Explorer outlives the command, which runs on a pool thread: wait until the pool is idle.
			int workers, ports, maxWorkers;
			do
			{
				Thread.Sleep(500);
				ThreadPool.GetAvailableThreads(out workers, out ports);
				ThreadPool.GetMaxThreads(out maxWorkers, out ports);
			} while (workers<maxWorkers);
		}
	}
}
