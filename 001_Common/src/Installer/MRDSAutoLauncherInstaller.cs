/*
 * Runs as an installer custom action that, after the base install, copies PackageBuilder.exe from
 * the install target folder into the root and bin folders of each installation RegistryHelper can
 * find. Install reads TARGETDIR from the installer context and asks for both the Express and the
 * standard root. Only finding neither root counts as an error. Problems are shown in a message box
 * rather than thrown, so a failed copy neither aborts nor rolls back the installation.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;

using System.Windows.Forms;
using System.IO;
using Microsoft.Win32;

using Common;

namespace MRDSAutoLauncherInstallLibrary
{
    /// <summary>
    /// RunInstaller(true) lets installer tools, such as InstallUtil or a setup project's custom
    /// action, find and create this class.
    /// </summary>
    [RunInstaller(true)]
    public class MRDSAutoLauncherInstaller : System.Configuration.Install.Installer
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }

        public MRDSAutoLauncherInstaller()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Only the base uninstall runs, so copies of PackageBuilder.exe placed by Install are left
        /// in place.
        /// </summary>
        public override void Uninstall(IDictionary savedState)
        {
            base.Uninstall(savedState);
            return;
        }

        public override void Install(IDictionary savedState)
        {
            // The base install runs first, so its work is done before any copying starts.
            base.Install(savedState);

            string msg = string.Empty;

            try
            {
                // Each failed precondition only sets msg, and the message is shown once at the
                // end.
                if (this.Context.Parameters.Count > 0)
                {
                    if (this.Context.Parameters.ContainsKey("TARGETDIR"))
                    {
                        // TARGETDIR is used as a raw prefix, so it must end with a backslash for
                        // setupDir plus a file name to form a path.
                        string setupDir = this.Context.Parameters["TARGETDIR"];
                        string mrdsExpressRoot = RegistryHelper.GetMRDSExpressRootDirectory();
                        string mrdsStandardRoot = RegistryHelper.GetMRDSRootDirectory();

                        // Both lookups return string.Empty on failure, so this is the only error
                        // case; when just one edition is found, only that one gets the copies.
                        if (mrdsExpressRoot == string.Empty && mrdsStandardRoot == string.Empty)
                        {
                            // MRDS such directories couldn't be got which means MRDS installations are wrong 
                            // => error should pop up
                            msg = "Couldn't fina a Microsoft Robotics Developer Studio 2008. You should install 'Microsoft Robotics Developer Studio 2008 Express Edition' or 'Microsoft Robotics Developer Studio 2008 Standard Edition' before install MRDS Auto Launcher.";
                        }
                        else
                        {
                            if (mrdsExpressRoot == string.Empty)
                            {
                                //MRDS Express isn't installed

                            }
                            else
                            {
                                // Nothing is copied if the target folder lacks PackageBuilder.exe,
                                // and no message reports it.
                                if (File.Exists(setupDir + "PackageBuilder.exe"))
                                {
                                    // delete PackageBuilder.exe in MRDS Express's bin directory if exists
                                    if (File.Exists(mrdsExpressRoot + "bin\\PackageBuilder.exe"))
                                    {
                                        // File.Copy without the overwrite flag throws when the
                                        // target exists, so any old copy is deleted first.
                                        File.Delete(mrdsExpressRoot + "bin\\PackageBuilder.exe");
                                    }

                                    // copy PackageBuilder.exe to MRDS Express's bin directory
                                    File.Copy(setupDir + "PackageBuilder.exe", mrdsExpressRoot + "bin\\PackageBuilder.exe");

                                    // delete PackageBuilder.exe in MRDS Express's root directory if exists
                                    if (File.Exists(mrdsExpressRoot + "PackageBuilder.exe"))
                                    {
                                        File.Delete(mrdsExpressRoot + "PackageBuilder.exe");
                                    }

                                    // copy PackageBuilder.exe to MRDS Express's root directory
                                    File.Copy(setupDir + "PackageBuilder.exe", mrdsExpressRoot + "PackageBuilder.exe");
                                }

                            }

                            if (mrdsStandardRoot == string.Empty)
                            {
                                //MRDS Standard isn't installed

                            }
                            else
                            {
                                // The standard root gets the same two copies, the bin folder first
                                // and then the root.
                                if (File.Exists(setupDir + "PackageBuilder.exe"))
                                {
                                    // delete PackageBuilder.exe in MRDS Standard's bin directory if exists
                                    if (File.Exists(mrdsStandardRoot + "bin\\PackageBuilder.exe"))
                                    {
                                        File.Delete(mrdsStandardRoot + "bin\\PackageBuilder.exe");
                                    }

                                    // copy PackageBuilder.exe to MRDS Standard's bin directory
                                    File.Copy(setupDir + "PackageBuilder.exe", mrdsStandardRoot + "bin\\PackageBuilder.exe");

                                    // delete PackageBuilder.exe in MRDS Standard's root directory if exists
                                    if (File.Exists(mrdsStandardRoot + "PackageBuilder.exe"))
                                    {
                                        File.Delete(mrdsStandardRoot + "PackageBuilder.exe");
                                    }

                                    // copy PackageBuilder.exe to MRDS Standard's root directory
                                    File.Copy(setupDir + "PackageBuilder.exe", mrdsStandardRoot + "PackageBuilder.exe");
                                }
                            }
                        }

                    }
                    else
                    {
                        msg = "Error in Target directory. MRDS Auto Launcher was not installed successfully.";
                    }
                }
                else
                {
                    msg = "Error in Installer Context. MRDS Auto Launcher was not installed successfully.";
                }

                // msg stays empty on success, so no box appears then.
                if (msg != string.Empty)
                {
                    MessageBox.Show(msg);
                }

            }
            catch (Exception exp)
            {
                // Any exception, such as access denied on a copy, is shown in full and swallowed;
                // copies made before it stay in place.
                MessageBox.Show(exp.ToString());
                return;
            }

        }
    }
}
