namespace FFMediaPlayer
{
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Windows.Forms;

    /// <summary>
    /// Toolstrip renderer.  Handles visual appearance of the toolstrip.
    /// </summary>
    public class SkinRenderer : ToolStripRenderer
    {
        /// <summary>
        /// A Skin object.  Describes the intended appearance of the application.
        /// </summary>
        public Skin Skin;

        /// <summary>
        /// Initializes a new instance of the <see cref="SkinRenderer"/> class.
        /// </summary>
        public SkinRenderer()
            : base()
        {
        }

        /// <summary>
        /// Override of the method that handles rendering of the toolstrip background.
        /// </summary>
        /// <param name="e">Event arguments including information about the toolstrip being rendered</param>
        protected override void OnRenderToolStripBackground(ToolStripRenderEventArgs e)
        {
            // If the toolstrip is a drop down,
            if (e.ToolStrip.IsDropDown)
            {
                // clear the background and draw the menu marquee1 color
                e.Graphics.Clear(this.Skin.ToolStripBackMarquee1);
                // Drop-downs get a flat colour and stop here, so the gradient is never applied to
                // them.
                return;
            }

            // if toolstrip orientation is horizontal,
            if (e.ToolStrip.Orientation == Orientation.Horizontal)
            {
                // fill the affected area with a linear gradient brush at the skin's angle
                Brush backBrush = new LinearGradientBrush(e.ToolStrip.ClientRectangle, this.Skin.ToolStripBackMarquee1, this.Skin.ToolStripBackMarquee2, this.Skin.ToolStripBackMarqueeAngle);

                // The brush spans the whole client rectangle while only the affected bounds are
                // filled. A partial repaint therefore continues the same gradient instead of
                // restarting it.
                e.Graphics.FillRectangle(backBrush, e.AffectedBounds);
                backBrush.Dispose();
            }
            else
            {
                // Otherwise, turn the gradient by 90 degrees for a vertical toolstrip
                Brush backBrush = new LinearGradientBrush(e.ToolStrip.ClientRectangle, this.Skin.ToolStripBackMarquee1, this.Skin.ToolStripBackMarquee2, this.Skin.ToolStripBackMarqueeAngle - 90);
                // A vertical strip turns the gradient a quarter turn, so a skin angle of 90
                // becomes 0.
                e.Graphics.FillRectangle(backBrush, e.AffectedBounds);
                backBrush.Dispose();
            }
        }

        /// <summary>
        /// Override of method to render a border around a toolstrip object/element
        /// </summary>
        /// <param name="e">ToolStrip element handling event</param>
        protected override void OnRenderToolStripBorder(ToolStripRenderEventArgs e)
        {
            // if the toolstrip is a drop down
            if (e.ToolStrip.IsDropDown)
            {
                // draw a border around the control with Skin Menu Border pen
                Rectangle borderRectangle = e.AffectedBounds;
                // DrawRectangle covers Width + 1 by Height + 1 pixels. Shrinking by one keeps the
                // right and bottom edges inside the bounds. For example, 100 x 20 bounds give a 99
                // x 19 rectangle that covers pixels 0 to 99.
                borderRectangle.Width -= 1;
                borderRectangle.Height -= 1;
                e.Graphics.DrawRectangle(this.Skin.MenuBorder, borderRectangle);
            }
        }

