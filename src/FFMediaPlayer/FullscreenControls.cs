/*
 * Slides a borderless, topmost strip of player controls, spanning the primary screen's width, up
 * from below the bottom edge and back down. FadeIn and FadeOut each replace the MoveEffect with
 * one from the current location to a target and start the timer; each tick advances the effect to
 * the current time and moves the form to its point until it finishes. The show flag records the
 * last requested direction at once, while visible turns false only when a move out completes or on
 * Reset. Callers fill the two panels through the Add methods and empty them with RemoveControl.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using FFMediaPlayer.Effects;

namespace FFMediaPlayer
{
    internal class FullscreenControls : Form
    {
        private System.ComponentModel.IContainer components;

        public SkinRenderer renderer;
        private Timer timer ;
        /// <summary>
        /// Direction last requested: true after FadeIn, false after FadeOut or Reset.
        /// </summary>
        private bool show;

        private TimeSpan moveDuration = new TimeSpan(0, 0, 0, 0, 500);
        private Panel panelControls;
        private ToolTip toolTip;
        private Panel panelSeekbar;
        private ListBox focusHolder;
        /// <summary>
        /// True from the start of FadeIn until a move out completes.
        /// </summary>
        private bool visible;
    
        MoveEffect effect;

        public FullscreenControls()
        {
            InitializeComponent();

            // fill full width
            this.Width = Screen.PrimaryScreen.Bounds.Width;

            // move out of sight using relative coords
            this.Top = Screen.PrimaryScreen.Bounds.Height;
            
            // Both ends are the current location, so Reset can stop an effect before any fade has
            // run.
            effect = new MoveEffect(Location, Location, moveDuration);
            effect.ProgressType = BasicEffect.ProgressTypes.Sine;
            // Integer division: a RefreshRate of 60 gives 16 ms, replacing the designer's 20.
            timer.Interval = 1000 / Settings.RefreshRate;
        }

        public void Reset()
        {
            show = false;
            visible = false;

            // Stopped before moving the form, so no pending tick can set Location from the old
            // effect.
            timer.Stop();

            this.Visible = false;
            this.Top = Screen.PrimaryScreen.Bounds.Height;
            effect.Stop();
        }

        public void RemoveFocus()
        {
            // When fullscreen controls windows loses focus, because
            // another window becomes the focused window, then the
            // window is hidden, which breaks the fullscreen controls. 
            // This fixed the problem..           
            focusHolder.Focus();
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
            this.panelControls = new System.Windows.Forms.Panel();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.panelSeekbar = new System.Windows.Forms.Panel();
            this.focusHolder = new System.Windows.Forms.ListBox();
            this.panelSeekbar.SuspendLayout();
            this.SuspendLayout();
            // 
            // timer
            // 
            this.timer.Interval = 20;
            this.timer.Tick += new System.EventHandler(this.timer_Tick);
            // 
            // panelControls
            // 
            this.panelControls.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelControls.Location = new System.Drawing.Point(0, 0);
            this.panelControls.Margin = new System.Windows.Forms.Padding(0);
            this.panelControls.Name = "panelControls";
            this.panelControls.Size = new System.Drawing.Size(608, 24);
            this.panelControls.TabIndex = 1;
            // 
            // toolTip
            // 
            this.toolTip.AutomaticDelay = 0;
            // 
            // panelSeekbar
            // 
            this.panelSeekbar.Controls.Add(this.focusHolder);
            this.panelSeekbar.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelSeekbar.Location = new System.Drawing.Point(0, 24);
            this.panelSeekbar.Name = "panelSeekbar";
            this.panelSeekbar.Size = new System.Drawing.Size(608, 32);
            this.panelSeekbar.TabIndex = 2;
            // 
            // focusHolder
            // 
            this.focusHolder.FormattingEnabled = true;
            this.focusHolder.Location = new System.Drawing.Point(59, 10);
            this.focusHolder.Name = "focusHolder";
            this.focusHolder.Size = new System.Drawing.Size(120, 95);
            this.focusHolder.TabIndex = 0;
            // 
            // FullscreenControls
            // 
            this.AutoValidate = System.Windows.Forms.AutoValidate.Disable;
            this.BackColor = System.Drawing.Color.LightGray;
            this.ClientSize = new System.Drawing.Size(608, 56);
            this.Controls.Add(this.panelSeekbar);
            this.Controls.Add(this.panelControls);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.KeyPreview = true;
            this.Name = "FullscreenControls";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "FullscreenSeekbar";
            this.TopMost = true;
            this.panelSeekbar.ResumeLayout(false);
            this.ResumeLayout(false);
        }		
        #endregion

        public void FadeIn()
        {
            this.Visible = true;

            show = true;
            visible = true;

            // in: move up
            PointF start = new PointF(0, Location.Y);
            // With the designer height of 56 on a 1080-pixel screen, Y is 1024, so the bottom edge
            // sits flush with the screen's.
            PointF end = new PointF(0 , Screen.PrimaryScreen.Bounds.Height - this.Height);
           
            // Starting from the current Y lets a reversal mid-slide carry on from where the form
            // is.
            effect = new MoveEffect(start, end, moveDuration);
            effect.ProgressType = BasicEffect.ProgressTypes.SmoothEnd;
           
            effect.Start(DateTime.Now);
            timer.Interval = 1000 / Settings.RefreshRate;
            timer.Start();
        }

        public void FadeOut()
        {
            // visible stays true here; timer_Tick clears it once the form is fully off screen.
            show = false;

            // out: move down
            PointF end = new PointF(0, Screen.PrimaryScreen.Bounds.Height);
            PointF start = new PointF(0, Location.Y);

            effect = new MoveEffect(start, end, moveDuration);
            effect.ProgressType = BasicEffect.ProgressTypes.Sine;

            effect.Start(DateTime.Now);
            timer.Interval = 1000 / Settings.RefreshRate;
            timer.Start();
        }

        public void AddControlPanel(Control control)
        {
            panelControls.Controls.Add(control);
        }       

        public void AddSeekbar(Control seekBar)
        {
            panelSeekbar.Controls.Add(seekBar);
            // Keeps focusHolder behind the seek bar that shares this panel; RemoveFocus still gives
            // it focus.
            focusHolder.SendToBack();
        }

        public void RemoveControl()
        {   
            panelControls.Controls.Clear();
            // This also removes focusHolder from panelSeekbar.
            panelSeekbar.Controls.Clear();
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            // control movement
            if (effect.IsFinished)
            {
                // Covers an effect already finished when this tick arrives, so Location is not set
                // again.
                timer.Stop();
                // A finished move in leaves the controls shown; a finished move out hides them.
                visible = show;
                
                return ;              
            }
           
            effect.Update(DateTime.Now);
            Location = effect.CurrentPoint;
            
            // Checked again after the update, so the timer stops on the same tick that places the
            // final point.
            if (effect.IsFinished)
            {
                timer.Stop();
                visible = show;
            }
        }
       
        public bool IsVisible
        {
            get
            {
                return visible;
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
