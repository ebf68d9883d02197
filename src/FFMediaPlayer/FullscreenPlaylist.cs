/*
 * Provides a topmost, full-height panel at the right edge of the primary screen that slides in and
 * out over 500 ms. Each slide is a MoveResizeEffect from the current bounds to a target, stepped
 * by a timer at Settings.RefreshRate. IsShown reports the target state, set when a slide starts
 * rather than when it ends. Reset cancels any slide and puts the panel out of sight at once.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using FFMediaPlayer.Effects;

namespace FFMediaPlayer
{
    internal class FullscreenPlaylist : Form
    {
        private System.ComponentModel.IContainer components;

        private Timer timer;
        private bool show;

        private TimeSpan moveDuration = new TimeSpan(0, 0, 0, 0, 500);

        MoveResizeEffect effect;

        public FullscreenPlaylist()
        {
            InitializeComponent();

            // full height at the right edge, out of sight
            this.Height = Screen.PrimaryScreen.Bounds.Height;
            // A Left equal to the screen width places the panel just past the right edge.
            this.Left = Screen.PrimaryScreen.Bounds.Width;

            effect = new MoveResizeEffect(Bounds, Bounds, moveDuration);
            // Integer division: a RefreshRate of 60 gives a 16 ms interval.
            timer.Interval = 1000 / Settings.RefreshRate;
        }

        public SkinRenderer Renderer { get; set; }

        public void Reset()
        {
            show = false;

            timer.Stop();

            this.Visible = false;
            this.Left = Screen.PrimaryScreen.Bounds.Width;
            effect.Stop();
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
            this.timer.Interval = 20;
            this.timer.Tick += new System.EventHandler(this.timer_Tick);
            // 
            // FullscreenPlaylist
            // 
            this.BackColor = System.Drawing.Color.LightGray;
            this.ClientSize = new System.Drawing.Size(320, 480);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.KeyPreview = true;
            this.Name = "FullscreenPlaylist";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "FullscreenPlaylist";
            this.TopMost = true;
            this.ResumeLayout(false);
        }
        #endregion

        public void FadeIn()
        {
            // Made visible before sliding in; FadeOut leaves it visible but off-screen.
            this.Visible = true;

            show = true;

            // in: move left from the current position
            RectangleF end = new RectangleF(Screen.PrimaryScreen.Bounds.Width - Width, 0, Width, Height);

            // Starting from the current Bounds lets a reversed slide continue from wherever the
            // panel is.
            effect = new MoveResizeEffect(Bounds, end, moveDuration);
            effect.ProgressType = BasicEffect.ProgressTypes.SmoothEnd;

            effect.Start(DateTime.Now);
            timer.Interval = 1000 / Settings.RefreshRate;
            timer.Start();
        }

        public void FadeOut()
        {
            show = false;

            // out: move right, just past the edge
            RectangleF end = new RectangleF(Screen.PrimaryScreen.Bounds.Width, 0, Width, Height);

            effect = new MoveResizeEffect(Bounds, end, moveDuration);
            effect.ProgressType = BasicEffect.ProgressTypes.Sine;

            effect.Start(DateTime.Now);
            timer.Interval = 1000 / Settings.RefreshRate;
            timer.Start();
        }

        public void AddControl(Control control)
        {
            Controls.Add(control);
        }

        public void RemoveControl()
        {
            Controls.Clear();
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            effect.Update(DateTime.Now);
            // Each tick moves the form to the effect's rectangle for now, and the timer stops once
            // the effect is finished.
            Bounds = effect.CurrentRectangle;

            if (effect.IsFinished)
            {
                timer.Stop();
            }
        }

        public bool IsShown
        {
            get
            {
                return show;
            }
        }
    }
}
