using System.Windows.Forms;
using System.Drawing;

namespace FFMediaPlayer
{
	/// <summary>
	/// A progress bar drawn by the skin renderer.
	/// </summary>
	public class SkinnedProgressBar : System.Windows.Forms.UserControl
	{	
		#region fields
			private SkinRenderer renderer;
			private ToolStripItem toolStripItem;
		#endregion

		#region initialization
			/// <summary>
			/// The control never takes tab focus and paints all of itself, double buffered, to
			/// avoid flicker.
			/// </summary>
			public SkinnedProgressBar()
			{
				TabStop = false;

				/* On most controls that support double-buffering it's typically best
				 * practice to handle all the painting yourself during the WM_PAINT 
				 * message (e.g. PaintEventArgs.Graphics).
				 */
				SetStyle(ControlStyles.AllPaintingInWmPaint, true);
				SetStyle(ControlStyles.UserPaint, true);
				SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
				SetStyle(ControlStyles.Selectable, false);
			}
		#endregion

		#region Paint
			/// <summary>
			/// Raises the background paint event.
			/// </summary>
			/// <param name="pevent">The <see cref="T:System.Windows.Forms.PaintEventArgs"></see> instance containing the event data.</param>
			protected override void OnPaintBackground(PaintEventArgs pevent)
			{
				if(renderer != null)
				{
					// The whole bar is drawn in the background pass. ToolStripItem must be a
					// SkinnedToolStripProgressBar whenever a renderer is set, or this cast throws.
					renderer.DrawVolumeBar(pevent, ((SkinnedToolStripProgressBar)this.ToolStripItem));			
				}
				else
				{
					base.OnPaintBackground (pevent);
				}
			}
		#endregion

		#region Events
			/// <summary>
			/// Determines whether the specified key is a regular input key or a special key that requires preprocessing.
			/// </summary>
			/// <param name="keyData">One of the <see cref="T:System.Windows.Forms.Keys"></see> values.</param>
			/// <returns>
			/// true if the specified key is a regular input key; otherwise, false.
			/// </returns>
			protected override bool IsInputKey(Keys keyData)
			{
				// Arrow keys are treated as input keys so they reach the control instead of moving
				// focus.
				switch (keyData) 
				{
					case (Keys.Left):
					case (Keys.Right):
					case (Keys.Up):
					case (Keys.Down):
						return true;
					default:
						return false;
				}
			}

			/// <summary>
			/// Raises the <see cref="E:System.Windows.Forms.Control.PreviewKeyDown"></see> event.
			/// </summary>
			/// <param name="e">A <see cref="T:System.Windows.Forms.PreviewKeyDownEventArgs"></see> that contains the event data.</param>
			protected override void OnPreviewKeyDown(PreviewKeyDownEventArgs e)
			{
				base.OnPreviewKeyDown (e);
			}		
		#endregion

		#region Properties
		
			/// <summary>
			/// Gets or sets the renderer.
			/// </summary>
			/// <value>The renderer.</value>
			public SkinRenderer Renderer
			{
				get{ return this.renderer; }
				set{ this.renderer = value; }
			}

			/// <summary>
			/// Gets or sets the tool strip item.
			/// </summary>
			/// <value>The tool strip item.</value>
			public ToolStripItem ToolStripItem
			{
				get{ return this.toolStripItem; }
				set{ this.toolStripItem = value; }
			}

			private int min;

			/// <summary>
			/// Gets or sets the minimum.
			/// </summary>
			/// <value>The minimum.</value>
			public int Minimum
			{
				get{ return this.min; }
				set{ this.min = value; }
			}

			/// <summary>
			/// Default range is 0 to 100.
			/// </summary>
			private int max = 100;

			/// <summary>
			/// Gets or sets the maximum.
			/// </summary>
			/// <value>The maximum.</value>
			public int Maximum
			{
				get{ return this.max; }
				set{ this.max = value; }
			}

			private int val;

			/// <summary>
			/// Gets or sets the value.
			/// </summary>
			/// <value>The value.</value>
			public int Value
			{
				get{ return this.val; }
				set
				{
					// Value is clamped into [min, max]. If min is above max, min wins. Each set
					// repaints, even when the value is unchanged.
					if( value <= min)
						this.val = min;
					else if( value >= max)
						this.val = max;
					else this.val = value;
					this.Invalidate();
				}
			}
		#endregion

		#region Component Designer generated code
		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// SkinnedProgressBar
			// 
			this.Name = "SkinnedProgressBar";
			this.Size = new System.Drawing.Size(280, 71);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
