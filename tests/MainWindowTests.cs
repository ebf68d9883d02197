using System.IO;
using System.Linq;
using System.Windows.Forms;
using FFMediaPlayer;
using Xunit;

namespace FFPlayer.Tests
{
	public class MainWindowTests
	{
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
			Assert.Equal(new[] { "a.wav", "b.wav", "b.wav", "a.wav" }, p.Items.Select(i => i.Text));
			Assert.Equal(4, Playlist.ListView.Items.Count);
		}

		[Fact]
		public void PlaylistComesBackAfterRestart()
		{
			string dir = MakeDir();
			Playlist.ListView = new ListView();
			Playlist p = new Playlist();
			p.Add(new[] { Path.Combine(dir, "list.m3u") });
			p.Save();
			Playlist.ListView = new ListView();
			Playlist q = new Playlist();
			q.Load();
			Assert.Equal(p.Items.Select(i => i.File.FullName), q.Items.Select(i => i.File.FullName));
			Assert.Equal(2, Playlist.ListView.Items.Count);
		}
	}
}
