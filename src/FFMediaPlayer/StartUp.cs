/*
 * Chooses what the executable does from its arguments. /install registers the assembly for COM and
 * the player settings and offers to restart the shell, /register registers file extensions, and
 * any other input starts the player on an STA thread. Start either opens a new player window or,
 * when another instance is found, hands the file arguments to it through its MediaRemote. The
 * single-instance lock is released and the remote unregistered on every exit from Start.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Security.Principal;
using System.Security.AccessControl;

namespace FFMediaPlayer
{
	/// <summary>
	/// Summary description for StartUp.
	/// </summary>
	class StartUp
	{
		#region Main Entry Point

		private static void Start(object arguments)
		{			
			string[] args = (string[]) arguments;
			FFPlayer ffplayer = null;

			try
			{
				// A lone /remote skips settings loading and the instance check and always opens a
				// window.
				if(args.Length == 1  && args[0] == "/remote")
				{
					ffplayer = new FFPlayer(args);										
					Application.Run(ffplayer.MainForm);
				}
				else
				{
					Application.SetUnhandledExceptionMode(UnhandledExceptionMode.ThrowException);
					Application.EnableVisualStyles();
					Application.DoEvents();

					//first load settings, window positions, skins					
					Settings.LoadSettings();

					// On -1 this process opens its own window; any other value is used as the id
					// of the instance to contact.
					int procId = SingleApplication.GetCurrentProcess();

					if(procId == -1)
					{
						ffplayer = new FFPlayer(args);
						Application.Run(ffplayer.MainForm);								
					}
					else
					{
						MediaRemote remote = MediaRemote.WaitGetMediaRemote(procId, 5);

						// If no remote is obtained from that instance, this process opens its own
						// window instead.
						if(remote == null)
						{
							ffplayer = new FFPlayer(args);
							Application.Run(ffplayer.MainForm);
						}
						else
						{
							if(args != null && args.Length > 0)
							{
								// The running copy reads names against its own working folder, so
								// files and folders named relative to this one are made full first;
								// the switch stays as it is.
								for(int i = args[0] == "/a" || args[0] == "/i" ? 1 : 0; i < args.Length; i++)
									if(File.Exists(args[i]) || Directory.Exists(args[i]))
										args[i] = Path.GetFullPath(args[i]);

								// The whole array, switch included, is passed on, so the receiving
								// methods see /a or /i at index 0.
								switch (args[0])
								{
									case "/a":
										remote.AddFiles(args);
										break;

									case "/i":
										remote.InsertFiles(args);
										break;

									default:
										remote.OpenFiles(args);
										break;
								}
							}
							else
							{
								// With no arguments the running instance is only asked to restore
								// itself.
								remote.Restore();
							}														
						}
					}
				}
			}
			catch(Exception)
			{
			}
			finally
			{
				SingleApplication.Unlock();
				try
				{
					if(ffplayer != null && ffplayer.MediaRemote != null)
					{
						// Unregister failures are ignored, so the finally block always completes.
						ffplayer.MediaRemote.Unregister();
					}
				}
				catch
				{
				}
			}
		}

		// The main entry point for the application
		[STAThread]
		static void Main(string[] args)
		{
			if(args.Length >= 1 && args[0] == "/install")
			{
				try
				{	
					string username = Environment.UserDomainName + "\\" + Environment.UserName;

					RegistryAccessRule accessRule = new RegistryAccessRule(
						username, RegistryRights.FullControl, 
						InheritanceFlags.ContainerInherit | 
						InheritanceFlags.ObjectInherit, 
						PropagationFlags.None, 
						AccessControlType.Allow);

					// The HKCR\Record key is opened with the right to change permissions. The
					// current user gets inheritable full control of it only around the
					// RegisterAssembly call, and the rule is removed right after.
					Microsoft.Win32.RegistryKey rkey = 
						Microsoft.Win32.Registry.ClassesRoot.OpenSubKey("Record", 
						Microsoft.Win32.RegistryKeyPermissionCheck.ReadWriteSubTree,
						RegistryRights.ChangePermissions);

					RegistrySecurity accessControl = rkey.GetAccessControl();			
					accessControl.AddAccessRule(accessRule);
					rkey.SetAccessControl(accessControl);

					System.Runtime.InteropServices.RegistrationServices r = new System.Runtime.InteropServices.RegistrationServices();
					r.RegisterAssembly(typeof(FFPlayer).Assembly, System.Runtime.InteropServices.AssemblyRegistrationFlags.None);							

					accessControl.RemoveAccessRule(accessRule);
					rkey.SetAccessControl(accessControl);
					rkey.Close();

					Settings.LoadSettings();
					Settings.RegisterPlayer();
					PreCompiler.Optimize();
					Settings.SaveSettings();
					
					RestartExplorer();
					
				}
				catch(Exception ex)
				{
					MessageBox.Show(ex.ToString());
					throw ex;
				}
			}
			else if(args.Length == 1  && args[0] == "/register")
			{
				Settings.LoadSettings();				
				Settings.RegisterExtensions();				
			}
			else
			{
				// Main is marked STAThread, so Start normally runs here; otherwise a named STA
				// thread is created, because the Windows Forms code in Start needs a
				// single-threaded apartment.
				if(System.Threading.Thread.CurrentThread.GetApartmentState() == System.Threading.ApartmentState.STA)				
				{					
					Start(args);					
				}
				else
				{
					Thread t = new Thread(new ParameterizedThreadStart(Start));
					t.SetApartmentState(ApartmentState.STA);
					t.Name = "FF Player Main Thread";
					t.Start(args);
				}
			}
		}
		#endregion

		#region ExplorerRestart
			private static void RestartExplorer()
			{
				DialogResult result = MessageBox.Show(
					"The windows shell must be restarted to complete installation.\n" + 
					"All explorer windows will be closed, other programs will remain running.\n\n" +
					"If you press 'cancel', you will have to restart your computer later to fully use FF Copy.",
					"Installing Explorer Integration",
					MessageBoxButtons.OKCancel,
					MessageBoxIcon.Information);
				
				// Explorer processes are ended only when the user confirms.
				if(result == DialogResult.OK)
				{
					System.Diagnostics.Process[] procs = System.Diagnostics.Process.GetProcessesByName("explorer");

					foreach(System.Diagnostics.Process p in procs)
					{
						try
						{							
							if(p.MainModule.FileName.ToLower().EndsWith("explorer.exe"))
							{
								p.Kill();
							}
						}
						catch(Exception)
						{
							//ignore - it's just in case the process already closed
						}
					}
				}
			}
		#endregion
	}
}
