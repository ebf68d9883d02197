/*
 * Turns elapsed time into an animation progress value between 0 and 1. Callers pass the current
 * time to Start and then to Update repeatedly. UpdateProgress runs the elapsed time through
 * GetProgress for the chosen curve and inverts it on backward passes. Once the duration is
 * reached, OnEffectEnd applies the run type, which either ends the effect or moves start forward
 * for another pass. Subclasses react through OnStart and OnUpdate, which receive each new progress
 * value.
 */
namespace FFMediaPlayer.Effects {
    using System;

    internal class BasicEffect {
        /// <summary>
        /// These are the easing curves used by GetProgress. Instant jumps to 1 at once. Delayed
        /// stays at 0 for any elapsed time shorter than the duration.
        /// </summary>
        public enum ProgressTypes {
            Linear,
            Sine,
            SineStart,
            SineEnd,
            SmoothStart,
            SmoothEnd,
            Instant,
            Delayed
        }
        /// <summary>
        /// Single ends at 1 and Reversed plays backward to end at 0. Loop alternates forward and
        /// backward passes without finishing, and Repeat restarts forward each pass.
        /// ForwardBackward plays one pass each way and ends at 0.
        /// </summary>
        public enum RunTypes {
            Single,
            Reversed,
            Loop,
            Repeat,
            ForwardBackward
        }

        protected TimeSpan duration;
        /// <summary>
        /// Repeating run types move this forward by whole durations when a new pass begins, so
        /// elapsed time is measured from the current pass.
        /// </summary>
        protected DateTime start;
        private bool running;
        private bool finished;
        private bool loopBack;
        private double progress;
        private ProgressTypes progressType;
        private RunTypes runType;

        public BasicEffect(TimeSpan duration) {
            this.duration = duration;
        }
        public BasicEffect(TimeSpan duration, RunTypes runType, ProgressTypes progressType) {
            this.duration = duration;
            this.runType = runType;
            this.progressType = progressType;
        }

        /// <summary>
        /// The pass state is reset and OnStart is called before the first Update, so a subclass can
        /// prepare before it receives its initial progress.
        /// </summary>
        public void Start(DateTime time) {
            start = time;
            running = true;
            finished = false;
            loopBack = false;
            OnStart(time);
            Update(time);
        }
        /// <summary>
        /// Jumps straight to the end value without waiting for the duration: 1, or 0 if the effect
        /// is Reversed or was on a backward pass. The value is then reported through OnUpdate.
        /// </summary>
        public void Stop() {
            progress = 1;
            if(loopBack || runType == RunTypes.Reversed)
                progress = 0;
            finished = false;
            running = false;
            loopBack = false;
            OnUpdate(progress);
        }
        public void Update(DateTime time) {
            UpdateProgress(time);
            OnUpdate(progress);
        }

        protected virtual void OnStart(DateTime time) { }
        protected virtual void OnUpdate(double progress) { }

        protected virtual void OnEffectEnd(TimeSpan diff) {
            switch(runType) {
            case RunTypes.Single:
                progress = 1;
                running = false;
                finished = true;
                return;
            case RunTypes.Reversed:
                progress = 0;
                running = false;
                finished = true;
                return;
            case RunTypes.Loop:
                // Each end toggles loopBack, so passes alternate direction indefinitely.
                if(loopBack) {
                    loopBack = false;
                    while(diff > duration) {
                        start += duration;
                        diff -= duration;
                    }
                    progress = GetProgress(diff);
                }
                else {
                    loopBack = true;
                    while(diff > duration) {
                        start += duration;
                        diff -= duration;
                    }
                    progress = 1 - GetProgress(diff);
                }
                return;
            case RunTypes.Repeat:
                // Whole durations are stripped from the overshoot. With a 2 s duration and 5 s
                // elapsed, diff goes 5, 3, 1 and start moves 4 s later; a Linear curve then gives
                // 0.5. The strict comparison lets a remainder equal to the duration stay.
                while(diff > duration) {
                    start += duration;
                    diff -= duration;
                }
                progress = GetProgress(diff);
                return;
            case RunTypes.ForwardBackward:
                if(loopBack) {
                    loopBack = false;
                    progress = 0;
                    running = false;
                    finished = true;
                    return;
                }
                else {
                    loopBack = true;
                    while(diff > duration) {
                        start += duration;
                        diff -= duration;
                    }
                    progress = 1 - GetProgress(diff);
                }
                break;
            }
        }

