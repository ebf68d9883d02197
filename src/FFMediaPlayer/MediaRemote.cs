/*
 * Lets another process hand files to a running player through .NET Remoting over an IPC channel.
 * The player calls StartMediaRemote, which registers a server channel named after its process id
 * and publishes this object under the URI "Remote". A caller passes that id to GetMediaRemote or
 * WaitGetMediaRemote, registers a client channel and gets a proxy, which is kept only if Test
 * answers true. Calls through the proxy run in the player's process and queue work onto its main
 * form's UI thread.
 */
namespace FFMediaPlayer {
    using System;
    using System.Collections;
    using System.Security.Principal;
    using System.Windows.Forms;
    using System.Threading;
    using System.Runtime.Remoting;
    using System.Runtime.Remoting.Messaging;
    using System.Runtime.Remoting.Lifetime;
    using System.Runtime.Remoting.Channels;
    using System.Runtime.Remoting.Channels.Ipc;

    public class MediaRemote : MarshalByRefObject {
        private FFPlayer mediaPlayer;
        private IChannel channel;
        private string IpcName;

        private MediaRemote(FFPlayer mediaPlayer) {
            // Each process gets its own pipe name from its id, and GetMediaRemote rebuilds the
            // same name in its URL.
            IpcName = "FFPlayerRemote." + System.Diagnostics.Process.GetCurrentProcess().Id.ToString();
            channel = ChannelServices.GetChannel(IpcName);
            // The server channel is registered under its port name, apart from the portless
            // client channel "ipc" that GetMediaRemote may have registered; it is only created and
            // registered when none exists yet.
            if(channel == null) {
                channel = CreateChannel();
                // CreateChannel returns null when the IpcChannel constructor throws. Creation is
                // therefore retried every 20 ms, with a forced collection in between, for up to 5
                // seconds. If it still fails, nothing is registered, but the object is still
                // built.
                DateTime deadline = DateTime.Now.AddSeconds(5);
                while(DateTime.Now < deadline) {
                    if(channel != null) break;
                    GC.Collect();
                    Thread.Sleep(20);
                    channel = CreateChannel();
                }
                if(channel != null) {
                    try {
                        // ensureSecurity is false: Mono's IpcChannel is not securable and throws
                        // for true. The port stays limited by authorizedGroup and exclusiveAddressUse.
                        ChannelServices.RegisterChannel(channel, false);
                    }
                    catch(Exception exc) {
                        MessageBox.Show(exc.ToString());
                    }
                }
            }
            this.mediaPlayer = mediaPlayer;
        }

        private IpcChannel CreateChannel() {
            IpcChannel ipcChannel = null;
            try {
                IDictionary properties = new Hashtable();
                properties["portName"] = IpcName;
                properties["name"] = IpcName;
                properties["exclusiveAddressUse"] = true;
                using(WindowsIdentity identity = WindowsIdentity.GetCurrent()) {
                    properties["authorizedGroup"] = identity.Name;
                }
                ipcChannel = new IpcChannel(properties, null, null);
            }
            catch(Exception) {
            }
            return ipcChannel;
        }

        /// <summary>
        /// Polls every 20 ms until a verified proxy is found or time runs out, then returns null.
        /// The deadline is checked only after an attempt and a sleep, so even seconds = 0 makes two
        /// attempts.
        /// </summary>
        public static MediaRemote WaitGetMediaRemote(int processId, int seconds) {
            MediaRemote Remote = GetMediaRemote(processId);
            DateTime deadline = DateTime.Now.AddSeconds(seconds);
            while(Remote == null) {
                Remote = GetMediaRemote(processId);
                Thread.Sleep(20);
                if(DateTime.Now > deadline)
                    break;
            }
            return Remote;
        }
        public static MediaRemote GetMediaRemote(int processId) {
            IpcChannel clientChannel;
            try {
                // A parameterless IpcChannel registers under the default name "ipc", so one client
                // channel is reused across calls.
                clientChannel = (IpcChannel)ChannelServices.GetChannel("ipc");
            }
            catch(Exception) {
                clientChannel = null;
            }
            if(clientChannel == null) {
                try {
                    clientChannel = new IpcChannel();
                    // Not secured: Mono's IpcChannel throws for ensureSecurity true.
                    ChannelServices.RegisterChannel(clientChannel, false);
                }
                catch(Exception exc) {
                    MessageBox.Show(exc.ToString());
                    return null;
                }
            }
            // The URL must match the port name and the "Remote" URI published by StartMediaRemote.
            return TryGetRemoteObject("ipc://FFPlayerRemote." + processId.ToString() + "/Remote");
        }

