using System;
using System.Windows.Forms;

namespace MRDSLauncher
{
    static class Program
    {
        /// <summary>
        /// The main entry point of MRDS Auto Launcher: args[0] is the .mrds package file to open.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new LauncherForm(args));
        }
    }
}
