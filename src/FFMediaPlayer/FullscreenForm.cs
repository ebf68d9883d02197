/*
 * Provides the black borderless form that covers the primary screen in fullscreen mode. A 100 ms
 * timer watches the pointer. Near the bottom edge it fades the controls panel in, near the right
 * edge the playlist, and it fades them out when the pointer leaves. After 20 still ticks it fades
 * the controls out and, unless the pointer is over a panel, raises HideCursor. Any movement raises
 * ShowCursor. StartTimer and StopTimer bracket this tracking, and closing the context menu
 * restarts it.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace FFMediaPlayer
{
    internal class FullscreenForm : Form
    {
        private System.ComponentModel.IContainer components;

        private Timer timer;
        private ContextMenuStrip contextMenu;
        private Point lastPosition;
        private int restTicks;
        private bool cursorHidden;

        // pixels from the edge that bring a panel in
        private const int edge = 8;
        // ticks of 100 ms the pointer rests before the cursor hides
        private const int restLimit = 20;

        /// <summary>
        /// Both events are raised without a null check, so handlers must be attached before
        /// StartTimer.
        /// </summary>
        public event EventHandler ShowCursor;
        public event EventHandler HideCursor;

        public FullscreenForm(FullscreenControls fsControls, FullscreenPlaylist fsPlaylist)
        {
            InitializeComponent();

            FsControls = fsControls;
            FsPlaylist = fsPlaylist;
            // timer_Tick measures its edges against the same primary screen bounds.
            this.Bounds = Screen.PrimaryScreen.Bounds;
        }

        public FullscreenControls FsControls { get; set; }

        public FullscreenPlaylist FsPlaylist { get; set; }

        public new ContextMenuStrip ContextMenu
        {
            get
            {
                return contextMenu;
            }
            set
            {
                contextMenu = value;
                // MainForm stops the timer when the menu opens.
                contextMenu.Closed += new ToolStripDropDownClosedEventHandler(contextMenu_Closed);
            }
        }

        public void StartTimer()
        {
            // The rest count restarts from the pointer's current place.
            lastPosition = Cursor.Position;
            restTicks = 0;
            timer.Start();
        }

        public void StopTimer()
        {
            timer.Stop();
            // Reshows a hidden cursor so leaving fullscreen never keeps it hidden.
            if (cursorHidden)
            {
                cursorHidden = false;
                ShowCursor(this, EventArgs.Empty);
            }
        }

        #region Component Designer generated code
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.timer = new System.Windows.Forms.Timer(components);
            this.SuspendLayout();
            // 
            // timer
            // 
            this.timer.Interval = 100;
            this.timer.Tick += new System.EventHandler(this.timer_Tick);
            // 
            // FullscreenForm
            // 
            this.BackColor = System.Drawing.Color.Black;
            this.ClientSize = new System.Drawing.Size(640, 480);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.KeyPreview = true;
            this.Name = "FullscreenForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Fullscreen";
            this.ResumeLayout(false);
        }
        #endregion

        private void contextMenu_Closed(object sender, ToolStripDropDownClosedEventArgs e)
        {
            // The timer restarts only while the fullscreen form is showing.
            if (Visible)
            {
                StartTimer();
            }
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            Point p = Cursor.Position;
            Rectangle screen = Screen.PrimaryScreen.Bounds;
            // A shown panel keeps its place while the pointer is over it.
            bool bottom = p.Y >= screen.Bottom - (FsControls.IsShown ? FsControls.Height : edge);
            // On a 1920-wide screen a shown 320-wide playlist holds the side zone from x 1600;
            // hidden, the zone starts at x 1912.
            bool side = p.X >= screen.Right - (FsPlaylist.IsShown ? FsPlaylist.Width : edge);

            // Each still tick counts; the action fires only on the 20th tick (2 s), and later
            // still ticks pass the equality without repeating it.
            if (p == lastPosition)
            {
                // After a rest the controls leave unless the pointer is on them, and the cursor
                // hides over the video.
                if (++restTicks == restLimit)
                {
                    if (FsControls.IsShown && !bottom)
                    {
                        FsControls.FadeOut();
                    }
                    // The cursor stays visible over the bottom zone or a shown playlist.
                    if (!bottom && !(FsPlaylist.IsShown && side))
                    {
                        cursorHidden = true;
                        HideCursor(this, EventArgs.Empty);
                    }
                }
                return;
            }
            // Any movement restarts the rest count and brings the cursor back.
            lastPosition = p;
            restTicks = 0;
            if (cursorHidden)
            {
                cursorHidden = false;
                ShowCursor(this, EventArgs.Empty);
            }

            // A panel fades only when the pointer's zone disagrees with its current state.
            if (bottom != FsControls.IsShown)
            {
                if (bottom)
                {
                    FsControls.FadeIn();
                }
                else
                {
                    FsControls.FadeOut();
                }
            }
            if (side != FsPlaylist.IsShown)
            {
                if (side)
                {
                    FsPlaylist.FadeIn();
                }
                else
                {
                    FsPlaylist.FadeOut();
                }
            }
        }
    }
}
