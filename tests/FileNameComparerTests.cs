/*
 * Sorts five paths with FileNameComparer, with the inline-directory setting on, and expects them
 * ordered by file name alone, ignoring case, with clip2 before Clip10 as numbers.
 */
using System.Collections.Generic;
using FFMediaPlayer;
using Xunit;

namespace FFPlayer.Tests
{
	public class FileNameComparerTests
	{
		[Fact]
		public void SortsFileNamesInNaturalOrderIgnoringCaseAndFolders()
		{
			Settings.OpenSortInlineDirectories = true;
			List<string> list = new List<string> { "b/Clip10.avi", "a/clip2.avi", "Clip1.avi", "c/B.wav", "a.wav" };
			list.Sort(new FileNameComparer());
			Assert.Equal(new[] { "a.wav", "c/B.wav", "Clip1.avi", "a/clip2.avi", "b/Clip10.avi" }, list);
		}
	}
}
