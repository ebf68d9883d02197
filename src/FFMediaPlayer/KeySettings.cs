/*
 * Holds one keyboard shortcut per player action as a Windows Forms Keys value, where a key code
 * and any Control, Shift or Alt flags are OR-ed into a single value. Each binding is a private
 * field with a default initializer and a public property whose getter and setter pass the value
 * straight through. There is no validation, so Keys.None, duplicate bindings or clashing bindings
 * are all stored exactly as given. The Category attributes group the properties under General
 * Playback, Sizing / Appearance and Playlist headings for a designer such as a property grid. The
 * Serializable attribute lets a whole instance be written out and read back by serialization.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;

namespace FFMediaPlayer
{
    /// <summary>
    /// Serializable works on fields, so a formatter stores the private backing fields by name,
    /// including defaults that were never changed; renaming a field changes what stored data maps
    /// to.
    /// </summary>
    [Serializable]
    internal class KeySettings
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public KeySettings()
        {

        }

        #region General Playback
        /// <summary>
        /// Seek backward key
        /// </summary>
        private Keys seekBackward = Keys.Left;
        /// <summary>
        /// Several defaults share a key code and differ only by modifiers: Keys.Left alone is
        /// SeekBackward, while Keys.Left | Keys.Control is OverscanDown, so comparisons must use
        /// the whole Keys value, because masking off the modifiers would treat the two as one.
        /// </summary>
        [Category("General Playback")]
        public Keys SeekBackward
        {
            get { return seekBackward; }
            set
            {
                seekBackward = value;
            }
        }

        /// <summary>
        /// Seek forward key
        /// </summary>
        private Keys seekForward = Keys.Right;
        [Category("General Playback")]
        public Keys SeekForward
        {
            get { return seekForward; }
            set
            {
                // Nothing checks this against the other bindings: assigning Keys.Left here makes
                // it equal to SeekBackward, and both properties then report the same key.
                seekForward = value;
            }
        }

        /// <summary>
        /// Volume up key
        /// </summary>
        private Keys volumeUp = Keys.Add;
        /// <summary>
        /// Keys.Add is the plus key on the numeric keypad; the plus key on the main row is a
        /// different Keys value and does not match this default.
        /// </summary>
        [Category("General Playback")]
        public Keys VolumeUp
        {
            get { return volumeUp; }
            set
            {
                volumeUp = value;
            }
        }

        /// <summary>
        /// Volume down key
        /// </summary>
        private Keys volumeDown = Keys.Subtract;
        [Category("General Playback")]
        public Keys VolumeDown
        {
            get { return volumeDown; }
            set
            {
                volumeDown = value;
            }
        }

        /// <summary>
        /// Speed up key
        /// </summary>
        private Keys speedInc = Keys.Add | Keys.Control;
        /// <summary>
        /// Keys.Add | Keys.Control uses the same key code as VolumeUp, and the two bindings differ
        /// only by the Control flag.
        /// </summary>
        [Category("General Playback")]
        public Keys SpeedInc
        {
            get { return speedInc; }
            set
            {
                speedInc = value;
            }
        }

        /// <summary>
        /// Speed down key
        /// </summary>
        private Keys speedDec = Keys.Subtract | Keys.Control;
        /// <summary>
        /// Likewise pairs with VolumeDown, differing from Keys.Subtract only by Control.
        /// </summary>
        [Category("General Playback")]
        public Keys SpeedDec
        {
            get { return speedDec; }
            set
            {
                speedDec = value;
            }
        }

        /// <summary>
        /// Skip backward key
        /// </summary>
        private Keys skipBackward = Keys.Z;
        /// <summary>
        /// These letter defaults carry no modifier flag, so Z held with Shift gives Keys.Z |
        /// Keys.Shift, a different value from this default.
        /// </summary>
        [Category("General Playback")]
        public Keys SkipBackward
        {
            get { return skipBackward; }
            set
            {
                skipBackward = value;
            }
        }

        /// <summary>
        /// Skip forward key
        /// </summary>
        private Keys skipForward = Keys.B;
        [Category("General Playback")]
        public Keys SkipForward
        {
            get { return skipForward; }
            set
            {
                skipForward = value;
            }
        }

        /// <summary>
        /// Play key
        /// </summary>
        private Keys play = Keys.X;
        /// <summary>
        /// Play, Pause and Stop default to X, C and V, all without modifiers.
        /// </summary>
        [Category("General Playback")]
        public Keys Play
        {
            get { return play; }
            set
            {
                play = value;
            }
        }

        /// <summary>
        /// Pause key
        /// </summary>
        private Keys pause = Keys.C;
        [Category("General Playback")]
        public Keys Pause
        {
            get { return pause; }
            set
            {
                pause = value;
            }
        }

        /// <summary>
        /// Stop key
        /// </summary>
        private Keys stop = Keys.V;
        [Category("General Playback")]
        public Keys Stop
        {
            get { return stop; }
            set
            {
                stop = value;
            }
        }

        /// <summary>
        /// OpenFilesPlay key
        /// </summary>
        private Keys openFilesPlay = Keys.O | Keys.Control;
        /// <summary>
        /// OpenFilesPlay, OpenFilesAdd and OpenFilesInsert all use the O key and differ only in
        /// modifiers: Control, Shift, and Control with Shift together.
        /// </summary>
        [Category("General Playback")]
        public Keys OpenFilesPlay
        {
            get { return openFilesPlay; }
            set
            {
                openFilesPlay = value;
            }
        }

        /// <summary>
        /// OpenFilesAdd key
        /// </summary>
        private Keys openFilesAdd = Keys.O | Keys.Shift;
        [Category("General Playback")]
        public Keys OpenFilesAdd
        {
            get { return openFilesAdd; }
            set
            {
                openFilesAdd = value;
            }
        }

        /// <summary>
        /// OpenFilesInsert key
        /// </summary>
        private Keys openFilesInsert = Keys.O | Keys.Shift | Keys.Control;
        /// <summary>
        /// The three-part value Keys.O | Keys.Shift | Keys.Control is distinct from both two-part O
        /// bindings above.
        /// </summary>
        [Category("General Playback")]
        public Keys OpenFilesInsert
        {
            get { return openFilesInsert; }
            set
            {
                openFilesInsert = value;
            }
        }

        /// <summary>
        /// OpenPreferences key
        /// </summary>
        private Keys openPreferences = Keys.P | Keys.Control;
        /// <summary>
        /// Differs from the PlaylistVisible default, which is Keys.P with no modifier.
        /// </summary>
        [Category("General Playback")]
        public Keys OpenPreferences
        {
            get { return openPreferences; }
            set
            {
                openPreferences = value;
            }
        }

        /// <summary>
        /// Exit key
        /// </summary>
        private Keys exit = Keys.F4 | Keys.Alt;
        /// <summary>
        /// Alt is held as the Keys.Alt flag inside the same value, the same way Control and Shift
        /// are.
        /// </summary>
        [Category("General Playback")]
        public Keys Exit
        {
            get { return exit; }
            set
            {
                exit = value;
            }
        }
        #endregion

        #region Sizing / Appearance
        /// <summary>
        /// Fullscreen key
        /// </summary>
        private Keys fullscreen = Keys.Enter;
        /// <summary>
        /// Keys.Enter and Keys.Return have the same numeric value in the Keys enum, so either name
        /// gives this default.
        /// </summary>
        [Category("Sizing / Appearance")]
        public Keys Fullscreen
        {
            get { return fullscreen; }
            set
            {
                fullscreen = value;
            }
        }

        /// <summary>
        /// Minimize key
        /// </summary>
        private Keys minimize = Keys.M | Keys.Control;
        /// <summary>
        /// Control plus M; plain Keys.M is not bound by any default here.
        /// </summary>
        [Category("Sizing / Appearance")]
        public Keys Minimize
        {
            get { return minimize; }
            set
            {
                minimize = value;
            }
        }

        /// <summary>
        /// Always on top key
        /// </summary>
        private Keys alwaysOnTop = Keys.A | Keys.Shift;
        /// <summary>
        /// Shift with A; SelectAll under Playlist uses Control with A, which is a separate value
        /// despite the shared key code.
        /// </summary>
        [Category("Sizing / Appearance")]
        public Keys AlwaysOnTop
        {
            get { return alwaysOnTop; }
            set
            {
                alwaysOnTop = value;
            }
        }

        /// <summary>
        /// Zoom50 key
        /// </summary>
        private Keys zoom50 = Keys.D1;
        /// <summary>
        /// Keys.D1, D2 and D3 are the digit keys on the main row; the numeric keypad digits are
        /// NumPad1 to NumPad3 and do not match these defaults.
        /// </summary>
        [Category("Sizing / Appearance")]
        public Keys Zoom50
        {
            get { return zoom50; }
            set
            {
                zoom50 = value;
            }
        }

        /// <summary>
        /// Zoom100 key
        /// </summary>
        private Keys zoom100 = Keys.D2;
        [Category("Sizing / Appearance")]
        public Keys Zoom100
        {
            get { return zoom100; }
            set
            {
                zoom100 = value;
            }
        }

        /// <summary>
        /// Zoom200 key
        /// </summary>
        private Keys zoom200 = Keys.D3;
        [Category("Sizing / Appearance")]
        public Keys Zoom200
        {
            get { return zoom200; }
            set
            {
                zoom200 = value;
            }
        }

        /// <summary>
        /// AspectRatioUp key
        /// </summary>
        private Keys aspectRatioUp = Keys.Up | Keys.Control;
        /// <summary>
        /// Aspect ratio uses Up and Down with Control, while the overscan bindings below use Right
        /// and Left with Control.
        /// </summary>
        [Category("Sizing / Appearance")]
        public Keys AspectRatioUp
        {
            get { return aspectRatioUp; }
            set
            {
                aspectRatioUp = value;
            }
        }

        /// <summary>
        /// AspectRatioDown key
        /// </summary>
        private Keys aspectRatioDown = Keys.Down | Keys.Control;
        [Category("Sizing / Appearance")]
        public Keys AspectRatioDown
        {
            get { return aspectRatioDown; }
            set
            {
                aspectRatioDown = value;
            }
        }

        /// <summary>
        /// OverscanUp key
        /// </summary>
        private Keys overscanUp = Keys.Right | Keys.Control;
        /// <summary>
        /// Shares the Right key code with SeekForward, which has no modifier, so only the Control
        /// flag tells the two apart.
        /// </summary>
        [Category("Sizing / Appearance")]
        public Keys OverscanUp
        {
            get { return overscanUp; }
            set
            {
                overscanUp = value;
            }
        }

        /// <summary>
        /// OverscanDown key
        /// </summary>
        private Keys overscanDown = Keys.Left | Keys.Control;
        /// <summary>
        /// Shares the Left key code with SeekBackward, separated only by Control.
        /// </summary>
        [Category("Sizing / Appearance")]
        public Keys OverscanDown
        {
            get { return overscanDown; }
            set
            {
                overscanDown = value;
            }
        }
        #endregion

        #region Playlist
        /// <summary>
        /// PlaylistVisible key
        /// </summary>
        private Keys playlistVisible = Keys.P;
        /// <summary>
        /// Plain P; OpenPreferences is the same key with Control.
        /// </summary>
        [Category("Playlist")]
        public Keys PlaylistVisible
        {
            get { return playlistVisible; }
            set
            {
                playlistVisible = value;
            }
        }

        /// <summary>
        /// Repeat key
        /// </summary>
        private Keys repeat = Keys.R;
        /// <summary>
        /// Repeat and Shuffle default to plain R and S.
        /// </summary>
        [Category("Playlist")]
        public Keys Repeat
        {
            get { return repeat; }
            set
            {
                repeat = value;
            }
        }

        /// <summary>
        /// Shuffle key
        /// </summary>
        private Keys shuffle = Keys.S;
        [Category("Playlist")]
        public Keys Shuffle
        {
            get { return shuffle; }
            set
            {
                shuffle = value;
            }
        }

        /// <summary>
        /// DeleteItems key
        /// </summary>
        private Keys deleteItems = Keys.Delete;
        /// <summary>
        /// Keys.Delete is the Delete key with no modifier.
        /// </summary>
        [Category("Playlist")]
        public Keys DeleteItems
        {
            get { return deleteItems; }
            set
            {
                deleteItems = value;
            }
        }

        /// <summary>
        /// SelectAll key
        /// </summary>
        private Keys selectAll = Keys.A | Keys.Control;
        /// <summary>
        /// Control with A; AlwaysOnTop uses A with Shift.
        /// </summary>
        [Category("Playlist")]
        public Keys SelectAll
        {
            get { return selectAll; }
            set
            {
                selectAll = value;
            }
        }

        /// <summary>
        /// InvertSelection key
        /// </summary>
        private Keys invertSelection = Keys.I | Keys.Control;
        [Category("Playlist")]
        public Keys InvertSelection
        {
            get { return invertSelection; }
            set
            {
                invertSelection = value;
            }
        }
        #endregion
    }
}
