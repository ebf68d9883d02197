/*
 * Moves a point along a straight line from source to destination, interpolating with each progress
 * value that BasicEffect passes to OnUpdate.
 */
namespace FFMediaPlayer.Effects {
    using System;
    using System.Drawing;

    internal class MoveEffect : BasicEffect {
        private PointF source;
        /// <summary>
        /// Holds the offset from source to destination, so Destination can change without moving
        /// source.
        /// </summary>
        private PointF diff;
        private PointF current;

        public MoveEffect(PointF source, PointF destination, TimeSpan duration) : base(duration) {
            this.source = source;
            this.diff = new PointF(destination.X - source.X, destination.Y - source.Y);
        }
        public MoveEffect(PointF source, PointF destination, TimeSpan duration, RunTypes runType, ProgressTypes progressType) : base(duration, runType, progressType) {
            this.source = source;
            this.diff = new PointF(destination.X - source.X, destination.Y - source.Y);
        }

        protected override void OnUpdate(double progress) {
            float p = (float)progress;
            // For example, source (10, 20), destination (30, 20) and progress 0.25 give (15, 20).
            current.X = source.X + (p * diff.X);
            current.Y = source.Y + (p * diff.Y);
        }
        public PointF Source {
            get { return source; }
        }
        public PointF Destination {
            get {
                return new PointF(diff.X + source.X, diff.Y + source.Y);
            }
            set {
                diff.X = value.X - source.X;
                diff.Y = value.Y - source.Y;
            }
        }
        public PointF CurrentPointF { get { return current; } }
        /// <summary>
        /// The int casts truncate toward zero rather than rounding.
        /// </summary>
        public Point CurrentPoint { get { return new Point((int)current.X, (int)current.Y); } }
    }
}
