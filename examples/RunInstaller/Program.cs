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
