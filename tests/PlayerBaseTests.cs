/*
 * Tests PlayerBase and the VMR9 player against small AVI files that WriteAvi builds in the temp
 * folder, and checks VideoFrame's rectangle arithmetic directly. Players live on a panel of a
 * shown form. The end-of-file test waits for NotifyForm to receive message 0x8001 before it reads
 * GetEvent. The screensaver test reads the state back with SystemParametersInfo from
 * libwin32stub.so.
 */
using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using CorePlayer;
using DirectShowLib;
using FFMediaPlayer;
using Xunit;

namespace FFPlayer.Tests
{
	public class PlayerBaseTests
	{
		/// <summary>
		/// Counts each 0x8001 message and passes every message on to the base WndProc, so the form
		/// otherwise behaves normally.
		/// </summary>
		private class NotifyForm : Form
		{
			public int Notified;

			protected override void WndProc(ref Message m)
			{
				if (m.Msg == 0x8001)
				{
					Notified++;
				}
				base.WndProc(ref m);
			}
		}

		/// <summary>A 1 s AVI header: 25 frames of 40 ms, 320x240, one strh per stream type given.</summary>
		internal static string WriteAvi(params string[] streams)
		{
			string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".avi");
			using (BinaryWriter w = new BinaryWriter(File.Create(file)))
			{
				w.Write(Encoding.ASCII.GetBytes("RIFF\0\0\0\0AVI LIST"));
				// The header list's size: 4 bytes for 'hdrl', 64 for the avih chunk (its tag plus
				// fifteen ints) and 76 for each stream list, matching what the loops below write.
				w.Write(4 + 64 + streams.Length * 76);
				w.Write(Encoding.ASCII.GetBytes("hdrlavih"));
				foreach (int v in new int[] { 56, 40000, 0, 0, 0, 25, 0, streams.Length, 0, 320, 240, 0, 0, 0, 0 })
				{
					w.Write(v);
				}
				foreach (string s in streams)
				{
					// Each stream is a strl list holding a 56-byte strh: four bytes for the given
					// type, then 52 zero bytes.
					w.Write(Encoding.ASCII.GetBytes("LIST\x44\0\0\0strlstrh\x38\0\0\0" + s));
					w.Write(new byte[52]);
				}
			}
			return file;
		}

		/// <summary>
		/// Shows the form with a panel before constructing the player, then passes Initialize that
		/// panel and a second form that is never shown here.
		/// </summary>
		private static T NewPlayer<T>(Form form) where T : PlayerBase, new()
		{
			Panel panel = new Panel();
			form.Controls.Add(panel);
			form.Show();
			T player = new T();
			player.Initialize(panel, new Form());
			return player;
		}

		[Fact]
		public void OpensSeeksAndReportsTheEndOfFile()
		{
			using (NotifyForm form = new NotifyForm())
			{
				PlayerBase player = NewPlayer<PlayerBase>(form);
				player.Open(WriteAvi("vids", "auds", "auds"));
				Assert.Equal(MediaStatus.Playing, player.Status);
				// Durations are in 100 ns units: 25 frames of 40 ms make 1 s, which is 10000000.
				Assert.Equal(10000000, player.Duration);
				Assert.True(player.HasVideo && player.HasAudio);
				Assert.Equal(320, player.VideoWidth);
				Assert.Equal(2, player.Streams.GetStreamCount(StreamType.Audio));

				// 0.51 s is nearest to the key frame at 0.52 s
				player.Pause();
				player.RelativePositionKeyframe = 0.51;
				Assert.Equal(5200000, player.CurrentPosition);

				// Seeks to 0.9 s and resumes, so the file reaches its end well inside the 5 s
				// wait.
				player.Seek(player.Duration - 1000000);
				player.Resume();
				DateTime timeout = DateTime.Now.AddSeconds(5);
				while (form.Notified == 0 && DateTime.Now < timeout)
				{
					Application.DoEvents();
				}
				// Exactly one notification arrives. GetEvent then returns 1, EventCode.Complete,
				// once and -1 when no event is left, and the position rests at the full duration.
				Assert.Equal(1, form.Notified);
				Assert.Equal(1, player.GetEvent());
				Assert.Equal(-1, player.GetEvent());
				Assert.Equal(player.Duration, player.CurrentPosition);
			}
		}

