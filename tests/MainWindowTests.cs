/*
 * Tests the playlist, the skin renderer and the main player window against real files that MakeDir
 * lays out in a new temp folder. Playlist keeps its ListView in a static field, so each playlist
 * test assigns a fresh one before constructing. Every test that builds an FFPlayer unregisters its
 * MediaRemote in finally, so the next player can publish its own. The pointer tests write the
 * install path first and move a real pointer through xdotool.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using FFMediaPlayer;
using Microsoft.Win32;
using Xunit;

namespace FFPlayer.Tests
{
	public class MainWindowTests
	{
		/// <summary>
		/// Creates empty files a.wav, sub/b.wav and sub/c.m3u, plus list.m3u, which names sub/b.wav
		/// then a.wav by paths relative to its own folder. Each call uses a new random folder, so
		/// tests never share files.
		/// </summary>
		static string MakeDir()
		{
			string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			Directory.CreateDirectory(Path.Combine(dir, "sub"));
			foreach (string f in new[] { "a.wav", "sub/b.wav", "sub/c.m3u" })
				File.WriteAllText(Path.Combine(dir, f), "");
			File.WriteAllLines(Path.Combine(dir, "list.m3u"), new[] { "sub/b.wav", "a.wav" });
			return dir;
		}

		[Fact]
		public void PlaylistTakesFolderWithSubfoldersAndRelativeM3u()
		{
			string dir = MakeDir();
			Playlist.ListView = new ListView();
			Playlist p = new Playlist();
			p.Add(new[] { dir, Path.Combine(dir, "list.m3u") });
			// The folder gives a.wav and sub/b.wav, and the empty sub/c.m3u adds nothing. list.m3u
			// then adds its two entries, resolved against its own folder, for four items in all.
			Assert.Equal(new[] { "a.wav", "b.wav", "b.wav", "a.wav" }, p.Items.Select(i => i.Text));
			Assert.Equal(4, Playlist.ListView.Items.Count);
		}

		[Fact]
		public void PlaylistComesBackAfterRestart()
		{
			string dir = MakeDir();
			Playlist.ListView = new ListView();
			Playlist saved = new Playlist();
			saved.Add(new[] { Path.Combine(dir, "list.m3u") });
			// A new Playlist with a new ListView must get the same full paths back from Load.
			saved.Save();
			Playlist.ListView = new ListView();
			Playlist loaded = new Playlist();
			loaded.Load();
			Assert.Equal(saved.Items.Select(i => i.File.FullName), loaded.Items.Select(i => i.File.FullName));
			Assert.Equal(2, Playlist.ListView.Items.Count);
		}

		[Fact]
		public void MenuItemsRenderWithASkinLackingOverAndPushedImages()
		{
			// The scheme sets only a menu border, with no over or pushed images, and the item is
			// checked and selected. Drawing its text and check mark must work with those images
			// missing; the test passes if neither call throws.
			SkinScheme scheme = new SkinScheme();
			scheme.MenuBorder = new Pen(Color.Gray);
			SkinRenderer renderer = new SkinRenderer();
			renderer.Skin = new Skin { Scheme = scheme };
			ToolStripMenuItem item = new ToolStripMenuItem("Rounded") { Checked = true };
			new ContextMenuStrip().Items.Add(item);
			item.Select();
			using (Bitmap bitmap = new Bitmap(100, 24))
			using (Graphics g = Graphics.FromImage(bitmap))
			{
				renderer.DrawItemText(new ToolStripItemTextRenderEventArgs(g, item, item.Text, new Rectangle(26, 0, 74, 24), Color.Black, item.Font, TextFormatFlags.Default));
				renderer.DrawItemCheck(new ToolStripItemImageRenderEventArgs(g, item, new Rectangle(2, 0, 22, 22)));
			}
		}

		[Fact]
		public void PlaylistFollowsThePlayingTrackWhenRowsMoveComeOrGo()
		{
			string dir = MakeDir();
			string a = Path.Combine(dir, "a.wav");
			Playlist.ListView = new ListView();
			Playlist p = new Playlist();
			p.Add(new[] { a, Path.Combine(dir, "sub", "b.wav"), a });
			PlaylistItem playing = p.Items[1];
			p.CurrentIndex = 1;
			// As rows move or are inserted, CurrentFile must stay the same PlaylistItem object,
			// not whatever now sits at the old index.
			p.MoveItem(1, 3);
			Assert.Same(playing, p.CurrentFile);
			p.MoveItem(0, 3);
			Assert.Same(playing, p.CurrentFile);
			p.Insert(new[] { a }, 0);
			Assert.Same(playing, p.CurrentFile);
			// Removing the current row, the last of four, moves the current item to the row now at
			// index 2, which is the new last row.
			p.CurrentIndex = 3;
			p.RemoveAt(3);
			Assert.Same(p.Items[2], p.CurrentFile);
		}

		[Fact]
		public void PlaylistSkipsBlankM3uLinesAndShufflesInsertedTracksOnce()
		{
			string dir = MakeDir();
			string a = Path.Combine(dir, "a.wav"), list = Path.Combine(dir, "abs.m3u");
			// The blank lines are skipped, so the two absolute lines give exactly two items.
			File.WriteAllLines(list, new[] { a, "", a, "" });
			Playlist.ListView = new ListView();
			Playlist p = new Playlist();
			p.Add(new[] { list });
			Assert.Equal(2, p.Length);
			Settings.Shuffle = true;
			try
			{
				// With shuffle on, the inserted track joins the shuffle order. Three GetNext calls
				// over three items must visit each index exactly once, in any order.
				p.Insert(new[] { a }, 1);
				List<int> played = new List<int>();
				for (int i = 0; i < 3; i++)
				{
					p.GetNext();
					played.Add(p.CurrentIndex);
				}
				played.Sort();
				Assert.Equal(new[] { 0, 1, 2 }, played);
			}
			finally
			{
				Settings.Shuffle = false;
			}
		}

		/// <summary>
		/// Walks the control tree depth first and yields every ToolStrip at any depth, each one
		/// before the ToolStrips nested inside it.
		/// </summary>
		static IEnumerable<ToolStrip> ToolStrips(Control parent)
		{
			foreach (Control c in parent.Controls)
			{
				if (c is ToolStrip)
					yield return (ToolStrip)c;
				foreach (ToolStrip t in ToolStrips(c))
					yield return t;
			}
		}

		/// <summary>
		/// Runs one xdotool command, which needs an X display, and waits for it to exit. It then
		/// pumps messages for 300 ms so the form handles the resulting input before the caller
		/// checks.
		/// </summary>
		static void Pointer(string action)
		{
			Process.Start("xdotool", action).WaitForExit();
			DateTime end = DateTime.Now.AddMilliseconds(300);
			while (DateTime.Now < end)
				Application.DoEvents();
		}

		[Fact]
		public void DraggingAlongTheVolumeBarFollowsThePointer()
		{
			Install.WriteInstallPath();
			FFMediaPlayer.FFPlayer player = new FFMediaPlayer.FFPlayer(new string[0]);
			try
			{
				player.MainForm.Show();
				SkinnedProgressBar bar = ToolStrips(player.MainForm).SelectMany(t => t.Items.OfType<SkinnedToolStripProgressBar>()).Single().ProgressBar;
				// A no-op xdotool run whose message pumping lets the shown form lay itself out
				// before its screen coordinates are read.
				Pointer("sleep 0");
				// Pressing 4 px inside the right end must set the volume above 90. Dragging left
				// by the bar's full width, past its left end while the button is held, must bring
				// it below 10.
				Point right = bar.PointToScreen(new Point(bar.Width - 4, bar.Height / 2));
				Pointer("mousemove " + right.X + " " + right.Y + " mousedown 1");
				Assert.True(player.Volume > 90);
				Pointer("mousemove " + (right.X - bar.Width) + " " + right.Y);
				Pointer("mouseup 1");
				Assert.True(player.Volume < 10);
			}
			finally
			{
				player.MainForm.Hide();
				player.MediaRemote.Unregister();
			}
		}

		[Fact]
		public void AudioFileOpensWithUnknownFilesOffAndWinampQueryGivesPositionAndLength()
		{
			string file = Path.Combine(MakeDir(), "d.wav");
			using (BinaryWriter w = new BinaryWriter(File.Create(file)))
			{
				// 1 s of 8 kHz 8-bit mono
				w.Write(Encoding.ASCII.GetBytes("RIFF\x64\x1f\0\0WAVEfmt \x10\0\0\0\x01\0\x01\0\x40\x1f\0\0\x40\x1f\0\0\x01\0\x08\0data\x40\x1f\0\0"));
				w.Write(new byte[8000]);
			}
			// Registers .wav with perceived type audio, so the file still opens when
			// OpenUnknownFiles is off.
			using (RegistryKey key = Registry.ClassesRoot.CreateSubKey(".wav"))
				key.SetValue("PerceivedType", "audio");
			FFMediaPlayer.FFPlayer player = new FFMediaPlayer.FFPlayer(new string[0]);
			try
			{
				Settings.OpenUnknownFiles = false;
				player.OpenFiles(new[] { file });
				Assert.Equal(CorePlayer.MediaStatus.Playing, player.Status);

				player.Pause();
				// Positions are in 100 ns units, so 5000000 is 0.5 s. Message 0x400 is WM_USER,
				// which Winamp's IPC uses with the command in lParam; 105 asks for the position in
				// milliseconds when wParam is 0 and for the length in seconds when wParam is 1.
				// The answers are therefore 500 and 1 for this one-second file.
				player.CurrentPosition = 5000000;
				Message position = Message.Create(player.MainForm.Handle, 0x400, IntPtr.Zero, (IntPtr)105);
				Message length = Message.Create(player.MainForm.Handle, 0x400, (IntPtr)1, (IntPtr)105);
				player.HandleMessage(ref position);
				player.HandleMessage(ref length);
				Assert.Equal(500, position.Result.ToInt32());
				Assert.Equal(1, length.Result.ToInt32());
			}
			finally
			{
				Settings.OpenUnknownFiles = true;
				player.MediaRemote.Unregister();
			}
		}

		[Fact]
		public void PlaylistOfMissingFilesWithLoopGivesUpAfterEachFailedOnce()
		{
			string dir = MakeDir();
			FFMediaPlayer.FFPlayer player = new FFMediaPlayer.FFPlayer(new string[0]);
			try
			{
				// With loop and ignore-errors on, both entries are gone once the folder is
				// deleted. OpenFile must try each entry and return false instead of cycling, and
				// the two failed entries must stay in the playlist.
				Settings.PlaylistLoop = true;
				Settings.IgnoreErrors = true;
				player.ClearFiles();
				player.AddFiles(new[] { Path.Combine(dir, "a.wav"), Path.Combine(dir, "sub") });
				Directory.Delete(dir, true);
				Assert.False(player.OpenFile(player.Playlist.CurrentFile));
				Assert.Equal(2, player.Playlist.Length);

				// Two entries of one missing file are two failures; the file after them plays.
				dir = MakeDir();
				string missing = Path.Combine(dir, "b.wav");
				File.WriteAllText(missing, "");
				player.ClearFiles();
				player.Playlist.Add(new[] { missing, missing, PlayerBaseTests.WriteAvi("vids") });
				File.Delete(missing);
				player.OpenFile(player.Playlist.CurrentFile);
				Assert.Equal(CorePlayer.MediaStatus.Playing, player.Status);
				player.Stop();

				// Directory mode: the missing file's folder holds only files that fail too; then
				// files that play, of which the one next to the missing file opens; then the
				// folder itself is gone.
				Settings.DirectoryMode = true;
				File.Delete(Path.Combine(dir, "list.m3u"));
				File.WriteAllText(Path.Combine(dir, "c.wav"), "");
				File.WriteAllText(missing, "");
				player.ClearFiles();
				player.AddFiles(new[] { missing });
				File.Delete(missing);
				Assert.False(player.OpenFile(player.Playlist.CurrentFile));
				File.Copy(PlayerBaseTests.WriteAvi("vids"), Path.Combine(dir, "c.avi"));
				File.Copy(PlayerBaseTests.WriteAvi("vids"), Path.Combine(dir, "d.avi"));
				File.WriteAllText(missing, "");
				player.ClearFiles();
				player.AddFiles(new[] { missing });
				File.Delete(missing);
				player.OpenFile(player.Playlist.CurrentFile);
				Assert.Equal("c.avi", player.Playlist.CurrentFile.File.Name);
				player.Stop();
				// With the folder deleted, even with loop on, OpenFile has nothing left to try and
				// must return false.
				Directory.Delete(dir, true);
				Assert.False(player.OpenFile(player.Playlist.CurrentFile));
			}
			finally
			{
				player.MediaRemote.Unregister();
			}
		}

		[Fact]
		public void SlideShowStartsWithNoImages()
		{
			// No images are added, so Start and Stop must run on an empty show without throwing.
			SlideShow.Initialize(new Panel());
			SlideShow.Start();
			SlideShow.Stop();
		}

		[Fact]
		public void AspectComboShowsTheLastRatioAlone()
		{
			FFMediaPlayer.FFPlayer player = new FFMediaPlayer.FFPlayer(new string[0]);
			try
			{
				// Setting a second ratio must replace the first in the combo's text, not add to
				// it. The combo is a private field, so it is read by reflection.
				player.AspectRatio = 4.0 / 3.0;
				player.AspectRatio = 16.0 / 9.0;
				ToolStripComboBox combo = (ToolStripComboBox)typeof(MainForm).GetField("mitAspectCombo", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(player.MainForm);
				Assert.Equal((16.0 / 9.0).ToString(), combo.Text);
			}
			finally
			{
				player.MediaRemote.Unregister();
			}
		}

		[Fact]
		public void WheelZoomIsKeptWhenTheWindowIsSizedAgain()
		{
			Install.WriteInstallPath();
			FFMediaPlayer.FFPlayer player = new FFMediaPlayer.FFPlayer(new string[0]);
			try
			{
				player.MainForm.Show();
				player.OpenFiles(new[] { PlayerBaseTests.WriteAvi("vids") });
				player.Pause();
				Pointer("sleep 0");
				int width = player.MainForm.Width;
				Point video = player.MainForm.PointToScreen(new Point(width / 2, player.MainForm.Height / 3));
				// In X, button 5 is the wheel turned down; over the video it must make the window
				// wider.
				Pointer("mousemove " + video.X + " " + video.Y + " click 5");
				Assert.True(player.MainForm.Width > width);
				width = player.MainForm.Width;
				// Sizing again from the same state must keep the wheel zoom, within 4 px.
				player.MainForm.UpdateSize();
				Assert.InRange(player.MainForm.Width, width - 4, width + 4);
			}
			finally
			{
				player.MainForm.Hide();
				player.MediaRemote.Unregister();
			}
		}
	}
}