        /// <summary>
        /// Handles color of toolstrip text
        /// </summary>
        /// <param name="e">Toolstrip element handling the event</param>
        protected override void OnRenderItemText(ToolStripItemTextRenderEventArgs e)
        {
            // if the item is selected,
            if (e.Item.Selected)
            {
                // draw text in appropriate colors with selected background button overlay
                e.TextColor = this.Skin.TextSelected;
                // The overlay goes in the image margin square, inset 2 pixels. With ButtonSize 24
                // it is 22 x 22 at x 2. A skin without an over image leaves the square as it is.
                if (this.Skin.BtnOverImage != null)
                {
                    e.Graphics.DrawImage(this.Skin.BtnOverImage, 2, 0, this.Skin.ButtonSize - 2, this.Skin.ButtonSize - 2);
                }

                // The border starts just past the margin square at ButtonSize + 2 and reaches the
                // right edge of the item. The width and height are reduced by one to keep the
                // right and bottom edges inside.
                e.Graphics.DrawRectangle(this.Skin.MenuBorder, new Rectangle(this.Skin.ButtonSize + 2, 0, e.Item.Width - (this.Skin.ButtonSize + 2) - 1, e.Item.Height - 1));
            }
            else if (!e.Item.Enabled)
            {
                // otherwise if the item is disabled, draw in Disabled text
                e.TextColor = this.Skin.TextDisabled;
            }
            else
            {
                // if none of the above conditions are met, draw text color normally
                e.TextColor = this.Skin.TextColor;
            }

            // if the item is a label,
            if (e.Item is ToolStripLabel)
            {
                // use the default text format when the label text is wider than the label
                ToolStripLabel label = (ToolStripLabel)e.Item;
                // MeasureString returns a float width, compared here against the integer label
                // width.
                if (label.Width < e.Graphics.MeasureString(label.Text, label.Font).Width)
                {
                    // Default means left and top alignment with none of the item's other flags.
                    // This applies only when the measured text is wider than the label.
                    e.TextFormat = TextFormatFlags.Default;
                }
            }

            // call Base's method to render the toolstrip item's text at a recommended TextRectangle
            base.OnRenderItemText(e);
        }

        /// <summary>
        /// Handles image placement and rendering for toolstrip items
        /// </summary>
        /// <param name="e">ToolStrip element handling the event</param>
        protected override void OnRenderItemCheck(ToolStripItemImageRenderEventArgs e)
        {
            // The check mark is replaced by the pushed image in the same margin square as the
            // selected overlay, so the two line up.
            if (this.Skin.BtnPushedImage != null)
            {
                e.Graphics.DrawImage(this.Skin.BtnPushedImage, 2, 0, this.Skin.ButtonSize - 2, this.Skin.ButtonSize - 2);
            }
            else
            {
                // otherwise draw the pushed edges of a button without a pushed image (see
                // OnRenderButtonBackground) around the same margin square
                DrawPushedEdges(e.Graphics, new Rectangle(2, 0, this.Skin.ButtonSize - 2, this.Skin.ButtonSize - 2));
            }
        }

        /// <summary>
        /// Draws the edges of a pushed button around a rectangle, for a skin without a pushed image.
        /// </summary>
        private static void DrawPushedEdges(Graphics g, Rectangle r)
        {
            // draw a black line down the left side
            g.DrawLine(Pens.Black, r.X + 1, r.Y + 1, r.X + 1, r.Bottom - 3);

            // draw a black line along the top
            g.DrawLine(Pens.Black, r.X + 1, r.Y + 1, r.Right - 3, r.Y + 1);

            // draw a light gray line down the right side
            g.DrawLine(Pens.LightGray, r.Right - 2, r.Y + 2, r.Right - 2, r.Bottom - 3);

            // draw a light gray line along the bottom that completes the rectangle.
            g.DrawLine(Pens.LightGray, r.X + 2, r.Bottom - 3, r.Right - 2, r.Bottom - 3);
        }

        /// <summary>
        /// Handles rendering of toolstrip margins
        /// </summary>
        /// <param name="e">ToolStrip element handling the event</param>
        protected override void OnRenderImageMargin(ToolStripRenderEventArgs e)
        {
            // define a rectangular area to affect
            Rectangle backgroundRectangle = new Rectangle(0, 0, this.Skin.ButtonSize, e.AffectedBounds.Height);

            // define a linear brush to use for the fill with appropriate colors and angle.
            Brush backBrush = new LinearGradientBrush(backgroundRectangle, this.Skin.ToolStripBackMarquee1, this.Skin.ToolStripBackMarquee2, 180);

            // use the Gradient Brush (backBrush) to fill in the rectangle delineated by backgroundRectangle
           e.Graphics.FillRectangle(backBrush, backgroundRectangle);
           backBrush.Dispose();
        }