        private static MediaRemote TryGetRemoteObject(string name) {
            // GetObject only builds a proxy and does not contact the server, so Test is called to
            // find out whether the remote process actually answers and has its main form yet.
            MediaRemote result = (MediaRemote)Activator.GetObject(typeof(MediaRemote), name);
            if(result != null) {
                try {
                    if(!result.Test())
                        result = null;
                }
                catch(RemotingException) {
                    // A remoting failure means nothing answered yet, so null is returned quietly.
                    // Other errors are shown, and the object is asked to unregister.
                    result = null;
                }
                catch(Exception exc) {
                    MessageBox.Show(exc.ToString());
                    try {
                        result.Unregister();
                    }
                    catch(Exception exc1) {
                        MessageBox.Show(exc1.ToString());
                    }
                    result = null;
                }
            }
            return result;
        }

        public bool Test() {
            // Runs in the player's process. It stays false until the player has a main form, which
            // the file actions need for BeginInvoke.
            return mediaPlayer.MainForm != null;
        }

        public static bool StartMediaRemote(FFPlayer mediaPlayer) {
            bool Result = true;
            // Result starts true, so this block always runs; it turns false only if one of its
            // steps throws.
            if(Result) {
                try {
                    MediaRemote Remote = new MediaRemote(mediaPlayer);
                    RemotingServices.Marshal(Remote, "Remote");
                    mediaPlayer.MediaRemote = Remote;
                }
                catch(Exception exc) {
                    MessageBox.Show(exc.ToString());
                    Result = false;
                }
            }
            return Result;
        }
        public void Unregister() {
            try {
                RemotingServices.Disconnect(this);
            }
            catch(Exception exc) {
                MessageBox.Show(exc.ToString());
            }
            // Each step has its own try, so the channel is still unregistered when disconnecting
            // fails.
            try {
                ChannelServices.UnregisterChannel(channel);
            }
            catch(Exception exc) {
                MessageBox.Show(exc.ToString());
            }
        }

        /// <summary>
        /// A null lease means the published object never expires, so clients can still reach it
        /// after the player has been idle for a long time.
        /// </summary>
        public override Object InitializeLifetimeService() {
            return null;
        }

        private delegate void OpenFilesDelegate(string[] files);
        private delegate void StandardAction();
        public void OpenFiles(string[] files) {
            Restore();
            // BeginInvoke queues the call on the UI thread and returns at once, so the remote
            // caller does not wait. The files array is wrapped in an object array so it arrives as
            // one argument rather than being spread over the params array. Restore was queued just
            // before, so it runs first.
            mediaPlayer.MainForm.BeginInvoke(new OpenFilesDelegate(mediaPlayer.OpenFiles), new object[] { files });
        }
        public void AddFiles(string[] files) {
            Restore();
            mediaPlayer.MainForm.BeginInvoke(new OpenFilesDelegate(mediaPlayer.AddFiles), new object[] { files });
        }
        public void InsertFiles(string[] files) {
            Restore();
            mediaPlayer.MainForm.BeginInvoke(new OpenFilesDelegate(mediaPlayer.InsertFiles), new object[] { files });
        }
        public void Restore() {
            mediaPlayer.MainForm.BeginInvoke(new StandardAction(mediaPlayer.Restore));
        }
    }
}
