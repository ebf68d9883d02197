/*
 * Runs a series of child effects one after another inside a single effect, mapping this effect's
 * overall progress onto the sum of the child durations. Each update walks the phases in order,
 * starts any phase that has not begun, brings it up to the current position and stops at the phase
 * whose time window holds that position. Phases must be assigned before updates begin, because the
 * phase total is computed in the setter and the update loop reads the array directly.
 */
using System;
using System.Drawing.Drawing2D;

namespace FFMediaPlayer.Effects
{
    /// <summary>
    /// A PhasedEffect is made of many smaller effect
    /// The PhaseList specify the successive effects during the
    /// duration period
    /// 
    /// The phases are Started, Stopped and Updated by the PhasedEffect itself.
    /// </summary>
    class PhasedEffect : BasicEffect
    {
        /// <summary>
        /// Child effects in play order; only this class starts, updates and stops them.
        /// </summary>
        BasicEffect[] phases = null;
        BasicEffect currentEffect = null;
        /// <summary>
        /// Sum of every phase duration, recomputed in the Phases setter; update progress is scaled
        /// against this total.
        /// </summary>
        TimeSpan phasesDuration;

        public PhasedEffect(TimeSpan duration) : base(duration)
        {
        }

        /// <summary>
        /// Resets every phase on restart so a replay starts each child afresh instead of resuming
        /// old state.
        /// </summary>
        protected override void OnStart(DateTime time)
        {
            if (phases != null)
            {
                foreach (BasicEffect phase in phases)
                    phase.Stop();
            }
        }

        protected override void OnUpdate(double progress)
        {
            // Position within the phase sequence; for phases of 2s and 3s and progress 0.6, this
            // is 3s of the 5s total.
            TimeSpan currentPos = new TimeSpan((long)(phasesDuration.Ticks * progress));
            TimeSpan startOfThisEffect = TimeSpan.Zero;

            foreach (BasicEffect phase in phases)
            {
                if (!phase.IsFinished)
                {
                    if (!phase.IsRunning)
                    {
                        // Each phase is started at its own offset, so in the 2s/3s example the
                        // second phase starts at start + 2s.
                        phase.Start(start + startOfThisEffect);
                    }
                    // Earlier, unfinished phases are also updated to the current position, which
                    // lets them reach their end even if an update skipped past them.
                    phase.Update(start + currentPos);
                }

                startOfThisEffect += phase.Duration;
                // The first phase whose end lies past the current position is the active one;
                // later phases are left untouched until the position reaches them.
                if (startOfThisEffect > currentPos)
                {
                    currentEffect = phase;
                    break;
                }
            }

            // The current effect is cleared once the whole sequence is done or its active phase
            // has finished.
            if (progress >= 1.0 || (currentEffect != null && currentEffect.IsFinished))
                currentEffect = null;
        }

        protected override void OnEffectEnd(TimeSpan diff)
        {
            base.OnEffectEnd(diff);

            // If the base handling does not leave this effect finished, all phases are stopped so
            // none keeps running on its own.
            if (!IsFinished)
            {
                foreach (BasicEffect phase in Phases)
                    phase.Stop();
            }
        }

        public BasicEffect CurrentEffect
        {
            get
            {
                return currentEffect;
            }
        }

        public BasicEffect[] Phases
        {
            get
            {
                return phases;
            }
            set
            {
                phases = value;
                // Resetting before summing keeps the total correct when a new phase array replaces
                // an old one.
                phasesDuration = TimeSpan.Zero;
                foreach (BasicEffect phase in phases)
                    phasesDuration += phase.Duration;
            }
        }
    }
}
