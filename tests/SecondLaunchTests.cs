/*
 * Tests how a second start reaches a running player through the MediaRemote a player publishes
 * under its process id. Files given to the remote join the running playlist. A second real process
 * hands over names relative to its own folder. The remote cannot be found before the player has
 * its main form. Each test that builds a player unregisters the remote in finally so the next can
 * publish one.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using FFMediaPlayer;
using Xunit;

namespace FFPlayer.Tests
{
	public class SecondLaunchTests
	{
		static SecondLaunchTests()
		{
			Install.WriteInstallPath();
		}

		[Fact]
		public void SecondStartAddsItsFilesThroughTheRunningPlayersRemote()
		{
			FFMediaPlayer.FFPlayer player = new FFMediaPlayer.FFPlayer(new string[0]);
			try
			{
				// A playlist that an earlier test saved comes back with the player.
				player.ClearFiles();
				string file = Path.GetTempFileName();
				MediaRemote remote = MediaRemote.WaitGetMediaRemote(Process.GetCurrentProcess().Id, 5);
				// "/a" is a switch, not a file, and the same file named twice gives two items, so
				// the playlist must reach 2.
				remote.AddFiles(new[] { "/a", file, file });
				DateTime timeout = DateTime.Now.AddSeconds(3);
				while (player.Playlist.Length < 2 && DateTime.Now < timeout)
				{
					Application.DoEvents();
				}
				Assert.Equal(2, player.Playlist.Length);
			}
			finally
			{
				player.MediaRemote.Unregister();
			}
		}

		[Fact]
		public void SecondStartHandsOverFilesNamedRelativeToItsOwnFolder()
		{
			string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			Directory.CreateDirectory(dir);
			File.WriteAllText(Path.Combine(dir, "b.wav"), "");
			// Both starts go through start.sh, on this build's output, so the second finds the
			// first; a display of its own keeps the media keys away from the tests' players.
			string bin = AppDomain.CurrentDomain.BaseDirectory;
			string remembered = Path.Combine(bin, "playlist.dat");
			// Deleted first, so the file read below can only be one written by a player during
			// this run.
			File.Delete(remembered);
			string startScript = Path.GetFullPath(Path.Combine(bin, "../../../../start.sh"));
			string run = startScript + " /remote & w=$(xdotool search --sync --onlyvisible --name 'FF Player'); "
				+ "(cd " + dir + " && " + startScript + " /a b.wav); xdotool key --window $w alt+F4; wait";
			ProcessStartInfo start = new ProcessStartInfo("xvfb-run", "-a bash -c \"" + run + "\"");
			start.UseShellExecute = false;
			start.EnvironmentVariables["FFPLAYER_OUT"] = bin;
			Assert.True(Process.Start(start).WaitForExit(30000));
			using (Stream stream = File.OpenRead(remembered))
				Assert.Equal(Path.Combine(dir, "b.wav"), ((List<PlaylistItem>)new BinaryFormatter().Deserialize(stream))[0].File.FullName);
		}

		[Fact]
		public void RemoteSwitchAloneIsNoFileAndBringsBackTheRememberedPlaylist()
		{
			string file = Path.GetTempFileName();
			Playlist.ListView = new ListView();
			Playlist saved = new Playlist();
			saved.Add(new[] { file, file });
			saved.Save();
			// "/remote" alone names no file, so the player comes up with the two items Save wrote.
			FFMediaPlayer.FFPlayer player = new FFMediaPlayer.FFPlayer(new[] { "/remote" });
			try
			{
				Assert.Equal(2, player.Playlist.Length);
			}
			finally
			{
				player.MediaRemote.Unregister();
			}
		}

		[Fact]
		public void PlayerStartedAfterALookupIsReachable()
		{
			int id = Process.GetCurrentProcess().Id;
			// As a start that found no answering player: its lookup registered a client channel.
			Assert.Null(MediaRemote.GetMediaRemote(id));
			FFMediaPlayer.FFPlayer player = new FFMediaPlayer.FFPlayer(new string[0]);
			try
			{
				// The lookup above came back empty, yet a player started afterwards in the same
				// process must still be found.
				Assert.NotNull(MediaRemote.WaitGetMediaRemote(id, 5));
			}
			finally
			{
				player.MediaRemote.Unregister();
			}
		}

		[Fact]
		public void RemoteIsNotReadyBeforeThePlayerHasItsMainForm()
		{
			FFMediaPlayer.FFPlayer player = new FFMediaPlayer.FFPlayer();
			// The remote is started by hand on a player built without arguments, so a lookup must
			// give null for the whole wait.
			MediaRemote.StartMediaRemote(player);
			try
			{
				Assert.Null(MediaRemote.WaitGetMediaRemote(Process.GetCurrentProcess().Id, 1));
			}
			finally
			{
				player.MediaRemote.Unregister();
			}
		}
	}
}
