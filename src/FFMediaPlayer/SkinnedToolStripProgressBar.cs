/*
 * Wraps a skinned progress bar control so it can sit on a tool strip as a tool strip item. The
 * constructor hands the new control a link back to this item, and the Renderer, Value, Maximum and
 * Minimum properties pass straight through to the hosted control.
 */
using System.Windows.Forms;

namespace FFMediaPlayer
{
    public class SkinnedToolStripProgressBar : ToolStripControlHost 
    {
        public SkinnedToolStripProgressBar()
            : base(new SkinnedProgressBar())
        {
            // Gives the hosted bar a link back to the item that hosts it.
            ProgressBar.ToolStripItem = this;
         }

        public SkinRenderer Renderer
        {
            get
            {
                return ProgressBar.Renderer;
            }
            set
            {
                ProgressBar.Renderer = value;
            }
        }

        /// <summary>
        /// The hosted control is always the SkinnedProgressBar passed to the base constructor, so
        /// this cast holds.
        /// </summary>
        public SkinnedProgressBar ProgressBar
        {
            get
            {
                return (SkinnedProgressBar)Control;
            }
        }

        public int Value
        {
            get
            {
                return ProgressBar.Value;
            }
            set
            {
                ProgressBar.Value = value;
            }
        }

        public int Maximum
        {
            get
            {
                return ProgressBar.Maximum;
            }
            set
            {
                ProgressBar.Maximum = value;
            }
        }

        public int Minimum
        {
            get
            {
                return ProgressBar.Minimum;
            }
            set
            {
                ProgressBar.Minimum = value;
            }
        }

        /// <summary>
        /// The item reports that it cannot be selected on the tool strip.
        /// </summary>
        public override bool CanSelect
        {
            get
            {
                return false;
            }
        }
    }
}
