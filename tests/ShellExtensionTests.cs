using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using ContextMenuExtension;
using FFMediaPlayer;
using Xunit;

namespace FFPlayer.Tests
{
	public class ShellExtensionTests
	{
		/// <summary>
		/// These allocation and menu calls resolve against the library named here rather than the
		/// system DLLs.
		/// </summary>
		[DllImport("libwin32stub.so")]
		static extern uint GlobalAlloc(uint uFlags, UIntPtr dwBytes);
		[DllImport("libwin32stub.so")]
		static extern IntPtr GlobalLock(uint hMem);
		[DllImport("libwin32stub.so")]
		static extern uint CreatePopupMenu();

		/// <summary>The shell's side: the files as a CF_HDROP block.</summary>
		class HDropData : ContextMenuExtension.IDataObject
		{
			/// <summary>
			/// Handle of the block that GetData returns for every request.
			/// </summary>
			public uint hDrop;
			public HDropData(params string[] files)
			{
				// Joining on "\0" and appending two more gives each name its terminator plus the
				// empty name that ends the list. For two files this is "/m/a.wav\0/m/b.avi\0\0".
				byte[] names = Encoding.Unicode.GetBytes(string.Join("\0", files) + "\0\0");
				// The block holds a 20-byte header followed by the names.
				hDrop = GlobalAlloc(0x42, (UIntPtr)(20 + names.Length));
				IntPtr p = GlobalLock(hDrop);
				// The header's first field is the offset of the names, matching the copy to p +
				// 20. The field at 16 marks the names as wide, matching Encoding.Unicode.
				Marshal.WriteInt32(p, 0, 20);
				Marshal.WriteInt32(p, 16, 1);
				Marshal.Copy(names, 0, p + 20, names.Length);
			}
			/// <summary>
			/// The requested format is ignored, so callers must check QueryGetData first.
			/// </summary>
			public void GetData(ref FORMATETC format, out STGMEDIUM medium) { medium.tymed = TYMED.TYMED_HGLOBAL; medium.hGlobal = hDrop; }
			public void GetDataHere(ref FORMATETC format, ref STGMEDIUM medium) { }
			public int QueryGetData(ref FORMATETC format) { return format.cfFormat == CLIPFORMAT.CF_HDROP ? 0 : 1; }
		}

		/// <summary>The player's extension, stopping where it would call the running player.</summary>
		class Extension : FFMediaPlayer.FFPlayer
		{
			public ContextMenuItem Clicked;
			public string[] Dropped;
			public bool Shift, Ctrl;
			/// <summary>
			/// Set from either override, because the extension may reach them off the calling
			/// thread. Tests wait on it rather than reading the fields directly.
			/// </summary>
			public ManualResetEvent Done = new ManualResetEvent(false);
			protected override void OnMenuItemClick(ContextMenuItem item) { Clicked = item; Done.Set(); }
			protected override void OnOpenFiles(string[] files, bool shift, bool ctrl) { Dropped = files; Shift = shift; Ctrl = ctrl; Done.Set(); }
		}

		[Fact]
		public void ContextMenuListsThreeCommandsAndInvokesTheChosenOneOnTheSelection()
		{
			Extension ext = new Extension();
			IContextMenu menu = ext;
			Assert.Equal(0, ((IShellExtInit)ext).Initialize(IntPtr.Zero, Marshal.GetIUnknownForObject(new HDropData("/m/a.wav", "/m/b.avi")), 0));
			// Initialize must run first so that the menu has a selection. The return value counts
			// the three items added from first id 1.
			Assert.Equal(3, menu.QueryContextMenu(CreatePopupMenu(), 0, 1, 100, 0));
			Assert.Equal(new[] { "/m/a.wav", "/m/b.avi" }, ext.Files);
			// One 200-byte buffer is reused for all the command strings and then for the
			// INVOKECOMMANDINFO.
			IntPtr text = Marshal.AllocHGlobal(200);
			menu.GetCommandString(1, (uint)GCS.VERBW, 0, text, 200);
			Assert.Equal("Play as next in FF Player", Marshal.PtrToStringUni(text));
			menu.GetCommandString(1, (uint)GCS.VERBA, 0, text, 200);
			Assert.Equal("Play as next in FF Player", Marshal.PtrToStringAnsi(text));
			menu.GetCommandString(2, (uint)GCS.HELPTEXTW, 0, text, 200);
			Assert.Equal("Adds the files to the end of the playlist", Marshal.PtrToStringUni(text));
			INVOKECOMMANDINFO info = new INVOKECOMMANDINFO();
			// A small number in verb is taken as a command offset, not a verb string, so this
			// picks the item queried as 2 above.
			info.verb = 2;
			Marshal.StructureToPtr(info, text, false);
			menu.InvokeCommand(text);
			Assert.True(ext.Done.WaitOne(5000));
			Assert.Equal(2, ext.Clicked.CommandId);
		}

		[Fact]
		public void DropWithCtrlAddsTheDroppedFiles()
		{
			Extension ext = new Extension();
			HDropData data = new HDropData("/m/a.wav", "/m/b.avi");
			uint effect;
			// The key state 8 is what the extension must read as Ctrl and not Shift, as the last
			// assertion checks.
			ext.DragEnter(data, 8, 0, out effect);
			ext.DragOver(8, 0, out effect);
			Assert.Equal((uint)DROPEFFECT.COPY, effect);
			// Drop is handed the effects the source allows (copy, move and link) and answers the
			// one it performed.
			effect = 7;
			Assert.Equal(0, ext.Drop(data, 8, 0, ref effect));
			Assert.Equal((uint)DROPEFFECT.COPY, effect);
			Assert.True(ext.Done.WaitOne(5000));
			Assert.Equal(new[] { "/m/a.wav", "/m/b.avi" }, ext.Dropped);
			Assert.True(ext.Ctrl && !ext.Shift);
		}

		[Fact]
		public void FilesAddedToAPlayerTheShellStartedFollowItsRememberedPlaylist()
		{
			Install.WriteInstallPath();
			string remembered = Path.GetTempFileName(), added = Path.GetTempFileName();
			// The playlist's list view is static, so it is set before any Playlist or player is
			// created.
			Playlist.ListView = new ListView();
			Playlist saved = new Playlist();
			saved.Add(new[] { remembered });
			saved.Save();
			// The shell's part: it sends its command as soon as the player it started answers.
			System.Windows.Forms.Timer shell = new System.Windows.Forms.Timer { Interval = 1 };
			shell.Tick += delegate
			{
				// Returns null until the player has registered its remote, so the timer keeps
				// polling until then.
				MediaRemote remote = MediaRemote.GetMediaRemote(Process.GetCurrentProcess().Id);
				if (remote != null)
				{
					shell.Stop();
					remote.AddFiles(new[] { added });
				}
			};
			shell.Start();
			FFMediaPlayer.FFPlayer player = new FFMediaPlayer.FFPlayer(new[] { "/remote" });
			try
			{
				DateTime timeout = DateTime.Now.AddSeconds(5);
				// Pumping messages lets the timer tick and the remote call arrive. The wait gives
				// up after five seconds, and the assertions then fail.
				while (player.Playlist.Length < 2 && DateTime.Now < timeout)
				{
					Application.DoEvents();
				}
				Assert.Equal(new[] { remembered, added }, player.Playlist.Items.Select(i => i.File.FullName));
				Assert.Equal(2, Playlist.ListView.Items.Count);
			}
			finally
			{
				shell.Dispose();
				// Unregistering frees the remote for this process id, so that later tests can
				// register again.
				player.MediaRemote.Unregister();
			}
		}
	}
}
