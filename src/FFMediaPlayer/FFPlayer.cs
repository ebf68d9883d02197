/*
 * Connects the main window, the playlist and a core player, and is also a COM-visible shell
 * context-menu handler. Keyboard hooks, window messages, menu commands and remote requests all end
 * up in the public methods here. Those methods drive CorePlayer.PlayerBase and then refresh
 * MainForm's buttons, menu, title and progress bar. Playback order comes from the playlist, or in
 * directory mode from the sorted files of the current file's folder, and OnFileEnd decides what
 * plays after a file ends or fails to open. Settings is shared state, read and written throughout
 * and saved on exit; shell commands reach a running instance through MediaRemote, which starts one
 * with "/remote" when none is found.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Diagnostics;

using ContextMenuExtension;

namespace FFMediaPlayer
{
	/// <summary>
	/// COM creation uses the public parameterless constructor, which builds no player, so in that
	/// state only the context-menu overrides at the end are usable.
	/// </summary>
	[Guid("5DD66B63-1CC7-4ccb-A2F6-85883AD77996")]
	[ComVisible(true)]
	public class FFPlayer : ContextMenuWrapper
	{
		#region Win32 Messages
		/// <summary>
		/// Message and event numbers compared in HandleMessage; the graph notification is an
		/// application-defined message just above WM_APP, and the EC_ values are codes returned by
		/// videoPlayer.GetEvent.
		/// </summary>
		private const int WM_APP = 32768;

		// messages
		private const int WM_GRAPHNOTIFY = WM_APP + 1;
		private const int EC_COMPLETE = 0x01;
		private const int EC_LENGTH_CHANGED = 0x1E;
		private const int EC_VIDEO_SIZE_CHANGED = 0x0A;
		private const int WM_PAINT = 0x0f;

		private const int WM_COMMAND = 0x111;
		private const int WM_USER = 0x400;
		#endregion

		#region Winamp Stuff
		/// <summary>
		/// Command and query numbers of a window-message player-control interface; HandleMessage
		/// answers WA_TIME when it arrives as WM_USER with the query number in LParam.
		/// </summary>
		private const int WA_PREV = 40044;
		private const int WA_NEXT = 40048;
		private const int WA_PLAY = 40045;
		private const int WA_PAUSE = 40046;
		private const int WA_STOP = 40047;
		private const int WA_FADESTOP = 40147;
		private const int WA_STOPTRACK = 40157;
		private const int WA_FFW = 40148;
		private const int WA_FRW = 40144;
		private const int WA_PLSTART = 40154;
		private const int WA_PLEND = 40158;

		private const int WA_OPENFILE = 40029;
		private const int WA_OPENURL = 40155;
		private const int WA_INFOBOX = 40188;
		private const int WA_TOGGLEEQ = 40036;
		private const int WA_TOGGLEPL = 40040;
		private const int WA_TOGGLEMW = 40258;
		private const int WA_VOLINCR = 40058;
		private const int WA_VOLDECR = 40059;
		private const int WA_CLOSE = 40001;
		private const int WA_AUDIOCD = 40323;

		// Get Info:
		private const int WA_VERSION = 0;	//0 if Winamp is not running - 0.50 = 5.0, etc
		private const int WA_TIME = 105;	//IPC_GETOUTPUTTIME( int mode ) mode = 0 for pos in ms 1 for length in secs
		private const int WA_SEEK = 106;	//IPC_JUMPTOTIME( int ms ) window message wParam = ms for target
		private const int WA_VOLUME = 122;	//IPC_SETVOLUME( int volume ) window message wParam = volume from 0-255 (relative)
		private const int WA_PANNING = 123;	//IPC_SETPANNING( int pan ) window message wParam = pan from -127 (left) to 127 (right) (relative)
		private const int WA_TRACKINFO = 126;

		#endregion


		/// <summary>
		/// Used to bring the main window forward before an error box and in Restore.
		/// </summary>
		[DllImport("USER32.DLL", SetLastError = true)]
		private static extern uint SetForegroundWindow(IntPtr hwnd);
		[DllImport("USER32.DLL", SetLastError = true)]
		private static extern IntPtr GetForegroundWindow();

		/// <summary>
		/// Chosen by InitializePlayer from Settings.VideoRenderer; every playback, volume and
		/// display call goes through it.
		/// </summary>
		private CorePlayer.PlayerBase videoPlayer;
		private Playlist playlist;
		
        private MainForm mainForm;
		private Preferences preferences;

		/// <summary>
		/// Changed only in the Fullscreen setter, which also switches the player and the form.
		/// </summary>
		private bool fullscreen = false;
		private Localizer Loc;
        /// <summary>
        /// Its KeyDown event feeds KeyDown below, which routes to HandleGlobalKeys and HandleKeys.
        /// </summary>
        private UserActivityHook hook;
		/// <summary>
		/// Assigned only through the MediaRemote property and unregistered in ExitPlayer.
		/// </summary>
		private MediaRemote remote;

		public FFPlayer()
		{
		}
		/// <summary>
		/// Builds the player, then either opens the command-line files or restores the remembered
		/// playlist, and only then starts the remote. Any exception during startup is shown in a
		/// message box and not rethrown, so the object can be left partly built.
		/// </summary>
		public FFPlayer(string[] args)
		{
			try
			{
				InitializePlayer();
				// Filled before anything is opened: IsValidExtension reads this array when a failed
				// open moves on through the file's folder.
				validExtensions = GetValidExtensions();
				// Lets the new window handle pending messages before any file is opened.
				Application.DoEvents();

				// "/remote" alone is the shell extension's start switch, not a file to open.
				if (args != null && args.Length > 0 && !(args.Length == 1 && args[0] == "/remote"))
				{
					// Play runs only if Add kept at least one entry from the arguments.
					playlist.Add(args);
					if (playlist.Length > 0)
					{
						Play();
					}
				}
				else
				{
					if (Settings.RememberPlaylist)
					{
						playlist.Load();
						// The saved index is used only while it is inside the loaded playlist; a
						// saved 7 with 5 entries is ignored and the playlist keeps its own current
						// index.
						if (Settings.LastPlaylistIndex < playlist.Length && Settings.LastPlaylistIndex >= 0)
						{
							playlist.CurrentIndex = Settings.LastPlaylistIndex;
							playlist.CurrentFile.Selected = true;
						}
					}

					// In this branch args is null, empty or exactly "/remote", so a process
					// started by the shell only restores the playlist and never autoplays.
					if (Settings.PlayOnStartup && (args == null || args.Length == 0 || args[0] != "/remote"))
					{
						if (playlist.Length > 0 && OpenFile(playlist.CurrentFile))
						{
							// Resumes at the saved position only when the open succeeded.
							this.CurrentPosition = Settings.LastPlayedPosition;	
						}
					}
				}

				if (Settings.AutoTogglePlaylist)
				{
					// The playlist is shown only when there is more than one entry to choose from.
					this.PlaylistVisible = playlist.Length > 1;
				}

				mainForm.UpdateButtons();
				mainForm.UpdateMenu();
				mainForm.UpdateTitle();
				mainForm.UpdateProgressbar();

				// Published once the remembered playlist is loaded, so that a command from a second
				// start or the shell runs after the load and not under it.
				StartMediaRemote();
            }
			catch (Exception e)
			{
				MessageBox.Show(e.ToString());
			}
		}

		/// <summary>
		/// Order matters here. Settings load first because they pick the renderer. MainForm must
		/// exist before videoPlayer.Initialize, which takes its two video controls. Volume is set
		/// after MainForm because the setter writes mainForm.Volume. The hook comes last because it
		/// attaches to mainForm.
		/// </summary>
		private void InitializePlayer()
		{
			Settings.LoadSettings();
			if (Settings.RegisterOnStartup)
			{
				Settings.RegisterExtensions();
			}
			Settings.StartupLogo = false;

			Loc = new Localizer();
			playlist = new Playlist();

			switch (Settings.VideoRenderer)
			{
				// A renderer that fails to construct falls back to VMR7, and the setting is
				// rewritten. The fallback therefore persists once SaveSettings runs at exit.
				case VideoRenderer.VMR7:
					videoPlayer = new CorePlayer.PlayerVMR7();
					break;
				case VideoRenderer.VMR9:
					try
					{
						videoPlayer = new CorePlayer.PlayerVMR9();
					}
					catch
					{
						videoPlayer = new CorePlayer.PlayerVMR7();
						Settings.VideoRenderer = VideoRenderer.VMR7;
					}
					break;
				case VideoRenderer.EVR:
					try
					{
						videoPlayer = new CorePlayer.PlayerEVR();
					}
					catch
					{
						videoPlayer = new CorePlayer.PlayerVMR7();
						Settings.VideoRenderer = VideoRenderer.VMR7;
					}
					break;
				// Any other value uses PlayerBase itself.
				default:
					videoPlayer = new CorePlayer.PlayerBase();
					break;
			}

			videoPlayer.UseYUV = Settings.UseYUV;

			mainForm = new MainForm(this);
			videoPlayer.Initialize(mainForm.VideoControlWindowed, mainForm.VideoControlFullscreen);

            playlist = new Playlist();

			this.Volume = Settings.Volume;

			StartKeyboardHook();

		}

		private void StartMediaRemote()
		{
			FFMediaPlayer.MediaRemote.StartMediaRemote(this);
		}
		/// <summary>
		/// KeyDown receives every key the hook reports for mainForm.
		/// </summary>
		private void StartKeyboardHook()
		{
            hook = new UserActivityHook();
            hook.KeyDown += new KeyEventHandler(KeyDown);
            hook.StartKeyboardHook(mainForm);
		}

		public bool AlwaysOnTop
		{
			get { return Settings.AlwaysOnTop; }
			set { Settings.AlwaysOnTop = value; mainForm.AlwaysOnTop = value; }
		}

		/// <summary>
		/// With TrayOnClose, the window goes to the tray and playback stops while the process
		/// stays. Otherwise the tray icon is removed and the player exits.
		/// </summary>
		public void ClosePlayer()
		{
			if (Settings.TrayOnClose)
			{	
				// minimize
				Minimize();
				Stop();
			}
			else
			{
				mainForm.RemoveTrayIcon();
				ExitPlayer();
			}
		}

        /// <summary>
        /// Saves state and ends the application. Fullscreen is left first, and the remote is
        /// unregistered so no more commands arrive. Exceptions are swallowed, and Application.Exit
        /// in finally runs in every case.
        /// </summary>
        public void ExitPlayer()
        {
            try
            {
                mainForm.Visible = false;

                if (Fullscreen)
                {
                    Fullscreen = false;
                }

                if (videoPlayer.Status == CorePlayer.MediaStatus.Playing)
                {
                    videoPlayer.Pause();
                    videoPlayer.Stop();
                }

                Settings.Volume = this.Volume;

                // Size is stored only from a normal window, so a maximized or minimized one keeps
                // the last normal size.
                if (mainForm.WindowState == FormWindowState.Normal)
                {
                    Settings.LastHeight = mainForm.Height;
                    Settings.LastWidth = mainForm.Width;
                }

                if (Settings.RememberPlaylist)
                {
                    this.Playlist.Save();
                    Settings.LastPlaylistIndex = this.Playlist.CurrentIndex;
                    // Read back by the constructor's PlayOnStartup path after the remembered
                    // playlist is loaded.
                    Settings.LastPlayedPosition = this.videoPlayer.CurrentPosition;
                }

                Settings.SaveSettings();

                if (remote != null)
                {
                    remote.Unregister();
                    remote = null;
                }

                this.videoPlayer.Status = CorePlayer.MediaStatus.Stopped;
            }
            catch (Exception)
            {
            }
            finally
            {
                Application.Exit();
            }
        }

		/// <summary>
		/// Decides what plays next after a file completes, and also after OpenFile fails. An empty
		/// playlist stops. A single entry moves on through its folder in directory mode, otherwise
		/// it restarts with PlaylistLoop or stops. The last of several entries wraps to the first
		/// with PlaylistLoop or stops. Any other entry moves on through SkipForward.
		/// </summary>
		private void OnFileEnd()
		{
			mainForm.StopSeeking();

			if (playlist.Length == 0)
			{
				Stop();
				return;
			}

			if (playlist.Length == 1 )
			{
				// single file
				if (Settings.DirectoryMode && playlist.Length == 1)
				{
					OpenNextFile();
				}
				else if (Settings.PlaylistLoop)
				{
					// A looping single file seeks back to the start instead of being reopened.
					videoPlayer.Seek(0);
				}
				else
				{
					Stop();
				}
			}
			else if (playlist.CurrentIndex == playlist.Length - 1)
			{
				if (Settings.PlaylistLoop)
				{
					playlist.CurrentIndex = 0;
					OpenFile(playlist.CurrentFile);
				}
				else
				{
					Stop();
				}
			}
			else
			{
				SkipForward();
			}

		}
		/// <summary>
		/// The player refreshes its own length first, so the form reads the new Duration.
		/// </summary>
		private void OnLengthChanged()
		{
			this.videoPlayer.OnLengthChanged();
			mainForm.Duration = this.videoPlayer.Duration;
			mainForm.UpdateProgressbar();
		}

		public void OpenFiles()
		{
			string [] files = ShowFileDialog(false);
			OpenFiles(files);
		}
		/// <summary>
		/// Replaces the playlist with the given files, sorted by FileNameComparer when
		/// OpenSortFiles is set, and opens the current entry. Null or empty input does nothing,
		/// which also covers a cancelled dialog.
		/// </summary>
		public void OpenFiles(string [] files)
		{
			if (files != null && files.Length > 0)
			{
                if (Settings.OpenSortFiles)
                {
                    List<string> list = new List<string>(files);
                    list.Sort(new FileNameComparer());
                    files = list.ToArray();
                }

				this.playlist.Clear();
				this.playlist.Add(files);
				OpenFile(playlist.CurrentFile);

				if (Settings.AutoTogglePlaylist)
				{
					this.PlaylistVisible = playlist.Length > 1;
				}
			}
		}

		/// <summary>
		/// Finds the next file in directory mode. It lists the current file's folder, keeps known
		/// media extensions unless OpenUnknownFiles is set, sorts the names and opens the file
		/// after the current one by replacing the playlist with it. With one file or none left,
		/// PlaylistLoop restarts the current file and otherwise playback stops.
		/// </summary>
		private void OpenNextFile()
		{
			DirectoryInfo dir = this.playlist.CurrentFile.File.Directory;
			// A folder that is gone, such as an unplugged drive's, lists no files.
			string [] filePaths = dir.Exists ? Directory.GetFiles(dir.FullName) : new string [0];
            List<string> files = new List<string>(filePaths);

            if (!Settings.OpenUnknownFiles)
            {
                files = files.FindAll(IsValidExtension);
            }

			if (files.Count > 1)
			{
				FileNameComparer comp = new FileNameComparer();
                files.Sort(comp);
				filePaths = files.ToArray();

				string current = this.playlist.CurrentFile.File.FullName.ToLower();
				// Finds the first sorted entry at or after the current file and opens the one
				// after it, or that entry itself when the current file is not listed, such as a
				// missing one. If nothing compares at or after the current file, nothing happens.
				for (int i = 0; i < filePaths.Length; i++)
				{
					// Take sorted a.avi, b.avi and c.avi. A current b.avi matches at i 1, so c.avi
					// opens. A missing bb.avi first compares lower at i 2; i drops to 1 and c.avi
					// opens. A current c.avi stops at the last index, so it wraps to a.avi with
					// PlaylistLoop or stops. A name below all entries gives i -1 and opens a.avi.
					if (comp.Compare(filePaths[i], current) >= 0)
					{
						if (comp.Compare(filePaths[i], current) > 0)
							i--;
						if (i < filePaths.Length - 1)
						{
							this.OpenFiles(new string [] { filePaths[i + 1] });
						}
						else if (Settings.PlaylistLoop)
						{
							this.OpenFiles(new string[] { filePaths[0] });
						}
						else
						{
							this.Stop();
						}
						break;
					}
				}
			}
			else
			{
				if (Settings.PlaylistLoop)
				{
					videoPlayer.CurrentPosition = 0;
				} else
				{
					this.Stop();
				}
			}
		}
		/// <summary>
		/// Counterpart of OpenNextFile that walks the sorted folder backwards; here both sides are
		/// lowercased before comparing.
		/// </summary>
		private void OpenPreviousFile()
		{
			DirectoryInfo dir = this.playlist.CurrentFile.File.Directory;
			// A folder that is gone, such as an unplugged drive's, lists no files.
			string [] filePaths = dir.Exists ? Directory.GetFiles(dir.FullName) : new string [0];
            List<string> files = new List<string>(filePaths);

            if (!Settings.OpenUnknownFiles)
            {
                files = files.FindAll(IsValidExtension);
            }

			if (files.Count > 1)
			{
                FileNameComparer comp = new FileNameComparer();
				files.Sort(comp);
				filePaths = files.ToArray();

				string current = this.playlist.CurrentFile.File.FullName.ToLower();
				// Walks backwards to the last entry at or before the current file and opens the
				// one before it, or that entry itself when the current file is not listed.
				// Wrap-around happens only with PlaylistLoop.
				for (int i = filePaths.Length - 1; i >= 0; i--)
				{
					// Take a.avi, b.avi and c.avi. A current b.avi stops at i 1, so a.avi opens. A
					// missing bb.avi stops at b.avi; i rises to 2 and b.avi opens. A current a.avi
					// gives i 0, so it wraps to c.avi only with PlaylistLoop. A name above no
					// entry opens nothing.
					if (comp.Compare(filePaths[i].ToLower(), current) <= 0)
					{
						if (comp.Compare(filePaths[i].ToLower(), current) < 0)
							i++;
						if (i > 0)
						{
							this.OpenFiles(new string [] { filePaths[i - 1] });
						}
						else if (Settings.PlaylistLoop)
						{
							this.OpenFiles(new string[] { filePaths[filePaths.Length - 1] });
						}
						else
						{
							this.Stop();
						}
						break;
					}
				}
			}
			else
			{
				if (Settings.PlaylistLoop)
				{
					videoPlayer.CurrentPosition = 0;
				} else
				{
					this.Stop();
				}
			}
		}

		/// <summary>
		/// Filled by the constructor; IsValidExtension reads it, so it must be set before
		/// directory-mode navigation runs.
		/// </summary>
		string [] validExtensions;
		/// <summary>
		/// Video entries come first, then audio ones, split on ';' without trimming or lowercasing.
		/// </summary>
		private string [] GetValidExtensions()
		{
			string[] videoExtensions = Settings.VideoExensions.Split(';');
			string[] audioExtensions = Settings.AudioExensions.Split(';');
			string[] allExtensions = new string[videoExtensions.Length + audioExtensions.Length];
			videoExtensions.CopyTo(allExtensions, 0);
			audioExtensions.CopyTo(allExtensions, videoExtensions.Length);
			return allExtensions;
		}
		/// <summary>
		/// Takes everything from the last dot, lowercased, and needs an exact match. List entries
		/// must therefore include the dot and be lowercase: "D:\Clips\Trip.MKV" gives ".mkv". A
		/// path without any dot is rejected.
		/// </summary>
		private bool IsValidExtension(string file)
		{
			int index = file.LastIndexOf('.');
			if (index != -1)
			{
				string extension = file.Substring(index, file.Length - index).ToLower();
				foreach (string allowed in validExtensions)
				{
					if (extension == allowed)
					{
						return true;
					}
				}
			}
			return false;
		}
		/// <summary>
		/// Appends the chosen files without opening or changing what plays.
		/// </summary>
		public void AddFiles()
		{
			string [] files = ShowFileDialog(true);
            AddFiles(files);
		}
		public void AddFiles(string [] files)
		{
			if (files != null && files.Length > 0)
			{
                if (Settings.OpenSortFiles)
                {
                    List<string> list = new List<string>(files);
                    list.Sort(new FileNameComparer());
                    files = list.ToArray();
                }

				this.playlist.Add(files);
			}
		}
        /// <summary>
        /// Inserts at index, sorted first when OpenSortFiles is set. Into an empty playlist the
        /// files are opened instead, so something starts playing.
        /// </summary>
        public void InsertFiles(string[] files, int index)
        {
            if (files != null && files.Length > 0)
            {
                if (Settings.OpenSortFiles)
                {
                    List<string> list = new List<string>(files);
                    list.Sort(new FileNameComparer());
                    files = list.ToArray();
                }
                if (this.playlist.Length == 0)
                {
                    this.OpenFiles(files);
                }
                else
                {
                    this.playlist.Insert(files, index);
                }
            }
        }
        /// <summary>
        /// Inserts right after the current entry: with current index 2 the files go to position 3
        /// and play next.
        /// </summary>
        public void InsertFiles(string[] files)
        {
            if (this.playlist.Length == 0)
            {
                this.OpenFiles(files);
            }
            else
            {
                InsertFiles(files, this.playlist.CurrentIndex + 1);
            }
        }

        /// <summary>
        /// Opens one playlist entry in the core player and refreshes the form. Returns true on
        /// success, and false for a null entry or any failure. Entries that are neither video nor
        /// audio open only with OpenUnknownFiles. Failures are reported unless IgnoreErrors is set,
        /// then passed to OnFileEnd so playback moves past them.
        /// </summary>
        public bool OpenFile(PlaylistItem file)
        {
            try
            {
                if (file != null)
                {
                    if (file.Type == FileType.Video
                        || file.Type == FileType.Audio
                        || Settings.OpenUnknownFiles == true)
                    {
                        mainForm.SetLoading(file.File.Name);
                        if (File.Exists(file.File.FullName))
                        {
                            // With ShowActiveFile, the entry being opened becomes the only
                            // selected one and is scrolled into view.
                            if (Settings.ShowActiveFile)
                            {
                                foreach (PlaylistItem item in playlist.Items)
                                {
                                    item.Selected = false;
                                }
                                file.Selected = true;
                                file.EnsureVisible();
                                playlist.Refresh();
                            }

                            // Lets the loading text and the selection paint before the file is
                            // opened.
                            Application.DoEvents();

                            videoPlayer.Open(file.File.FullName);
                            mainForm.Duration = videoPlayer.Duration;
                            mainForm.Progress = 0;

                            mainForm.UpdateSize();
                            mainForm.UpdateButtons();
                            mainForm.UpdateMenu();
                            mainForm.UpdateTitle();

                            Application.DoEvents();
                        }
                        else
                        {
                            throw new Exception(string.Format("File '{0}' does not exist!", file.File.FullName));
                        }
                    }
                    else
                    {
                        throw new Exception(string.Format("Unknown Filetype: '{0}'.", file.File.FullName));
                    }
                }
                else
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                if (!Settings.IgnoreErrors)
                {
                    // Brings the main window forward so the error box shows with it.
                    SetForegroundWindow(mainForm.Handle);
                    MessageBox.Show(e.ToString());
                }
                // A file that is missing or rejected is treated as finished, so playback moves on
                // the same way it does at the end of a file, until the run of failures comes back
                // to an entry, or in directory mode a file of the folder, that already failed in it.
                if (this.playlist.Length >= 1 && failedFiles.Add(file.Index + file.File.FullName))
                {
                    OnFileEnd();
                }
                // Runs after the nested OnFileEnd chain has returned, so each new run of failures
                // starts from an empty set.
                failedFiles.Clear();
                this.mainForm.UpdateTitle();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Keys join the entry's index and full path, so the same path at two playlist positions
        /// counts as two entries.
        /// </summary>
        private HashSet<string> failedFiles = new HashSet<string>();

        /// <summary>
        /// Returns the selected paths, or null when the dialog is cancelled or nothing is chosen;
        /// only the title differs between adding and opening. The filter patterns are fixed and
        /// separate from the extension lists in Settings.
        /// </summary>
        private string[] ShowFileDialog(bool addFiles)
        {
            OpenFileDialog diag = new OpenFileDialog();
            if (addFiles)
            {
                diag.Title = Loc["strAddFiles"];
            }
            else
            {
                diag.Title = Loc["strOpenFiles"];
            }

            diag.Filter = "Media Files|*.mpg;*.mpeg;*.m2v;*.mp4;*.mpe;*.mpv;*.vob;*.ts;*.avi;*.divx;*.xvid;*.asf;*.asx;*.wmv;*.mov;*.ogm;*.mkv;*.rm;*.mp3;*.mp2;*.wav;*.ogg;*.ac3|Video Files|*.mpg;*.mpeg;*.m2v;*.mp4;*.mpe;*.mpv;*.vob;*.ts;*.avi;*.divx;*.xvid;*.asf;*.asx;*.wmv;*.mov;*.ogm;*.mkv;*.rm|Audio Files|*.mp3;*.mp2;*.mpa;*.wav;*.ogg;*.ac3|All Files|*.*";
            diag.Multiselect = true;
            if (DialogResult.OK == diag.ShowDialog())
            {
                if (diag.FileNames.Length > 0)
                {
                    return diag.FileNames;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns true when the message was handled here and false to let the caller's default
        /// processing run. WM_PAINT goes to the video player and still returns false.
        /// </summary>
        public bool HandleMessage(ref Message m)
        {
            if (m.Msg == WM_GRAPHNOTIFY)
            {
                // Drains every pending event in one pass; GetEvent returns -1 when none is left.
                while (true)
                {
                    int eventCode = videoPlayer.GetEvent();

                    if (eventCode == -1)
                    {
                        break;
                    }
                    if (eventCode == EC_VIDEO_SIZE_CHANGED)
                    {
                        videoPlayer.VideoSizeChanged();
                    }
                    else if (eventCode == 0x16)
                    {
                        videoPlayer.BeginChangeDisplay();
                        videoPlayer.VideoSizeChanged();
                        videoPlayer.EndChangeDisplay();
                    }
                    else if (eventCode == 0x53)
                    {
                        videoPlayer.BeginChangeDisplay();
                        videoPlayer.VideoSizeChanged();
                        videoPlayer.EndChangeDisplay();
                    }
                    else if (eventCode == EC_COMPLETE)
                    {
                        OnFileEnd();
                    }
                    else if (eventCode == EC_LENGTH_CHANGED)
                    {
                        OnLengthChanged();
                    }
                }
            }
            else if (m.Msg == WM_USER)
            {
                if (m.LParam.ToInt32() == WA_TIME)
                {
                    if (m.WParam.ToInt32() == 0)
                    {
                        // Positions are in 100 ns units: dividing by 10,000 gives milliseconds,
                        // by 10,000,000 whole seconds. WParam 0 returns the current position in
                        // ms and any other value returns the length in seconds.
                        m.Result = new IntPtr(videoPlayer.CurrentPosition / TimeSpan.TicksPerMillisecond);
                    }
                    else
                    {
                        m.Result = new IntPtr(videoPlayer.Duration / TimeSpan.TicksPerSecond);
                    }
                }
            }
            else if (m.Msg == WM_PAINT)
            {
                videoPlayer.OnWmPaint();
                return false;
            }
            else
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Presses whose only modifier is a Windows key are ignored. The rest go first to
        /// HandleGlobalKeys and, if it declines, to the configured bindings.
        /// </summary>
        public void KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Modifiers == Keys.LWin || e.Modifiers == Keys.RWin) return;
            
            if (!this.HandleGlobalKeys(e))
            {
                this.HandleKeys(e, Settings.KeySettings);
            }
        }
        /// <summary>
        /// Only events that already have SuppressKeyPress set are handled here. Every such event
        /// counts as handled even when it is not one of the four media keys, so it never reaches
        /// HandleKeys.
        /// </summary>
        private bool HandleGlobalKeys(KeyEventArgs e)
        {
            if (e.SuppressKeyPress)
            {
                if (e.KeyCode == Keys.MediaPlayPause)
                {
                    if (this.Status == CorePlayer.MediaStatus.Playing)
                    {
                        this.Pause();
                    }
                    else
                    {
                        this.Play();
                    }
                }
                else if (e.KeyCode == Keys.MediaNextTrack)
                {
                    this.SkipForward();
                }
                else if (e.KeyCode == Keys.MediaPreviousTrack)
                {
                    this.SkipBackward();
                }
                else if (e.KeyCode == Keys.MediaStop)
                {
                    this.Stop();
                }
                return true;
            }
            return false;            
        }
        /// <summary>
        /// Matches the full key data, modifiers included, against fixed keys first and then the
        /// bindings in KeySettings; the first match wins. Space therefore always toggles pause, and
        /// Escape always leaves fullscreen when fullscreen is on, whatever the bindings say.
        /// Returns false when nothing matched.
        /// </summary>
        private bool HandleKeys(KeyEventArgs e, KeySettings keys)
        {
            if (e.KeyData == Keys.Escape && Fullscreen)
            {
                Fullscreen = false;
            }
            else if (e.KeyData == Keys.Space)
            {
                Pause();
            }
            else if (e.KeyData == keys.Play)
            {
                Play();
            }
            else if (e.KeyData == keys.Pause)
            {
                Pause();
            }
            else if (e.KeyData == keys.Stop)
            {
                Stop();
            }
            else if (e.KeyData == keys.SkipBackward)
            {
                SkipBackward();
            }
            else if (e.KeyData == keys.SkipForward)
            {
                SkipForward();
            }
            else if (e.KeyData == keys.SeekBackward)
            {
                SeekBackward();
            }
            else if (e.KeyData == keys.SeekForward)
            {
                SeekForward();
            }
            else if (e.KeyData == keys.VolumeUp)
            {
                VolumeUp();
            }
            else if (e.KeyData == keys.VolumeDown)
            {
                VolumeDown();
            }
            else if (e.KeyData == keys.SpeedInc)
            {
                SpeedInc();
            }
            else if (e.KeyData == keys.SpeedDec)
            {
                SpeedDec();
            }
            else if (e.KeyData == keys.Fullscreen)
            {
                Fullscreen = !Fullscreen;
            }
            else if (e.KeyData == keys.Minimize)
            {
                if (mainForm.WindowState != FormWindowState.Minimized)
                {
                    Minimize();
                }
            }
            else if (e.KeyData == keys.AlwaysOnTop)
            {
                AlwaysOnTop = !AlwaysOnTop;
            }
            else if (e.KeyData == keys.Zoom50)
            {
                mainForm.SetZoom(50);
            }
            else if (e.KeyData == keys.Zoom100)
            {
                mainForm.SetZoom(100);
            }
            else if (e.KeyData == keys.Zoom200)
            {
                mainForm.SetZoom(200);
            }
            else if (e.KeyData == keys.AspectRatioUp)
            {
                // Each press moves the aspect ratio by 0.025 and the overscan by 0.01; the
                // property setters pass the result on to the form.
                AspectRatio -= 0.025;
            }
            else if (e.KeyData == keys.AspectRatioDown)
            {
                AspectRatio += 0.025;
            }
            else if (e.KeyData == keys.OverscanUp)
            {
                Overscan += 0.01f;
            }
            else if (e.KeyData == keys.OverscanDown)
            {
                Overscan -= 0.01f;
            }
            else if (e.KeyData == keys.PlaylistVisible)
            {
                // In fullscreen the playlist is shown without changing the saved visibility
                // setting.
                if (!this.Fullscreen)
                {
                    this.PlaylistVisible = !this.PlaylistVisible;
                } else
                {
                    mainForm.ShowPlaylist();
                }
            }
            else if (e.KeyData == keys.Repeat)
            {
                Settings.PlaylistLoop = !Settings.PlaylistLoop;
            }
            else if (e.KeyData == keys.Shuffle)
            {
                Settings.Shuffle = !Settings.Shuffle;
            }
            else if (e.KeyData == keys.DeleteItems)
            {
                this.playlist.RemoveIndices();
            }
            else if (e.KeyData == keys.SelectAll)
            {
                this.playlist.SelectAll();
            }
            else if (e.KeyData == keys.InvertSelection)
            {
                this.playlist.Invert();
            } 
            else if (e.KeyData == keys.OpenFilesPlay)
            {
                OpenFiles();
            }
            else if (e.KeyData == keys.OpenFilesAdd)
            {
                AddFiles();
            }
            else if (e.KeyData == keys.OpenFilesInsert)
            {
                InsertFiles(ShowFileDialog(true));
            }
            else if (e.KeyData == keys.OpenPreferences)
            {
                OpenPreferences();
            }
            else if (e.KeyData == keys.Exit)
            {
                // Returns at once, without refreshing the buttons and menu of a form that is
                // exiting.
                ExitPlayer();
                return true;
            }
            else
            {
                return false;
            }

            // Every matched key except Exit refreshes the buttons and the menu.
            mainForm.UpdateButtons();
            mainForm.UpdateMenu();

            return true;
        }

		public void KeyUp(object sender, KeyEventArgs e)
		{
		}

		/// <summary>
		/// The preferences window is created once and reused. Its closing is cancelled and turned
		/// into a hide by preferences_FormClosing, so later calls only refresh and show it. In
		/// fullscreen it is owned by the fullscreen video control, which keeps it above that
		/// window.
		/// </summary>
		public void OpenPreferences()
		{
			if (preferences == null)
			{
				preferences = new Preferences(this.Loc);
				preferences.FormClosing += new FormClosingEventHandler(preferences_FormClosing);
                preferences.SkinChanged += new EventHandler(preferences_SkinChanged);
				preferences.VideoSizingChanged +=new EventHandler(preferences_VideoSizingChanged);
			}
			if (!preferences.Visible)
			{
				preferences.UpdatePreferences();
				if (!Fullscreen)
				{
					preferences.Show(mainForm);
				}
				else
				{
					preferences.Show(mainForm.VideoControlFullscreen);
				}
			}
		}

		private void preferences_VideoSizingChanged(object sender, EventArgs e)
		{
			if (this.videoPlayer.HasVideo)
			{
				this.videoPlayer.VideoSizeChanged();
			}
		}

		/// <summary>
		/// Cancels every close except one from Application.Exit, applying and saving settings and
		/// hiding the window instead. Clearing Owner lets the next Show set the windowed or
		/// fullscreen owner again.
		/// </summary>
		void preferences_FormClosing(object sender, FormClosingEventArgs e)
		{
			if (e.CloseReason != CloseReason.ApplicationExitCall)
			{
				mainForm.ApplySettings();
				Settings.SaveSettings();

				preferences.Hide();
				preferences.Owner = null;
				e.Cancel = true;
			}
		}
        void preferences_SkinChanged(object sender, EventArgs e)
        {
            mainForm.ApplySkin();
        }

		/// <summary>
		/// From Stopped, opens the first selected entry, or the current one when nothing is
		/// selected. From Paused, resumes through Pause. While playing it does nothing.
		/// </summary>
		public void Play()
		{
			if (this.videoPlayer.Status == CorePlayer.MediaStatus.Stopped && playlist.Length > 0)
			{
                if (playlist.SelectedItems.Count > 0)
                {
                    this.OpenFile(playlist.SelectedItems[0]);
                }
                else
                {
                    this.OpenFile(playlist.CurrentFile);
                }
			}
			else if (this.videoPlayer.Status == CorePlayer.MediaStatus.Paused)
			{
				Pause();
			}
		}
		/// <summary>
		/// Leaves fullscreen first, then stops and clears the form's duration and progress.
		/// </summary>
		public void Stop()
		{
			if (Fullscreen)
			{
				Fullscreen = false;
			}
			videoPlayer.Stop();
			mainForm.UpdateButtons();
			mainForm.UpdateMenu();
			mainForm.UpdateTitle();
			mainForm.Duration = 0;
			mainForm.Progress = 0;
		}
		/// <summary>
		/// Toggles between playing and paused; in any other state it only refreshes the buttons.
		/// </summary>
		public void Pause()
		{
			if (videoPlayer.Status == CorePlayer.MediaStatus.Playing)
			{
				videoPlayer.Pause();
			}
			else if (videoPlayer.Status == CorePlayer.MediaStatus.Paused)
			{
				videoPlayer.Resume();
			}

			mainForm.UpdateButtons();
		}
		/// <summary>
		/// Positions are in 100 ns units, so 50,000,000 is five seconds. More than five seconds
		/// into a seekable file, it restarts from zero and resumes if paused; earlier, the previous
		/// file opens. When stopped, the previous playlist entry opens without the directory-mode
		/// check.
		/// </summary>
		public void SkipBackward()
		{
			if (videoPlayer.Status == CorePlayer.MediaStatus.Playing ||
				videoPlayer.Status == CorePlayer.MediaStatus.Paused)
			{
				if (videoPlayer.CanSeek && videoPlayer.CurrentPosition > 50000000)
				{
					videoPlayer.Seek(0);
					if (videoPlayer.Status == CorePlayer.MediaStatus.Paused)
						videoPlayer.Resume();
				}
				else
				{
					if (Settings.DirectoryMode && playlist.Length == 1)
					{
						OpenPreviousFile();
					}
					else
					{
						OpenFile(playlist.GetPrevious());
					}
				}
			}
			else
			{
				OpenFile(playlist.GetPrevious());
			}
		}
		/// <summary>
		/// Directory mode applies only while the playlist holds exactly one entry. Otherwise the
		/// next entry opens, and a null from GetNext makes OpenFile return false without touching
		/// the form.
		/// </summary>
		public void SkipForward()
		{
			if (Settings.DirectoryMode && playlist.Length == 1)
			{
				OpenNextFile();
			}
			else
			{
				OpenFile(playlist.GetNext());
			}
		}
        /// <summary>
        /// Goes through the Volume setter, so the step is on the 0 to 100 scale and is mapped to
        /// the player's scale there.
        /// </summary>
        public void VolumeUp()
		{
			this.Volume += Settings.VolumeStepSize;
		}
        public void VolumeDown()
		{
			this.Volume -= Settings.VolumeStepSize;
		}
		/// <summary>
		/// SeekSkip moves relative to the current position; the negated step seeks back.
		/// </summary>
		public void SeekBackward()
		{
			this.videoPlayer.SeekSkip(-Settings.SeekStepSize);
			mainForm.UpdateProgressbar();
		}
		public void SeekForward()
		{
			this.videoPlayer.SeekSkip(Settings.SeekStepSize);
			mainForm.UpdateProgressbar();
		}
		public void ClearFiles()
		{
			playlist.Clear();
		}
        /// <summary>
        /// The step grows with speed: 0.1 up to 0.9, 0.25 up to 3, then 1. So 0.9 becomes 1.0, 1.0
        /// becomes 1.25, 3.0 becomes 3.25 and 3.25 becomes 4.25.
        /// </summary>
        public void SpeedInc()
		{
			if (this.videoPlayer.Speed <= 0.9)
			{
				this.videoPlayer.Speed += 0.1;
			}
			else if (this.videoPlayer.Speed <= 3)
			{
				this.videoPlayer.Speed += 0.25;
			}
			else
			{
				this.videoPlayer.Speed += 1;
			}
		}
        public void SpeedDec()
		{
			// Steps back by the step SpeedInc took to reach this speed: 1 above 4, 0.25 above 1,
			// else 0.1. Below 0.2 nothing changes.
			if (this.videoPlayer.Speed > 4)
			{
				this.videoPlayer.Speed -= 1;
			}
			else if (this.videoPlayer.Speed > 1)
			{
				this.videoPlayer.Speed -= 0.25;
			}
			else if (this.videoPlayer.Speed >= 0.2)
			{
				this.videoPlayer.Speed -= 0.1;
			}
		}
		/// <summary>
		/// Maps the 0 to 100 user scale to player values from -10000 at 0 up to 0 at 100, and the
		/// getter inverts the mapping. In exponential mode, player = 2500 * log10(100 * v) - 10000:
		/// 1 gives -5000, 50 gives -753 after truncation, and reading -753 back gives
		/// 10^(9247/2500)/100, about 50. In linear mode, player = -10000 + 10000 * sqrt(v/100), so
		/// 25 gives -5000; the getter squares 0.5 and returns 25.
		/// </summary>
		public int Volume
		{
			get
			{
				if (Settings.ExponentialAudio)
				{
					// inverse mapping
					double exponent = (double) (videoPlayer.Volume + 10000) / 2500;
					return (int) Math.Round(Math.Pow(10, exponent) / 100);
				}
				else
				{
					double fraction = (double) (videoPlayer.Volume + 10000) / 10000;
					fraction = fraction * fraction;
					return (int) Math.Round (fraction * 100);
				}
			}
			set
			{
				if (Settings.ExponentialAudio)
				{
					// Values outside 1 to 99 are pinned to the ends, so log10 is never taken of
					// zero or a negative number.
					if (value <= 0)
					{
						this.videoPlayer.Volume = -10000;
						mainForm.Volume = 0;
					}
					else if (value >= 100)
					{
						this.videoPlayer.Volume = 0;
						mainForm.Volume = 100;
					}
					else
					{
						double exponent = Math.Log10(100 * value);
						this.videoPlayer.Volume = (int) (exponent * 2500) - 10000;
						mainForm.Volume = value;
					}
				}
				else
				{
					double vol = (double)value / 100;
					if (vol <= 0)
					{
						vol = 0;
					}
					else if (vol >= 1)
					{
						vol = 1;
					}
					this.videoPlayer.Volume = -10000 + (int)(Math.Sqrt(vol) * 10000);
					mainForm.Volume = value;
				}
			}
		}
		/// <summary>
		/// Leaves fullscreen and hides the video before minimizing; RegisterEvents is called both
		/// here and in Restore.
		/// </summary>
		public void Minimize ()
		{
			if (Fullscreen)
			{
				Fullscreen = false;
			}
			videoPlayer.Visible = false;
			videoPlayer.RegisterEvents();
			mainForm.Minimize();
		}
		/// <summary>
		/// Only a minimized or hidden window is restored, with the video shown again after the
		/// form. Bringing it to the foreground happens whenever the handle exists and the window is
		/// not already in front.
		/// </summary>
		public void Restore()
		{
			if (mainForm.WindowState == FormWindowState.Minimized || !mainForm.Visible)
			{
				mainForm.Restore();
				
				videoPlayer.RegisterEvents();
				videoPlayer.Visible = true;

				mainForm.Refresh();
			}
			if (mainForm.Handle !=  IntPtr.Zero && GetForegroundWindow() != mainForm.Handle)
			{
				SetForegroundWindow(mainForm.Handle);
			}
		}
		
        public Playlist Playlist
		{
			get
			{
				return playlist;
			}
		}
		public CorePlayer.PlayerBase VideoPlayer
		{
			get
			{
				return videoPlayer;
			}
		}
		public MainForm MainForm
		{
			get
			{
				return mainForm;
			}
		}

		/// <summary>
		/// Changes only when the value really differs, and entering needs HasVideo, so audio or a
		/// stopped player stays windowed. An open preferences window is closed first, which its
		/// closing handler turns into a hide, because it was shown owned by one of the two windows.
		/// Leaving hides the video while both sides switch, and the whole switch is wrapped in
		/// Begin/EndChangeDisplay.
		/// </summary>
		public bool Fullscreen
		{
			get
			{
				return fullscreen;
			}
			set
			{
				if (fullscreen != value && (!value || HasVideo))
				{
					if (preferences != null && preferences.Visible)
					{
						preferences.Close();
					}
					fullscreen = value;
					videoPlayer.BeginChangeDisplay();
					if (value == true)
					{
						videoPlayer.Fullscreen = value;
                        mainForm.Fullscreen = value;
					}
					else
					{
						videoPlayer.Hidden = true;
                        videoPlayer.Fullscreen = value;
                        mainForm.Fullscreen = value;
						videoPlayer.Hidden = false;
					}
					videoPlayer.EndChangeDisplay();
				}
			}
		}

        public CorePlayer.MediaStatus Status
        {
            get
            {
                return this.videoPlayer.Status;
            }
        }
        /// <summary>
        /// False whenever the player is stopped, even if the loaded media has video; the Fullscreen
        /// setter relies on this.
        /// </summary>
        public bool HasVideo
        {
            get
            {
                return this.videoPlayer.Status != CorePlayer.MediaStatus.Stopped && this.videoPlayer.HasVideo;
            }
        }
		public bool HasAudio
		{
            get
            {
                return this.videoPlayer.HasAudio;
            }
		}
        public string Title
        {
            get
            {
                return videoPlayer.Title;
            }
        }

		public double RelativePosition
		{
			get
			{
				return videoPlayer.RelativePosition;
			}
			set
			{
				videoPlayer.RelativePosition = value;
			}
		}
		public double RelativePositionKeyframe
		{
			get
			{
				return videoPlayer.RelativePositionKeyframe;
			}
			set
			{
				videoPlayer.RelativePositionKeyframe = value;
			}
		}

		public long CurrentPosition
		{
			get
			{
				return videoPlayer.CurrentPosition;
			}
			set
			{
				videoPlayer.CurrentPosition = value;
			}
		}
		public string GetRelativeTime(double relativePosition)
		{
			return videoPlayer.GetRelativeTime(relativePosition);
		}

		public bool CanSeek
		{
			get
			{
				return videoPlayer.CanSeek;
			}
		}
		public void RepaintVideo()
		{
			videoPlayer.Repaint();
		}
		public bool HideCursor
		{
			get
			{
				return videoPlayer.HideCursor;
			}
			set
			{
				videoPlayer.HideCursor = value;
			}
		}

		/// <summary>
		/// Reads the ratio back from the player, so the form shows the value the player holds and
		/// learns whether it equals the video's own ratio.
		/// </summary>
		public double AspectRatio
		{
			get
			{
				return videoPlayer.AspectRatio;
			}
			set
			{
				videoPlayer.AspectRatio = value;
				mainForm.SetAspectRatio(videoPlayer.AspectRatio, videoPlayer.AspectRatio == videoPlayer.VideoAspectRatio);
			}
		}
		/// <summary>
		/// The form gets the overscan read back from the player, not the raw value.
		/// </summary>
		public float Overscan
		{
			get
			{
				return videoPlayer.Overscan;
			}
			set
			{
				videoPlayer.Overscan = value;
				mainForm.SetOverscan(videoPlayer.Overscan);
			}
		}
		public void SetDefaultAspect()
		{
			videoPlayer.SetDefaultAspect();
		}
		public void SetPixelAspect()
		{
			videoPlayer.SetPixelAspect();
		}
		public bool KeepAspectRatio
		{
			get
			{
				return videoPlayer.KeepAspectRatio;
			}
			set
			{
				videoPlayer.KeepAspectRatio = value;
			}
		}
		public bool KeepOverscan
		{
			get
			{
				return videoPlayer.KeepOverscan;
			}
			set
			{
				videoPlayer.KeepOverscan = value;
			}
		}
		public bool Mute
		{
			get
			{
				return videoPlayer.Mute;
			}
			set
			{
				videoPlayer.Mute = value;
			}
		}
		public int VideoWidth
		{
			get
			{
				return this.videoPlayer.VideoWidth;
			}
		}
		public int VideoHeight
		{
			get
			{
				return this.videoPlayer.VideoHeight;
			}
		}

		/// <summary>
		/// Kept in Settings as well as applied to the form, so the state is saved on exit.
		/// </summary>
		public bool PlaylistVisible
		{
			get
			{
				return Settings.PlaylistVisible;
			}
			set
			{
				Settings.PlaylistVisible = value;
				mainForm.PlaylistVisible = value;
			}
		}

		public FFMediaPlayer.MediaRemote MediaRemote
		{
			get
			{
				return remote;
			}
			set
			{
				remote = value;
			}
		}


		#region ExplorerContextMenu
		/// <summary>
		/// Builds five entries: three commands between two separators. idx gives the commands ids
		/// 0, 1 and 2 in order, and OnMenuItemClick switches on those ids, so a reorder here must
		/// be matched there.
		/// </summary>
		protected override void OnQueryContextMenu()
		{
			MenuItems = new ContextMenuItem[5];
			int idx = 0;
			MenuItems[0] = new ContextMenuItemSeparator();
			
			MenuItems[1] = new ContextMenuItem("Play with FF Player", "Opens the files with FF Player (resets playlist)", idx++);
			MenuItems[2] = new ContextMenuItem("Play as next in FF Player", "Inserts the files after the currently playing file", idx++);
			MenuItems[3] = new ContextMenuItem("Add to FF Player playlist", "Adds the files to the end of the playlist", idx++);
			MenuItems[4] = new ContextMenuItemSeparator();
		}
		protected override void InitializeMenu()
		{
		}
		/// <summary>
		/// Forwards the selected shell files to a running player, starting one if needed: id 0
		/// replaces the playlist, 1 inserts after the current file and 2 appends. Errors are shown
		/// in a message box instead of thrown.
		/// </summary>
		protected override void OnMenuItemClick(ContextMenuItem item)
		{
			try
			{
				MediaRemote remote = GetMediaRemote();
				if (remote != null)
				{
					switch (item.CommandId)
					{
						case 0:
							remote.OpenFiles(this.Files);
							break;
						case 1:
							remote.InsertFiles(this.Files);
							break;
						case 2:
							remote.AddFiles(this.Files);
							break;
					}
				}
			}
			catch (Exception exc)
			{
				MessageBox.Show(exc.ToString());
			}
		}

		/// <summary>
		/// Shift inserts after the current file and takes precedence over Ctrl, which appends; with
		/// neither key, the playlist is replaced.
		/// </summary>
		protected override void OnOpenFiles(string[] files, bool shift, bool ctrl)
		{
			try
			{
				MediaRemote remote = GetMediaRemote();
				if (remote != null)
				{
					if (shift)
					{
						remote.InsertFiles(files);
					}
					else
					{
						if (ctrl)
						{
							remote.AddFiles(files);
						}
						else
						{
							remote.OpenFiles(files);
						}
					}
				}
			}
			catch (Exception e)
			{
				MessageBox.Show(e.ToString());
			}
		}

		/// <summary>
		/// Finds a running player process, or starts one from the install path with "/remote". That
		/// switch makes the new process restore its playlist without autoplay before publishing its
		/// remote. The wait value passed is 30 instead of 5 when the process was just started,
		/// since it must first start up and load.
		/// </summary>
		private MediaRemote GetMediaRemote()
		{
			bool started = false;
			int processID = SingleApplication.GetCurrentProcess(); 
			if (processID == -1)
			{
				ProcessStartInfo si = new ProcessStartInfo();
				si.FileName = Path.Combine(Settings.GetInstallPath(), "FFPlayer.exe");
				si.Arguments = "/remote";
				Process p = new Process();
				p.StartInfo = si;
				p.Start();
				processID = p.Id;
				// Only the Process object is disposed; the started player keeps running.
				p.Dispose();
				started = true;
			}
			return FFMediaPlayer.MediaRemote.WaitGetMediaRemote(processID, started ? 30 : 5);
		}
		#endregion
	}
}
