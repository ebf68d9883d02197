/*
 * Holds the player's options as public static fields and persists them under a HKEY_LOCAL_MACHINE
 * key by reflection. SaveSettings writes every public static field by name. LoadSettings reads
 * each one back, turns registry text into bools or longs, and rebuilds the key bindings from a
 * Keys subkey. Enum-typed options are exposed as properties over int fields, since only fields are
 * persisted. RegisterExtensions creates a ProgID pointing at the running executable, points each
 * configured video and audio extension at it, adds folder context menu handlers, notifies the
 * shell and then saves the settings.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Drawing;
using System.Diagnostics;
using System.Globalization;
using Microsoft.Win32;

namespace FFMediaPlayer {
    internal class Settings {
        /// <summary>
        /// Used only by RebuildShellIconCache to broadcast WM_WININICHANGE to all top-level
        /// windows.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern int SendMessage(int hWnd, uint Msg, int wParam, int lParam);
        /// <summary>
        /// Called after extension registration with SHCNE_ASSOCCHANGED so the shell reloads file
        /// associations; with that event both item pointers are passed as zero.
        /// </summary>
        [DllImport("shell32.dll")]
        private static extern void SHChangeNotify(int wEventId, uint uFlags, IntPtr dwItem1, IntPtr dwItem2);

        /// <summary>
        /// Settings location under HKEY_LOCAL_MACHINE, shared by load and save and deleted as a
        /// whole on COM unregistration.
        /// </summary>
        private static string RegKey = @"SOFTWARE\DraneRa\FFPlayer";
        /// <summary>
        /// Relative to HKEY_USERS, so the install path is read from the default user profile's
        /// hive, not the current user's.
        /// </summary>
        private static string RegKeyInstallPath = @".DEFAULT\SOFTWARE\DraneRa\FFPlayer";
        /// <summary>
        /// ProgID name: every registered extension's default value points to this key, which
        /// RegisterPlayer rebuilds.
        /// </summary>
        private static string RegName = "FF Player File";
        /// <summary>
        /// Class id written as the context menu handler for folders, directories, drives and the
        /// ProgID, and as the ProgID's drop target; unregistration removes it from the approved
        /// shell extensions list.
        /// </summary>
        private static string guid = "{5DD66B63-1CC7-4ccb-A2F6-85883AD77996}";
        private static int HWND_BROADCAST = 0xffff;
        private static uint WM_WININICHANGE = 0x001A;
        private static int SHCNE_ASSOCCHANGED = 0x8000000;
        private static uint SHCNF_IDLIST = 0;

        /// <summary>
        /// A missing key makes the read throw, which is shown in an error dialog with the exception
        /// text and then rethrown to the caller; a key that lacks the value just returns null.
        /// </summary>
        public static string GetInstallPath() {
            try {
                RegistryKey key = Registry.Users.OpenSubKey(RegKeyInstallPath, false);
                string path = (string)key.GetValue("InstallPath");
                key.Close();
                return path;
            } catch(Exception ex) {
                MessageBox.Show("FF Player does not seem to be installed properly. Please try to re-install.\n\n" + ex.ToString(),
                    "Cannot get installation path from registry", MessageBoxButtons.OK, MessageBoxIcon.Error);
                throw ex;
            }
        }

        /// <summary>
        /// Int backing fields for the enum properties below; reflection persists only fields, so
        /// these ints, not the enums, reach the registry as DWORD values.
        /// </summary>
        public static int OpenVideoSize = 0;
        public static int SizingWindowed = 2;
        public static int SizingFullscreen = 0;
        public static int OpenZoom = 100;
        public static int VideoRendererInt = 2;
        public static PlayerSizing VideoSize {
            get { return (PlayerSizing)OpenVideoSize; }
            set { OpenVideoSize = (int)value; }
        }
        public static VideoSizing VideoSizingFullscreen {
            get { return (VideoSizing)SizingFullscreen; }
            set { SizingFullscreen = (int)value; }
        }
        public static VideoSizing VideoSizingWindowed {
            get { return (VideoSizing)SizingWindowed; }
            set { SizingWindowed = (int)value; }
        }
        public static VideoRenderer VideoRenderer {
            get { return (VideoRenderer)VideoRendererInt; }
            set { VideoRendererInt = (int)value; }
        }
        /// <summary>
        /// Bools are written as text such as "True" and parsed back with Boolean.Parse on load.
        /// </summary>
        public static bool UseYUV = false;
        public static bool ExponentialAudio = false;
        public static bool AlwaysOnTop = false;
        public static bool MinimizeToTray = true;
        public static bool HighPriority = false;
        public static bool MultipleInstances = false;
        public static bool TrayOnClose = false;
        public static bool LockAspectRatio = true;
        public static bool KeepAspectRatio = false;
        public static bool KeepOverscan = false;
        public static bool Shuffle = false;
        public static bool DirectoryMode = true;
        public static bool AutoTogglePlaylist = true;
        public static bool OpenUnknownFiles = true;
        public static bool OpenFolders = true;
        public static bool OpenFoldersRecursive = false;
        public static bool OpenSortFiles = true;
        public static bool OpenSortInlineDirectories = true;
        public static bool FastScrolling = true;
        public static bool RememberPlaylist = true;
        public static bool PlayOnStartup = false;
        public static int LastPlaylistIndex = 0;
        /// <summary>
        /// A long is stored as its text form, so loading parses it back with Int64.Parse.
        /// </summary>
        public static long LastPlayedPosition = 0;
        public static bool PauseWhenSeeking = false;
        public static bool PlaylistVisible = true;
        public static bool PlaylistLoop = true;
        public static int PlaylistSize = 53;
        public static bool ShowActiveFile = true;
        public static bool StartupLogo = false;
        public static bool IgnoreErrors = true;
        public static int RefreshRate = 50;
        public static int RefreshRateSeekbar = 5;
        public static int Volume = 80;
        public static int LastWidth = 640;
        public static int LastHeight = 600;
        public static string Skin = "Circles";
        public static string SkinScheme = "Blue";
        /// <summary>
        /// Semicolon-separated list used as HKEY_CLASSES_ROOT key names as written, e.g.
        /// ".avi;.mkv" gives two registrations; empty entries are dropped, so an empty string
        /// registers none.
        /// </summary>
        public static string VideoExensions = String.Empty;
        public static string AudioExensions = String.Empty;
        public static int SeekStepSize = 4;
        public static int VolumeStepSize = 3;
        public static bool RegisterOnStartup = false;
        public static string Version = "";
        /// <summary>
        /// LoadSettings overwrites this after reading the registry, so a stored value never
        /// survives a load.
        /// </summary>
        public static bool IsVista = false;

        /// <summary>
        /// Persisted as one string value per property in a Keys subkey rather than as a field
        /// value.
        /// </summary>
        public static KeySettings KeySettings = new KeySettings();

        /// <summary>
        /// Reads stored values into the static fields, then sets IsVista true only when the OS
        /// major version is 6, replacing anything loaded.
        /// </summary>
        public static void LoadSettings() {
            // The instance only supplies a Type and a reflection target; the fields are static, so
            // no instance state is involved.
            SerializeFromRegistry(new Settings(), RegKey);

            IsVista = Environment.OSVersion.Version.Major == 6;
        }

        public static void SaveSettings() {
            SerializeToRegistry(new Settings(), RegKey);
        }

        /// <summary>
        /// Writes each public static field as a value named after it. RegistryKey.SetValue picks
        /// the kind from the runtime type, so ints become DWORDs and other types, including bools
        /// and longs, are stored as their string form.
        /// </summary>
        private static void SerializeToRegistry(object obj, string path) {
            RegistryKey key = Registry.LocalMachine.CreateSubKey(path);
            Type type = obj.GetType();
            FieldInfo[] fields = type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.GetField);
            foreach(FieldInfo field in fields) {
                // The key bindings object is flattened instead: each public property goes into the
                // Keys subkey, with an enum value landing as its name text.
                if( field.Name == "KeySettings" ) {
                    PropertyInfo[] properties = KeySettings.GetType().GetProperties();
                    RegistryKey subkey = key.CreateSubKey("Keys");
                    foreach(PropertyInfo p in properties) {
                        object val = p.GetValue(KeySettings, null);
                        subkey.SetValue(p.Name, val);
                    }
                    subkey.Close();
                    continue;
                }
                // The field is static, so GetValue ignores the obj argument.
                object value = field.GetValue(obj);
                key.SetValue(field.Name, value);
            }
            key.Close();
        }

        /// <summary>
        /// Loads values by field name and skips any field whose value is absent or fails to
        /// convert. CreateSubKey makes an empty key on first run, so every GetValue then returns
        /// null and all defaults stay.
        /// </summary>
        private static void SerializeFromRegistry(object obj, string path) {
            RegistryKey key = Registry.LocalMachine.CreateSubKey(path);
            Type type = obj.GetType();
            FieldInfo[] fields = type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.SetField);
            foreach(FieldInfo field in fields) {
                try {
                    // A null result means no stored value; the null check below then leaves the
                    // default in place.
                    object value = key.GetValue(field.Name);
                    // Volume is saved as an int DWORD, so value as string is null, TryParse fails
                    // and the boxed int is kept; only a text value would become a double.
                    if( field.Name.Equals("Volume") ) {
                        double volume = 0;
                        if( Double.TryParse(value as string, NumberStyles.Number, NumberFormatInfo.CurrentInfo, out volume) )
                            value = volume;
                    } else if( field.Name == "KeySettings" ) {
                        KeySettings ks = new KeySettings();
                        PropertyInfo[] properties = ks.GetType().GetProperties();
                        KeysConverter kc = new KeysConverter();
                        RegistryKey subkey = key.OpenSubKey("Keys");
                        foreach(PropertyInfo p in properties) {
                            object val = subkey.GetValue(p.Name);
                            if( val != null ) {
                                // KeysConverter parses the text written at save time back into a
                                // Keys value.
                                Keys k = (Keys)kc.ConvertFromString((string)val);
                                p.SetValue(ks, k, null);
                            }
                        }
                        subkey.Close();
                        KeySettings = ks;
                        value = null;
                    } else if( field.Name == "LastPlayedPosition" ) {
                        try {
                            value = Int64.Parse(value as string);
                        } catch {
                        }
                    } else {
                        // Fallback for every other field: bool text like "True" parses; an int
                        // DWORD gives null for value as string, Boolean.Parse throws and the int
                        // is kept; non-bool text stays a string for the string fields.
                        try {
                            value = Boolean.Parse(value as string);
                        } catch {
                        }
                    }
                    // A value whose type does not match the field makes SetValue throw, which the
                    // outer catch absorbs, leaving that field unchanged.
                    if( value != null )
                        field.SetValue(obj, value);
                } catch(Exception) {
                }
            }
            key.Close();
        }

        /// <summary>
        /// The ProgID is created first so each extension's default value names an existing class.
        /// Any exception shows a dialog and stops the remaining steps, leaving earlier registry
        /// changes in place.
        /// </summary>
        public static void RegisterExtensions() {
            try {
                RegisterPlayer();
                RemoveWMPMenus();
                RegisterFolders();
                string[] extVideo = VideoExensions.Split(new string[] {";"}, StringSplitOptions.RemoveEmptyEntries );
                foreach(string ext in extVideo)
                    RegisterVideoExtension(ext, true);

                string[] extAudio = AudioExensions.Split(new string[] {";"}, StringSplitOptions.RemoveEmptyEntries );
                foreach(string ext in extAudio)
                    RegisterAudioExtension(ext, true);

                SHChangeNotify(SHCNE_ASSOCCHANGED, SHCNF_IDLIST, IntPtr.Zero, IntPtr.Zero);
                // Saving here persists the extension lists that were just applied.
                SaveSettings();
            } catch(Exception ex) {
                MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// Removes the shellex subkey under the audio and video classes; each is created first so
        /// DeleteSubKey always finds it and cannot throw for a missing key.
        /// </summary>
        private static void RemoveWMPMenus() {
            RegistryKey keyAudio = Registry.ClassesRoot.CreateSubKey("audio");
            keyAudio.CreateSubKey("shellex").Close();
            keyAudio.DeleteSubKey("shellex");
            keyAudio.Close();
            RegistryKey keyVideo = Registry.ClassesRoot.CreateSubKey("video");
            keyVideo.CreateSubKey("shellex").Close();
            keyVideo.DeleteSubKey("shellex");
            keyVideo.Close();
        }

        /// <summary>
        /// Registers the same context menu handler for folders, directories and drives, each with
        /// the class id as its default value.
        /// </summary>
        private static void RegisterFolders() {
            RegistryKey keyFolder = Registry.ClassesRoot.CreateSubKey(@"Folder\shellex\ContextMenuHandlers\FF Player");
            keyFolder.SetValue(String.Empty, guid);
            keyFolder.Close();
            RegistryKey keyDirectory = Registry.ClassesRoot.CreateSubKey(@"Directory\shellex\ContextMenuHandlers\FF Player");
            keyDirectory.SetValue(String.Empty, guid);
            keyDirectory.Close();
            RegistryKey keyDrive = Registry.ClassesRoot.CreateSubKey(@"Drive\shellex\ContextMenuHandlers\FF Player");
            keyDrive.SetValue(String.Empty, guid);
            keyDrive.Close();
        }

        /// <summary>
        /// With cleanup, every existing subkey of the extension key is deleted and the per-user
        /// Explorer entries for it (the Application and Progid values, plus UserChoice) are
        /// cleared, so they no longer name another program.
        /// </summary>
        private static void RegisterVideoExtension(string ext, bool cleanup) {
            RegistryKey key = Registry.ClassesRoot.CreateSubKey(ext);
            if( cleanup ) {
                string[] subkeys = key.GetSubKeyNames();
                foreach(string subkey in subkeys)
                    key.DeleteSubKeyTree(subkey);
                RegistryKey explorerext = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Explorer\FileExts\" + ext, true);
                if( explorerext != null ) {
                    explorerext.DeleteValue("Application", false);
                    explorerext.DeleteValue("Progid", false);
                    try {
                        // DeleteSubKey throws when UserChoice is absent; the empty catch turns
                        // that into a no-op.
                        Registry.CurrentUser.DeleteSubKey(@"Software\Microsoft\Windows\CurrentVersion\Explorer\FileExts\" + ext + @"\UserChoice");
                    } catch {
                    }
                    explorerext.Close();
                }
            }
            // The default value links the extension to the ProgID; PerceivedType groups it as
            // video.
            key.SetValue(String.Empty, RegName);
            key.SetValue("PerceivedType", "video");
            key.Close();
        }

        /// <summary>
        /// Same as the video variant, except PerceivedType is audio and UserChoice is left in
        /// place.
        /// </summary>
        private static void RegisterAudioExtension(string ext, bool cleanup) {
            RegistryKey key = Registry.ClassesRoot.CreateSubKey(ext);
            if( cleanup ) {
                string[] subkeys = key.GetSubKeyNames();
                foreach(string subkey in subkeys)
                    key.DeleteSubKeyTree(subkey);
                RegistryKey explorerext = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Explorer\FileExts\" + ext, true);
                if( explorerext != null ) {
                    explorerext.DeleteValue("Application", false);
                    explorerext.DeleteValue("Progid", false);
                    explorerext.Close();
                }
            }
            key.SetValue(String.Empty, RegName);
            key.SetValue("PerceivedType", "audio");
            key.Close();
        }

        /// <summary>
        /// Rebuilds the ProgID from scratch; creating the key before DeleteSubKeyTree ensures it
        /// exists, so the delete does not throw on a first registration.
        /// </summary>
        public static void RegisterPlayer() {
            Registry.ClassesRoot.CreateSubKey(RegName).Close();
            Registry.ClassesRoot.DeleteSubKeyTree(RegName);
            RegistryKey progIdKey = Registry.ClassesRoot.CreateSubKey(RegName);
            progIdKey.SetValue(String.Empty, RegName);
            string path = System.IO.Path.Combine(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().GetName().CodeBase).Remove(0, 6), Process.GetCurrentProcess().ProcessName + ".exe");
            string quotedPath = "\"" + path + "\"";
            RegistryKey subKey = progIdKey.CreateSubKey(@"DefaultIcon");
            // The ",0" suffix selects the first icon resource in the executable.
            subKey.SetValue(String.Empty, path + ",0");
            subKey.Close();
            subKey = progIdKey.CreateSubKey(@"shellex\ContextMenuHandlers\FF Player");
            subKey.SetValue(String.Empty, guid);
            subKey.Close();
            subKey = progIdKey.CreateSubKey(@"shell\open\DropTarget");
            subKey.SetValue("CLSID", guid);
            subKey.Close();
            subKey = progIdKey.CreateSubKey(@"shell\open\command");
            // Quoted executable followed by the quoted %L placeholder, so paths with spaces arrive
            // as one argument.
            subKey.SetValue(String.Empty, quotedPath + " \"%L\"");
            subKey.Close();
            progIdKey.Close();
        }

        /// <summary>
        /// Bumps the shell icon size by one and broadcasts the change, then restores it and
        /// broadcasts again; the round trip makes the shell reload its icons while leaving the
        /// setting as it was.
        /// </summary>
        private static void RebuildShellIconCache() {
            RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Control Panel\Desktop\WindowMetrics");
            int val = (int)key.GetValue("Shell Icon Size");
            key.SetValue("Shell Icon Size", val + 1);
            key.Flush();
            SendMessage(HWND_BROADCAST, WM_WININICHANGE, 0, 0);
            key.SetValue("Shell Icon Size", val);
            key.Flush();
            SendMessage(HWND_BROADCAST, WM_WININICHANGE, 0, 0);
        }

        [ComRegisterFunction()]
        static void RegisterServer(string registryKey) {
        }

        /// <summary>
        /// Runs at COM unregistration: removes the approved-extension entry, the folder handler and
        /// the whole settings tree; the first failure silently ends the cleanup and skips the later
        /// steps.
        /// </summary>
        [ComUnregisterFunction()]
        static void UnregisterServer(string registryKey) {
            try {
                RegistryKey key = Registry.LocalMachine;
                RegistryKey skey = key.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Shell Extensions\Approved", true);
                skey.DeleteValue(guid, false);
                skey.Close();
                key = Registry.ClassesRoot;
                key.DeleteSubKey(@"Folder\shellex\ContextMenuHandlers\FF Player", false);
                key = Registry.LocalMachine;
                key.DeleteSubKeyTree(RegKey, false);
            } catch(Exception) {
            }
        }
    }
}