        /// <summary>
        /// Draws a marker in the toolstrip in dividing one portion of the toolstrip from other portions with lines/
        /// </summary>
        /// <param name="e">ToolStrip element that handles the event</param>
        protected override void OnRenderSeparator(ToolStripSeparatorRenderEventArgs e)
        {
            // if the separator is vertical,
            if (e.Vertical)
            {
                // if Skin contains an image for the Btn splitter (a divider object for toolstrip) img
                if (this.Skin.BtnSplitterImage != null)
                {
                    // Define a rectangle of the Button Splitter image width, centred in the toolstrip item dividing element
                    Rectangle rectDst = new Rectangle((e.Item.Width - this.Skin.BtnSplitterImage.Width) / 2, 1, this.Skin.BtnSplitterImage.Width, e.Item.Height - 2);

                    // draw the splitter img in the defined rectangle
                    e.Graphics.DrawImage(this.Skin.BtnSplitterImage, rectDst);
                }
                else
                {
                    // otherwise, if no specified splitter img
                    Point start = new Point(e.Item.Width / 2, 0);
                    // The fallback line is centred; for an item 6 pixels wide it is drawn at x 3.
                    Point end = new Point(e.Item.Width / 2, e.Item.Height);
                    e.Graphics.DrawLine(Pens.Gray, start, end);
                }
            }
            else
            {
                // if the separator is horizontal
                Point start = new Point(this.Skin.ButtonSize + 2, e.Item.Height / 2);
                // The horizontal separator starts past the image margin and stops 4 pixels short
                // of the right edge.
                Point end = new Point(e.Item.Width - 4, e.Item.Height / 2);
                e.Graphics.DrawLine(Pens.Gray, start, end);
            }
        }

        /// <summary>
        /// Renders the the backdrop of a button
        /// </summary>
        /// <param name="e">ToolStrip element handling the event</param>
        protected override void OnRenderButtonBackground(ToolStripItemRenderEventArgs e)
        {
            // if the toolstrip item is selected
            if (e.Item.Selected)
            {
                // if the skin contains an image for the over state of the button
                if (this.Skin.BtnOverImage != null)
                {
                    // draw the over state button image across the whole button
                    e.Graphics.DrawImage(this.Skin.BtnOverImage, new Rectangle(0, 0, e.Item.Width, e.Item.Height));
                }
                else
                {
                    // otherwise, draw button border in Skin's specified color
                    e.Graphics.DrawRectangle(this.Skin.MenuBorder, new Rectangle(1, 1, e.Item.Width - 3, e.Item.Height - 3));
                }
            }

            // This runs after the selected overlay, so the pushed look paints over it. Checked
            // ToolStripButtons look pushed even when they are not pressed.
            if (e.Item.Pressed || (e.Item is ToolStripButton && ((ToolStripButton)e.Item).Checked))
            {
                // If a button is currently pressed or checked,
                // draw the skin's pushed button image if it exists
                if (this.Skin.BtnPushedImage != null)
                {
                    // The pushed image is stretched over the whole item.
                    e.Graphics.DrawImage(this.Skin.BtnPushedImage, new Rectangle(0, 0, e.Item.Width, e.Item.Height));
                }
                else
                {
                    // otherwise, if a pushed button img is not specified by the skin,
                    // draw the pushed edges around the whole item
                    DrawPushedEdges(e.Graphics, new Rectangle(0, 0, e.Item.Width, e.Item.Height));
                }
            }
        }

        /// <summary>
        /// Renders the image associated with a toolstrip Item
        /// </summary>
        /// <param name="e">ToolStrip element handling the event</param>
        protected override void OnRenderItemImage(ToolStripItemImageRenderEventArgs e)
        {
            if (e.Item.Pressed)
            {
                // create a rectangle that contains the dimensions of the toolstripImage
                Rectangle imageRectangle = e.ImageRectangle;

                // draw the image from the dimensions of the toolstrip item image on to the graphic place of the ToolstripItem.
                base.OnRenderItemImage(new ToolStripItemImageRenderEventArgs(e.Graphics, e.Item, e.Image, imageRectangle));
            }
            else
            {
                // otherwise use the default rendering of the Toolstrip Image.
                base.OnRenderItemImage(e);
            }
        }

        /// <summary>
        /// Handles the background rendering of a toolstrip item
        /// </summary>
        /// <param name="e">ToolStrip Element Handling the event</param>
        protected override void OnRenderItemBackground(ToolStripItemRenderEventArgs e)
        {
            base.OnRenderItemBackground(e);
        }

