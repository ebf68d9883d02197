/*
 * Two comparers sort file system entries by name with StringLogicalComparer: one works on path
 * strings, the other on FileSystemInfo objects. Unless Settings.OpenSortInlineDirectories is set,
 * directories come before files, and only entries of the same kind are compared by name.
 */
using System.Collections.Generic;
using System.IO;

namespace FFMediaPlayer
{
	#region FileNameComparer
	class FileNameComparer : IComparer<string>
	{
		public FileNameComparer()
			: base()
		{
		}

		public int Compare(string x, string y)
		{
			if (!Settings.OpenSortInlineDirectories)
			{
			bool xIsDir = IsDirectory(x);
			bool yIsDir = IsDirectory(y);

			if (xIsDir && !yIsDir)
			return -1;
			else if (!xIsDir && yIsDir)
			return 1;
			}
			return StringLogicalComparer.Compare(Path.GetFileName(x), Path.GetFileName(y));
		}

		static bool IsDirectory(string name)
		{
			// Each comparison checks the disk for the path, so a path that does not exist is
			// sorted as a file.
			return Directory.Exists(name);
		}
	}
	#endregion FileNameComparer

	#region FileSystemInfoComparer
	class FileSystemInfoComparer : IComparer<FileSystemInfo>
	{
		public FileSystemInfoComparer()
			: base()
		{
		}

		public int Compare(FileSystemInfo x, FileSystemInfo y)
		{
			if (!Settings.OpenSortInlineDirectories)
			{
			bool xIsDir = IsDirectory(x);
			bool yIsDir = IsDirectory(y);

			if (xIsDir && !yIsDir)
			return -1;
			else if (!xIsDir && yIsDir)
			return 1;
			}
			return StringLogicalComparer.Compare(x.Name, y.Name);
		}

		static bool IsDirectory(FileSystemInfo info)
		{
			return (info.Attributes & FileAttributes.Directory) == FileAttributes.Directory;
		}
	}
	#endregion FileSystemInfoComparer
}