        private void UpdateProgress(DateTime time) {
            TimeSpan diff = time.Subtract(start);
            // Before the start time, progress holds at the beginning value for the current
            // direction: 0 when forward, 1 when backward or Reversed.
            if(diff < TimeSpan.Zero) {
                progress = 0;
                if(loopBack || runType == RunTypes.Reversed) {
                    progress = 1;
                }
            }
            else
                if(diff < duration) {
                    progress = GetProgress(diff);
                    if(loopBack || runType == RunTypes.Reversed) {
                        progress = 1 - progress;
                    }
                }
                else {
                    OnEffectEnd(diff);
                }
        }

        private double GetProgress(TimeSpan diff) {
            double result = 0;
            switch(progressType) {
            case ProgressTypes.Linear:
                result = (double)diff.Ticks / duration.Ticks;
                break;
            case ProgressTypes.Sine:
                // Uses half a cosine period from π to 2π, rescaled from -1..1 to 0..1, so motion
                // eases in and out. At half the duration, cos(1.5π) = 0 gives 0.5.
                double sineAngle = diff.Ticks * Math.PI / duration.Ticks;
                sineAngle += Math.PI;
                result = Math.Cos(sineAngle);
                result++;
                result /= 2;
                break;
            case ProgressTypes.SineStart:
                // Uses a quarter period from π to 1.5π, where the cosine rises from -1 to 0.
                // Adding 1 gives 0..1, starting slowly and ending fast.
                double sineStartAngle = diff.Ticks * Math.PI / (duration.Ticks * 2);
                sineStartAngle += Math.PI;
                result = Math.Cos(sineStartAngle);
                result++;
                break;
            case ProgressTypes.SineEnd:
                // Uses a quarter period from 1.5π to 2π, where the cosine rises from 0 to 1. The
                // value moves fast at first and flattens at the end.
                double sineEndAngle = diff.Ticks * Math.PI / (duration.Ticks * 2);
                sineEndAngle += Math.PI * 1.5;
                result = Math.Cos(sineEndAngle);
                break;
            case ProgressTypes.SmoothStart:
                result = (double)diff.Ticks / duration.Ticks;
                // 1 - sqrt(1 - t) starts slowly: t = 0.75 gives 0.5. SmoothEnd's sqrt(t) is its
                // mirror: t = 0.25 gives 0.5.
                result = 1 - Math.Sqrt(1 - result);
                break;
            case ProgressTypes.SmoothEnd:
                result = (double)diff.Ticks / duration.Ticks;
                result = Math.Sqrt(result);
                break;
            case ProgressTypes.Instant:
                result = 1;
                break;
            case ProgressTypes.Delayed:
                result = (double)diff.Ticks / duration.Ticks;
                if(result < 1)
                    result = 0;
                break;
            }
            if(result < 0) {
                result = 0;
            }
            else
                if(result > 1) {
                    result = 1;
                }
            return result;
        }

        public double Progress { get { return progress; } }

        public bool IsRunning { get { return running; } }

        public bool IsFinished { get { return finished; } }

        public virtual TimeSpan Duration {
            get { return duration; }
            set { duration = value; }
        }

        public ProgressTypes ProgressType {
            get { return progressType; }
            set { progressType = value; }
        }

        public RunTypes RunType {
            get { return runType; }
            set { runType = value; }
        }
    }
}
