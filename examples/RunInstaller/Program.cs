using System;
using System.Collections;
using System.Configuration.Install;
using MRDSAutoLauncherInstallLibrary;

namespace RunInstaller
{
    /// <summary>
    /// Example of the installer class: does the installer host's part, as the setup would.
    /// Usage: RunInstaller [/u] TARGETDIR=/folder/the/setup/installed/to/
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            MRDSAutoLauncherInstaller installer = new MRDSAutoLauncherInstaller();
            installer.Context = new InstallContext(null, args);
            // Mono's InstallContext lowercases the values too: hand them on as given, as a setup does.
            foreach (string arg in args)
            {
                string[] pair = arg.Split(new[] { '=' }, 2);
                if (pair.Length == 2)
                {
                    installer.Context.Parameters[pair[0]] = pair[1];
                }
            }
            if (args.Length > 0 && args[0] == "/u")
            {
                installer.Uninstall(new Hashtable());
            }
            else
            {
                installer.Install(new Hashtable());
            }
        }
    }
}
