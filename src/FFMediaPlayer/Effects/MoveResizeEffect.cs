using System;
using System.Drawing;
using System.Windows.Forms;

namespace FFMediaPlayer.Effects
{
	/// <summary>
	/// Used to animate a resize type effect.
	/// </summary>
	internal class MoveResizeEffect : BasicEffect
	{
		#region Fields

			// Source rectangle
			private RectangleF source;

			// Amount to change
			private RectangleF diff;

			// The current rectangle
			private RectangleF current;
		#endregion

		#region Constructors

			/// <summary>
			/// Initializes a new instance of the <see cref="MoveResizeEffect"/> class.
			/// </summary>
			/// <param name="source">The source.</param>
			/// <param name="destination">The destination.</param>
			/// <param name="duration">The duration.</param>
			public MoveResizeEffect(RectangleF source, RectangleF destination, TimeSpan duration): base(duration)
			{
				this.source = source;
				this.diff	= new RectangleF(destination.X - source.X, destination.Y - source.Y, destination.Width - source.Width, destination.Height - source.Height);
			}

			/// <summary>
			/// Initializes a new instance of the <see cref="MoveResizeEffect"/> class.
			/// </summary>
			/// <param name="source">The source.</param>
			/// <param name="destination">The destination.</param>
			/// <param name="duration">The duration.</param>
			/// <param name="runType">Type of the run.</param>
			/// <param name="progressType">Type of the progress.</param>
			public MoveResizeEffect(RectangleF source, RectangleF destination, TimeSpan duration, RunTypes runType, ProgressTypes progressType): base(duration, runType, progressType)
			{
				this.source = source;
				this.diff	= new RectangleF(destination.X - source.X, destination.Y - source.Y, destination.Width - source.Width, destination.Height - source.Height);
			}
		#endregion

		#region Methods		
			/// <summary>
			/// Updates the specified progress.
			/// </summary>
			/// <param name="progress">The progress.</param>
			protected override void OnUpdate(double progress)
			{
				float f		= (float) progress;
				current.X		= source.X + f * diff.X;
				current.Y		= source.Y + f * diff.Y;
				current.Width	= source.Width + f * diff.Width;
				current.Height	= source.Height + f * diff.Height;
			}
		#endregion

		#region Public Properties

			/// <summary>
			/// Gets or sets the source.
			/// </summary>
			/// <value>The source.</value>
			public RectangleF Source
			{
				// Changing Source moves the destination by the same offset, because diff is kept.
				get{ return source; }
				set{ this.source = value; }
			}

			/// <summary>
			/// Gets or sets the destination.
			/// </summary>
			/// <value>The destination.</value>
			public RectangleF Destination
			{
				get{ return new RectangleF(this.source.X + diff.X, source.Y + diff.Y, source.Width + diff.Width, source.Height + diff.Height); }
				set{ this.diff = new RectangleF(value.X - source.X, value.Y - source.Y, value.Width - source.Width, value.Height - source.Height);	}
			}

			/// <summary>
			/// Gets the current rectangle F.
			/// </summary>
			/// <value>The current rectangle F.</value>
			public RectangleF CurrentRectangleF
			{
				get{ return this.current; }
			}

			/// <summary>
			/// Gets the current rectangle.
			/// </summary>
			/// <value>The current rectangle.</value>
			public Rectangle CurrentRectangle
			{
				get
				{ 
					// Casting to int cuts off the fraction, toward zero, rather than rounding.
					return new Rectangle( (int) current.X, (int) current.Y, (int) current.Width, (int) current.Height);					
				}
			}

		#endregion
	}
}
