/*
 * Keeps an ordered list of media entries, mirrors each change it makes in a shared ListView, and
 * steps through the entries in order or in shuffle. Paths come in as files, folders or .m3u
 * playlists. Each file is classed by its extension. Folders are expanded into their files, and
 * most paths also take files from direct subfolders. Playlists are read line by line and expanded
 * in place. A shuffle pool of positions not yet drawn sits beside the list and is shifted or
 * rebuilt when positions change, while the edits adjust CurrentIndex so it keeps pointing at the
 * playing entry. The whole list can be saved to and loaded from a binary file beside the program.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;

namespace FFMediaPlayer
{
    /// <summary>
    /// The list and the ListView are edited together at the same positions, so list position i and
    /// ListView item i are the same entry; CurrentIndex is 0 for an empty list and otherwise must
    /// stay below Length for CurrentFile to work.
    /// </summary>
    public class Playlist
    {
        /// <summary>
        /// Entries in playback order; Load may replace it wholesale.
        /// </summary>
        List<PlaylistItem> list;
        /// <summary>
        /// Shuffle pool holding the positions not yet drawn in the current round. Its order carries
        /// no meaning, because draws pick a random slot.
        /// </summary>
        List<int> indices;
        string playlistFile;

        /// <summary>
        /// Shared view mirroring list; it must be assigned before anything adds, inserts, moves,
        /// removes, clears or loads, since those methods edit its Items directly.
        /// </summary>
        public static ListView ListView = null;

        /// <summary>
        /// Orders boxed int positions ascending, or descending when inverted; used to sort
        /// ArrayLists of indices before moving or removing.
        /// </summary>
        public class PlaylistComparer : IComparer
        {
            bool invert;
            public PlaylistComparer(bool invert)
            {
                this.invert = invert;
            }

            public int Compare(object x, object y)
            {
                // These are unboxing casts, so the sorted ArrayList must hold only int values, or
                // InvalidCastException is thrown.
                int xx = (int)x;
                int yy = (int)y;
                if (!invert)
                    return xx.CompareTo(yy);
                else
                    return yy.CompareTo(xx);
            }
        }

        /// <summary>
        /// Static and shared by every Playlist, yet reassigned by each constructor.
        /// </summary>
        private static PlaylistComparer Comparer = null;
        private static PlaylistComparer InvertComparer = null;

        public Playlist()
        {
            list = new List<PlaylistItem>();
            indices = new List<int>();

            Comparer = new PlaylistComparer(false);
            InvertComparer = new PlaylistComparer(true);

            rand = new Random();

            // The save file is playlist.dat in the program's startup folder.
            playlistFile = Path.Combine(Application.StartupPath, "playlist.dat");
        }

        /// <summary>
        /// Appends a path. A file is classed and appended, and a playlist file is expanded. A
        /// folder gives its own files and those of its direct subfolders, with deeper levels not
        /// visited and playlist files skipped. A path that is neither file nor folder adds nothing.
        /// </summary>
        public void Add(string fileName)
        {
            if (File.Exists(fileName))
            {
                Add(new FileInfo(fileName));
            }
            else if (Directory.Exists(fileName))
            {
                FileInfo[] files = new DirectoryInfo(fileName).GetFiles();
                foreach (FileInfo file in files)
                {
                    if (!IsPlaylist(file.Extension))
                        Add(file);
                }
                DirectoryInfo[] dirs = new DirectoryInfo(fileName).GetDirectories();
                foreach (DirectoryInfo dir in dirs)
                {
                    FileInfo[] subFolderFiles = dir.GetFiles();
                    foreach (FileInfo file in subFolderFiles)
                    {
                        if (!IsPlaylist(file.Extension))
                            Add(file);
                    }
                }
            }
        }

        /// <summary>
        /// Passing Length sends Insert down its append branch, so each path goes through
        /// Add(string).
        /// </summary>
        public void Add(string[] files)
        {
            Insert(files, Length);
        }

        /// <summary>
        /// A folder gives only its own files here, not subfolders, and each goes in at the same
        /// index, so each lands in front of the one inserted before it.
        /// </summary>
        public void Insert(string fileName, int index)
        {
            if (File.Exists(fileName))
            {
                Insert(new FileInfo(fileName), index);
            }
            else if (Directory.Exists(fileName))
            {
                FileInfo[] files = new DirectoryInfo(fileName).GetFiles();
                foreach (FileInfo file in files)
                    if (!IsPlaylist(file.Extension))
                        Insert(file, index);
            }
        }

        /// <summary>
        /// Inserts paths at destIndex, keeping their order. Any exception ends the loop silently,
        /// and entries inserted up to that point stay.
        /// </summary>
        public void Insert(string[] files, int destIndex)
        {
            try
            {
                if (destIndex >= Length)
                {
                    foreach (string file in files)
                        Add(file);
                }
                else
                {
                    foreach (string file in files)
                    {
                        if (File.Exists(file))
                        {
                            // Insert returns how many entries it added, which is more than one for
                            // a playlist, so advancing by that puts the next path after them.
                            // Example: at destIndex 3 a playlist adding 4 entries moves destIndex
                            // to 7.
                            destIndex += Insert(new FileInfo(file), destIndex);
                        }
                        else if (Directory.Exists(file))
                        {
                            FileInfo[] folderFiles = new DirectoryInfo(file).GetFiles();
                            foreach (FileInfo folderFile in folderFiles)
                                if (!IsPlaylist(folderFile.Extension))
                                    destIndex += Insert(folderFile, destIndex);

                            DirectoryInfo[] dirs = new DirectoryInfo(file).GetDirectories();
                            foreach (DirectoryInfo dir in dirs)
                            {
                                FileInfo[] subFolderFiles = dir.GetFiles();
                                foreach (FileInfo subFolderFile in subFolderFiles)
                                    if (!IsPlaylist(subFolderFile.Extension))
                                        destIndex += Insert(subFolderFile, destIndex);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Jumps to index: sets CurrentIndex and returns that entry, or null when index is at or
        /// past the end. In shuffle mode the index leaves the pool, so GetNext won't draw it again
        /// this round.
        /// </summary>
        public PlaylistItem GetItem(int index)
        {
            if (index < Length)
            {
                if (Settings.Shuffle)
                {
                    foreach (int i in indices)
                    {
                        if (i == index)
                        {
                            // Breaking right after Remove ends the foreach before its enumerator
                            // advances over the changed list, which would throw.
                            indices.Remove(i);
                            break;
                        }
                    }
                }

                CurrentIndex = index;
                return list[CurrentIndex];
            }
            return null;
        }

        /// <summary>
        /// Advances CurrentIndex and returns the new entry, or null when the list is empty or the
        /// end is reached without looping.
        /// </summary>
        public PlaylistItem GetNext()
        {
            if (Length > 0)
            {
                if (Settings.Shuffle)
                {
                    // An empty pool starts a new round that holds every position.
                    if (indices.Count == 0)
                        ShuffleNow();
                    int poolIndex = rand.Next(indices.Count);
                    CurrentIndex = indices[poolIndex];
                    indices.RemoveAt(poolIndex);
                }
                else
                {
                    // Example: with Length 5 and CurrentIndex 4, looping wraps to 0; otherwise
                    // null is returned and CurrentIndex stays 4.
                    if (CurrentIndex >= Length - 1)
                    {
                        if (Settings.PlaylistLoop)
                            CurrentIndex = 0;
                        else
                            return null;
                    }
                    else
                        CurrentIndex++;
                }
                PlaylistItem file = list[CurrentIndex];
                // A null slot is skipped by moving on again.
                if (file == null)
                    return GetNext();
                else
                    return file;
            }
            return null;
        }

        /// <summary>
        /// Steps backwards like GetNext steps forwards. In shuffle mode it draws a random pool
        /// entry, just as GetNext does, rather than returning to the one played before.
        /// </summary>
        public PlaylistItem GetPrevious()
        {
            if (Length > 0)
            {
                if (Settings.Shuffle)
                {
                    if (indices.Count == 0)
                        ShuffleNow();
                    int poolIndex = rand.Next(indices.Count);
                    CurrentIndex = indices[poolIndex];
                    indices.RemoveAt(poolIndex);
                }
                else
                {
                    if (CurrentIndex <= 0)
                    {
                        if (Settings.PlaylistLoop)
                            CurrentIndex = Length - 1;
                        else
                            return null;
                    }
                    else
                        CurrentIndex--;
                }
                PlaylistItem file = list[CurrentIndex];
                if (file == null)
                    return GetPrevious();
                else
                    return file;
            }
            return null;
        }

        /// <summary>
        /// Starts a fresh shuffle round by rebuilding the pool with each position 0..Length-1 once;
        /// for an empty list the pool stays empty.
        /// </summary>
        public void ShuffleNow()
        {
            indices = new List<int>();
            for (int i = 0; i < Length; i++)
            {
                indices.Insert(rand.Next(indices.Count), i);
            }
        }

        /// <summary>
        /// Moves one entry so it lands just before the entry that was at destIndex, in both list
        /// and ListView.
        /// </summary>
        public void MoveItem(int srcIndex, int destIndex)
        {
            // Removing srcIndex first shifts later positions down by one. Example: for src 1 and
            // dest 4, the old item 4 is at 3 after removal, so the entry is inserted at 3.
            if (srcIndex < destIndex)
                destIndex--;

            PlaylistItem current = CurrentFile;
            PlaylistItem file = list[srcIndex];

            list.RemoveAt(srcIndex);
            list.Insert(destIndex, file);

            ListView.Items.RemoveAt(srcIndex);
            ListView.Items.Insert(destIndex, file);

            // The playing item may have moved, or moved past, so CurrentIndex follows it.
            CurrentIndex = list.IndexOf(current);
        }

        /// <summary>
        /// Moves several entries, keeping their relative order, so they land together just before
        /// the entry that was at destIndex. Example: with entries 0..6, moving [3, 1] to 5 removes
        /// 3 (destIndex 4) then 1 (destIndex 3), leaving 0,2,4,5,6; inserting at 3 and 4 gives
        /// 0,2,4,1,3,5,6.
        /// </summary>
        public void MoveItems(ArrayList srcIndices, int destIndex)
        {
            PlaylistItem current = CurrentFile;
            // BeginUpdate and EndUpdate hold off repainting while the single removals and inserts
            // run.
            ListView.BeginUpdate();

            // Ascending order gathers the entries in their playlist order, which is the order they
            // are put back.
            srcIndices.Sort(Comparer);

            List<PlaylistItem> toMove = new List<PlaylistItem>();
            foreach (int i in srcIndices)
                toMove.Add(list[i]);

            // Remove the items from the last
            srcIndices.Sort(InvertComparer);
            // Removing the highest positions first keeps the lower positions still to remove
            // valid, and each removed position before destIndex pulls destIndex down by one.
            foreach (int i in srcIndices)
            {
                RemoveAt(i);
                if (i < destIndex)
                    destIndex--;
            }

            foreach (PlaylistItem item in toMove)
            {
                InsertAt(item, destIndex);
                destIndex++;
            }

            ListView.EndUpdate();

            // Index is the entry's ListView position, which equals its list position because both
            // are edited together.
            CurrentIndex = current.Index;
        }

        public void RemoveAt(int index)
        {
            list.RemoveAt(index);
            ListView.Items.RemoveAt(index);
            // Removing the playing entry at the end moves CurrentIndex back onto the new last one.
            if (index < CurrentIndex || CurrentIndex >= Length)
            {
                // Example: removing 1 while CurrentIndex is 3 gives 2, the same entry; removing
                // the only entry drops it to -1, clamped to 0.
                CurrentIndex--;
                if (CurrentIndex < 0)
                    CurrentIndex = 0;
            }
            // The pool is rebuilt because positions shifted, so in shuffle mode every entry can be
            // drawn again.
            ShuffleNow();
        }

        public void RemoveIndices()
        {
            // Copied before removing, since removing ListView items changes its selection
            // collection; sorted descending so each removal leaves the positions still to remove
            // unchanged.
            ArrayList selectedIndices = new ArrayList(ListView.SelectedIndices);
            selectedIndices.Sort(InvertComparer);

            foreach (int index in selectedIndices)
            {
                list.RemoveAt(index);
                ListView.Items.RemoveAt(index);
                // Example: for selected [4, 1] with CurrentIndex 5, removing 4 gives 4 and
                // removing 1 gives 3, where the old entry 5 now sits.
                if (index < CurrentIndex || CurrentIndex >= Length)
                {
                    CurrentIndex--;
                    if (CurrentIndex < 0)
                        CurrentIndex = 0;
                }
            }
            ShuffleNow();
        }

        /// <summary>
        /// Empties list, pool and view; CurrentIndex 0 with Length 0 makes CurrentFile return null.
        /// </summary>
        public void Clear()
        {
            list.Clear();
            indices.Clear();
            ListView.Items.Clear();
            CurrentIndex = 0;
        }

        /// <summary>
        /// Sets the Selected flag that SelectedItems reads back.
        /// </summary>
        public void SelectAll()
        {
            foreach (PlaylistItem item in list)
                item.Selected = true;
        }

        public void UnSelectAll()
        {
            foreach (PlaylistItem item in list)
                item.Selected = false;
        }

        public void Invert()
        {
            foreach (PlaylistItem item in list)
                item.Selected = !item.Selected;
        }

        /// <summary>
        /// Writes the whole list to the save file with BinaryFormatter; a failure is shown in a
        /// message box instead of being thrown.
        /// </summary>
        public void Save()
        {
            Stream stream = null;
            try
            {
                // FileMode.Create overwrites an existing save file.
                stream = File.Open(playlistFile, FileMode.Create);
                BinaryFormatter formatter = new BinaryFormatter();
                formatter.Serialize(stream, list);
                stream.Close();
            }
            catch (Exception e)
            {
                MessageBox.Show(e.ToString());
            }
            finally
            {
                if (stream != null)
                    stream.Close();
            }
        }

        /// <summary>
        /// Replaces list with the saved one, appends its entries to the ListView and starts a fresh
        /// shuffle round. Without a save file nothing changes.
        /// </summary>
        public void Load()
        {
            if (File.Exists(playlistFile))
            {
                Stream stream = null;
                try
                {
                    stream = File.Open(playlistFile, FileMode.Open, FileAccess.Read, FileShare.Read);
                    BinaryFormatter formatter = new BinaryFormatter();
                    Object deserialized = formatter.Deserialize(stream);
                    if (deserialized != null)
                    {
                        // A failure inside Deserialize leaves the old list in place. If the data
                        // is not a List<PlaylistItem>, 'as' gives null, the foreach throws, the
                        // catch swallows it, and the check below makes list an empty list.
                        list = deserialized as List<PlaylistItem>;
                        foreach (PlaylistItem item in list)
                        {
                            ListView.Items.Add(item);
                        }
                        ShuffleNow();
                    }
                }
                catch (Exception)
                {
                }
                finally
                {
                    if (stream != null)
                        stream.Close();
                }

                if (list == null)
                    list = new List<PlaylistItem>();
            }
        }

        #region IPlaylist Members
        public void ChangeQueueIndex(PlaylistItem file, int newIndex)
        {
        }

        public void ClearQueueIndex(FileInfo file)
        {
        }

        /// <summary>
        /// Repaints only the rectangle the entry occupies, taken from its Position and its Bounds
        /// size, instead of the whole view.
        /// </summary>
        public void RefreshItem(PlaylistItem item)
        {
            ListView.Invalidate(new Rectangle(item.Position, item.Bounds.Size));
            // Update paints the invalidated area at once rather than waiting for the next paint
            // message.
            ListView.Update();
        }

        /// <summary>
        /// Invalidates and repaints the whole ListView at once.
        /// </summary>
        public void Refresh()
        {
            ListView.Refresh();
        }
        #endregion

        public int Length
        {
            get { return list.Count; }
        }

        public PlaylistItem CurrentFile
        {
            get
            {
                if (Length > 0)
                    return list[CurrentIndex];
                return null;
            }
        }

        /// <summary>
        /// Position of the playing entry; it is a public field, so outside writes skip the range
        /// rules the edit methods keep.
        /// </summary>
        public int CurrentIndex;

        /// <summary>
        /// Returns the live list itself; changes made through it bypass the ListView and the
        /// shuffle pool.
        /// </summary>
        public List<PlaylistItem> Items
        {
            get { return list; }
        }

        /// <summary>
        /// Builds a new list, in playlist order, of the entries whose Selected flag is set.
        /// </summary>
        public List<PlaylistItem> SelectedItems
        {
            get
            {
                List<PlaylistItem> selected = new List<PlaylistItem>();
                foreach (PlaylistItem item in list)
                {
                    if (item.Selected)
                        selected.Add(item);
                }
                return selected;
            }
        }

        /// <summary>
        /// Appends one file by type: audio and video always, unknown types only when
        /// Settings.OpenUnknownFiles is on, and playlists expanded at the end; images and any other
        /// type are dropped.
        /// </summary>
        void Add(FileInfo file)
        {
            FileType ft = GetFileType(file.Extension);
            switch (ft)
            {
                case FileType.Audio:
                case FileType.Video:
                    AddToPlaylist(new PlaylistItem(file, ft));
                    break;
                case FileType.Unknown:
                    if (Settings.OpenUnknownFiles)
                        AddToPlaylist(new PlaylistItem(file, ft));
                    break;
                case FileType.Playlist:
                    InsertPlaylist(file, Length);
                    break;
            }
        }

        /// <summary>
        /// Length is read before list.Add, so the pool gets exactly the position the new entry
        /// takes.
        /// </summary>
        void AddToPlaylist(PlaylistItem item)
        {
            indices.Insert(rand.Next(indices.Count), Length);
            list.Add(item);
            ListView.Items.Add(item);
        }

        /// <summary>
        /// Reads a playlist file and inserts each listed file from destIndex on, keeping the file's
        /// order; returns the total entries added, counting those from nested playlists.
        /// </summary>
        int InsertPlaylist(FileInfo file, int destIndex)
        {
            int inserted = 0;
            if (file.Exists)
            {
                // Encoding.Default is used unless a byte order mark says otherwise.
                StreamReader reader = new StreamReader(file.FullName, Encoding.Default, true);
                // Ends with a separator, so relative lines can be joined by plain concatenation.
                string dir = file.DirectoryName + System.IO.Path.DirectorySeparatorChar;

                string line = reader.ReadLine();
                // The first line decides the mode. Either every line is a full path, or every line
                // is relative to the playlist's folder. If the first line exists as neither,
                // nothing is inserted. Blank lines are skipped.
                if (line != null && File.Exists(line))
                {
                    while (line != null)
                    {
                        if (line.Trim().Length > 0)
                            inserted += Insert(new FileInfo(line), destIndex + inserted);
                        line = reader.ReadLine();
                    }
                }
                else if (line != null && File.Exists(dir + line))
                {
                    while (line != null)
                    {
                        if (line.Trim().Length > 0)
                            inserted += Insert(new FileInfo(dir + line), destIndex + inserted);
                        line = reader.ReadLine();
                    }
                }
                reader.Close();
            }

            return inserted;
        }

        /// <summary>
        /// Inserts one file at index by the same type rules as Add(FileInfo) and returns how many
        /// entries went in: 1, 0 when skipped, or the count from an expanded playlist.
        /// </summary>
        int Insert(FileInfo file, int index)
        {
            FileType ft = GetFileType(file.Extension);
            switch (ft)
            {
                case FileType.Audio:
                case FileType.Video:
                    InsertAt(new PlaylistItem(file, ft), index);
                    return 1;
                case FileType.Unknown:
                    if (Settings.OpenUnknownFiles)
                    {
                        InsertAt(new PlaylistItem(file, ft), index);
                        return 1;
                    }
                    break;
                case FileType.Playlist:
                    return InsertPlaylist(file, index);
            }
            return 0;
        }

        void InsertAt(PlaylistItem file, int index)
        {
            // Positions already in the pool at or after index, and the playing entry's, shift down
            // by one; then the item's position joins the shuffle pool.
            for (int i = 0; i < indices.Count; i++)
                if (indices[i] >= index)
                    indices[i]++;
            // Example: with CurrentIndex 2 and Length 5, inserting at 1 makes it 3 and inserting
            // at 5 leaves it 2. With an empty list Length is 0, so CurrentIndex stays 0 and points
            // at the new entry.
            if (index <= CurrentIndex && CurrentIndex < Length)
                CurrentIndex++;
            indices.Insert(rand.Next(indices.Count), index);
            list.Insert(index, file);

            ListView.Items.Insert(index, file);
        }

        /// <summary>
        /// Playlist extensions are recognised without the registry; otherwise the PerceivedType
        /// value under HKEY_CLASSES_ROOT for the extension picks audio, video or image, and a
        /// missing key, a missing value or any other value gives Unknown.
        /// </summary>
        public FileType GetFileType(string ext)
        {
            if (IsPlaylist(ext))
                return FileType.Playlist;

            RegistryKey key = Registry.ClassesRoot.OpenSubKey(ext);
            if (key != null)
            {
                string type = key.GetValue("PerceivedType") as string;
                key.Close();
                if (type != null)
                {
                    // The match is exact and case sensitive.
                    switch (type)
                    {
                        case "audio":
                            return FileType.Audio;
                        case "video":
                            return FileType.Video;
                        case "image":
                            return FileType.Image;
                    }
                }
            }
            return FileType.Unknown;
        }

        bool IsPlaylist(string ext)
        {
            // Compares the three characters after the dot, lower-cased, with "m3u". Example:
            // ".M3U" becomes ".m3u" and matches, ".m3u8" also matches since only three characters
            // are compared, ".mp3" does not, and an empty extension returns false before any
            // comparison.
            return ext.Length > 0 && string.CompareOrdinal(ext.ToLower(), 1, ".m3u", 1, 3) == 0;
        }

        /// <summary>
        /// Shared by all instances; each constructor replaces it, and every shuffle draw and pool
        /// insert uses it.
        /// </summary>
        private static Random rand = null;
    }
}
