/*
 * A playlist list-view row that points either to a local file or to a URL, showing the file name
 * or the URL as its text and the full path or URL as its tooltip. It writes itself as three named
 * values: URL, file type and full file path. On reading, a non-empty URL wins; otherwise the file
 * path is used. Other list-view state is not written by GetObjectData.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace FFMediaPlayer
{
    [Serializable]
    public class PlaylistItem : ListViewItem, ISerializable
    {
        public FileInfo File;
        public FileType Type = FileType.Unknown;
        public string Url = string.Empty;

        /// <summary>
        /// Deserialization constructor; it rebuilds the item from the three stored values instead
        /// of from base list-view data.
        /// </summary>
        public PlaylistItem(SerializationInfo info, StreamingContext context)
        {
            Type = (FileType)info.GetInt32("type");
            string url = info.GetString("url");
            // An empty URL marks a file item, since file items keep Url at its empty default when
            // written.
            if (url == string.Empty)
            {
                string file = info.GetString("file");
                // With neither a URL nor a path, the item keeps only its type and has no name,
                // text or tooltip.
                if (file != string.Empty)
                {
                    File = new FileInfo(file);
                    this.Name = File.Name;
                    this.Text = File.Name;
                    ToolTipText = File.FullName;
                }
            }
            else
            {
                Url = url;
                this.Name = url;
                this.Text = url;
                ToolTipText = url;
            }
        }

        public PlaylistItem(FileInfo file, FileType type)
        {
            File = file;
            this.Name = file.Name;
            this.Text = file.Name;
            Type = type;
            ToolTipText = file.FullName;
        }

        public PlaylistItem(string url, FileType type)
        {
            Url = url;
            this.Name = url;
            this.Text = url;
            Type = type;
            ToolTipText = Url;
        }

        [SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter = true)]
        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("url", Url);
            info.AddValue("type", (int)Type);
            // Null File is stored as an empty string so the reading side can tell there is no
            // file.
            info.AddValue("file", File != null ? File.FullName : string.Empty);
        }
    }
}