        /// <summary>
        /// Renders the background of a Drop Down Button. Adds appropriate picture overlays for Pressed and Selected buttons.
        /// </summary>
        /// <param name="e">ToolStrip object handling the event</param>
        protected override void OnRenderDropDownButtonBackground(ToolStripItemRenderEventArgs e)
        {
            // A pressed state takes precedence over a selected one, so only one overlay is ever
            // drawn.
            if (e.Item.Pressed)
            {
                if (this.Skin.DropPushImage != null)
                {
                    e.Graphics.DrawImage(this.Skin.DropPushImage, new Rectangle(1, 0, e.Item.Width, e.Item.Height));
                }
                else
                {
                    // An inset of 1 and a width reduced by 3 put the right edge at Width - 2,
                    // matching the selected button border.
                    e.Graphics.DrawRectangle(this.Skin.MenuBorder, new Rectangle(1, 1, e.Item.Width - 3, e.Item.Height - 3));
                }
            }
            else if (e.Item.Selected)
            {
                if (this.Skin.DropOverImage != null)
                {
                    e.Graphics.DrawImage(this.Skin.DropOverImage, new Rectangle(1, 0, e.Item.Width, e.Item.Height));
                }
                else
                {
                    e.Graphics.DrawRectangle(this.Skin.MenuBorder, new Rectangle(1, 1, e.Item.Width - 3, e.Item.Height - 3));
                }
            }
        }

        /// <summary>
        /// Function for drawing the Volume ProgressBar (draws control state of volume slider)
        /// </summary>
        /// <param name="e">PaintEventHandler</param>
        /// <param name="bar">Volume bar being painted</param>
        public void DrawVolumeBar(PaintEventArgs e, SkinnedToolStripProgressBar bar)
        {
            e.Graphics.DrawRectangle(this.Skin.MenuBorder, new Rectangle(0, 0, bar.Width - 1, bar.Height - 1));
            // Multiply before dividing so integer division does not truncate the fraction to zero.
            // With Value 50, Maximum 100 and Width 102 the filled part is 50 * 100 / 100 = 50
            // pixels. A Maximum of zero throws DivideByZeroException.
            int filledWidth = bar.Value * (bar.Width - 2) / bar.Maximum;
            // The rest of the interior, so filledWidth + remainingWidth always equals Width - 2 and
            // the two parts meet with no gap. In the example above this is 102 - 50 - 2 = 50.
            int remainingWidth = bar.Width - filledWidth - 2;
            Rectangle filledRect = new Rectangle(1, 1, filledWidth, bar.Height - 2);
            Rectangle remainingRect = new Rectangle(filledWidth + 1, 1, remainingWidth, bar.Height - 2);
            // Zero-width parts are skipped; this happens when Value is 0 or equals Maximum.
            if (remainingRect.Width > 0)
            {
                // Both parts use a brush sized to the whole bar, so the gradient is continuous
                // across the boundary between them.
                using (Brush backBrush = new LinearGradientBrush(new Rectangle(0, 0, bar.Width, bar.Height), this.Skin.ProgressBackMarquee1, this.Skin.ProgressBackMarquee2, 70))
                {
                    e.Graphics.FillRectangle(backBrush, remainingRect);
                }
            }

            if (filledRect.Width > 0)
            {
                using (Brush frontBrush = new LinearGradientBrush(new Rectangle(0, 0, bar.Width, bar.Height), this.Skin.ProgressFrontMarquee1, this.Skin.ProgressFrontMarquee2, 70))
                {
                    e.Graphics.FillRectangle(frontBrush, filledRect);
                }
            }
        }

