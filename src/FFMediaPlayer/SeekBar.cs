/*
 * Draws a media seek bar that keeps a position and a duration in 100 ns ticks, formats both as
 * hh:mm:ss text, and overlays a short-lived message whose visibility follows a three-phase timed
 * effect. The host sets Position and Duration, sets MessageString to show a message, and calls
 * UpdateEffect with the current time so the effect advances. Painting is handed to the skin
 * renderer, which reads the strings, the measured sizes, MessageAlpha and the cached Image. The
 * bitmap is recreated whenever the control is resized.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using FFMediaPlayer.Effects;

namespace FFMediaPlayer
{
    /// <summary>
    /// Extended progress bar with properties of time position.
    /// </summary>
    public class SeekBar : SkinnedProgressBar
    {
        #region Constructor region

        /// <summary>
        /// Duration and Position are assigned before TextSize so that the TextSize setter measures
        /// the time string "00:00:00 / 00:00:00". Measuring uses the window handle, so the handle
        /// is created here.
        /// </summary>
        public SeekBar()
        {
            this.Duration = 0;
            this.Position = 0;

            this.TextSize = 9; // default value

            this.image = new Bitmap(this.Width, this.Height);

            this.TabStop = false; 

            // This style frees the system from painting the background because the control
            // always draws its entire surface, so time delay is eliminated.
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true); 
            this.SetStyle(ControlStyles.UserPaint, true);
            this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            this.SetStyle(ControlStyles.Selectable, false);

            // The phases add up to 0.5 + 2 + 1.5 = 4 seconds, matching fadeTime: a half-second
            // SineEnd rise, a two-second Instant hold and a 1.5-second SineStart phase run
            // reversed.
            TimeSpan fadeTime = new TimeSpan(0, 0, 0, 4);

            effect = new PhasedEffect(fadeTime);

            BasicEffect beginEffect = new BasicEffect(new TimeSpan(0, 0, 0, 0, 500));
            beginEffect.ProgressType = BasicEffect.ProgressTypes.SineEnd;

            BasicEffect middleEffect = new BasicEffect(new TimeSpan(0, 0, 0, 2));
            middleEffect.ProgressType = BasicEffect.ProgressTypes.Instant;

            BasicEffect endEffect = new BasicEffect(new TimeSpan(0, 0, 0, 0, 1500));
            endEffect.ProgressType = BasicEffect.ProgressTypes.SineStart;
            endEffect.RunType = BasicEffect.RunTypes.Reversed;

            effect.Phases = new BasicEffect[]{ beginEffect, middleEffect, endEffect };
        }

        #endregion
        #region Effect management region

        /// <summary>
        /// Only a running effect is advanced. Once it finishes, MessageString and MessageAlpha
        /// report nothing until a new message restarts it.
        /// </summary>
        public void UpdateEffect(DateTime time)
        {
            if (effect.IsRunning)
                effect.Update(time);
        }

        public bool HasEffect
        {
            get { return effect.IsRunning; }
        }

        #endregion
        #region Property region, stored data

        /// <summary>
        /// Both values are in 100 ns ticks, as GetTimeString divides them by
        /// TimeSpan.TicksPerSecond.
        /// </summary>
        long pos, dur;

        public long Position
        {
            get
            {
                return this.pos;
            }
            set
            {
                this.pos = value;
                this.positionText = this.GetTimeString(this.pos);
            }
        }

        public long Duration
        {
            get
            {
                return this.dur;
            }
            set
            {
                this.dur = value;
                this.durationText = this.GetTimeString(this.dur);
            }
        }

        /// <summary>
        /// Fraction of the duration already played, e.g. 30 s of 120 s gives 0.25. A zero or
        /// negative duration returns 0 to avoid dividing by zero. The value is not clamped, so a
        /// position past the end gives more than 1.
        /// </summary>
        public float RelativePosition
        {
            get
            {
                if(this.dur <= 0)
                    return 0;

                return (float)this.pos / this.dur;
            }
        }

        public string StringDuration
        {
            get { return this.durationText; }
        }

        public string StringPosition
        {
            get { return this.positionText; }
        }

        public string TimeString
        {
            get
            {
                return String.Format("{0} / {1}", positionText, durationText);
            }
        }

        #endregion
        #region Property region, message display properties

        string message = String.Empty;

        /// <summary>
        /// The stored message is only reported while the effect runs, so it disappears when the
        /// effect ends even though the field is not cleared.
        /// </summary>
        public string MessageString
        {
            get
            {
                if (effect.IsRunning)
                    return message; 
                else
                    return String.Empty;
            }
            set
            {
                message = value;

                // Measured before the effect branch so MessageMeasure always matches the latest
                // text, including an empty one.
                this.messageMeasure = MeasureText(this.message);

                if (message == String.Empty)
                {
                    effect.Stop();
                }
                else 
                {
                    DateTime t = DateTime.Now;

                    effect.Update(t);

                    // A new message during a running effect keeps it visible instead of restarting
                    // the fade-in. Below 0.2 progress nothing changes, between 0.2 and 0.9 the
                    // effect is rewound to one second after its start, and near the end it is
                    // shifted back.
                    if(effect.IsRunning)
                    {
                        if(effect.Progress > 0.2)
                        {
                            if(effect.Progress < 0.9)
                            {
                                effect.Start(t - new TimeSpan(0, 0, 0, 1));
                                effect.Update(t);
                            }
                            else
                            {
                                // take that effect back to some place around 0.1
                                TimeSpan shift = new TimeSpan((long)(effect.Duration.Ticks * (1 - effect.Progress)));

                                effect.Start(t - shift);
                                effect.Update(t);
                            }
                        }
                    }
                    else
                    {
                        // No effect was running, so the message starts its fade-in from now.
                        effect.Start(t);
                    }
                }
            }
        }

        bool bold = true;

        PhasedEffect effect;
        
        /// <summary>
        /// Returns the progress of the active phase rather than of the whole effect, so it follows
        /// the rise, the hold and the reversed end phase in turn. It is 0 when nothing runs.
        /// </summary>
        public double MessageAlpha
        {
            get
            {
                if (effect.IsRunning && effect.CurrentEffect != null)
                    return effect.CurrentEffect.Progress;
                else
                    return 0;
            }
        }

        int textSize;

        public int TextSize
        {
            get
            {
                return this.textSize;
            }
            set
            {
                this.textSize = value;

                // The time string is re-measured only here and in TextBold. Changing Position or
                // Duration does not update TimeStringMeasure.
                this.timeStringMeasure = MeasureText(this.TimeString);
            }
        }

        public bool TextBold
        {
            get
            {
                return bold;
            }
            set
            {
                bold = value;
                this.timeStringMeasure = MeasureText(this.TimeString);
            }
        }

        public bool DrawBorder
        {
            get
            {
                return drawBorder;
            }
            set
            {
                drawBorder = value;
            }
        }

        bool drawBorder = true;

        SizeF timeStringMeasure, messageMeasure;

        public SizeF TimeStringMeasure
        {
            get
            {
                return this.timeStringMeasure;
            }
        }

        public SizeF MessageMeasure
        {
            get
            {
                return this.messageMeasure;
            }
        }

        public System.Drawing.Image Image
        {
            get
            {
                return image;
            }
        }

        #endregion
        #region Private members

        string positionText = String.Empty;
        string durationText = String.Empty;

        System.Drawing.Image image;

        /// <summary>
        /// Converts ticks to whole seconds, dropping the fraction, then splits them. For example,
        /// 37230 s gives 10 h, (37230 − 36000) / 60 = 20 min and 30 s, formatted as "10:20:30".
        /// Hours are not wrapped at 24.
        /// </summary>
        string GetTimeString(long time)
        {
            int seconds = (int)(time / TimeSpan.TicksPerSecond); // 100 ns ticks

            int hours = seconds / 3600;

            int minutes = (seconds - hours * 3600) / 60;

            seconds = seconds - (hours * 3600 + minutes * 60);

            return String.Format("{0:D2}:{1:D2}:{2:D2}", hours, minutes, seconds);
        }

        /// <summary>
        /// Measures text in the font of the time string.
        /// </summary>
        SizeF MeasureText(string text)
        {
            // A new Graphics and Font are created and disposed on each call. The font uses the
            // current textSize and bold fields, so those must be set before measuring.
            using (Graphics g = Graphics.FromHwnd(this.Handle))
            using (Font font = new Font(FontFamily.GenericSansSerif, this.textSize, bold ? FontStyle.Bold : FontStyle.Regular))
            {
                return g.MeasureString(text, font);
            }
        }

        #endregion
        #region Overridden methods

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            if(this.Renderer != null)
            {
                // Drawing runs under a lock on the control instance, so it cannot overlap any
                // other code that locks the same object.
                lock (this)
                {
                    this.Renderer.DrawSeekBar(e, this);
                }
            }
            else
            {
                base.OnPaintBackground(e);
            }        
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            // Zero sizes are skipped because a Bitmap cannot have a zero dimension. The old bitmap
            // is disposed before it is replaced, so a reference taken from Image must not be kept
            // across a resize.
            if (this.Width > 0 && this.Height > 0)
            {
                if (this.image != null)
                    this.image.Dispose();
                this.image = new Bitmap(this.Width, this.Height);
            }

            base.OnSizeChanged(e);
        }
        #endregion
    }
}
