/*
 * Checks that media keys sent through xdotool reach a running player and switch it between
 * playing, paused and stopped. It also checks that a separate player process still exits on Alt+F4
 * after such a key. Press sends a key to the display rather than to the player's window, then
 * pumps messages for up to 3 s until the expected status appears.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using CorePlayer;
using Xunit;

namespace FFPlayer.Tests
{
	public class MediaKeysTests
	{
		/// <summary>
		/// Runs once before any test in the class, so every player built here finds an install
		/// path.
		/// </summary>
		static MediaKeysTests()
		{
			Install.WriteInstallPath();
		}

		private static void Press(FFMediaPlayer.FFPlayer player, string key, MediaStatus expected)
		{
			Process.Start("xdotool", "key " + key).WaitForExit();
			DateTime timeout = DateTime.Now.AddSeconds(3);
			while (player.Status != expected && DateTime.Now < timeout)
			{
				Application.DoEvents();
			}
			Assert.Equal(expected, player.Status);
		}

		[Fact]
		public void MediaKeysPressedElsewhereReachThePlayerThroughTheHook()
		{
			string wav = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".wav");
			using (BinaryWriter w = new BinaryWriter(File.Create(wav)))
			{
				// 8 kHz 8-bit mono, 10 s of samples
				w.Write(System.Text.Encoding.ASCII.GetBytes("RIFF\0\0\0\0WAVEfmt \x10\0\0\0\x01\0\x01\0\x40\x1f\0\0\x40\x1f\0\0\x01\0\x08\0data"));
				// The data chunk's length is written on its own as a little-endian 32-bit integer,
				// matching the 80000 sample bytes that follow.
				w.Write(80000);
				w.Write(new byte[80000]);
			}
			FFMediaPlayer.FFPlayer player = new FFMediaPlayer.FFPlayer(new[] { wav });
			try
			{
				Assert.Equal(MediaStatus.Playing, player.Status);
				Press(player, "XF86AudioPlay", MediaStatus.Paused);
				Press(player, "XF86AudioPlay", MediaStatus.Playing);
				Press(player, "XF86AudioStop", MediaStatus.Stopped);
			}
			finally
			{
				// One remote object per process: the next player in this run publishes its own.
				player.MediaRemote.Unregister();
			}
		}

		[Fact]
		public void PlayerProcessEndsOnExitAfterAMediaKey()
		{
			// A display of its own: the players of this process hold the media keys of the tests' display.
			string run = "mono FFPlayer.exe /remote & w=$(xdotool search --sync --onlyvisible --name 'FF Player'); "
				+ "xdotool key XF86AudioPlay; xdotool key --window $w alt+F4; wait";
			ProcessStartInfo start = new ProcessStartInfo("xvfb-run", "-a bash -c \"" + run + "\"");
			start.UseShellExecute = false;
			start.WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory;
			bool ended = Process.Start(start).WaitForExit(30000);
			// A player still running after 30 s is killed by its command line so it does not
			// outlive the run; the assert below then fails.
			if (!ended)
			{
				Process.Start("pkill", "-f \"^mono FFPlayer.exe /remote\"").WaitForExit();
			}
			Assert.True(ended);
		}
	}
}