        /// <summary>
        /// Function for drawing the seek bar
        /// </summary>
        /// <param name="e">PaintEventHandler</param>
        /// <param name="bar">SeekBar Control</param>
        public void DrawSeekBar(PaintEventArgs e, SeekBar bar)
        {
            float playedWidth;
            RectangleF playedRect;
            Rectangle remainingRect;
            Rectangle clipRectangle = e.ClipRectangle;

            // If the clip rectangle's width and height are greater than 0
            if (clipRectangle.Width > 0)
            {
                // An empty clip area skips all drawing, including the copy to the screen.
                if (e.ClipRectangle.Height > 0)
                {
                    // Draw into the bar's back buffer image
                    Graphics bufferGraphics = Graphics.FromImage(bar.Image);
                    // No smoothing or pixel offset while the background is filled, so its integer
                    // edges stay sharp.
                    bufferGraphics.SmoothingMode = SmoothingMode.None;
                    bufferGraphics.PixelOffsetMode = PixelOffsetMode.None;

                    // if we draw a border around the seekbar then,
                    if (bar.DrawBorder)
                    {
                        // draw the border with the skin's menu border pen
                        bufferGraphics.DrawRectangle(this.Skin.MenuBorder, 0, 0, bar.Width - 1, bar.Height - 1);

                        // width of the played part inside the border
                        playedWidth = bar.RelativePosition * (bar.Width - 2);

                        // remaining part of the bar
                        remainingRect = new Rectangle((int)playedWidth + 1, 1, bar.Width - (int)playedWidth - 2, bar.Height - 2);

                        // played part of the bar
                        playedRect = new RectangleF(1f, 1f, playedWidth, bar.Height - 2);
                    }
                    else
                    {
                        // without a border, the played and remaining parts use the whole bar
                        playedWidth = bar.RelativePosition * bar.Width;
                        // The played width stays a float, but the remaining part starts at its
                        // truncated value. With RelativePosition 0.25 and Width 200, the played
                        // part is 50 and the remaining part runs from x 50 with width 150. A
                        // RelativePosition above 1 gives a negative width, which the check below
                        // skips.
                        remainingRect = new Rectangle((int)playedWidth, 0, bar.Width - (int)playedWidth, bar.Height);
                        playedRect = new RectangleF(0f, 0f, playedWidth, bar.Height);
                    }

                    // if the remaining part has an area, then
                    if (remainingRect.Width > 0)
                    {
                        // fill it with the background gradient
                        using (Brush backBrush = new LinearGradientBrush(new Rectangle(0, 0, bar.Width, bar.Height), this.Skin.ProgressBackMarquee1, this.Skin.ProgressBackMarquee2, LinearGradientMode.Horizontal))
                        {
                            bufferGraphics.FillRectangle(backBrush, remainingRect);
                        }
                    }

                    // turn on anti-aliasing for the played part and the text
                    bufferGraphics.SmoothingMode = SmoothingMode.AntiAlias;
                    // Anti-aliasing is switched on only after the background is filled. The
                    // fractional right edge of the played part then blends into the background
                    // instead of leaving a hard step.
                    bufferGraphics.PixelOffsetMode = PixelOffsetMode.Half;

                    // if the played part is wider than 0.1 pixel, then
                    if (playedWidth > 0.1)
                    {
                        // fill it with the foreground gradient
                        using (Brush frontBrush = new LinearGradientBrush(new Rectangle(0, 0, bar.Width, bar.Height), this.Skin.ProgressFrontMarquee1, this.Skin.ProgressFrontMarquee2, LinearGradientMode.Horizontal))
                        {
                            bufferGraphics.FillRectangle(frontBrush, playedRect);
                        }
                    }

                    // draw the time text at the right end of the bar
                    Font font = new Font("Arial", bar.TextSize, FontStyle.Bold);
                    bufferGraphics.DrawString(bar.TimeString, font,
                        Brushes.Black, bar.Width - (1f + bar.TimeStringMeasure.Width), (bar.Height - (0.95f * bar.TimeStringMeasure.Height)) / 2f);

                    // if there is a message to show
                    if (!string.IsNullOrEmpty(bar.MessageString))
                    {
                        // draw the message at the left end of the bar with its current transparency
                        using (Brush messageBrush = new SolidBrush(Color.FromArgb((int)(255.0 * bar.MessageAlpha), 0, 0, 0)))
                        {
                            bufferGraphics.DrawString(bar.MessageString, font, messageBrush,
                                3f, (bar.Height - (0.95f * bar.MessageMeasure.Height)) / 2f);
                        }
                    }

                    font.Dispose();
                    bufferGraphics.Dispose();

                    // Everything above is drawn into bar.Image first, and only this single copy
                    // reaches the screen, so a partly drawn bar is never shown.
                    e.Graphics.DrawImageUnscaled(bar.Image, 0, 0);
                }
            }
        }
    }
}
