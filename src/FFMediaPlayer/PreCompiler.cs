/*
 * Runs the .NET 2.0 ngen.exe in hidden windows to uninstall native images for FFPlayer and
 * DirectShowLib, then install them for the running executable and DirectShowLib.dll. The ngen path
 * comes from GetFrameworkVersion20's registry lookup. Optimize finally records the running file
 * version in Settings.Version and swallows every exception, so any earlier failure ends silently
 * with Settings.Version unset.
 */
using System;
using Microsoft.Win32;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

namespace FFMediaPlayer
{
    internal class PreCompiler
    {
        public static void Optimize()
        {
            try
            {
                string framework20 = GetFrameworkVersion20();
                // Example: a system folder of C:\Windows\system32 becomes C:\Windows; Replace is
                // case-sensitive, so only the lowercase segment is removed.
                string windowsDir = Environment.GetFolderPath(Environment.SpecialFolder.System).Replace("\\system32", "");
                string ngenPath = windowsDir + "\\Microsoft.Net\\Framework\\" + framework20 + "\\ngen.exe";
                if (System.IO.File.Exists(ngenPath))
                {
                    ProcessStartInfo psi = new ProcessStartInfo(ngenPath);

                    psi.CreateNoWindow = true;
                    psi.WindowStyle = ProcessWindowStyle.Hidden;
                    psi.UseShellExecute = true;
                    psi.Arguments = "uninstall FFPlayer";
                    Process compiler = new Process();
                    compiler.StartInfo = psi;
                    compiler.Start();
                    psi.Arguments = "uninstall DirectShowLib";
                    compiler = new Process();
                    compiler.StartInfo = psi;
                    compiler.Start();

                    // The two uninstall runs are started without waiting for the first;
                    // WaitForExit below waits only for the DirectShowLib uninstall.
                    psi.Arguments = "install \"" + Path.Combine(Application.StartupPath, Process.GetCurrentProcess().ProcessName + ".exe") + "\"";
                    compiler.WaitForExit();
                    compiler = new Process();
                    compiler.StartInfo = psi;
                    compiler.Start();

                    psi.Arguments = "install \"" + Path.Combine(Application.StartupPath, "DirectShowLib.dll") + "\"";
                    // Waits for the executable install before starting the DLL install; the DLL
                    // install itself is still running when Optimize returns.
                    compiler.WaitForExit();
                    compiler = new Process();
                    compiler.StartInfo = psi;
                    compiler.Start();
                }
                // Reached whether or not ngen.exe exists, so the version is recorded even when
                // nothing was compiled.
                Settings.Version = Process.GetCurrentProcess().MainModule.FileVersionInfo.FileVersion;
            }
            catch
            {
            }
        }

        private static string GetFrameworkVersion20()
        {
            // If this key is absent, rk is null and GetValueNames throws; the exception then
            // reaches Optimize's catch.
            RegistryKey rk = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\.NetFramework\Policy\v2.0");
            string version = "";

            string[] valueNames = rk.GetValueNames();

            int localversion = 0;
            foreach (string valueName in valueNames)
            {
                localversion = 0;
                // Keeps the last value name in enumeration order that parses as an int, not the
                // largest: names 1, 3, 2 give v2.0.2.
                if (valueName.Length > 0 && int.TryParse(valueName, out localversion))
                {
                    version = valueName;
                }
            }

            rk.Close();

            return "v2.0." + version;
        }
    }
}
