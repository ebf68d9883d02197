/*
 * Compares strings the way Explorer orders file names, via StrCmpLogicalW, so digit runs count as
 * numbers and "file2" sorts before "file10".
 */
using System.Runtime.InteropServices;

namespace FFMediaPlayer {
	/// <summary>for string comparison</summary>
	internal class StringLogicalComparer {
		[DllImport("shlwapi.dll", CharSet = CharSet.Unicode, ExactSpelling = true)]
		public static extern int StrCmpLogicalW(string x, string y);
		/// <summary>comparison</summary>
		public static int Compare(string s1, string s2) {
			return StrCmpLogicalW(s1, s2);
		}
	}
}
