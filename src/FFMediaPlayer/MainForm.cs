/*
 * Builds and runs the borderless main window of the player. It hosts the video panel, the toolbar,
 * the seek bar and the playlist, and passes user actions on to the FFPlayer instance given to the
 * constructor. That player drives the window back through public members such as UpdateButtons,
 * UpdateMenu, UpdateTitle, UpdateProgressbar, SetAspectRatio and the Fullscreen property, while a
 * timer redraws the seek bar from the player's current position. With no system border, the form's
 * own mouse handlers move it, resize it from its edges, resize the playlist with a splitter bar
 * and turn single and double clicks into pause and fullscreen toggles, sharing flags such as drag,
 * resize, seek and split. Going fullscreen moves the seek bar, toolbar and playlist list into the
 * fullscreen windows, and leaving puts them back into their panels.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics;
using System.IO;
using DirectShowLib;
using System.Runtime.InteropServices;


namespace FFMediaPlayer
{
	/// <summary>
	/// Keeps the FFPlayer it is given for its whole life, and most handlers only forward to it. The
	/// form itself keeps the window geometry, the menu check marks and the Settings values tied to
	/// them.
	/// </summary>
	public class MainForm : System.Windows.Forms.Form
	{
        /// <summary>
        /// Restore uses this to bring the fullscreen form to the front after un-minimizing it.
        /// </summary>
        [DllImport("USER32.DLL", SetLastError = true)]
        private static extern uint SetForegroundWindow(IntPtr hwnd);

        /// <summary>
        /// Polled on mouse moves so the tray and click logic can compare the window that was in
        /// front with this form's handle.
        /// </summary>
        [DllImport("USER32.DLL", SetLastError = true)]
        private static extern IntPtr GetForegroundWindow();

		private const int WM_APP					= 0x8000;
		private const int WS_CHILD					= 0x40000000;	//child window
		private const int WS_CLIPCHILDREN			= 0x02000000;
		private const int WS_DISABLED				= 0x08000000;	//disabled window
		/// <summary>
		/// Index passed to GetWindowLongA to read a window's style bits; HasScrollbarH and
		/// HasScrollbarV mask the result with the scroll-bar bits.
		/// </summary>
		private const int GWL_STYLE					= -16;
		private const int WS_VSCROLL				= 0x00200000;	//vertical scroll bar
		private const int WS_HSCROLL				= 0x00100000;	//horizontal scroll bar

		private System.Windows.Forms.ToolTip toolTip; 

        /// <summary>
        /// Custom seek bar that shows the playback position. It also displays hover time and volume
        /// text through MessageString, and it is moved into the fullscreen controls while
        /// fullscreen is on.
        /// </summary>
        private SeekBar progressBar;
        private ToolStripSeparator toolStripMenuItem5;
        private ToolStripMenuItem mitSkins;
        private ToolStripSeparator toolStripMenuItem4;
        private System.Windows.Forms.ToolStripMenuItem mitMute;
        /// <summary>
        /// The setter keeps the menu check mark in step with TopMost. ApplySettings sets TopMost
        /// directly instead of going through this property.
        /// </summary>
        public bool AlwaysOnTop {
            get {
                return this.TopMost;
            }
            set {
                this.TopMost = value;
                mitAlwaysOnTop.Checked = value;
            }
        }
        /// <summary>
        /// Passes straight through to the seek bar; the bar uses it with Position to draw progress.
        /// </summary>
        public long Duration {
            get {
                return progressBar.Duration;
            }
            set {
                progressBar.Duration = value;
            }
        }
        /// <summary>
        /// Passes straight through to the seek bar's Value.
        /// </summary>
        public int Progress {
            get {
                return progressBar.Value;
            }
            set {
                this.progressBar.Value = value;
            }
        }
        /// <summary>
        /// Reads and writes the displayed volume bar. The designer gives it the range 0 to 100.
        /// </summary>
        public int Volume {
            get {
                return volumeBar.Value;
            }
            set {
                volumeBar.Value = value;
            }
        }
        /// <summary>
        /// The panel that holds video while the window is not fullscreen.
        /// </summary>
        public Control VideoControlWindowed {
            get { return videoPanel; }
        }
        /// <summary>
        /// The form that holds video while fullscreen is on.
        /// </summary>
        public Control VideoControlFullscreen {
            get { return fsForm; }
        }
        /// <summary>
        /// The setter stores the flag in Settings first, then grows or shrinks the window by the
        /// playlist height so the video area keeps its size. It compares against the current
        /// Visible state, so setting the same value twice changes nothing. Example: Height 500 and
        /// a hidden 150-pixel playlist give 650 after setting true; setting true again leaves 650.
        /// </summary>
        public bool PlaylistVisible {
            get {
                return Settings.PlaylistVisible;
            }
            set {
                Settings.PlaylistVisible = value;
                this.pnlMain.SuspendLayout();
                if (value && !pnlPlaylist.Visible) {
                    Height += pnlPlaylist.Height;
                }
                else if (!value && pnlPlaylist.Visible) {
                    Height -= pnlPlaylist.Height;
                }
                // Visibility is applied after the height change, so the docked panels lay out once
                // within the new height.
                pnlPlaylist.Visible = Settings.PlaylistVisible;
                // Removing and re-adding listView and pnlSplitter resets their order in
                // pnlPlaylist.Controls. Docked controls lay out in that order.
                if (pnlPlaylist.Height == listView.Height) {
                    pnlPlaylist.Controls.Remove(listView);
                    pnlPlaylist.Controls.Remove(pnlSplitter);
                    pnlPlaylist.Controls.Add(listView);
                    pnlPlaylist.Controls.Add(pnlSplitter);
                }
                // The seek bar is refreshed after layout resumes, because the panel around it may
                // have moved.
                this.pnlMain.ResumeLayout();
                this.progressBar.Refresh();
            }
        }
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem7;
        /// <summary>
        /// Moved into the fullscreen controls and back by the Fullscreen setter.
        /// </summary>
        private System.Windows.Forms.ToolStrip toolStrip;
        private System.Windows.Forms.ToolStripDropDownButton btnOpen;
        private System.Windows.Forms.ToolStripMenuItem btnOpenFile;
        private System.Windows.Forms.ToolStripMenuItem btnAddFile;
        private System.Windows.Forms.ToolStripMenuItem btnExitApp;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripButton btnBackward;
        private System.Windows.Forms.ToolStripButton btnPlay;
        private System.Windows.Forms.ToolStripButton btnPause;
        private System.Windows.Forms.ToolStripButton btnStop;
        private System.Windows.Forms.ToolStripButton btnForward;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripButton btnExit;
        private System.Windows.Forms.ToolStripButton btnFullscreen;
        private System.Windows.Forms.ToolStripButton btnMinimize;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        /// <summary>
        /// Shows the title or loading text, with its width set by UpdateLabelWidth. Presses on it
        /// move the window, but Drag_MouseDown does not count them toward the click and
        /// double-click logic.
        /// </summary>
        private System.Windows.Forms.ToolStripLabel label;
        /// <summary>
        /// Volume display. Its mouse handlers set the volume on the player through GetVolume, and
        /// the bar itself is only written by the Volume property and the constructor.
        /// </summary>
        private SkinnedToolStripProgressBar volumeBar;
        private System.Windows.Forms.ToolStripButton btnMute;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem11;
        /// <summary>
        /// Outer panel holding the video panel, playlist panel, seek bar panel and top toolbar
        /// panel. Layout is suspended on it around size changes.
        /// </summary>
        private System.Windows.Forms.Panel pnlMain;
        private System.Windows.Forms.Panel pnlTop;
        private System.Windows.Forms.Panel splitPanel;
        /// <summary>
        /// Holds listView and pnlSplitter. Its height is the playlist size stored in
        /// Settings.PlaylistSize.
        /// </summary>
        private System.Windows.Forms.Panel pnlPlaylist;
        /// <summary>
        /// Holds splitPanel, whose mouse handlers resize the playlist.
        /// </summary>
        private System.Windows.Forms.Panel pnlSplitter;
        private System.Windows.Forms.Panel pnlProgressBar;
        private System.Windows.Forms.ToolStripMenuItem menuSubtitles;

		/// <summary>
		/// The player this form serves. WndProc, key handling and nearly every menu action go
		/// through it.
		/// </summary>
		private FFPlayer mediaPlayer;
		/// <summary>
		/// Created in the constructor; it owns fsControls and fsPlaylist.
		/// </summary>
		private FullscreenForm fsForm;
		private FullscreenControls fsControls;
		private FullscreenPlaylist fsPlaylist;
		private Preferences	preferences;
		private System.Windows.Forms.NotifyIcon tray;

        /// <summary>
        /// Looks up localized format strings by key, such as strLoading, strProgress and strVolume.
        /// </summary>
        private Localizer Loc;

        /// <summary>
        /// True while the left button is held on the seek bar or the volume bar. The handlers of
        /// both bars share it, and StopSeeking clears it from outside.
        /// </summary>
        private bool seek;
		/// <summary>
		/// True while the window is being moved. All_MouseMove computes the new location from
		/// location and cursor.
		/// </summary>
		private bool drag;
		/// <summary>
		/// True while an edge or corner is dragged; sizeMode tells which one.
		/// </summary>
		private bool resize;
        /// <summary>
        /// True between a press and release on splitPanel.
        /// </summary>
        private bool split;
        private SizeMode sizeMode;
        /// <summary>
        /// Set by a left press on a playlist item. Mouse moves then reorder the selection until the
        /// button is released.
        /// </summary>
        private bool moveEntry;

        /// <summary>
        /// Set by the first press of a possible double click and cleared by clickTimer_Tick or by a
        /// second press within the timer interval.
        /// </summary>
        private bool firstClick;
        /// <summary>
        /// Set on mouse up. When clickTimer fires, it tells whether the button was released, so a
        /// press held for a drag does not pause playback.
        /// </summary>
        private bool shortClick;
        /// <summary>
        /// Set when the first press came while another window was in front, so the click that only
        /// activates this window does not pause.
        /// </summary>
        private bool ignoreClick;
        
        /// <summary>
        /// Form location at the start of a drag.
        /// </summary>
        private Point location;
        /// <summary>
        /// Screen position of the pointer at the start of a drag, resize or splitter move. Each of
        /// these handlers overwrites it.
        /// </summary>
        private Point cursor;
        /// <summary>
        /// Last pointer location over the seek bar, so the hover text is rebuilt only when the
        /// pointer really moves.
        /// </summary>
        private Point progressBarCursor;
        /// <summary>
        /// Form bounds at the start of a resize or splitter move. Every move recomputes from these
        /// plus the total pointer offset, not from the previous step.
        /// </summary>
        private Rectangle oldBounds;
		/// <summary>
		/// Playlist height at the start of a splitter drag.
		/// </summary>
		private int oldListSize;

        /// <summary>
        /// Window that was in front at the last mouse move, compared with this.Handle by the tray
        /// and click handlers.
        /// </summary>
        private IntPtr lastForegroundWindow = IntPtr.Zero;
        /// <summary>
        /// Single renderer shared by the toolbar, both context menus, both bars and the fullscreen
        /// windows. Changing its Skin reskins all of them.
        /// </summary>
        private SkinRenderer renderer;
        /// <summary>
        /// Whether playback was running when the seek press began, so mouse up resumes only what
        /// the press paused.
        /// </summary>
        private bool seekPlaying = true;
        /// <summary>
        /// Interval of 250 ms in the designer; a second press before it fires counts as a double
        /// click.
        /// </summary>
        private System.Windows.Forms.Timer clickTimer;
        private System.Windows.Forms.Panel videoPanel;

        /// <summary>
        /// Edge or corner grabbed for resizing, chosen by UpdateSizeMode and applied by SetSize.
        /// </summary>
        private enum SizeMode
        {
            None = 0,
            TopLeft,
            Top,
            TopRight,
            Left,
            Right,
            BottomLeft,
            Bottom,
            BottomRight
        }
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Ticks UpdateProgressbar. Its interval is recomputed from Settings on each update.
        /// </summary>
        private System.Windows.Forms.Timer timer;
        private System.Windows.Forms.ContextMenuStrip contextMenu;
        private System.Windows.Forms.ToolStripMenuItem menuPlaylist;
        private System.Windows.Forms.ToolStripMenuItem mitAddFiles;
        private System.Windows.Forms.ToolStripMenuItem mitOpenFiles;
        private System.Windows.Forms.ToolStripMenuItem mitClearFiles;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem mitShowPlaylist;
        private System.Windows.Forms.ToolStripMenuItem mitRememberPlaylist;
        private System.Windows.Forms.ToolStripMenuItem mitAutostart;
        private System.Windows.Forms.ToolStripMenuItem mitRandom;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem2;
        private System.Windows.Forms.ToolStripMenuItem mitFullscreen;
        private System.Windows.Forms.ToolStripMenuItem mitAlwaysOnTop;
        private System.Windows.Forms.ToolStripMenuItem menuAspect;
        private System.Windows.Forms.ToolStripMenuItem mitAspectOriginal;
        private System.Windows.Forms.ToolStripMenuItem mitAspect43;
        private System.Windows.Forms.ToolStripMenuItem mitAspect169;
        private System.Windows.Forms.ToolStripMenuItem mitAspectPixel;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem3;
        private System.Windows.Forms.ToolStripMenuItem mitAspectLock;
        private System.Windows.Forms.ToolStripMenuItem mitAspectKeep;
        private System.Windows.Forms.ToolStripMenuItem menuOverscan;
        private System.Windows.Forms.ToolStripMenuItem mitOverNo;
        private System.Windows.Forms.ToolStripMenuItem mitOverKeep;
        private System.Windows.Forms.ToolStripMenuItem menuZoom;
        /// <summary>
        /// Free-text aspect entry in the form "num:denom", parsed on each edit.
        /// </summary>
        private System.Windows.Forms.ToolStripComboBox mitAspectCombo;
        private System.Windows.Forms.ToolStripMenuItem mitZoom50;
        private System.Windows.Forms.ToolStripMenuItem mitZoom100;
        private System.Windows.Forms.ToolStripMenuItem mitFullscreen2;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem6;
        private System.Windows.Forms.ToolStripMenuItem menuVolume;
        private System.Windows.Forms.ToolStripMenuItem mitVolume100;
        private System.Windows.Forms.ToolStripMenuItem mitVolume75;
        private System.Windows.Forms.ToolStripMenuItem mitVolume25;
        private System.Windows.Forms.ToolStripMenuItem mitVolume10;
        private System.Windows.Forms.ToolStripMenuItem mitVolumeOff;
        private System.Windows.Forms.ToolStripMenuItem mitExit;
        private System.Windows.Forms.ToolStripMenuItem mitZoom200;
        /// <summary>
        /// Zoom entry in percent, filled from the resources and parsed on each edit.
        /// </summary>
        private System.Windows.Forms.ToolStripComboBox mitZoomCombo;
        /// <summary>
        /// Overscan entry, filled in the constructor with values from 0.00 in steps of 0.01.
        /// </summary>
        private System.Windows.Forms.ToolStripComboBox mitOverCombo;
        private System.Windows.Forms.ToolStripMenuItem mitVolume50;
        private System.Windows.Forms.ToolStripMenuItem menuVideoStreams;
        private System.Windows.Forms.ToolStripMenuItem menuAudioStreams;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem8;
        private System.Windows.Forms.ToolStripMenuItem menuFilters;
        private System.Windows.Forms.ListView listView;
        private System.Windows.Forms.ColumnHeader colFileName;
        private System.Windows.Forms.ToolStripMenuItem mitZoomKeep;
        private System.Windows.Forms.ContextMenuStrip ctxPlaylist;
        private System.Windows.Forms.ToolStripMenuItem mitLoopPlaylist;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem9;
        private System.Windows.Forms.ToolStripMenuItem mitAspect1610;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem10;
        private System.Windows.Forms.ToolStripMenuItem mitPreferences;
        private System.Windows.Forms.ToolStripMenuItem menuPlayback;
        private System.Windows.Forms.ToolStripMenuItem mitPrevious;
        private System.Windows.Forms.ToolStripMenuItem mitStop;
        private System.Windows.Forms.ToolStripMenuItem mitPlay;
        private System.Windows.Forms.ToolStripMenuItem mitPause;
        private System.Windows.Forms.ToolStripMenuItem mitNext;

		/// <summary>
		/// Creates the child controls, wires their handlers and loads texts, sizes and layout from
		/// the form's resources. Mouse events of the video panel, toolbar separators and label go
		/// to the Drag handlers, so those areas move the window. ctxPlaylist serves both as the
		/// list view's context menu and as the drop-down of the Playlist entry in the main context
		/// menu. KeyPreview routes all keys to All_KeyDown.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.clickTimer = new System.Windows.Forms.Timer(this.components);
            this.videoPanel = new System.Windows.Forms.Panel();
            this.listView = new System.Windows.Forms.ListView();
            this.colFileName = new System.Windows.Forms.ColumnHeader();
            this.ctxPlaylist = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.mitAddFiles = new System.Windows.Forms.ToolStripMenuItem();
            this.mitOpenFiles = new System.Windows.Forms.ToolStripMenuItem();
            this.mitClearFiles = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.mitLoopPlaylist = new System.Windows.Forms.ToolStripMenuItem();
            this.mitRandom = new System.Windows.Forms.ToolStripMenuItem();
            this.mitShowPlaylist = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem9 = new System.Windows.Forms.ToolStripSeparator();
            this.mitRememberPlaylist = new System.Windows.Forms.ToolStripMenuItem();
            this.mitAutostart = new System.Windows.Forms.ToolStripMenuItem();
            this.menuPlaylist = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStrip = new System.Windows.Forms.ToolStrip();
            this.btnOpen = new System.Windows.Forms.ToolStripDropDownButton();
            this.btnOpenFile = new System.Windows.Forms.ToolStripMenuItem();
            this.btnAddFile = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem11 = new System.Windows.Forms.ToolStripSeparator();
            this.btnExitApp = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.btnBackward = new System.Windows.Forms.ToolStripButton();
            this.btnPlay = new System.Windows.Forms.ToolStripButton();
            this.btnPause = new System.Windows.Forms.ToolStripButton();
            this.btnStop = new System.Windows.Forms.ToolStripButton();
            this.btnForward = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.btnExit = new System.Windows.Forms.ToolStripButton();
            this.btnFullscreen = new System.Windows.Forms.ToolStripButton();
            this.btnMinimize = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.label = new System.Windows.Forms.ToolStripLabel();
            this.volumeBar = new FFMediaPlayer.SkinnedToolStripProgressBar();
            this.btnMute = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this.timer = new System.Windows.Forms.Timer(this.components);
            this.contextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.menuPlayback = new System.Windows.Forms.ToolStripMenuItem();
            this.mitPrevious = new System.Windows.Forms.ToolStripMenuItem();
            this.mitPlay = new System.Windows.Forms.ToolStripMenuItem();
            this.mitPause = new System.Windows.Forms.ToolStripMenuItem();
            this.mitStop = new System.Windows.Forms.ToolStripMenuItem();
            this.mitNext = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
            this.mitFullscreen = new System.Windows.Forms.ToolStripMenuItem();
            this.mitAlwaysOnTop = new System.Windows.Forms.ToolStripMenuItem();
            this.menuAspect = new System.Windows.Forms.ToolStripMenuItem();
            this.mitAspectOriginal = new System.Windows.Forms.ToolStripMenuItem();
            this.mitAspectCombo = new System.Windows.Forms.ToolStripComboBox();
            this.mitAspect43 = new System.Windows.Forms.ToolStripMenuItem();
            this.mitAspect169 = new System.Windows.Forms.ToolStripMenuItem();
            this.mitAspect1610 = new System.Windows.Forms.ToolStripMenuItem();
            this.mitAspectPixel = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem3 = new System.Windows.Forms.ToolStripSeparator();
            this.mitAspectLock = new System.Windows.Forms.ToolStripMenuItem();
            this.mitAspectKeep = new System.Windows.Forms.ToolStripMenuItem();
            this.menuOverscan = new System.Windows.Forms.ToolStripMenuItem();
            this.mitOverCombo = new System.Windows.Forms.ToolStripComboBox();
            this.mitOverNo = new System.Windows.Forms.ToolStripMenuItem();
            this.mitOverKeep = new System.Windows.Forms.ToolStripMenuItem();
            this.menuZoom = new System.Windows.Forms.ToolStripMenuItem();
            this.mitZoom50 = new System.Windows.Forms.ToolStripMenuItem();
            this.mitZoom100 = new System.Windows.Forms.ToolStripMenuItem();
            this.mitZoom200 = new System.Windows.Forms.ToolStripMenuItem();
            this.mitZoomCombo = new System.Windows.Forms.ToolStripComboBox();
            this.mitZoomKeep = new System.Windows.Forms.ToolStripMenuItem();
            this.mitFullscreen2 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem6 = new System.Windows.Forms.ToolStripSeparator();
            this.menuAudioStreams = new System.Windows.Forms.ToolStripMenuItem();
            this.menuVideoStreams = new System.Windows.Forms.ToolStripMenuItem();
            this.menuSubtitles = new System.Windows.Forms.ToolStripMenuItem();
            this.menuFilters = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem10 = new System.Windows.Forms.ToolStripSeparator();
            this.mitPreferences = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem5 = new System.Windows.Forms.ToolStripSeparator();
            this.mitSkins = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem4 = new System.Windows.Forms.ToolStripSeparator();
            this.menuVolume = new System.Windows.Forms.ToolStripMenuItem();
            this.mitMute = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem7 = new System.Windows.Forms.ToolStripSeparator();
            this.mitVolume100 = new System.Windows.Forms.ToolStripMenuItem();
            this.mitVolume75 = new System.Windows.Forms.ToolStripMenuItem();
            this.mitVolume50 = new System.Windows.Forms.ToolStripMenuItem();
            this.mitVolume25 = new System.Windows.Forms.ToolStripMenuItem();
            this.mitVolume10 = new System.Windows.Forms.ToolStripMenuItem();
            this.mitVolumeOff = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem8 = new System.Windows.Forms.ToolStripSeparator();
            this.mitExit = new System.Windows.Forms.ToolStripMenuItem();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.pnlMain = new System.Windows.Forms.Panel();
            this.pnlPlaylist = new System.Windows.Forms.Panel();
            this.pnlSplitter = new System.Windows.Forms.Panel();
            this.splitPanel = new System.Windows.Forms.Panel();
            this.pnlProgressBar = new System.Windows.Forms.Panel();
            this.progressBar = new FFMediaPlayer.SeekBar();
            this.pnlTop = new System.Windows.Forms.Panel();
            this.ctxPlaylist.SuspendLayout();
            this.toolStrip.SuspendLayout();
            this.contextMenu.SuspendLayout();
            this.pnlMain.SuspendLayout();
            this.pnlPlaylist.SuspendLayout();
            this.pnlSplitter.SuspendLayout();
            this.pnlProgressBar.SuspendLayout();
            this.pnlTop.SuspendLayout();
            this.SuspendLayout();
            // 
            // clickTimer
            // 
            this.clickTimer.Interval = 250;
            this.clickTimer.Tick += new System.EventHandler(this.clickTimer_Tick);
            // 
            // videoPanel
            // 
            this.videoPanel.BackColor = System.Drawing.Color.Black;
            resources.ApplyResources(this.videoPanel, "videoPanel");
            this.videoPanel.Name = "videoPanel";
            this.videoPanel.MouseMove += new System.Windows.Forms.MouseEventHandler(this.All_MouseMove);
            this.videoPanel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Drag_MouseDown);
            this.videoPanel.MouseUp += new System.Windows.Forms.MouseEventHandler(this.Drag_MouseUp);
            // 
            // listView
            // 
            this.listView.AllowDrop = true;
            this.listView.BackColor = System.Drawing.SystemColors.Control;
            this.listView.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.listView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colFileName});
            this.listView.ContextMenuStrip = this.ctxPlaylist;
            resources.ApplyResources(this.listView, "listView");
            this.listView.FullRowSelect = true;
            this.listView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.listView.HideSelection = false;
            this.listView.Name = "listView";
            this.listView.ShowGroups = false;
            this.listView.UseCompatibleStateImageBehavior = false;
            this.listView.View = System.Windows.Forms.View.Details;
            this.listView.Resize += new System.EventHandler(this.listView_Resize);
            this.listView.SizeChanged += new System.EventHandler(this.listView_SizeChanged);
            this.listView.DoubleClick += new System.EventHandler(this.listView_DoubleClick);
            this.listView.MouseUp += new System.Windows.Forms.MouseEventHandler(this.listView_MouseUp);
            this.listView.DragDrop += new System.Windows.Forms.DragEventHandler(this.listView_DragDrop);
            this.listView.MouseMove += new System.Windows.Forms.MouseEventHandler(this.listView_MouseMove);
            this.listView.MouseDown += new System.Windows.Forms.MouseEventHandler(this.listView_MouseDown);
            this.listView.DragEnter += new System.Windows.Forms.DragEventHandler(this.listView_DragEnter);
            this.listView.DragOver += new System.Windows.Forms.DragEventHandler(this.listView_DragOver);
            // 
            // colFileName
            // 
            resources.ApplyResources(this.colFileName, "colFileName");
            // 
            // ctxPlaylist
            // 
            this.ctxPlaylist.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mitAddFiles,
            this.mitOpenFiles,
            this.mitClearFiles,
            this.toolStripMenuItem1,
            this.mitLoopPlaylist,
            this.mitRandom,
            this.mitShowPlaylist,
            this.toolStripMenuItem9,
            this.mitRememberPlaylist,
            this.mitAutostart});
            this.ctxPlaylist.Name = "ctxPlaylist";
            this.ctxPlaylist.OwnerItem = this.menuPlaylist;
            resources.ApplyResources(this.ctxPlaylist, "ctxPlaylist");
            // 
            // mitAddFiles
            // 
            this.mitAddFiles.Name = "mitAddFiles";
            resources.ApplyResources(this.mitAddFiles, "mitAddFiles");
            this.mitAddFiles.Click += new System.EventHandler(this.mitAddFiles_Click);
            // 
            // mitOpenFiles
            // 
            this.mitOpenFiles.Name = "mitOpenFiles";
            resources.ApplyResources(this.mitOpenFiles, "mitOpenFiles");
            this.mitOpenFiles.Click += new System.EventHandler(this.mitOpenFiles_Click);
            // 
            // mitClearFiles
            // 
            this.mitClearFiles.Name = "mitClearFiles";
            resources.ApplyResources(this.mitClearFiles, "mitClearFiles");
            this.mitClearFiles.Click += new System.EventHandler(this.mitClearFiles_Click);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            resources.ApplyResources(this.toolStripMenuItem1, "toolStripMenuItem1");
            // 
            // mitLoopPlaylist
            // 
            this.mitLoopPlaylist.Checked = true;
            this.mitLoopPlaylist.CheckState = System.Windows.Forms.CheckState.Checked;
            this.mitLoopPlaylist.Name = "mitLoopPlaylist";
            resources.ApplyResources(this.mitLoopPlaylist, "mitLoopPlaylist");
            this.mitLoopPlaylist.Click += new System.EventHandler(this.mitLoopPlaylist_Click);
            // 
            // mitRandom
            // 
            this.mitRandom.Name = "mitRandom";
            resources.ApplyResources(this.mitRandom, "mitRandom");
            this.mitRandom.Click += new System.EventHandler(this.mitRandom_Click);
            // 
            // mitShowPlaylist
            // 
            this.mitShowPlaylist.Checked = true;
            this.mitShowPlaylist.CheckState = System.Windows.Forms.CheckState.Checked;
            this.mitShowPlaylist.Name = "mitShowPlaylist";
            resources.ApplyResources(this.mitShowPlaylist, "mitShowPlaylist");
            this.mitShowPlaylist.Click += new System.EventHandler(this.mitShowPlaylist_Click);
            // 
            // toolStripMenuItem9
            // 
            this.toolStripMenuItem9.Name = "toolStripMenuItem9";
            resources.ApplyResources(this.toolStripMenuItem9, "toolStripMenuItem9");
            // 
            // mitRememberPlaylist
            // 
            this.mitRememberPlaylist.Name = "mitRememberPlaylist";
            resources.ApplyResources(this.mitRememberPlaylist, "mitRememberPlaylist");
            this.mitRememberPlaylist.Click += new System.EventHandler(this.mitRememberPlaylist_Click);
            // 
            // mitAutostart
            // 
            this.mitAutostart.Name = "mitAutostart";
            resources.ApplyResources(this.mitAutostart, "mitAutostart");
            this.mitAutostart.Click += new System.EventHandler(this.mitAutostart_Click);
            // 
            // menuPlaylist
            // 
            this.menuPlaylist.DropDown = this.ctxPlaylist;
            this.menuPlaylist.Name = "menuPlaylist";
            resources.ApplyResources(this.menuPlaylist, "menuPlaylist");
            // 
            // toolStrip
            // 
            resources.ApplyResources(this.toolStrip, "toolStrip");
            this.toolStrip.CanOverflow = false;
            this.toolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnOpen,
            this.toolStripSeparator1,
            this.btnBackward,
            this.btnPlay,
            this.btnPause,
            this.btnStop,
            this.btnForward,
            this.toolStripSeparator2,
            this.btnExit,
            this.btnFullscreen,
            this.btnMinimize,
            this.toolStripSeparator3,
            this.label,
            this.volumeBar,
            this.btnMute,
            this.toolStripSeparator5});
            this.toolStrip.Name = "toolStrip";
            this.toolStrip.KeyDown += new System.Windows.Forms.KeyEventHandler(this.All_KeyDown);
            this.toolStrip.MouseUp += new System.Windows.Forms.MouseEventHandler(this.Drag_MouseUp);
            this.toolStrip.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Drag_MouseDown);
            this.toolStrip.MouseMove += new System.Windows.Forms.MouseEventHandler(this.All_MouseMove);
            // 
            // btnOpen
            // 
            resources.ApplyResources(this.btnOpen, "btnOpen");
            this.btnOpen.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnOpen.DoubleClickEnabled = true;
            this.btnOpen.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnOpenFile,
            this.btnAddFile,
            this.toolStripMenuItem11,
            this.btnExitApp});
            this.btnOpen.Image = global::FFMediaPlayer.Properties.Resources.open;
            this.btnOpen.Margin = new System.Windows.Forms.Padding(0);
            this.btnOpen.Name = "btnOpen";
            this.btnOpen.Overflow = System.Windows.Forms.ToolStripItemOverflow.Never;
            this.btnOpen.Padding = new System.Windows.Forms.Padding(4, 0, 0, 0);
            this.btnOpen.MouseMove += new System.Windows.Forms.MouseEventHandler(this.All_MouseMove);
            this.btnOpen.DoubleClick += new System.EventHandler(this.btnOpen_DoubleClick);
            // 
            // btnOpenFile
            // 
            this.btnOpenFile.Name = "btnOpenFile";
            resources.ApplyResources(this.btnOpenFile, "btnOpenFile");
            this.btnOpenFile.Click += new System.EventHandler(this.btnOpenFile_Click);
            // 
            // btnAddFile
            // 
            this.btnAddFile.Name = "btnAddFile";
            resources.ApplyResources(this.btnAddFile, "btnAddFile");
            this.btnAddFile.Click += new System.EventHandler(this.btnAddFile_Click);
            // 
            // toolStripMenuItem11
            // 
            this.toolStripMenuItem11.Name = "toolStripMenuItem11";
            resources.ApplyResources(this.toolStripMenuItem11, "toolStripMenuItem11");
            // 
            // btnExitApp
            // 
            this.btnExitApp.Image = global::FFMediaPlayer.Properties.Resources.close;
            this.btnExitApp.Name = "btnExitApp";
            resources.ApplyResources(this.btnExitApp, "btnExitApp");
            this.btnExitApp.Click += new System.EventHandler(this.btnExit_Click);
            // 
            // toolStripSeparator1
            // 
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Overflow = System.Windows.Forms.ToolStripItemOverflow.Never;
            this.toolStripSeparator1.MouseUp += new System.Windows.Forms.MouseEventHandler(this.Drag_MouseUp);
            this.toolStripSeparator1.MouseMove += new System.Windows.Forms.MouseEventHandler(this.All_MouseMove);
            this.toolStripSeparator1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Drag_MouseDown);
            // 
            // btnBackward
            // 
            resources.ApplyResources(this.btnBackward, "btnBackward");
            this.btnBackward.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnBackward.Image = global::FFMediaPlayer.Properties.Resources.skiprw;
            this.btnBackward.Margin = new System.Windows.Forms.Padding(0);
            this.btnBackward.Name = "btnBackward";
            this.btnBackward.Overflow = System.Windows.Forms.ToolStripItemOverflow.Never;
            this.btnBackward.MouseMove += new System.Windows.Forms.MouseEventHandler(this.All_MouseMove);
            this.btnBackward.Click += new System.EventHandler(this.btnBackward_Click);
            // 
            // btnPlay
            // 
            resources.ApplyResources(this.btnPlay, "btnPlay");
            this.btnPlay.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnPlay.Image = global::FFMediaPlayer.Properties.Resources.play;
            this.btnPlay.Margin = new System.Windows.Forms.Padding(0);
            this.btnPlay.Name = "btnPlay";
            this.btnPlay.Overflow = System.Windows.Forms.ToolStripItemOverflow.Never;
            this.btnPlay.MouseMove += new System.Windows.Forms.MouseEventHandler(this.All_MouseMove);
            this.btnPlay.Click += new System.EventHandler(this.btnPlay_Click);
            // 
            // btnPause
            // 
            resources.ApplyResources(this.btnPause, "btnPause");
            this.btnPause.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnPause.Image = global::FFMediaPlayer.Properties.Resources.pause;
            this.btnPause.Margin = new System.Windows.Forms.Padding(0);
            this.btnPause.Name = "btnPause";
            this.btnPause.Overflow = System.Windows.Forms.ToolStripItemOverflow.Never;
            this.btnPause.MouseMove += new System.Windows.Forms.MouseEventHandler(this.All_MouseMove);
            this.btnPause.Click += new System.EventHandler(this.btnPause_Click);
            // 
            // btnStop
            // 
            resources.ApplyResources(this.btnStop, "btnStop");
            this.btnStop.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnStop.Image = global::FFMediaPlayer.Properties.Resources.stop;
            this.btnStop.Margin = new System.Windows.Forms.Padding(0);
            this.btnStop.Name = "btnStop";
            this.btnStop.Overflow = System.Windows.Forms.ToolStripItemOverflow.Never;
            this.btnStop.MouseMove += new System.Windows.Forms.MouseEventHandler(this.All_MouseMove);
            this.btnStop.Click += new System.EventHandler(this.btnStop_Click);
            // 
            // btnForward
            // 
            resources.ApplyResources(this.btnForward, "btnForward");
            this.btnForward.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnForward.Image = global::FFMediaPlayer.Properties.Resources.skipff;
            this.btnForward.Margin = new System.Windows.Forms.Padding(0);
            this.btnForward.Name = "btnForward";
            this.btnForward.Overflow = System.Windows.Forms.ToolStripItemOverflow.Never;
            this.btnForward.MouseMove += new System.Windows.Forms.MouseEventHandler(this.All_MouseMove);
            this.btnForward.Click += new System.EventHandler(this.btnForward_Click);
            // 
            // toolStripSeparator2
            // 
            resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Overflow = System.Windows.Forms.ToolStripItemOverflow.Never;
            this.toolStripSeparator2.MouseUp += new System.Windows.Forms.MouseEventHandler(this.Drag_MouseUp);
            this.toolStripSeparator2.MouseMove += new System.Windows.Forms.MouseEventHandler(this.All_MouseMove);
            this.toolStripSeparator2.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Drag_MouseDown);
            // 
            // btnExit
            // 
            this.btnExit.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            resources.ApplyResources(this.btnExit, "btnExit");
            this.btnExit.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnExit.Image = global::FFMediaPlayer.Properties.Resources.close;
            this.btnExit.Margin = new System.Windows.Forms.Padding(0);
            this.btnExit.Name = "btnExit";
            this.btnExit.Overflow = System.Windows.Forms.ToolStripItemOverflow.Never;
            this.btnExit.MouseMove += new System.Windows.Forms.MouseEventHandler(this.All_MouseMove);
            this.btnExit.Click += new System.EventHandler(this.btnExit_Click);
            // 
            // btnFullscreen
            // 
            this.btnFullscreen.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            resources.ApplyResources(this.btnFullscreen, "btnFullscreen");
            this.btnFullscreen.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnFullscreen.Image = global::FFMediaPlayer.Properties.Resources.full;
            this.btnFullscreen.Margin = new System.Windows.Forms.Padding(0);
            this.btnFullscreen.Name = "btnFullscreen";
            this.btnFullscreen.Overflow = System.Windows.Forms.ToolStripItemOverflow.Never;
            this.btnFullscreen.MouseMove += new System.Windows.Forms.MouseEventHandler(this.All_MouseMove);
            this.btnFullscreen.Click += new System.EventHandler(this.btnFullscreen_Click);
            // 
            // btnMinimize
            // 
            this.btnMinimize.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            resources.ApplyResources(this.btnMinimize, "btnMinimize");
            this.btnMinimize.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnMinimize.Image = global::FFMediaPlayer.Properties.Resources.minimize;
            this.btnMinimize.Margin = new System.Windows.Forms.Padding(0);
            this.btnMinimize.Name = "btnMinimize";
            this.btnMinimize.Overflow = System.Windows.Forms.ToolStripItemOverflow.Never;
            this.btnMinimize.Click += new System.EventHandler(this.btnMinimize_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            resources.ApplyResources(this.toolStripSeparator3, "toolStripSeparator3");
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Overflow = System.Windows.Forms.ToolStripItemOverflow.Never;
            this.toolStripSeparator3.MouseUp += new System.Windows.Forms.MouseEventHandler(this.Drag_MouseUp);
            this.toolStripSeparator3.MouseMove += new System.Windows.Forms.MouseEventHandler(this.All_MouseMove);
            this.toolStripSeparator3.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Drag_MouseDown);
            // 
            // label
            // 
            resources.ApplyResources(this.label, "label");
            this.label.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.label.Margin = new System.Windows.Forms.Padding(0);
            this.label.Name = "label";
            this.label.Overflow = System.Windows.Forms.ToolStripItemOverflow.Never;
            this.label.MouseUp += new System.Windows.Forms.MouseEventHandler(this.Drag_MouseUp);
            this.label.MouseMove += new System.Windows.Forms.MouseEventHandler(this.All_MouseMove);
            this.label.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Drag_MouseDown);
            // 
            // volumeBar
            // 
            this.volumeBar.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            resources.ApplyResources(this.volumeBar, "volumeBar");
            this.volumeBar.BackColor = System.Drawing.Color.Gainsboro;
            this.volumeBar.ForeColor = System.Drawing.Color.DarkGray;
            this.volumeBar.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.volumeBar.Maximum = 100;
            this.volumeBar.Minimum = 0;
            this.volumeBar.Name = "volumeBar";
            this.volumeBar.Overflow = System.Windows.Forms.ToolStripItemOverflow.Never;
            this.volumeBar.Renderer = null;
            this.volumeBar.Value = 0;
            this.volumeBar.MouseLeave += new System.EventHandler(this.volumeBar_MouseLeave);
            this.volumeBar.Enter += new System.EventHandler(this.volumeBar_Enter);
            this.volumeBar.MouseMove += new System.Windows.Forms.MouseEventHandler(this.volumeBar_MouseMove);
            this.volumeBar.MouseUp += new System.Windows.Forms.MouseEventHandler(this.volumeBar_MouseUp);
            this.volumeBar.MouseDown += new System.Windows.Forms.MouseEventHandler(this.volumeBar_MouseDown);
            // 
            // btnMute
            // 
            this.btnMute.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            resources.ApplyResources(this.btnMute, "btnMute");
            this.btnMute.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnMute.Image = global::FFMediaPlayer.Properties.Resources.mute;
            this.btnMute.Margin = new System.Windows.Forms.Padding(0);
            this.btnMute.Name = "btnMute";
            this.btnMute.Click += new System.EventHandler(this.btnMute_Click);
            // 
            // toolStripSeparator5
            // 
            this.toolStripSeparator5.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            resources.ApplyResources(this.toolStripSeparator5, "toolStripSeparator5");
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            this.toolStripSeparator5.MouseUp += new System.Windows.Forms.MouseEventHandler(this.Drag_MouseUp);
            this.toolStripSeparator5.MouseMove += new System.Windows.Forms.MouseEventHandler(this.All_MouseMove);
            this.toolStripSeparator5.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Drag_MouseDown);
            // 
            // timer
            // 
            this.timer.Tick += new System.EventHandler(this.timer_Tick);
            // 
            // contextMenu
            // 
            this.contextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuPlayback,
            this.menuPlaylist,
            this.toolStripMenuItem2,
            this.mitFullscreen,
            this.mitAlwaysOnTop,
            this.menuAspect,
            this.menuOverscan,
            this.menuZoom,
            this.toolStripMenuItem6,
            this.menuAudioStreams,
            this.menuVideoStreams,
            this.menuSubtitles,
            this.menuFilters,
            this.toolStripMenuItem10,
            this.mitPreferences,
            this.toolStripMenuItem5,
            this.mitSkins,
            this.toolStripMenuItem4,
            this.menuVolume,
            this.toolStripMenuItem8,
            this.mitExit});
            this.contextMenu.Name = "contextMenu";
            resources.ApplyResources(this.contextMenu, "contextMenu");
            // 
            // menuPlayback
            // 
            this.menuPlayback.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mitPrevious,
            this.mitPlay,
            this.mitPause,
            this.mitStop,
            this.mitNext});
            this.menuPlayback.Name = "menuPlayback";
            resources.ApplyResources(this.menuPlayback, "menuPlayback");
            // 
            // mitPrevious
            // 
            this.mitPrevious.Image = global::FFMediaPlayer.Properties.Resources.skiprw;
            this.mitPrevious.Name = "mitPrevious";
            resources.ApplyResources(this.mitPrevious, "mitPrevious");
            this.mitPrevious.Click += new System.EventHandler(this.mitPrevious_Click);
            // 
            // mitPlay
            // 
            this.mitPlay.Image = global::FFMediaPlayer.Properties.Resources.play;
            this.mitPlay.Name = "mitPlay";
            resources.ApplyResources(this.mitPlay, "mitPlay");
            this.mitPlay.Click += new System.EventHandler(this.mitPlay_Click);
            // 
            // mitPause
            // 
            this.mitPause.Image = global::FFMediaPlayer.Properties.Resources.pause;
            this.mitPause.Name = "mitPause";
            resources.ApplyResources(this.mitPause, "mitPause");
            this.mitPause.Click += new System.EventHandler(this.mitPause_Click);
            // 
            // mitStop
            // 
            this.mitStop.Image = global::FFMediaPlayer.Properties.Resources.stop;
            this.mitStop.Name = "mitStop";
            resources.ApplyResources(this.mitStop, "mitStop");
            this.mitStop.Click += new System.EventHandler(this.mitStop_Click);
            // 
            // mitNext
            // 
            this.mitNext.Image = global::FFMediaPlayer.Properties.Resources.skipff;
            this.mitNext.Name = "mitNext";
            resources.ApplyResources(this.mitNext, "mitNext");
            this.mitNext.Click += new System.EventHandler(this.mitNext_Click);
            // 
            // toolStripMenuItem2
            // 
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            resources.ApplyResources(this.toolStripMenuItem2, "toolStripMenuItem2");
            // 
            // mitFullscreen
            // 
            this.mitFullscreen.Image = global::FFMediaPlayer.Properties.Resources.full;
            this.mitFullscreen.Name = "mitFullscreen";
            resources.ApplyResources(this.mitFullscreen, "mitFullscreen");
            this.mitFullscreen.Click += new System.EventHandler(this.mitFullscreen_Click);
            // 
            // mitAlwaysOnTop
            // 
            this.mitAlwaysOnTop.Checked = true;
            this.mitAlwaysOnTop.CheckState = System.Windows.Forms.CheckState.Checked;
            this.mitAlwaysOnTop.Name = "mitAlwaysOnTop";
            resources.ApplyResources(this.mitAlwaysOnTop, "mitAlwaysOnTop");
            this.mitAlwaysOnTop.Click += new System.EventHandler(this.mitAlwaysOnTop_Click);
            // 
            // menuAspect
            // 
            this.menuAspect.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mitAspectOriginal,
            this.mitAspectCombo,
            this.mitAspect43,
            this.mitAspect169,
            this.mitAspect1610,
            this.mitAspectPixel,
            this.toolStripMenuItem3,
            this.mitAspectLock,
            this.mitAspectKeep});
            this.menuAspect.Name = "menuAspect";
            resources.ApplyResources(this.menuAspect, "menuAspect");
            // 
            // mitAspectOriginal
            // 
            this.mitAspectOriginal.Checked = true;
            this.mitAspectOriginal.CheckState = System.Windows.Forms.CheckState.Checked;
            this.mitAspectOriginal.Name = "mitAspectOriginal";
            resources.ApplyResources(this.mitAspectOriginal, "mitAspectOriginal");
            this.mitAspectOriginal.Click += new System.EventHandler(this.mitAspectOriginal_Click);
            // 
            // mitAspectCombo
            // 
            this.mitAspectCombo.Name = "mitAspectCombo";
            resources.ApplyResources(this.mitAspectCombo, "mitAspectCombo");
            this.mitAspectCombo.SelectedIndexChanged += new System.EventHandler(this.mitAspectCombo_SelectedIndexChanged);
            this.mitAspectCombo.KeyDown += new System.Windows.Forms.KeyEventHandler(this.mitAspectCombo_KeyDown);
            this.mitAspectCombo.TextUpdate += new System.EventHandler(this.mitAspectCombo_TextUpdate);
            // 
            // mitAspect43
            // 
            this.mitAspect43.Name = "mitAspect43";
            resources.ApplyResources(this.mitAspect43, "mitAspect43");
            this.mitAspect43.Click += new System.EventHandler(this.mitAspect43_Click);
            // 
            // mitAspect169
            // 
            this.mitAspect169.Name = "mitAspect169";
            resources.ApplyResources(this.mitAspect169, "mitAspect169");
            this.mitAspect169.Click += new System.EventHandler(this.mitAspect169_Click);
            // 
            // mitAspect1610
            // 
            this.mitAspect1610.Name = "mitAspect1610";
            resources.ApplyResources(this.mitAspect1610, "mitAspect1610");
            this.mitAspect1610.Click += new System.EventHandler(this.mitAspect1610_Click);
            // 
            // mitAspectPixel
            // 
            this.mitAspectPixel.Name = "mitAspectPixel";
            resources.ApplyResources(this.mitAspectPixel, "mitAspectPixel");
            this.mitAspectPixel.Click += new System.EventHandler(this.mitAspectPixel_Click);
            // 
            // toolStripMenuItem3
            // 
            this.toolStripMenuItem3.Name = "toolStripMenuItem3";
            resources.ApplyResources(this.toolStripMenuItem3, "toolStripMenuItem3");
            // 
            // mitAspectLock
            // 
            this.mitAspectLock.Name = "mitAspectLock";
            resources.ApplyResources(this.mitAspectLock, "mitAspectLock");
            this.mitAspectLock.Click += new System.EventHandler(this.mitAspectLock_Click);
            // 
            // mitAspectKeep
            // 
            this.mitAspectKeep.Name = "mitAspectKeep";
            resources.ApplyResources(this.mitAspectKeep, "mitAspectKeep");
            this.mitAspectKeep.Click += new System.EventHandler(this.mitAspectKeep_Click);
            // 
            // menuOverscan
            // 
            this.menuOverscan.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mitOverCombo,
            this.mitOverNo,
            this.mitOverKeep});
            this.menuOverscan.Name = "menuOverscan";
            resources.ApplyResources(this.menuOverscan, "menuOverscan");
            // 
            // mitOverCombo
            // 
            this.mitOverCombo.Name = "mitOverCombo";
            resources.ApplyResources(this.mitOverCombo, "mitOverCombo");
            this.mitOverCombo.SelectedIndexChanged += new System.EventHandler(this.mitOverCombo_SelectedIndexChanged);
            this.mitOverCombo.KeyDown += new System.Windows.Forms.KeyEventHandler(this.mitOverCombo_KeyDown);
            this.mitOverCombo.TextUpdate += new System.EventHandler(this.mitOverCombo_TextUpdate);
            // 
            // mitOverNo
            // 
            this.mitOverNo.Checked = true;
            this.mitOverNo.CheckState = System.Windows.Forms.CheckState.Checked;
            this.mitOverNo.Name = "mitOverNo";
            resources.ApplyResources(this.mitOverNo, "mitOverNo");
            this.mitOverNo.Click += new System.EventHandler(this.mitOverNo_Click);
            // 
            // mitOverKeep
            // 
            this.mitOverKeep.Name = "mitOverKeep";
            resources.ApplyResources(this.mitOverKeep, "mitOverKeep");
            this.mitOverKeep.Click += new System.EventHandler(this.mitOverKeep_Click);
            // 
            // menuZoom
            // 
            this.menuZoom.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mitZoom50,
            this.mitZoom100,
            this.mitZoom200,
            this.mitZoomCombo,
            this.mitZoomKeep,
            this.mitFullscreen2});
            this.menuZoom.Name = "menuZoom";
            resources.ApplyResources(this.menuZoom, "menuZoom");
            // 
            // mitZoom50
            // 
            this.mitZoom50.Name = "mitZoom50";
            resources.ApplyResources(this.mitZoom50, "mitZoom50");
            this.mitZoom50.Click += new System.EventHandler(this.mitZoom50_Click);
            // 
            // mitZoom100
            // 
            this.mitZoom100.Checked = true;
            this.mitZoom100.CheckState = System.Windows.Forms.CheckState.Checked;
            this.mitZoom100.Name = "mitZoom100";
            resources.ApplyResources(this.mitZoom100, "mitZoom100");
            this.mitZoom100.Click += new System.EventHandler(this.mitZoom100_Click);
            // 
            // mitZoom200
            // 
            this.mitZoom200.Name = "mitZoom200";
            resources.ApplyResources(this.mitZoom200, "mitZoom200");
            this.mitZoom200.Click += new System.EventHandler(this.mitZoom200_Click);
            // 
            // mitZoomCombo
            // 
            this.mitZoomCombo.Items.AddRange(new object[] {
            resources.GetString("mitZoomCombo.Items"),
            resources.GetString("mitZoomCombo.Items1"),
            resources.GetString("mitZoomCombo.Items2"),
            resources.GetString("mitZoomCombo.Items3"),
            resources.GetString("mitZoomCombo.Items4"),
            resources.GetString("mitZoomCombo.Items5"),
            resources.GetString("mitZoomCombo.Items6"),
            resources.GetString("mitZoomCombo.Items7"),
            resources.GetString("mitZoomCombo.Items8")});
            resources.ApplyResources(this.mitZoomCombo, "mitZoomCombo");
            this.mitZoomCombo.Name = "mitZoomCombo";
            this.mitZoomCombo.SelectedIndexChanged += new System.EventHandler(this.mitZoomCombo_SelectedIndexChanged);
            this.mitZoomCombo.KeyDown += new System.Windows.Forms.KeyEventHandler(this.mitZoomCombo_KeyDown);
            this.mitZoomCombo.TextUpdate += new System.EventHandler(this.mitZoomCombo_TextUpdate);
            // 
            // mitZoomKeep
            // 
            this.mitZoomKeep.Checked = true;
            this.mitZoomKeep.CheckState = System.Windows.Forms.CheckState.Checked;
            this.mitZoomKeep.Name = "mitZoomKeep";
            resources.ApplyResources(this.mitZoomKeep, "mitZoomKeep");
            // 
            // mitFullscreen2
            // 
            this.mitFullscreen2.Name = "mitFullscreen2";
            resources.ApplyResources(this.mitFullscreen2, "mitFullscreen2");
            this.mitFullscreen2.Click += new System.EventHandler(this.mitFullscreen2_Click);
            // 
            // toolStripMenuItem6
            // 
            this.toolStripMenuItem6.Name = "toolStripMenuItem6";
            resources.ApplyResources(this.toolStripMenuItem6, "toolStripMenuItem6");
            // 
            // menuAudioStreams
            // 
            this.menuAudioStreams.Name = "menuAudioStreams";
            resources.ApplyResources(this.menuAudioStreams, "menuAudioStreams");
            // 
            // menuVideoStreams
            // 
            this.menuVideoStreams.Name = "menuVideoStreams";
            resources.ApplyResources(this.menuVideoStreams, "menuVideoStreams");
            // 
            // menuSubtitles
            // 
            this.menuSubtitles.Name = "menuSubtitles";
            resources.ApplyResources(this.menuSubtitles, "menuSubtitles");
            // 
            // menuFilters
            // 
            this.menuFilters.Name = "menuFilters";
            resources.ApplyResources(this.menuFilters, "menuFilters");
            // 
            // toolStripMenuItem10
            // 
            this.toolStripMenuItem10.Name = "toolStripMenuItem10";
            resources.ApplyResources(this.toolStripMenuItem10, "toolStripMenuItem10");
            // 
            // mitPreferences
            // 
            this.mitPreferences.Name = "mitPreferences";
            resources.ApplyResources(this.mitPreferences, "mitPreferences");
            this.mitPreferences.Click += new System.EventHandler(this.mitPreferences_Click);
            // 
            // toolStripMenuItem5
            // 
            this.toolStripMenuItem5.Name = "toolStripMenuItem5";
            resources.ApplyResources(this.toolStripMenuItem5, "toolStripMenuItem5");
            // 
            // mitSkins
            // 
            this.mitSkins.Name = "mitSkins";
            resources.ApplyResources(this.mitSkins, "mitSkins");
            // 
            // toolStripMenuItem4
            // 
            this.toolStripMenuItem4.Name = "toolStripMenuItem4";
            resources.ApplyResources(this.toolStripMenuItem4, "toolStripMenuItem4");
            // 
            // menuVolume
            // 
            this.menuVolume.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mitMute,
            this.toolStripMenuItem7,
            this.mitVolume100,
            this.mitVolume75,
            this.mitVolume50,
            this.mitVolume25,
            this.mitVolume10,
            this.mitVolumeOff});
            this.menuVolume.Name = "menuVolume";
            resources.ApplyResources(this.menuVolume, "menuVolume");
            // 
            // mitMute
            // 
            this.mitMute.Image = global::FFMediaPlayer.Properties.Resources.mute;
            this.mitMute.Name = "mitMute";
            resources.ApplyResources(this.mitMute, "mitMute");
            this.mitMute.Click += new System.EventHandler(this.mitMute_Click);
            // 
            // toolStripMenuItem7
            // 
            this.toolStripMenuItem7.Name = "toolStripMenuItem7";
            resources.ApplyResources(this.toolStripMenuItem7, "toolStripMenuItem7");
            // 
            // mitVolume100
            // 
            this.mitVolume100.Name = "mitVolume100";
            resources.ApplyResources(this.mitVolume100, "mitVolume100");
            this.mitVolume100.Click += new System.EventHandler(this.mitVolume100_Click);
            // 
            // mitVolume75
            // 
            this.mitVolume75.Name = "mitVolume75";
            resources.ApplyResources(this.mitVolume75, "mitVolume75");
            this.mitVolume75.Click += new System.EventHandler(this.mitVolume75_Click);
            // 
            // mitVolume50
            // 
            this.mitVolume50.Name = "mitVolume50";
            resources.ApplyResources(this.mitVolume50, "mitVolume50");
            this.mitVolume50.Click += new System.EventHandler(this.mitVolume50_Click);
            // 
            // mitVolume25
            // 
            this.mitVolume25.Name = "mitVolume25";
            resources.ApplyResources(this.mitVolume25, "mitVolume25");
            this.mitVolume25.Click += new System.EventHandler(this.mitVolume25_Click);
            // 
            // mitVolume10
            // 
            this.mitVolume10.Name = "mitVolume10";
            resources.ApplyResources(this.mitVolume10, "mitVolume10");
            this.mitVolume10.Click += new System.EventHandler(this.mitVolume10_Click);
            // 
            // mitVolumeOff
            // 
            this.mitVolumeOff.Name = "mitVolumeOff";
            resources.ApplyResources(this.mitVolumeOff, "mitVolumeOff");
            this.mitVolumeOff.Click += new System.EventHandler(this.mitVolumeOff_Click);
            // 
            // toolStripMenuItem8
            // 
            this.toolStripMenuItem8.Name = "toolStripMenuItem8";
            resources.ApplyResources(this.toolStripMenuItem8, "toolStripMenuItem8");
            // 
            // mitExit
            // 
            this.mitExit.Image = global::FFMediaPlayer.Properties.Resources.close;
            this.mitExit.Name = "mitExit";
            resources.ApplyResources(this.mitExit, "mitExit");
            this.mitExit.Click += new System.EventHandler(this.mitExit_Click);
            // 
            // toolTip
            // 
            this.toolTip.AutoPopDelay = 5000;
            this.toolTip.InitialDelay = 200;
            this.toolTip.ReshowDelay = 100;
            // 
            // pnlMain
            // 
            this.pnlMain.Controls.Add(this.videoPanel);
            this.pnlMain.Controls.Add(this.pnlPlaylist);
            this.pnlMain.Controls.Add(this.pnlProgressBar);
            this.pnlMain.Controls.Add(this.pnlTop);
            resources.ApplyResources(this.pnlMain, "pnlMain");
            this.pnlMain.Name = "pnlMain";
            // 
            // pnlPlaylist
            // 
            this.pnlPlaylist.BackColor = System.Drawing.Color.LightGray;
            this.pnlPlaylist.Controls.Add(this.listView);
            this.pnlPlaylist.Controls.Add(this.pnlSplitter);
            resources.ApplyResources(this.pnlPlaylist, "pnlPlaylist");
            this.pnlPlaylist.Name = "pnlPlaylist";
            // 
            // pnlSplitter
            // 
            this.pnlSplitter.Controls.Add(this.splitPanel);
            resources.ApplyResources(this.pnlSplitter, "pnlSplitter");
            this.pnlSplitter.Name = "pnlSplitter";
            // 
            // splitPanel
            // 
            this.splitPanel.Cursor = System.Windows.Forms.Cursors.HSplit;
            resources.ApplyResources(this.splitPanel, "splitPanel");
            this.splitPanel.Name = "splitPanel";
            this.splitPanel.MouseMove += new System.Windows.Forms.MouseEventHandler(this.splitPanel_MouseMove);
            this.splitPanel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.splitPanel_MouseDown);
            this.splitPanel.MouseUp += new System.Windows.Forms.MouseEventHandler(this.splitPanel_MouseUp);
            // 
            // pnlProgressBar
            // 
            this.pnlProgressBar.BackColor = System.Drawing.SystemColors.Control;
            this.pnlProgressBar.Controls.Add(this.progressBar);
            resources.ApplyResources(this.pnlProgressBar, "pnlProgressBar");
            this.pnlProgressBar.Name = "pnlProgressBar";
            // 
            // progressBar
            // 
            resources.ApplyResources(this.progressBar, "progressBar");
            this.progressBar.DrawBorder = true;
            this.progressBar.Duration = ((long)(0));
            this.progressBar.Maximum = 100;
            this.progressBar.MessageString = "";
            this.progressBar.Minimum = 0;
            this.progressBar.Name = "progressBar";
            this.progressBar.Position = ((long)(0));
            this.progressBar.Renderer = null;
            this.progressBar.TabStop = false;
            this.progressBar.TextBold = true;
            this.progressBar.TextSize = 9;
            this.progressBar.ToolStripItem = null;
            this.progressBar.Value = 0;
            this.progressBar.MouseLeave += new System.EventHandler(this.progressBar_MouseLeave);
            this.progressBar.MouseMove += new System.Windows.Forms.MouseEventHandler(this.progressBar_MouseMove);
            this.progressBar.MouseDown += new System.Windows.Forms.MouseEventHandler(this.progressBar_MouseDown);
            this.progressBar.Enter += new System.EventHandler(this.progressBar_Enter);
            this.progressBar.MouseUp += new System.Windows.Forms.MouseEventHandler(this.progressBar_MouseUp);
            // 
            // pnlTop
            // 
            this.pnlTop.Controls.Add(this.toolStrip);
            resources.ApplyResources(this.pnlTop, "pnlTop");
            this.pnlTop.Name = "pnlTop";
            // 
            // MainForm
            // 
            this.AllowDrop = true;
            resources.ApplyResources(this, "$this");
            this.BackColor = System.Drawing.Color.DimGray;
            this.Controls.Add(this.pnlMain);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.KeyPreview = true;
            this.Name = "MainForm";
            this.ShowIcon = false;
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.MainForm_MouseUp);
            this.MouseEnter += new System.EventHandler(this.MainForm_MouseEnter);
            this.DragDrop += new System.Windows.Forms.DragEventHandler(this.MainForm_DragDrop);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.MainForm_MouseDown);
            this.DragEnter += new System.Windows.Forms.DragEventHandler(this.MainForm_DragEnter);
            this.MouseLeave += new System.EventHandler(this.MainForm_MouseLeave);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.MainForm_MouseMove);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.All_KeyDown);
            this.DragOver += new System.Windows.Forms.DragEventHandler(this.MainForm_DragOver);
            this.ctxPlaylist.ResumeLayout(false);
            this.toolStrip.ResumeLayout(false);
            this.toolStrip.PerformLayout();
            this.contextMenu.ResumeLayout(false);
            this.pnlMain.ResumeLayout(false);
            this.pnlPlaylist.ResumeLayout(false);
            this.pnlSplitter.ResumeLayout(false);
            this.pnlProgressBar.ResumeLayout(false);
            this.pnlTop.ResumeLayout(false);
            this.ResumeLayout(false);

		}

		
		/// <summary>
		/// Reads a long value of a window, here its style bits, through the ANSI entry of user32.
		/// </summary>
		[DllImport("USER32.DLL",SetLastError=true)]
		private static extern int  GetWindowLongA(IntPtr hWnd,int nIndex);
		/// <summary>
		/// True when the control's window style has the horizontal scroll-bar bit set; the mask
		/// leaves 0 or exactly WS_HSCROLL.
		/// </summary>
		private bool HasScrollbarH(Control control)
		{
			return (WS_HSCROLL == (GetWindowLongA(control.Handle,GWL_STYLE) & WS_HSCROLL));
		}
		/// <summary>
		/// Same test for the vertical scroll bar. listView_SizeChanged uses it to leave room for
		/// the bar.
		/// </summary>
		private bool HasScrollbarV(Control control)
		{
			return (WS_VSCROLL == (GetWindowLongA(control.Handle,GWL_STYLE) & WS_VSCROLL));
		}


        /// <summary>
        /// The order matters. Controls must exist before the skin and renderer are assigned, the
        /// fullscreen windows must exist before the player can switch modes, and the SizeChanged
        /// handler is hooked only after the saved size is applied.
        /// </summary>
        public MainForm(FFPlayer mediaPlayer)
		{
            this.mediaPlayer = mediaPlayer;
            // Paint styles are set before the controls are created, so the form paints itself
            // double-buffered and without erasing its background first.
            this.SetStyle(
                ControlStyles.UserPaint
                | ControlStyles.Opaque
                | ControlStyles.AllPaintingInWmPaint
                | ControlStyles.DoubleBuffer
                | ControlStyles.OptimizedDoubleBuffer, true);

			InitializeComponent();
			// Mono lays out a hosted UserControl at its preferred size (0 x 0), not at the item's size,
			// and does not pass the control's mouse presses and moves on to the item.
			volumeBar.ProgressBar.MinimumSize = volumeBar.Size;
			volumeBar.ProgressBar.MouseDown += new MouseEventHandler(volumeBar_MouseDown);
			volumeBar.ProgressBar.MouseUp += new MouseEventHandler(volumeBar_MouseUp);
			volumeBar.ProgressBar.MouseMove += new MouseEventHandler(volumeBar_MouseMove);
			// Created after InitializeComponent and before any text is formatted with it.
			Loc = new Localizer();

			// Gives cursor a starting value before the first drag or resize sets it.
			cursor = System.Windows.Forms.Cursor.Position;
            Skin skin = null;
            // If the saved skin or scheme fails to load, the skin named Rounded is used with its
            // default scheme. If that also throws, the exception leaves the constructor.
            try {
                skin = Skin.Load(Settings.Skin);
                skin.Initialize();
                skin.SetScheme(Settings.SkinScheme);
            }
            catch (Exception) {
                skin = Skin.Load("Rounded");
                skin.Initialize();
            }
            renderer = new SkinRenderer();
            renderer.Skin = skin;

            // All strips and bars share one renderer, so ApplySkin only has to replace
            // renderer.Skin.
            toolStrip.Renderer = renderer;
			contextMenu.Renderer = renderer;
			ctxPlaylist.Renderer = renderer;
			volumeBar.Renderer = renderer;
			progressBar.Renderer = renderer;

            ApplySkin();
            
			// Fills the Skins menu from the folders on disk and checks the current skin and
			// scheme.
			UpdateSkinMenu();

			// The fullscreen controls reuse the seek bar handlers, so seeking works there too.
			// GetProgressPosition uses fsControls.Width while fullscreen is on.
			fsControls = new FullscreenControls();
			fsControls.MouseDown += new MouseEventHandler(progressBar_MouseDown);
			fsControls.MouseMove += new MouseEventHandler(progressBar_MouseMove);
			fsControls.MouseUp += new MouseEventHandler(progressBar_MouseUp);
			// Keys pressed in any fullscreen window go to the same player handler as keys in this
			// form.
			fsControls.KeyDown += new KeyEventHandler(mediaPlayer.KeyDown);
			fsControls.renderer = this.renderer;

			fsPlaylist = new FullscreenPlaylist();
			fsPlaylist.Renderer = renderer;
			fsPlaylist.KeyDown += new KeyEventHandler(mediaPlayer.KeyDown);

			// fsForm is owned by this form and owns the controls and playlist windows, so they
			// stay above it and minimize with it.
			fsForm = new FullscreenForm(fsControls, fsPlaylist);
			fsForm.Owner = this;
			fsPlaylist.Owner = fsForm;
			fsControls.Owner = fsForm;
			fsForm.MouseDown += new MouseEventHandler(Drag_MouseDown);
			fsForm.MouseUp += new MouseEventHandler(Drag_MouseUp);
			fsForm.KeyDown += new KeyEventHandler(mediaPlayer.KeyDown);
			fsForm.MouseWheel += new MouseEventHandler(MainForm_MouseWheel);
			fsControls.MouseWheel += new MouseEventHandler(MainForm_MouseWheel);
			fsPlaylist.MouseWheel += new MouseEventHandler(MainForm_MouseWheel);
			// The fullscreen form raises these when the pointer should show or hide; the player
			// applies it through HideCursor.
			fsForm.ShowCursor +=new EventHandler(fsForm_ShowCursor);
			fsForm.HideCursor +=new EventHandler(fsForm_HideCursor);
			fsForm.FsControls = fsControls;
			fsForm.FsPlaylist = fsPlaylist;
			fsForm.ContextMenu = contextMenu;

			// Each value is formatted with two decimals, the same format SetOverscan writes into
			// the combo.
			for (float f = 0.0f; f <= 0.05; f += 0.01f) {
                mitOverCombo.Items.Add(f.ToString("#,#0.00"));
			}

			// Restores the last window size stored in Settings.
			Size = new Size(Settings.LastWidth, Settings.LastHeight);

			// Height and visibility are set directly rather than through PlaylistVisible, so the
			// saved window height is not grown a second time.
			pnlPlaylist.Height = Settings.PlaylistSize;
			pnlPlaylist.Visible = Settings.PlaylistVisible;

			// Sizes the label once now, because the SizeChanged handler is only hooked further
			// down.
			MainForm_SizeChanged(null, null);
			
			// Shows the saved volume on the bar.
			volumeBar.Value = Settings.Volume;

			// Applies priority, menu checks, topmost state, timer rate and the skin from Settings.
			ApplySettings();
			// Hands the list view to the Playlist class, which fills it with entries.
			Playlist.ListView = listView;

			// The tray icon exists before the window is shown, so UpdateTitle and SetLoading can
			// write its text.
			CreateTrayIcon();
			Show();
			Refresh();
			// Starts seek bar updates only after the window is shown.
			timer.Start();
			// The wheel changes zoom, window size or volume unless the playlist can scroll, see
			// MainForm_MouseWheel.
			this.MouseWheel += new MouseEventHandler(MainForm_MouseWheel);
			listView.MouseWheel += new MouseEventHandler(MainForm_MouseWheel);
			this.SizeChanged +=new EventHandler(MainForm_SizeChanged);
			UpdateLabelWidth();
			// Starts with focus in the playlist. The seek bar and volume bar hand focus back to it
			// as well.
			listView.Select();
		}
        #region Tray Icon

        /// <summary>
        /// The tray icon shares the main context menu and is added to components, so it is disposed
        /// with the form unless RemoveTrayIcon disposes it first.
        /// </summary>
        private void CreateTrayIcon() {
			tray = new NotifyIcon(components);
			tray.Icon = this.Icon;
			tray.ContextMenuStrip = contextMenu;
			tray.Visible = true;
			tray.Text = this.Text;
			tray.MouseMove += new MouseEventHandler(tray_MouseMove);
			tray.MouseDown += new MouseEventHandler(tray_MouseDown);
		}

		/// <summary>
		/// A left press minimizes the player if this window was in front, and otherwise restores
		/// it. The right button opens the shared context menu through ContextMenuStrip.
		/// </summary>
		private void tray_MouseDown(object sender, MouseEventArgs e) {
			if (e.Button == MouseButtons.Left) {
				// don't restore foreground window when it's the main form
				if (lastForegroundWindow == this.Handle) {
					mediaPlayer.Minimize();
				}
				else {
					mediaPlayer.Restore();
				}
			}
		}

		private void tray_MouseMove(object sender, MouseEventArgs e) {
			// Records the front window while the pointer hovers over the icon, so the press
			// handler compares against the window that was in front before the press.
			lastForegroundWindow = MainForm.GetForegroundWindow();
		}

		private void tray_Click(object sender, EventArgs e) {
		}
		
		#endregion

		/// <summary>
		/// Stops both timers so no tick runs against a form that is closing.
		/// </summary>
		private void MainForm_FormClosing(object sender, FormClosingEventArgs e) {
			timer.Stop();
			this.clickTimer.Stop();
		}

        /// <summary>
        /// The components container holds the timers, tooltip, context menus and tray icon. Any
        /// exception thrown by the base disposal is swallowed.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            try {
                base.Dispose(disposing);
            }
            catch { }
        }

        /// <summary>
        /// The player sees every window message first. When HandleMessage returns true the message
        /// counts as handled, and the default processing is skipped.
        /// </summary>
        protected override void WndProc(ref Message m) {
            if (!mediaPlayer.HandleMessage(ref m)){
                base.WndProc(ref m);
            }
        }

        /// <summary>
        /// Copies Settings into process priority, menu check marks, the player's keep flags and
        /// topmost state, then reloads the skin. The player calls it again after preferences
        /// change.
        /// </summary>
        public void ApplySettings() {
			if (Settings.HighPriority) {
				Process.GetCurrentProcess().PriorityClass = ProcessPriorityClass.AboveNormal;
			}
			else {
				Process.GetCurrentProcess().PriorityClass = ProcessPriorityClass.Normal;
			}

			mitShowPlaylist.Checked = Settings.PlaylistVisible;
			mitRememberPlaylist.Checked = Settings.RememberPlaylist;
			mitAutostart.Checked = Settings.PlayOnStartup;
			mitRandom.Checked = Settings.Shuffle;
			mitLoopPlaylist.Checked = Settings.PlaylistLoop;
			mitAlwaysOnTop.Checked = Settings.AlwaysOnTop;
			mitAspectKeep.Checked = Settings.KeepAspectRatio;
			mitOverKeep.Checked = Settings.KeepOverscan;
			this.mediaPlayer.KeepAspectRatio = Settings.KeepAspectRatio;
			this.mediaPlayer.KeepOverscan = Settings.KeepOverscan;
			TopMost = Settings.AlwaysOnTop;
			// The setting is a rate in updates per second, so 10 gives 100 ms. A rate of 0 would
			// throw DivideByZeroException.
			timer.Interval = 1000 / Settings.RefreshRateSeekbar;
            ApplySkin();
		}

        /// <summary>
        /// Loads the saved skin and scheme, hands the skin to the shared renderer and copies its
        /// colours onto the panels and lists. If anything throws, the exception is swallowed and
        /// the remaining steps are skipped.
        /// </summary>
        public void ApplySkin() {
            try {
                Skin skin = Skin.Load(Settings.Skin);
                skin.Initialize();
                skin.SetScheme(Settings.SkinScheme);
                renderer.Skin = skin;
                pnlMain.BackColor = skin.PlaylistBackColor;
                pnlPlaylist.BackColor = skin.PlaylistBackColor;
                pnlProgressBar.BackColor = skin.PlaylistBackColor;
                fsPlaylist.BackColor = skin.PlaylistBackColor;
                listView.BackColor = skin.PlaylistBackColor;
                listView.ForeColor = skin.PlaylistTextColor;
                this.splitPanel.BackColor = skin.BorderColor;
                BackColor = skin.BorderColor;

                Refresh();
                this.fsForm.Refresh();
                this.fsControls.Refresh();
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Shows the media title while something is playing or paused, and the fixed player name
        /// otherwise. The label, window caption and tray tooltip are all updated.
        /// </summary>
        public void UpdateTitle() {
            string title;
            string info;
            if (mediaPlayer.Status == CorePlayer.MediaStatus.Playing || mediaPlayer.Status == CorePlayer.MediaStatus.Paused) {
                info = string.Format(this.Loc["strCurrentlyPlaying"], mediaPlayer.Title);
                title = mediaPlayer.Title;
            }
            else {
                title = info = "FF Player";
            }

            label.Text = title;
            label.ToolTipText = info;
            Text = title;
            // Keeps the tray text at 63 characters: a longer text is cut to 60 characters and
            // three dots are appended.
            if (info.Length > 63) {
                info = info.Substring(0, 60) + "...";
            }
            this.tray.Text = info;
        }

        /// <summary>
        /// Shows the loading message for a file in the label, caption and tray.
        /// </summary>
        public void SetLoading(string file) {
            string info = string.Format(this.Loc["strLoading"], file);

            label.Text = info;
            label.ToolTipText = info;
            // Repaints the toolbar right away instead of waiting for the next paint message.
            toolStrip.Refresh();
            Text = info;
            // Cut to 59 characters plus four appended characters, again 63 in total.
            if (info.Length > 63) {
                info = info.Substring(0, 59) + "'...";
            }
            this.tray.Text = info;
        }

        /// <summary>
        /// Resizes the window for newly loaded video according to Settings.VideoSize. Nothing
        /// happens when the media has no video.
        /// </summary>
        public void UpdateSize() {
            if (mediaPlayer.HasVideo) {
                switch (Settings.VideoSize) {
                    case PlayerSizing.KeepZoom:
                        // Reapplies whichever zoom is checked; when none of the three fixed items
                        // is checked, the value typed in the zoom combo is applied again.
                        if (mitZoom50.Checked) SetZoom(50);
                        else if (mitZoom100.Checked) SetZoom(100);
                        else if (mitZoom200.Checked) SetZoom(200);
                        else mitZoomCombo_TextUpdate(null, null);
                        break;

                    case PlayerSizing.OriginalSize:
                        // Window size equals the chrome around the video panel plus the video
                        // size. Example: Width 700 with a 640 panel and 720-pixel video gives 780.
                        Size = new Size(Width - this.videoPanel.Width + mediaPlayer.VideoWidth, Height - this.videoPanel.Height + mediaPlayer.VideoHeight);
                        mitZoom100.Checked = true;
                        mitZoom200.Checked = false;
                        mitZoom50.Checked = false;
                        break;

                    case PlayerSizing.Fullscreen:
                        // Only switches on fullscreen; an already fullscreen player is left as it
                        // is.
                        if (!Fullscreen) {
                            mediaPlayer.Fullscreen = true;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// The label takes the space the fixed-width toolbar items leave. Example: a 800-pixel
        /// window gives 471.
        /// </summary>
        private void UpdateLabelWidth() {
            if (Fullscreen) {
                label.Width = fsControls.Width - (581 - 258);
            }
            else {
                label.Width = Width - 329;
            }
        }

        /// <summary>
        /// Mirrors an aspect ratio chosen elsewhere into the Aspect menu. When original is true,
        /// only the Original item is checked and the others keep their state.
        /// </summary>
        public void SetAspectRatio(double aspect, bool original) {
            if (original) {
                mitAspectOriginal.Checked = true;
                return;
            }
            mitAspectOriginal.Checked = false;
            mitAspectPixel.Checked = false;
            // Exact double comparisons, so only ratios computed the same way, such as 16.0 / 9.0
            // from the menu handlers, check an item.
            mitAspect43.Checked = (aspect == 4.0 / 3.0);
            mitAspect169.Checked = (aspect == 16.0 / 9.0);
            mitAspect1610.Checked = (aspect == 16.0 / 10.0);
            // The text is replaced, not added to, and not while the user is typing in the combo.
            if (!mitAspectCombo.Selected) {
                mitAspectCombo.Text = aspect.ToString();
            }
        }

        /// <summary>
        /// Mirrors the overscan value into the menu. The combo text is not touched while the combo
        /// has focus, so typing is not overwritten.
        /// </summary>
        public void SetOverscan(float overscan) {
            if (overscan == 0.0f) {
                mitOverNo.Checked = true;
            }
            else {
                mitOverNo.Checked = false;
            }
            if (!mitOverCombo.Focused) {
                mitOverCombo.Text = overscan.ToString("#,#0.00");
            }
        }

        /// <summary>
        /// Rebuilds the stream and filter menus from the current video player. They stay empty
        /// unless there is video and playback is running or paused.
        /// </summary>
        public void UpdateMenu() {
            menuAudioStreams.DropDownItems.Clear();
            menuVideoStreams.DropDownItems.Clear();
            menuSubtitles.DropDownItems.Clear();
            menuFilters.DropDownItems.Clear();
            
            // When there is no video or playback is stopped, the menus were just cleared but their
            // Visible state is left as it was.
            if (mediaPlayer.HasVideo) {
                if (mediaPlayer.Status == CorePlayer.MediaStatus.Playing || mediaPlayer.Status == CorePlayer.MediaStatus.Paused) {
                    CorePlayer.StreamInfos streams = mediaPlayer.VideoPlayer.Streams;
                    ToolStripMenuItem item;
                    // Each stream item keeps its StreamInfo in Tag for Stream_Click, and the
                    // active stream is checked.
                    foreach (CorePlayer.StreamInfo info in streams.GetStreams(CorePlayer.StreamType.Audio)) {
                        item = new ToolStripMenuItem();
                        item.Text = info.Name;
                        item.Tag = info;
                        item.Click += new EventHandler(Stream_Click);
                        item.Checked = info.Active;
                        menuAudioStreams.DropDownItems.Add(item);
                    }

                    foreach (CorePlayer.StreamInfo info in streams.GetStreams(CorePlayer.StreamType.Video)) {
                        item = new ToolStripMenuItem();
                        item.Text = info.Name;
                        item.Tag = info;
                        item.Click += new EventHandler(Stream_Click);
                        item.Checked = info.Active;
                        menuVideoStreams.DropDownItems.Add(item);
                    }

                    foreach (CorePlayer.StreamInfo info in streams.GetStreams(CorePlayer.StreamType.Subtitle)) {
                        item = new ToolStripMenuItem();
                        item.Text = info.Name;
                        item.Tag = info;
                        item.Click += new EventHandler(Stream_Click);
                        item.Checked = info.Active;
                        menuSubtitles.DropDownItems.Add(item);
                    }

                    // A stream kind with no entries is hidden from the context menu.
                    menuAudioStreams.Visible = menuAudioStreams.DropDownItems.Count > 0;
                    menuVideoStreams.Visible = menuVideoStreams.DropDownItems.Count > 0;
                    menuSubtitles.Visible = menuSubtitles.DropDownItems.Count > 0;

                    // disable single entry
                    if (menuAudioStreams.DropDownItems.Count == 1) menuAudioStreams.DropDownItems[0].Enabled = false;
                    // With only one stream there is nothing to switch to, so the lone item is
                    // shown disabled.
                    if (menuVideoStreams.DropDownItems.Count == 1) menuVideoStreams.DropDownItems[0].Enabled = false;
                    if (menuSubtitles.DropDownItems.Count == 1) menuSubtitles.DropDownItems[0].Enabled = false;

                    ToolStripMenuItem filteritem;
                    // One item per filter property page; Filter_Click opens the page by its text.
                    foreach (string page in mediaPlayer.VideoPlayer.PropertyPages) {
                        filteritem = new ToolStripMenuItem();
                        filteritem.Text = page;
                        filteritem.Click += new EventHandler(Filter_Click);
                        menuFilters.DropDownItems.Add(filteritem);
                    }
                }
            }
        }

        /// <summary>
        /// Lists each folder under the install path's Skins folder as a skin item with one sub-item
        /// per scheme. Folders whose skin fails to load are left out.
        /// </summary>
        public void UpdateSkinMenu() {
            mitSkins.DropDownItems.Clear();
            string skinPath = Path.Combine(Settings.GetInstallPath(), "Skins");
            DirectoryInfo info = new DirectoryInfo(skinPath);
            foreach (DirectoryInfo subdir in info.GetDirectories()) {
                try {
                    Skin skin = Skin.Load(subdir.Name);
                    ToolStripMenuItem item = new ToolStripMenuItem();
                    item.Text = skin.Name;
                    item.Tag = skin;
                    // The skin item is checked when its Name matches Settings.Skin.
                    if (skin.Name == Settings.Skin) {
                        item.Checked = true;
                    }
                    mitSkins.DropDownItems.Add(item);
                    foreach (SkinScheme scheme in skin.SkinSchemes) {
                        ToolStripMenuItem subitem = new ToolStripMenuItem();
                        subitem.Text = scheme.Name;
                        subitem.Tag = scheme;
                        // A scheme is checked only under the checked skin, so a scheme name shared
                        // by two skins is checked only once.
                        if (item.Checked && scheme.Name == Settings.SkinScheme) {
                            subitem.Checked = true;
                        }
                        subitem.Click += new EventHandler(skinScheme_Click);
                        item.DropDownItems.Add(subitem);
                    }
                }
                catch (Exception) {
                    // skip skin
                }
            }
        }

        /// <summary>
        /// The scheme is in the clicked item's Tag and the skin in its parent item's Tag. Both
        /// names are saved before ApplySkin loads them back from Settings.
        /// </summary>
        private void skinScheme_Click(object sender, EventArgs e) {
            SkinScheme skinScheme = (SkinScheme)((ToolStripMenuItem)sender).Tag;
            Skin skin = (Skin)((ToolStripMenuItem)sender).OwnerItem.Tag;

            Settings.Skin = skin.Name;
            Settings.SkinScheme = skinScheme.Name;
            ApplySkin();

            // Tags are compared by reference, so only the exact objects created by UpdateSkinMenu
            // match.
            foreach (ToolStripMenuItem item in mitSkins.DropDownItems) {
                if (item.Tag != skin) {
                    item.Checked = false;
                    foreach (ToolStripMenuItem subitem in item.DropDownItems) {
                        subitem.Checked = false;
                    }
                }
                else {
                    item.Checked = true;
                    foreach (ToolStripMenuItem subitem in item.DropDownItems) {
                        subitem.Checked = (subitem.Tag == skinScheme);
                    }
                }
            }
        }

        /// <summary>
        /// Sets enabled and checked states of the toolbar buttons and Playback menu items from the
        /// playlist length and the player status.
        /// </summary>
        public void UpdateButtons() {
            if (mediaPlayer.Playlist.Length > 0) {
                btnBackward.Enabled = true;
                btnForward.Enabled = true;
                mitNext.Enabled = true;
                mitPrevious.Enabled = true;
            }
            else {
                btnBackward.Enabled = false;
                btnForward.Enabled = false;
                mitNext.Enabled = false;
                mitPrevious.Enabled = false;
            }

            // Stopped: pause and fullscreen are off, Stop shows pressed, and Play works only if
            // the playlist has entries. The method returns early here.
            if (mediaPlayer.Status == CorePlayer.MediaStatus.Stopped) {
                btnPause.Checked = false;
                mitPause.Checked = false;
                btnPause.Enabled = false;
                mitPause.Enabled = false;

                btnPlay.Checked = false;
                if (mediaPlayer.Playlist.Length > 0) {
                    btnPlay.Enabled = true;
                    mitPlay.Enabled = true;
                }
                else {
                    btnPlay.Enabled = false;
                    mitPlay.Enabled = false;
                }

                btnStop.Checked = true;
                mitStop.Enabled = false;

                btnFullscreen.Enabled = false;
                mitFullscreen.Enabled = false;
                mitFullscreen2.Enabled = false;

                return;
            }
            // Playing: Play shows pressed and its menu item is disabled. Paused: Pause shows
            // pressed and Play is available again.
            if (mediaPlayer.Status == CorePlayer.MediaStatus.Playing) {
                btnPlay.Enabled = true;
                btnPlay.Checked = true;
                mitPlay.Enabled = false;
                btnPause.Checked = false;
                mitPause.Checked = false;
            }
            else if (mediaPlayer.Status == CorePlayer.MediaStatus.Paused) {
                btnPlay.Enabled = true;
                btnPlay.Checked = false;
                mitPlay.Enabled = true;
                btnPause.Checked = true;
                mitPause.Checked = true;
            }
            // Reached for any status other than Stopped, so pause and stop stay usable.
            btnPause.Enabled = true;
            mitPause.Enabled = true;

            btnStop.Checked = false;
            btnStop.Enabled = true;
            mitStop.Enabled = true;
            // Fullscreen is offered only for media with video.
            if (mediaPlayer.HasVideo) {
                btnFullscreen.Enabled = true;
                mitFullscreen.Enabled = true;
                mitFullscreen2.Enabled = true;
            }
            else {
                btnFullscreen.Enabled = false;
                mitFullscreen.Enabled = false;
                mitFullscreen2.Enabled = false;
            }
        }

		/// <summary>
		/// Only acts in fullscreen, where the playlist is a separate window that fades in.
		/// </summary>
		public void ShowPlaylist() {
			if (Fullscreen) {
				fsPlaylist.Reset();
				fsPlaylist.FadeIn();
			}
		}

		public void StopTimer() {
			timer.Stop();
		}

        /// <summary>
        /// Lets the player end a seek or volume drag without a mouse up.
        /// </summary>
        public void StopSeeking() {
            this.seek = false;
        }

		/// <summary>
		/// Bit 8 of KeyState is the Ctrl key. Dropping with Ctrl adds the files to the playlist;
		/// otherwise the drop opens them.
		/// </summary>
		private void MainForm_DragEnter(object sender, DragEventArgs e) {
			if (e.Data.GetDataPresent(DataFormats.FileDrop)) {
				if ((e.KeyState & 8) == 8) {
					e.Effect = DragDropEffects.Copy;

				}
				else {
					e.Effect = DragDropEffects.Link;
				}
			}
		}

		private void MainForm_DragOver(object sender, DragEventArgs e) {
			if (e.Data.GetDataPresent(DataFormats.FileDrop)) {
				if ((e.KeyState & 8) == 8) {
					e.Effect = DragDropEffects.Copy;
					
				}
				else {
					e.Effect = DragDropEffects.Link;
				}
			}
		}

		/// <summary>
		/// The effect set during the drag chooses the action: Link opens the files and Copy adds
		/// them.
		/// </summary>
		private void MainForm_DragDrop(object sender, DragEventArgs e) {
			if (e.Data.GetDataPresent(DataFormats.FileDrop)) {
				string[] files = (string[])e.Data.GetData(DataFormats.FileDrop);
				if  (e.Effect == DragDropEffects.Link) {
					mediaPlayer.OpenFiles(files);
				}
				else {
					mediaPlayer.AddFiles(files);
				}
			}
		}

        /// <summary>
        /// Edges count as inside, unlike Rectangle.Contains, which excludes the right and bottom
        /// edges.
        /// </summary>
        private bool InRectangle(Point p, Rectangle rect) {
            return (p.X >= rect.Left && p.X <= rect.Right && p.Y >= rect.Top && p.Y <= rect.Bottom);
        }

        /// <summary>
        /// Maps a pointer x to a fraction 0 to 1 of the seek bar width, using the fullscreen
        /// controls' width in fullscreen. Example: width 400 and x 199 give 200 / 400 = 0.5; x up
        /// to 1 gives 0, and x from 398 gives 1.
        /// </summary>
        private double GetProgressPosition(int x) {
            double pos;
            int width = (Fullscreen ? fsControls.Width : this.progressBar.Width);
            int padding = 0;
            x++;
            if (x <= padding + 2) {
                pos = 0;
            }
            else if (x >= width - (1 + 2 * padding)) {
                pos = 1;
            }
            else {
                pos = (double)(x - padding) / (width - 2 * padding);
            }
            return pos;
        }

        /// <summary>
        /// Starts a seek. The status is recorded before any pause, so MouseUp knows whether to
        /// resume.
        /// </summary>
        private void progressBar_MouseDown(object sender, MouseEventArgs e) {
            if (e.Button == MouseButtons.Left) {
                seekPlaying = (mediaPlayer.Status == CorePlayer.MediaStatus.Playing);
                double pos = GetProgressPosition(e.X);
                if (Settings.PauseWhenSeeking && seekPlaying) {
                    mediaPlayer.Pause();
                }
                // Only Shift with no other modifier seeks to the nearest keyframe; otherwise the
                // exact position is used.
                if (ModifierKeys == Keys.Shift) {
                    mediaPlayer.RelativePositionKeyframe = pos;
                }
                else {
                    mediaPlayer.RelativePosition = pos;
                }
                seek = true;
                UpdateProgressbar();
            }
        }

        /// <summary>
        /// While hovering, shows the time at the pointer in the seek bar, but only when the pointer
        /// has moved and the media has a duration. During a seek it also moves the playback
        /// position.
        /// </summary>
        private void progressBar_MouseMove(object sender, MouseEventArgs e) {
            double pos = GetProgressPosition(e.X);
            if (mediaPlayer.CanSeek && e.Location != progressBarCursor) {
                progressBarCursor = e.Location;
                if (mediaPlayer.VideoPlayer.Duration > 0) {
                    this.progressBar.MessageString = string.Format(Loc["strProgress"], mediaPlayer.GetRelativeTime(pos));
                    UpdateProgressbar();
                }
                if (seek) {
                    // Pauses again if playback restarted during the drag.
                    if (Settings.PauseWhenSeeking && mediaPlayer.Status == CorePlayer.MediaStatus.Playing) {
                        mediaPlayer.Pause();
                    }
                    if (ModifierKeys == Keys.Shift) {
                        mediaPlayer.RelativePositionKeyframe = pos;
                    }
                    else {
                        mediaPlayer.RelativePosition = pos;
                    }
                    UpdateProgressbar();
                }
            }
            // Outside a seek, moves over the bar also serve window dragging and cursor reset.
            if (!seek) {
                All_MouseMove(sender, e);
            }
        }

        /// <summary>
        /// Resumes only if playback was running at the press and the seek paused it.
        /// </summary>
        private void progressBar_MouseUp(object sender, MouseEventArgs e) {
            if (Settings.PauseWhenSeeking && seekPlaying) {
                mediaPlayer.Play();
            }
            seek = false;
        }

        private void timer_Tick(object sender, EventArgs e) {
            UpdateProgressbar();
        }

        /// <summary>
        /// Copies the player position to the seek bar, advances its effect to the current time and
        /// repaints it.
        /// </summary>
        public void UpdateProgressbar() {
            progressBar.Position = mediaPlayer.CurrentPosition;
            progressBar.UpdateEffect(DateTime.Now);
            progressBar.Refresh();
            // While the seek bar shows an effect, the timer runs at RefreshRate instead of
            // RefreshRateSeekbar, both in ticks per second.
            if (progressBar.HasEffect) {
                this.timer.Interval = 1000 / Settings.RefreshRate;
            }
            else {
                this.timer.Interval = 1000 / Settings.RefreshRateSeekbar;
            }
        }

        /// <summary>
        /// Handles window dragging and edge resizing for every control wired to it, and resets the
        /// cursor otherwise. It also records the front window for the click logic.
        /// </summary>
        private void All_MouseMove(object sender, MouseEventArgs e) {
            lastForegroundWindow = GetForegroundWindow();
            if (drag) {
                Cursor = Cursors.Hand;

                // Snapping distance in pixels to the left, top, right and bottom edges of the
                // primary screen's working area.
                const int AUTOPINSIZE = 15;

                Point curScreenCursor = Cursor.Position;

                Point formPosition = this.location;
                // New location is the start location plus the pointer's total travel since the
                // press.
                formPosition.Offset(curScreenCursor.X - this.cursor.X, curScreenCursor.Y - this.cursor.Y);

                // Example: a left edge at x = 10 lands on 0. With working area right 1920 and
                // width 800, an x of 1110 gives a right edge of 1910 and snaps to 1120.
                if (formPosition.X < AUTOPINSIZE && formPosition.X > -AUTOPINSIZE) {
                    formPosition.X = 0;
                }
                else if (formPosition.X + Width < Screen.PrimaryScreen.WorkingArea.Right + AUTOPINSIZE) {
                    if (formPosition.X + Width > Screen.PrimaryScreen.WorkingArea.Right - AUTOPINSIZE) {
                        formPosition.X = Screen.PrimaryScreen.WorkingArea.Right - Width;
                    }
                }

                // Same snapping along the vertical axis against the working area's bottom.
                if (formPosition.Y < AUTOPINSIZE && formPosition.Y > -AUTOPINSIZE) {
                    formPosition.Y = 0;
                }
                else if (formPosition.Y + Height < Screen.PrimaryScreen.WorkingArea.Bottom + AUTOPINSIZE) {
                    if (formPosition.Y + Height > Screen.PrimaryScreen.WorkingArea.Bottom - AUTOPINSIZE) {
                        formPosition.Y = Screen.PrimaryScreen.WorkingArea.Bottom - Height;
                    }
                }
                Location = formPosition;
            }
            else if (resize) {
                // Resizing continues from any control under the pointer, using screen coordinates.
                SetSize(Cursor.Position.X, Cursor.Position.Y);
            }
            else if (sizeMode == SizeMode.None) {
                Cursor = Cursors.Arrow;
            }
        }

        /// <summary>
        /// The left button starts a drag when not fullscreen and feeds the click and double-click
        /// detection. The right button opens the context menu, and the two extra buttons skip
        /// backward and forward.
        /// </summary>
        private void Drag_MouseDown(object sender, MouseEventArgs e) {
            if (e.Button == MouseButtons.Left) {
                shortClick = false;
                if (!Fullscreen) {
                    Cursor = Cursors.Hand;
                    cursor = Cursor.Position;
                    location = Location;
                    drag = true;
                }
                // Presses on the title label only drag; they never pause or toggle fullscreen.
                if (sender != label) {
                    if (!firstClick) {
                        firstClick = true;
                        // A click that brings the window to the front is not treated as a pause
                        // request. In fullscreen this check is off.
                        ignoreClick = ((lastForegroundWindow != this.Handle) && !Fullscreen);
                        this.clickTimer.Start();
                    }
                    else {
                        // Second press within the timer interval: the drag is cancelled, the
                        // pending single click is dropped and fullscreen toggles.
                        drag = false;
                        firstClick = false;
                        clickTimer.Stop();
                        mediaPlayer.Fullscreen = !Fullscreen;
                    }
                }
            }
            else if (e.Button == MouseButtons.Right) {
                // Stops the fullscreen form's timer before the menu opens.
                if (Fullscreen) {
                    fsForm.StopTimer();
                }
                contextMenu.Show(Cursor.Position);
            }
            else if (e.Button == MouseButtons.XButton1) {
                mediaPlayer.SkipBackward();
            }
            else if (e.Button == MouseButtons.XButton2) {
                mediaPlayer.SkipForward();
            }
        }

        /// <summary>
        /// Ends a drag and repaints paused video after the move. shortClick tells the click timer
        /// that the button came back up.
        /// </summary>
        private void Drag_MouseUp(object sender, MouseEventArgs e) {
            if (drag) {
                drag = false;
                if (mediaPlayer.Status == CorePlayer.MediaStatus.Paused && mediaPlayer.HasVideo) {
                    mediaPlayer.RepaintVideo();
                }
            }
            Cursor = Cursors.Arrow;
            shortClick = true;
        }

        /// <summary>
        /// Runs once per first press. A released, non-activating click with no menu open pauses or
        /// resumes, and all click state is cleared either way.
        /// </summary>
        private void clickTimer_Tick(object sender, EventArgs e) {
            if (shortClick && !ignoreClick && !contextMenu.Visible) {
                mediaPlayer.Pause();
            }
            firstClick = false;
            shortClick = false;
            ignoreClick = false;
            clickTimer.Stop();
        }

        private void fsForm_ShowCursor(object sender, EventArgs e) {
            mediaPlayer.HideCursor = false;
        }

        private void fsForm_HideCursor(object sender, EventArgs e) {
            mediaPlayer.HideCursor = true;
        }

        /// <summary>
        /// Switches to the clicked stream unless it is already active. Only the clicked item is
        /// checked among its siblings, and the filter pages are read again after the switch.
        /// </summary>
        private void Stream_Click(object sender, EventArgs e) {
            CorePlayer.StreamInfo info = (CorePlayer.StreamInfo)(((ToolStripMenuItem)sender).Tag);
            if (!info.Active) {
                mediaPlayer.VideoPlayer.SelectStream(info);
            }
            ToolStripMenuItem menu = (ToolStripMenuItem)((ToolStripMenuItem)sender).OwnerItem;
            foreach (ToolStripMenuItem item in menu.DropDownItems) {
                #pragma warning disable
                // Reference comparison between the item and the sender object; only the clicked
                // item matches.
                item.Checked = (item == sender);
                #pragma warning restore
            }
            menuFilters.DropDownItems.Clear();
            ToolStripMenuItem filteritem;
            foreach (string page in mediaPlayer.VideoPlayer.PropertyPages) {
                filteritem = new ToolStripMenuItem();
                filteritem.Text = page;
                filteritem.Click += new EventHandler(Filter_Click);
                menuFilters.DropDownItems.Add(filteritem);
            }
        }

        /// <summary>
        /// The item text is the property page name read in UpdateMenu or Stream_Click.
        /// </summary>
        private void Filter_Click(object sender, EventArgs e) {
            mediaPlayer.VideoPlayer.ShowProperties(((ToolStripMenuItem)sender).Text);
        }

        private void mitPrevious_Click(object sender, EventArgs e) {
            mediaPlayer.SkipBackward();
        }

        private void mitStop_Click(object sender, EventArgs e) {
            mediaPlayer.Stop();
        }

        private void mitPause_Click(object sender, EventArgs e) {
            mediaPlayer.Pause();
        }

        private void mitPlay_Click(object sender, EventArgs e) {
            mediaPlayer.Play();
        }

        private void mitNext_Click(object sender, EventArgs e) {
            mediaPlayer.SkipForward();
        }

        private void mitAddFiles_Click(object sender, EventArgs e) {
            mediaPlayer.AddFiles();
        }

        private void mitOpenFiles_Click(object sender, EventArgs e) {
            mediaPlayer.OpenFiles();
        }

        private void mitClearFiles_Click(object sender, EventArgs e) {
            mediaPlayer.ClearFiles();
        }

        /// <summary>
        /// Goes through the player, which keeps its own state in step before this form's
        /// PlaylistVisible is set.
        /// </summary>
        private void mitShowPlaylist_Click(object sender, EventArgs e) {
            mediaPlayer.PlaylistVisible = !mediaPlayer.PlaylistVisible;
        }

        /// <summary>
        /// Play-on-startup is only offered while the playlist is remembered.
        /// </summary>
        private void mitRememberPlaylist_Click(object sender, EventArgs e) {
            Settings.RememberPlaylist = !Settings.RememberPlaylist;

            mitRememberPlaylist.Checked = Settings.RememberPlaylist;
            mitAutostart.Enabled = Settings.RememberPlaylist;
        }

        private void mitAutostart_Click(object sender, EventArgs e) {
            Settings.PlayOnStartup = !Settings.PlayOnStartup;

            mitAutostart.Checked = Settings.PlayOnStartup;
        }

        private void mitRandom_Click(object sender, EventArgs e) {
            Settings.Shuffle = !Settings.Shuffle;

            mitRandom.Checked = Settings.Shuffle;
        }

        private void mitLoopPlaylist_Click(object sender, EventArgs e) {
            Settings.PlaylistLoop = !Settings.PlaylistLoop;

            mitLoopPlaylist.Checked = Settings.PlaylistLoop;
        }

        private void mitFullscreen_Click(object sender, EventArgs e) {
            mediaPlayer.Fullscreen = !Fullscreen;
        }

        private void mitAlwaysOnTop_Click(object sender, EventArgs e) {
            mediaPlayer.AlwaysOnTop = !mediaPlayer.AlwaysOnTop;
        }

        /// <summary>
        /// The aspect handlers set the player's ratio and then check exactly one item among
        /// Original, Pixel, 4:3, 16:9 and 16:10.
        /// </summary>
        private void mitAspectOriginal_Click(object sender, EventArgs e) {
            mediaPlayer.SetDefaultAspect();

            mitAspect1610.Checked = false;
            mitAspect169.Checked = false;
            mitAspect43.Checked = false;
            mitAspectOriginal.Checked = true;
            mitAspectPixel.Checked = false;
        }

        private void mitAspectPixel_Click(object sender, EventArgs e) {
            mediaPlayer.SetPixelAspect();

            mitAspect1610.Checked = false;
            mitAspect169.Checked = false;
            mitAspect43.Checked = false;
            mitAspectOriginal.Checked = false;
            mitAspectPixel.Checked = true;
        }

        private void mitAspect43_Click(object sender, EventArgs e) {
            mediaPlayer.AspectRatio = 4.0 / 3.0;

            mitAspect1610.Checked = false;
            mitAspect169.Checked = false;
            mitAspect43.Checked = true;
            mitAspectOriginal.Checked = false;
            mitAspectPixel.Checked = false;
        }

        private void mitAspect169_Click(object sender, EventArgs e) {
            mediaPlayer.AspectRatio = 16.0 / 9.0;

            mitAspect1610.Checked = false;
            mitAspect169.Checked = true;
            mitAspect43.Checked = false;
            mitAspectOriginal.Checked = false;
            mitAspectPixel.Checked = false;
        }

        private void mitAspect1610_Click(object sender, EventArgs e) {
            mediaPlayer.AspectRatio = 16.0 / 10.0;

            mitAspect1610.Checked = true;
            mitAspect169.Checked = false;
            mitAspect43.Checked = false;
            mitAspectOriginal.Checked = false;
            mitAspectPixel.Checked = false;
        }

        /// <summary>
        /// Parses "num:denom" on each edit, so "16:9" sets 16 / 9 = 1.78 and clears the fixed
        /// items. Text that does not split into two integers leaves the ratio unchanged. A
        /// denominator of 0 gives an infinite or NaN ratio, which is passed to the player as it is.
        /// </summary>
        private void mitAspectCombo_TextUpdate(object sender, EventArgs e) {
            string[] parts = mitAspectCombo.Text.Split(":".ToCharArray());
            if (parts != null && parts.Length == 2) {
                if (parts[0].EndsWith("%")) {
                    parts[0] = parts[0].Substring(0, parts[0].Length - 2);
                }
                int num = 0, denom = 0;
                if (int.TryParse(parts[0], out num) && int.TryParse(parts[1], out denom)) {
                    mediaPlayer.AspectRatio = (double)num / denom;

                    mitAspect1610.Checked = false;
                    mitAspect169.Checked = false;
                    mitAspect43.Checked = false;
                    mitAspectOriginal.Checked = false;
                    mitAspectPixel.Checked = false;
                }
            }
        }

        private void mitAspectCombo_SelectedIndexChanged(object sender, EventArgs e) {
        }

        private void mitAspectLock_Click(object sender, EventArgs e) {

        }

        /// <summary>
        /// Toggles the setting, the check mark and the player flag together.
        /// </summary>
        private void mitAspectKeep_Click(object sender, EventArgs e) {
            Settings.KeepAspectRatio = !Settings.KeepAspectRatio;

            mitAspectKeep.Checked = Settings.KeepAspectRatio;
            mediaPlayer.KeepAspectRatio = Settings.KeepAspectRatio;
        }

        /// <summary>
        /// Same toggle for keeping the overscan value.
        /// </summary>
        private void mitOverKeep_Click(object sender, EventArgs e) {
            Settings.KeepOverscan = !Settings.KeepOverscan;

            mitOverKeep.Checked = Settings.KeepOverscan;
            mediaPlayer.KeepOverscan = Settings.KeepOverscan;
        }

        /// <summary>
        /// Each fixed zoom resizes the window around the video and checks only its own item.
        /// </summary>
        private void mitZoom50_Click(object sender, EventArgs e) {
            SetZoom(50);

            mitZoom50.Checked = true;
            mitZoom100.Checked = false;
            mitZoom200.Checked = false;
        }

        private void mitZoom100_Click(object sender, EventArgs e) {
            SetZoom(100);

            mitZoom50.Checked = false;
            mitZoom100.Checked = true;
            mitZoom200.Checked = false;
        }

        private void mitZoom200_Click(object sender, EventArgs e) {
            SetZoom(200);

            mitZoom50.Checked = false;
            mitZoom100.Checked = false;
            mitZoom200.Checked = true;
        }

        private void mitFullscreen2_Click(object sender, EventArgs e) {
            mediaPlayer.Fullscreen = !mediaPlayer.Fullscreen;
        }

        /// <summary>
        /// The fixed volume items set the player's volume; the player shows it on the bar through
        /// Volume.
        /// </summary>
        private void mitVolume100_Click(object sender, EventArgs e) {
            mediaPlayer.Volume = 100;
        }

        private void mitVolume75_Click(object sender, EventArgs e) {
            mediaPlayer.Volume = 75;
        }

        private void mitVolume50_Click(object sender, EventArgs e) {
            mediaPlayer.Volume = 50;
        }

        private void mitVolume25_Click(object sender, EventArgs e) {
            mediaPlayer.Volume = 25;
        }

        private void mitVolume10_Click(object sender, EventArgs e) {
            mediaPlayer.Volume = 10;
        }

        private void mitVolumeOff_Click(object sender, EventArgs e) {
            mediaPlayer.Volume = 0;
        }

        /// <summary>
        /// Parses the zoom combo text, sets the zoom when the value is 25 or more, and rewrites the
        /// text as the number followed by two spaces and "%". Example: "150  %" loses its last two
        /// characters, parses as 150, and the window sizes to 150 percent. Text that does not parse
        /// is cleared. Callers pass null arguments, which this method never reads.
        /// </summary>
        private void mitZoomCombo_TextUpdate(object sender, EventArgs e) {
            int selstart = mitZoomCombo.SelectionStart;
            string[] lines = mitZoomCombo.Text.Split("\r".ToCharArray());
            if (lines != null && lines.Length > 0) {
                if (lines[0].EndsWith("%")) {
                    lines[0] = lines[0].Substring(0, lines[0].Length - 2);
                }
                int value = -1;
                if (int.TryParse(lines[0], out value)) {
                    if (value >= 25) {
                        SetZoom(value);
                    }
                    // The caret position is restored after the rewrite so typing can go on.
                    mitZoomCombo.Text = value.ToString() + "  %";
                    mitZoomCombo.SelectionStart = selstart;

                    mitZoom50.Checked = false;
                    mitZoom100.Checked = false;
                    mitZoom200.Checked = false;
                    return;
                }
            }
            mitZoomCombo.Text = "";
        }

        /// <summary>
        /// Applies a picked entry through the same parsing as typed text, then closes the menu.
        /// </summary>
        private void mitZoomCombo_SelectedIndexChanged(object sender, EventArgs e) {
            if (mitZoomCombo.SelectedIndex != -1) {
                mitZoomCombo_TextUpdate(null, null);
            }
            this.contextMenu.Hide();
        }

        /// <summary>
        /// Applies the typed value only when it parses and differs from the current overscan; the
        /// No overscan item is then unchecked.
        /// </summary>
        private void mitOverCombo_TextUpdate(object sender, EventArgs e) {
            float overscan = mediaPlayer.Overscan;
            if (float.TryParse(mitOverCombo.Text, out overscan)) {
                if (overscan != mediaPlayer.Overscan) {
                    mediaPlayer.Overscan = overscan;
                    mitOverNo.Checked = false;
                }
            }
        }

        private void mitOverCombo_SelectedIndexChanged(object sender, EventArgs e) {
            if (mitOverCombo.SelectedIndex != -1) {
                mitOverCombo_TextUpdate(null, null);
            }
            this.contextMenu.Hide();
        }

        /// <summary>
        /// Clicking an already checked item does nothing; otherwise overscan is reset to 0.
        /// </summary>
        private void mitOverNo_Click(object sender, EventArgs e) {
            if (!mitOverNo.Checked) {
                mitOverNo.Checked = true;
                mediaPlayer.Overscan = 0.0f;
            }
        }

        /// <summary>
        /// Enter closes the menu; the value was already applied while typing.
        /// </summary>
        private void mitZoomCombo_KeyDown(object sender, KeyEventArgs e) {
            if (e.KeyCode == Keys.Return) this.contextMenu.Hide();
        }

        private void mitOverCombo_KeyDown(object sender, KeyEventArgs e) {
            if (e.KeyCode == Keys.Return) this.contextMenu.Hide();
        }

        private void mitAspectCombo_KeyDown(object sender, KeyEventArgs e) {
            if (e.KeyCode == Keys.Return) this.contextMenu.Hide();
        }

        private void mitPreferences_Click(object sender, EventArgs e) {
            mediaPlayer.OpenPreferences();
        }

        private void mitExit_Click(object sender, EventArgs e) {
            mediaPlayer.ExitPlayer();
        }

        /// <summary>
        /// Moves focus to the list before asking the player to close.
        /// </summary>
        private void btnExit_Click(object sender, EventArgs e) {
            listView.Focus();
            mediaPlayer.ClosePlayer();
        }

        private void btnStop_Click(object sender, EventArgs e) {
            mediaPlayer.Stop();
        }

        private void btnPause_Click(object sender, EventArgs e) {
            mediaPlayer.Pause();
        }

        private void btnPlay_Click(object sender, EventArgs e) {
            mediaPlayer.Play();
        }

        private void btnBackward_Click(object sender, EventArgs e) {
            mediaPlayer.SkipBackward();
        }

        private void btnForward_Click(object sender, EventArgs e) {
            mediaPlayer.SkipForward();
        }

        /// <summary>
        /// Double-clicking the open button behaves like its Open file item.
        /// </summary>
        private void btnOpen_DoubleClick(object sender, EventArgs e) {
            this.btnOpenFile.PerformClick();
        }

        private void btnOpenFile_Click(object sender, EventArgs e) {
            mediaPlayer.OpenFiles();
        }

        private void btnAddFile_Click(object sender, EventArgs e) {
            mediaPlayer.AddFiles();
        }

        private void btnFullscreen_Click(object sender, EventArgs e) {
            mediaPlayer.Fullscreen = !mediaPlayer.Fullscreen;
        }

        /// <summary>
        /// Toggles mute on the player and mirrors it to both the button and the menu item.
        /// </summary>
        private void btnMute_Click(object sender, EventArgs e) {
            mediaPlayer.Mute = !mediaPlayer.Mute;
            btnMute.Checked = mediaPlayer.Mute;
            mitMute.Checked = mediaPlayer.Mute;
        }

        /// <summary>
        /// The getter reports the player's state. The setter moves the seek bar, toolbar and
        /// playlist between this window and the fullscreen windows, and does nothing when the media
        /// has no video.
        /// </summary>
        public bool Fullscreen {
            get {
                return mediaPlayer.Fullscreen;
            }
            set {
                if (mediaPlayer.HasVideo) {
                    this.toolTip.RemoveAll();
                    if (value) {
                        // The fullscreen form is shown first so UpdateLabelWidth uses the
                        // fullscreen controls' width, then the seek bar switches to larger plain
                        // text without a border.
                        fsForm.Show();
                        UpdateLabelWidth();
                        progressBar.TextSize = 20;
                        progressBar.TextBold = false;
                        progressBar.DrawBorder = false;
                        fsControls.AddSeekbar(progressBar);
                        fsControls.AddControlPanel(toolStrip);
                        fsControls.Reset();
                        fsControls.Show();
                        fsControls.FadeIn();
                        // The list view is reparented into the fullscreen playlist window.
                        fsPlaylist.AddControl(listView);
                        fsPlaylist.Reset();
                        fsPlaylist.Show();
                        fsForm.StartTimer();
                        fsControls.Focus();
                        fsControls.RemoveFocus();
                    }
                    else {
                        // Controls come back in the order the windowed layout needs. The splitter
                        // is removed and added after listView so docking lays them out as before.
                        fsForm.StopTimer();
                        fsControls.RemoveControl();
                        fsControls.Hide();
                        fsPlaylist.Hide();
                        fsPlaylist.RemoveControl();
                        progressBar.TextSize = 9;
                        progressBar.TextBold = true;
                        progressBar.DrawBorder = true;
                        pnlTop.Controls.Add(toolStrip);
                        pnlPlaylist.Controls.Remove(pnlSplitter);
                        pnlPlaylist.Controls.Add(listView);
                        pnlPlaylist.Controls.Add(pnlSplitter);
                        pnlProgressBar.Controls.Add(progressBar);
                        Refresh();
                        fsForm.Hide();
                        UpdateLabelWidth();
                        Focus();
                    }
                    mitFullscreen.Checked = value;
                    mitFullscreen2.Checked = value;
                    btnFullscreen.Checked = value;
                    // Reassigning the message runs the seek bar's setter again with the same text
                    // while its effect is showing.
                    if (progressBar.HasEffect) {
                        progressBar.MessageString = progressBar.MessageString;
                    }
                }
            }
        }

        /// <summary>
        /// Percent form, for example 50 becomes 0.5.
        /// </summary>
        public void SetZoom(int zoom) {
            SetZoom(zoom / 100.0);
        }

        /// <summary>
        /// Sizes the window so the video panel gets the video size times the factor. Example: 0.5
        /// with a 640x360 video, Width 700 and a 640 panel gives width 700 - 640 + 320 = 380.
        /// </summary>
        public void SetZoom(double zoomFactor) {
            int w = (int)(zoomFactor * mediaPlayer.VideoWidth);
            int h = (int)(zoomFactor * mediaPlayer.VideoHeight);

            Size = new Size(Width - this.videoPanel.Width + w, Height - this.videoPanel.Height + h);
        }

        /// <summary>
        /// Records the start point and bounds for a resize, and enters resize mode when the press
        /// is on an edge or corner.
        /// </summary>
        private void MainForm_MouseDown(object sender, MouseEventArgs e) {
            cursor = this.PointToScreen(new Point(e.X, e.Y));
            oldBounds = this.Bounds;
            UpdateSizeMode(e.X, e.Y, this.Bounds);

            if (sizeMode != SizeMode.None) {
                resize = true;
            }
        }

        /// <summary>
        /// The cursor shape follows the edges only while no drag or resize is in progress.
        /// </summary>
        private void MainForm_MouseMove(object sender, MouseEventArgs e) {
            if (!drag && !resize) UpdateSizeMode(e.X, e.Y, this.Bounds);
            All_MouseMove(sender, e);
        }

        private void MainForm_MouseUp(object sender, MouseEventArgs e) {
            if (resize) resize = false;
        }

        /// <summary>
        /// Clears a drag whose mouse up may have been missed while the pointer was outside.
        /// </summary>
        private void MainForm_MouseEnter(object sender, EventArgs e) {
            drag = false;
        }

        /// <summary>
        /// Keeps the resize mode during a resize so it continues when the pointer leaves the form.
        /// </summary>
        private void MainForm_MouseLeave(object sender, EventArgs e) {
            if (!resize) {
                sizeMode = SizeMode.None;
            }
            this.Cursor = Cursors.Arrow;
        }
        /// <summary>
        /// Picks the resize zone from form coordinates: 20-pixel strips at the left and right and
        /// 10-pixel edges. Example for a 400x300 window: (5,150) is Left, (15,150) is none, (15,5)
        /// is TopLeft, and (200,295) is Bottom. The cursor shape is set to match.
        /// </summary>
        private void UpdateSizeMode(int x, int y, System.Drawing.Rectangle window) {
            int edgeSize = 10;
            int stripSize = 20;
            sizeMode = SizeMode.None;
            if (x < stripSize) {  // left strip
                if (x < edgeSize && y < stripSize || y < stripSize) {
                    this.Cursor = Cursors.SizeNWSE;
                    sizeMode = SizeMode.TopLeft;
                }
                else if (x < edgeSize && y > window.Height - stripSize || y > window.Height - edgeSize) {
                    this.Cursor = Cursors.SizeNESW;
                    sizeMode = SizeMode.BottomLeft;
                }
                else if (x < edgeSize) {
                    this.Cursor = Cursors.SizeWE;
                    sizeMode = SizeMode.Left;
                }
            }
            else if (x > window.Width - stripSize) {  // right strip
                if (x > window.Width - edgeSize && y < stripSize || y < edgeSize) {
                    this.Cursor = Cursors.SizeNESW;
                    sizeMode = SizeMode.TopRight;
                }
                else if (x > window.Width - edgeSize && y > window.Height - stripSize || y > window.Height - edgeSize) {
                    this.Cursor = Cursors.SizeNWSE;
                    sizeMode = SizeMode.BottomRight;
                }
                else if (x > window.Width - edgeSize) {
                    this.Cursor = Cursors.SizeWE;
                    sizeMode = SizeMode.Right;
                }
            }
            else {  // between the strips
                if (y < edgeSize) {
                    this.Cursor = Cursors.SizeNS;
                    sizeMode = SizeMode.Top;
                }
                else if (y > window.Height - edgeSize) {
                    this.Cursor = Cursors.SizeNS;
                    sizeMode = SizeMode.Bottom;
                }
            }
            // Outside every zone the cursor resets and a pending resize is cancelled.
            if (sizeMode == SizeMode.None) {
                this.Cursor = Cursors.Arrow;
                resize = false;
            }
        }

        /// <summary>
        /// Recomputes the bounds from the start bounds and the pointer's travel. dx is start minus
        /// current, so dragging the right edge 30 pixels right gives dx = -30 and width +30.
        /// Example for Left: bounds (100,100,400,300) and a pointer moved from x 100 to 80 give x
        /// 80 and width 420.
        /// </summary>
        private void SetSize(int newx, int newy) {
            int dx = cursor.X - newx;
            int dy = cursor.Y - newy;

            int x = oldBounds.Left;
            int y = oldBounds.Top;
            int width = oldBounds.Width;
            int height = oldBounds.Height;

            switch (sizeMode) {
                case SizeMode.Top:
                    y -= dy;
                    height += dy;
                    break;
                case SizeMode.Bottom:
                    height -= dy;
                    break;
                case SizeMode.Left:
                    x -= dx;
                    width += dx;
                    break;
                case SizeMode.Right:
                    width -= dx;
                    break;
                case SizeMode.TopLeft:
                    x -= dx;
                    y -= dy;
                    width += dx;
                    height += dy;
                    break;
                case SizeMode.TopRight:
                    width -= dx;
                    height += dy;
                    y -= dy;
                    break;
                case SizeMode.BottomLeft:
                    x -= dx;
                    width += dx;
                    height -= dy;
                    break;
                case SizeMode.BottomRight:
                    width -= dx;
                    height -= dy;
                    break;
            }
            // When the width is clamped and the left edge was moving, x is recomputed so the right
            // edge stays where it started. Height is handled the same way for the top edge.
            if (width < MinimumSize.Width) {
                width = MinimumSize.Width;
                if (x != this.oldBounds.X) {
                    x = oldBounds.Right - width;
                }
            }
            if (height < MinimumSize.Height) {
                height = MinimumSize.Height;
                if (y != this.oldBounds.Y) {
                    y = oldBounds.Bottom - height;
                }
            }

            // The window may not be shorter than the toolbar, the playlist if shown and the seek
            // bar, plus padding on both sides and 2 pixels.
            int minHeight = this.pnlTop.Height + (PlaylistVisible ? pnlPlaylist.Height : 0) + this.pnlProgressBar.Height + this.Padding.All * 2 + 2;
            if (height < minHeight) height = minHeight;

            // Only the parts that changed are passed, so a pure right-edge drag does not rewrite
            // the location.
            BoundsSpecified s = BoundsSpecified.None;
            if (x != this.Location.X) s |= BoundsSpecified.X;
            if (y != this.Location.Y) s |= BoundsSpecified.Y;
            if (width != this.Size.Width) s |= BoundsSpecified.Width;
            if (height != this.Size.Height) s |= BoundsSpecified.Height;
            this.pnlMain.SuspendLayout();
            this.SetBounds(x, y, width, height, s);
            this.pnlMain.ResumeLayout();
        }

        /// <summary>
        /// Over a playlist whose rows overflow its client area, the wheel is left to the list.
        /// Otherwise, in windowed mode it zooms the video or scales the window, and in fullscreen
        /// it changes the volume.
        /// </summary>
        private void MainForm_MouseWheel(object sender, MouseEventArgs e) {
            if (PlaylistVisible && listView.Items.Count > 0) {
                if (listView.Bounds.Contains(listView.PointToClient(System.Windows.Forms.Cursor.Position))) {
                    // All rows are taken to be as high as the first.
                    int rowsHeight = listView.Items[0].Bounds.Height * listView.Items.Count;
                    if (rowsHeight > listView.ClientSize.Height) {
                        return;
                    }
                }
            }
            if (!Fullscreen) {
                if (mediaPlayer.HasVideo) {
                    // Zoom in thousandths of the video width. Example: a 640 panel for a 640 video
                    // gives 1000; one notch with Delta 120 subtracts 125 to give 875, rounding
                    // down to a multiple of 125 keeps 875, and the window sizes to 87.5 percent.
                    int zoom = (int)Math.Round(1000.0 * this.videoPanel.Width / mediaPlayer.VideoWidth);
                    zoom += -125 * e.Delta / 120;
                    zoom = 125 * (zoom / 125);
                    // Zoom below 125 thousandths is not applied.
                    if (zoom >= 125) {
                        SetZoom(zoom / 1000.0);
                        // The combo shows whole percent: 1125 thousandths show as "112  %".
                        mitZoomCombo.Text = (zoom / 10).ToString() + "  %";
                        // A wheel zoom matches none of the fixed items, so all three are
                        // unchecked.
                        mitZoom50.Checked = false;
                        mitZoom100.Checked = false;
                        mitZoom200.Checked = false;
                    }
                    Cursor = Cursors.Arrow;
                    sizeMode = SizeMode.None;
                }
                else {
                    // Without video the whole window scales by 1 - Delta / 800, so one notch of
                    // 120 gives 0.85 of the width and height. The height is held at the same
                    // minimum as in SetSize.
                    double change = 1 - (e.Delta / 800.0);
                    Width = (int)(Width * change);
                    int height = (int)(Height * change);
                    int minHeight = this.pnlTop.Height + (PlaylistVisible ? pnlPlaylist.Height : 0) + this.pnlProgressBar.Height + this.Padding.All * 2 + 2;
                    if (height < minHeight) height = minHeight;
                    Height = height;
                }
            }
            else {
                // In fullscreen, a wheel turned away from the user raises the volume and a wheel
                // turned toward the user lowers it.
                if (e.Delta > 0) {
                    mediaPlayer.VolumeUp();
                }
                else {
                    mediaPlayer.VolumeDown();
                }
            }
        }

        /// <summary>
        /// The label width depends on the window width.
        /// </summary>
        private void MainForm_SizeChanged(object sender, EventArgs e) {
            UpdateLabelWidth();
        }

        /// <summary>
        /// Sets the volume from the pressed point and keeps following the pointer while seek stays
        /// set.
        /// </summary>
        private void volumeBar_MouseDown(object sender, MouseEventArgs e) {
            seek = true;
            mediaPlayer.Volume = GetVolume(e.X);
        }

        /// <summary>
        /// Shows the current volume in the seek bar's message on every move. Outside a volume drag,
        /// the move also serves window dragging.
        /// </summary>
        private void volumeBar_MouseMove(object sender, MouseEventArgs e) {
            progressBar.MessageString = string.Format(Loc["strVolume"], mediaPlayer.Volume);
            if (seek) {
                mediaPlayer.Volume = GetVolume(e.X);
                return;
            }
            All_MouseMove(sender, e);
        }

        private void volumeBar_MouseUp(object sender, MouseEventArgs e) {
            seek = false;
        }

        private void volumeBar_MouseLeave(object sender, EventArgs e) {
            toolTip.RemoveAll();
        }

        /// <summary>
        /// Two volume steps per pixel after a 1-pixel margin. Example: x 26 gives 50; x up to 1
        /// gives 0, and from one pixel before the right end it gives 100.
        /// </summary>
        private int GetVolume(int cursorX) {
            if (cursorX <= 1) return 0;
            if (cursorX >= volumeBar.Width - 1) return 100;
            return (cursorX - 1) * 2;
        }

        /// <summary>
        /// Takes screen coordinates. A point in the lower half of a row inserts after that row, a
        /// point in the upper half inserts before it, and a point below all rows appends at the
        /// end.
        /// </summary>
        int GetPlaylistInsertIndex(int x, int y) {
            int index;
            Point p = listView.PointToClient(new Point(x, y));

            ListViewItem item = listView.GetItemAt(p.X, p.Y);
            if (item != null) {
                Rectangle r = listView.GetItemRect(item.Index);
                if (p.Y - r.Y > r.Height / 2) {
                    index = item.Index + 1;
                }
                else {
                    index = item.Index;
                }
            }
            else {
                index = listView.Items.Count;
            }
            return index;
        }

        /// <summary>
        /// The list reverses the main window's rule: bit 4 of KeyState is Shift, which opens the
        /// files, while a plain drop inserts them.
        /// </summary>
        private void listView_DragEnter(object sender, DragEventArgs e) {
            if (e.Data.GetDataPresent(DataFormats.FileDrop)) {
                if ((e.KeyState & 4) == 4) {
                    e.Effect = DragDropEffects.Link;
                }
                else {
                    e.Effect = DragDropEffects.Copy;
                }
            }
        }

        private void listView_DragOver(object sender, DragEventArgs e) {
            if (e.Data.GetDataPresent(DataFormats.FileDrop)) {
                if ((e.KeyState & 4) == 4) {
                    e.Effect = DragDropEffects.Link;
                }
                else {
                    e.Effect = DragDropEffects.Copy;
                }
            }
        }

        /// <summary>
        /// An insert lands at the row under the drop point, found with the screen coordinates from
        /// the event.
        /// </summary>
        private void listView_DragDrop(object sender, DragEventArgs e) {
            if (e.Data.GetDataPresent(DataFormats.FileDrop)) {
                string[] files = (string[])e.Data.GetData(DataFormats.FileDrop);
                if  (e.Effect == DragDropEffects.Link) {
                    mediaPlayer.OpenFiles(files);
                }
                else {
                    int index = GetPlaylistInsertIndex(e.X, e.Y);
                    mediaPlayer.InsertFiles(files, index);
                }
            }
        }

        /// <summary>
        /// Plays only the first selected item and makes it the playlist's current entry. Nothing
        /// happens with no selection.
        /// </summary>
        private void listView_DoubleClick(object sender, EventArgs e) {
            foreach (PlaylistItem item in listView.SelectedItems) {
                mediaPlayer.Playlist.CurrentIndex = item.Index;
                mediaPlayer.OpenFile(item);
                break;
            }
        }

        /// <summary>
        /// Records where the splitter drag starts, together with the window bounds and playlist
        /// height.
        /// </summary>
        private void splitPanel_MouseDown(object sender, MouseEventArgs e) {
            this.split = true;
            cursor = this.splitPanel.PointToScreen(e.Location);
            oldBounds = this.Bounds;
            oldListSize = pnlPlaylist.Height;
        }

        /// <summary>
        /// The window and playlist grow or shrink by the same amount, so the video area keeps its
        /// height, and the new size is saved at once.
        /// </summary>
        private void splitPanel_MouseMove(object sender, MouseEventArgs e) {
            if (split) {
                int deltaY = Cursor.Position.Y - cursor.Y;
                // Smallest playlist height allowed while dragging the splitter.
                int minHeight = 24 + this.pnlSplitter.Height + this.progressBar.Height; // border + splitter + progress

                this.pnlMain.SuspendLayout();

                // Example: start height 150, minimum 40 and pointer moved up 130 give 20, so the
                // playlist is held at 40 and the window shrinks by 110.
                if (this.oldListSize + deltaY < minHeight) {
                    this.Height = oldBounds.Height - (oldListSize - minHeight);
                    this.pnlPlaylist.Height = minHeight;
                }
                else {
                    this.Height = oldBounds.Height + deltaY;
                    this.pnlPlaylist.Height = this.oldListSize + deltaY;
                }
                Settings.PlaylistSize = this.pnlPlaylist.Height;

                this.pnlMain.ResumeLayout(); 
            }
        }

        private void splitPanel_MouseUp(object sender, MouseEventArgs e) {
            this.split = false;
        }

        /// <summary>
        /// Fits the single column to the list width minus one pixel, and minus the scroll bar when
        /// one is shown, so no horizontal scroll bar is needed.
        /// </summary>
        private void listView_SizeChanged(object sender, EventArgs e) {
            int width = listView.Width - 1;
            if (this.HasScrollbarV(listView)) {
                width -= SystemInformation.VerticalScrollBarWidth;
            }
            if (listView.Columns[0].Width != width) {
                listView.Columns[0].Width = width;
            }
        }

        /// <summary>
        /// A left press on a row starts moving the selected rows; the two extra buttons skip like
        /// elsewhere.
        /// </summary>
        private void listView_MouseDown(object sender, MouseEventArgs e) {
            if (e.Button == MouseButtons.Left) {
                ListViewItem item = listView.GetItemAt(e.X, e.Y);
                if (item != null) {
                    moveEntry = true;
                }
            }
            else if (e.Button == MouseButtons.Right) {
            }
            else if (e.Button == MouseButtons.XButton1) {
                mediaPlayer.SkipBackward();
            }
            else if (e.Button == MouseButtons.XButton2) {
                mediaPlayer.SkipForward();
            }
        }

        /// <summary>
        /// Moves the selected rows to the insert point under the pointer on each move while the
        /// button is held.
        /// </summary>
        private void listView_MouseMove(object sender, MouseEventArgs e) {
            if (moveEntry) {
                int index = GetPlaylistInsertIndex(Cursor.Position.X, Cursor.Position.Y);
                bool canMove = true;
                foreach (int i in listView.SelectedIndices) {
                    // Targets directly before or after a selected row are skipped, since the move
                    // would leave the order unchanged.
                    if (i == index || i == index - 1) {
                        canMove = false;
                        break;
                    }
                }
                if (canMove) {
                    mediaPlayer.Playlist.MoveItems(new ArrayList(listView.SelectedIndices), index);
                }
            }
        }

        private void listView_MouseUp(object sender, MouseEventArgs e) {
            moveEntry = false;
        }

        /// <summary>
        /// Every key goes to the player. The null check covers keys that arrive before the player
        /// reference is set.
        /// </summary>
        private void All_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e) {
            if (mediaPlayer != null) {
                mediaPlayer.KeyDown(sender, e);
            }
        }

        private void mitMute_Click(object sender, EventArgs e) {
            mediaPlayer.Mute = !mediaPlayer.Mute;
            btnMute.Checked = mediaPlayer.Mute;
            mitMute.Checked = mediaPlayer.Mute;
        }

        private void btnMinimize_Click(object sender, EventArgs e) {
            mediaPlayer.Minimize();
        }

        private void progressBar_MouseLeave(object sender, EventArgs e) {
        }

        /// <summary>
        /// The volume bar and seek bar never keep focus: in windowed mode it goes back to the list,
        /// and in fullscreen the controls give it up.
        /// </summary>
        private void volumeBar_Enter(object sender, EventArgs e) {
            if (!Fullscreen) {
                this.listView.Select();
            }
            else {
                this.fsControls.RemoveFocus();
            }
        }

        private void progressBar_Enter(object sender, EventArgs e) {
            if (!Fullscreen) {
                this.listView.Select();
            }
            else {
                this.fsControls.RemoveFocus();
            }
        }

        private void listView_Resize(object sender, EventArgs e) {
        }

        /// <summary>
        /// Hides the window, removes it from the taskbar when minimizing to the tray, and minimizes
        /// the fullscreen form as well when fullscreen is on.
        /// </summary>
        public void Minimize() {
            Visible = false;
            if (Settings.MinimizeToTray) {
                ShowInTaskbar = false;
            }
            if (Fullscreen) {
                fsControls.Reset();
                fsPlaylist.Reset();
                fsForm.WindowState = FormWindowState.Minimized;
            }
            WindowState = FormWindowState.Minimized;
        }

        /// <summary>
        /// Reverses Minimize and brings the fullscreen form back to the front when fullscreen is
        /// on.
        /// </summary>
        public void Restore() {
            if (Settings.MinimizeToTray) {
                ShowInTaskbar = true;
            }
            if (Fullscreen) {
                fsForm.WindowState = FormWindowState.Normal;
                MainForm.SetForegroundWindow(fsForm.Handle);
            }
            Visible = true;
            WindowState = FormWindowState.Normal;
        }

        /// <summary>
        /// Hides the tray icon before disposing it; the NotifyIcon is not used again after this.
        /// </summary>
        public void RemoveTrayIcon() {
            tray.Visible = false;
            tray.Dispose();
        }
	}
}