		[DllImport("libwin32stub.so")]
		private static extern bool SystemParametersInfo(uint uAction, uint uParam, ref uint lpvParam, uint flags);

		[Fact]
		public void ScreensaverIsOffWhileDisabledAndOnAgainAfterRestore()
		{
			uint active = 0;
			ScreenSaverPreventer.DisableScreenSaving();
			// Action 16 is SPI_GETSCREENSAVEACTIVE, which writes 0 or 1 into active.
			SystemParametersInfo(16, 0, ref active, 0);
			Assert.Equal(0u, active);
			ScreenSaverPreventer.RestoreScreenSaving();
			SystemParametersInfo(16, 0, ref active, 0);
			Assert.Equal(1u, active);
		}

		/// <summary>VMR9 with its source position recorded.</summary>
		private class Vmr9 : PlayerVMR9, IBasicVideo2
		{
			public int[] Source;
			/// <summary>
			/// Points basicVideo at this object, so ApplyVideoPosition's calls reach the recorders
			/// below instead of a renderer.
			/// </summary>
			public void Apply(VideoFrame frame) { basicVideo = this; ApplyVideoPosition(frame); }
			public int GetVideoSize(out int pWidth, out int pHeight) { pWidth = pHeight = 0; return 0; }
			public int SetSourcePosition(int Left, int Top, int Width, int Height) { Source = new[] { Left, Top, Width, Height }; return 0; }
			public int SetDestinationPosition(int Left, int Top, int Width, int Height) { return 0; }
			public int GetPreferredAspectRatio(out int plAspectX, out int plAspectY) { plAspectX = plAspectY = 0; return 0; }
		}

		[Fact]
		public void Vmr9ScalesTheWholeCroppedSourceWidthByThePixelAspect()
		{
			using (Form form = new Form())
			{
				Vmr9 player = NewPlayer<Vmr9>(form);
				player.Open(WriteAvi("vids"));
				player.Apply(new VideoFrame(320, 240, 4.0 / 3.0, 0.05f, 1.5, new Size(800, 400), VideoSizing.Fit));
				// Overscan 0.05 cuts 16 px of the 320 width from each side and 12 px of the 240
				// height from top and bottom, leaving 288x216. The pixel aspect of 1.5 scales the
				// whole cropped width, 288 × 1.5 = 432, giving left, top, width, height.
				Assert.Equal(new[] { 16, 12, 432, 216 }, player.Source);
			}
		}

		[Fact]
		public void FileTheGraphCannotRenderThrows()
		{
			string file = Path.GetTempFileName();
			File.WriteAllText(file, "RIFF text");
			using (Form form = new Form())
			{
				// The file starts with RIFF but holds no AVI, so rendering fails and Open surfaces
				// the failure as a COMException.
				Assert.Throws<COMException>(() => NewPlayer<PlayerBase>(form).Open(file));
			}
		}

		[Fact]
		public void FrameFitsOrCropsTheWindowAndCutsOverscanFromTheSource()
		{
			VideoFrame fit = new VideoFrame(320, 240, 4.0 / 3.0, 0.05f, 1, new Size(800, 400), VideoSizing.Fit);
			VideoFrame crop = new VideoFrame(320, 240, 4.0 / 3.0, 0, 1, new Size(800, 400), VideoSizing.Crop);
			// Fit: 4:3 inside 800x400 keeps the full height of 400, so the width is 533. That is
			// centred at (800 − 533) / 2 = 133, which puts the right edge at 666. The source is
			// cut by overscan to 16, 12, 304, 228.
			Assert.Equal(new[] { 133, 0, 666, 400 }, new[] { fit.DestinationRectangle.left, fit.DestinationRectangle.top, fit.DestinationRectangle.right, fit.DestinationRectangle.bottom });
			Assert.Equal(new[] { 16, 12, 304, 228 }, new[] { fit.SourceRectangle.left, fit.SourceRectangle.top, fit.SourceRectangle.right, fit.SourceRectangle.bottom });
			// Crop: the full width of 800 needs a 4:3 height of 600, centred from −100 to 500 so
			// the rest spills past the window.
			Assert.Equal(new[] { 0, -100, 800, 500 }, new[] { crop.DestinationRectangle.left, crop.DestinationRectangle.top, crop.DestinationRectangle.right, crop.DestinationRectangle.bottom });
		}
	}
}
