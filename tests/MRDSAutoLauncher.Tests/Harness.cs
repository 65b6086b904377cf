/*
 * Shared fixtures for the tests. Mrds points the registry at a private store under a temp Base,
 * creates both edition folders and registers editions. Package assembles .mrds bytes in the
 * launcher's layout. Run drives a program's Main on an STA thread and answers its dialogs from a
 * Windows Forms timer. A test calls Mrds.Register, builds and saves a Package, runs it through
 * Run.Launcher and reads what Run recorded. Parallel runs are turned off because every test shares
 * the registry, the current directory and Base.
 */
extern alias CommonLibrary;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using MRDSLauncher;
using Xunit;
using Lib = CommonLibrary::Common;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MRDSAutoLauncher.Tests
{
    /// <summary>
    /// Both editions of the MRDS stand-in (stubs/mrds/setup), in a registry of the tests' own.
    /// </summary>
    static class Mrds
    {
        /// <summary>
        /// Each test run gets a new folder name from a GUID, so files left by earlier runs are not
        /// seen.
        /// </summary>
        public static readonly string Base = Path.Combine(Path.GetTempPath(), "mrds-tests-" + Guid.NewGuid().ToString("N"));
        public static readonly string Standard = Base + @"\Microsoft Robotics Dev Studio 2008\";
        public static readonly string Express = Base + @"\Microsoft Robotics Dev Studio 2008 Express\";
        /// <summary>
        /// The value names under this key are the MRDS root folders; Register adds or removes the
        /// edition roots as value names.
        /// </summary>
        const string FoldersKey = @"SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\Folders";

        /// <summary>
        /// Runs once, before the first use of Mrds. The registry path must be set before any
        /// registry access. The setup script then runs once per edition, with an empty argument for
        /// Standard and "Express" for Express, to create the folders.
        /// </summary>
        static Mrds()
        {
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Base, "registry"));
            //--- Mono keeps HKEY_CURRENT_USER under the HOME that it started with: point that store here too
            typeof(RegistryKey).Assembly.GetType("Microsoft.Win32.KeyHandler").GetField("user_store", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, Path.Combine(Base, "user"));
            // The script is found five folders up from the test binaries' folder.
            string setup = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../stubs/mrds/setup"));
            foreach (string edition in new[] { "", "Express" })
            {
                // WaitForExit makes both edition folders exist before any test goes on.
                Process.Start(new ProcessStartInfo("bash", "\"" + setup + "\" \"" + Base + "\" " + edition) { UseShellExecute = false }).WaitForExit();
            }
        }

        /// <summary>
        /// Passing false for both leaves no edition registered. The launcher's stored default root
        /// is reset to empty on every call, so an answer kept by an earlier test does not carry
        /// over.
        /// </summary>
        public static void Register(bool standard, bool express)
        {
            RegistryKey folders = Registry.LocalMachine.CreateSubKey(FoldersKey);
            foreach (string root in new[] { Standard, Express })
            {
                if (root == Standard ? standard : express)
                {
                    folders.SetValue(root, "");
                }
                else
                {
                    // With false, DeleteValue does not throw for a missing value, so unregistering
                    // an edition twice is harmless.
                    folders.DeleteValue(root, false);
                }
            }
            Registry.CurrentUser.CreateSubKey(@"SOFTWARE\\MRDSAutoLauncher").SetValue("DefaultMRDSRootDirectory", "");
        }

        /// <summary>The lines that the stand-in programs wrote to launched.log in the Standard root, waiting for the first.</summary>
        public static string[] Launched()
        {
            string log = Standard + "launched.log";
            // Waits up to 50 × 100 ms = 5 s for the log to exist and end with a newline, that is,
            // until a whole line has been written.
            for (int i = 0; i < 50 && !(File.Exists(log) && File.ReadAllText(log).EndsWith("\n")); i++)
            {
                Thread.Sleep(100);
            }
            // If nothing was written in that time, an empty array is returned; deleting the log
            // means the next call sees only new launches.
            string[] lines = File.Exists(log) ? File.ReadAllLines(log) : new string[0];
            File.Delete(log);
            return lines;
        }
    }

    /// <summary>
    /// A .mrds package written with the Common library in the layout that LauncherForm.Unpack reads.
    /// </summary>
    class Package
    {
        /// <summary>
        /// One fixed local time is used for all three file times, so tests can compare a deployed
        /// file's times with it.
        /// </summary>
        public static readonly DateTime Time = new DateTime(2009, 3, 1, 12, 0, 0, DateTimeKind.Local);
        /// <summary>
        /// Each package deploys into its own folder under the root, so its files cannot collide
        /// with another test's.
        /// </summary>
        public readonly string Folder = @"tests\" + Guid.NewGuid().ToString("N") + @"\";
        public Lib.MRDSHeader Header = new Lib.MRDSHeader
        {
            FormatVersion = "1.0",
            PackageGUID = Guid.NewGuid().ToString(),
            PackageType = "DeployOnly (Without AutoRunning)",
            AutoRunningTarget = "",
            Manufacturer = "Test Maker",
            ManufacturerUrl = "http://maker.example",
            SerialNumberRequestUrl = "",
            PostEventCommand = ""
        };
        public string Copyright = "", SN = "", SecondKey = "";
        readonly Lib.AddtionalFileHeader files = new Lib.AddtionalFileHeader();
        readonly MemoryStream data = new MemoryStream();

        /// <summary>Adds a file under this package's own folder; an EXLINK entry is a URL.</summary>
        public Package Add(string path, string text = "text", string mode = "")
        {
            byte[] bytes = Encoding.ASCII.GetBytes(text);
            // A normal entry gets the package folder prepended and its bytes at the current end of
            // data. An EXLINK entry keeps its path, a URL, as given and gets size 0 and no bytes.
            // The next entry's StartPosition therefore does not move past a link.
            files.AdditionsList.Add(new Lib.EmbeddedFile
            {
                TargetName = Path.GetFileName(path),
                TargetPath = mode == "" ? Folder + path : path,
                CreationTime = Time,
                LastWriteTime = Time,
                LastAccessTime = Time,
                StartPosition = (int)data.Length,
                TargetSize = mode == "" ? bytes.Length : 0,
                EmbeddedMode = mode
            });
            if (mode == "")
            {
                data.Write(bytes, 0, bytes.Length);
            }
            // Returning this lets Add calls chain.
            return this;
        }

        public byte[] ToBytes()
        {
            byte[] header = Lib.SerializeHelper.Encode(Encoding.ASCII.GetBytes(Lib.SerializeHelper.ToXml(Header, typeof(Lib.MRDSHeader))), "", "");
            byte[] copyright = Copyright == "" ? new byte[0] : Lib.SerializeHelper.Encode(Encoding.ASCII.GetBytes(Copyright), "", "");
            byte[] list = Lib.SerializeHelper.Encode(Encoding.ASCII.GetBytes(Lib.SerializeHelper.ToXml(files, typeof(Lib.AddtionalFileHeader))), SN, SecondKey);
            MemoryStream package = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(package);
            // Three int lengths, then the three blocks, then the raw file data: the same layout
            // MakePackage writes.
            writer.Write(header.Length);
            writer.Write(copyright.Length);
            writer.Write(list.Length);
            writer.Write(header);
            writer.Write(copyright);
            writer.Write(list);
            writer.Write(data.ToArray());
            return package.ToArray();
        }

        public string Save()
        {
            // A new GUID name under Base makes each call write a new file.
            string file = Path.Combine(Mrds.Base, Guid.NewGuid().ToString("N") + ".mrds");
            File.WriteAllBytes(file, ToBytes());
            return file;
        }
    }

    /// <summary>
    /// Runs a program's Main on a Windows Forms thread and answers its dialogs as a user would:
    /// message boxes with Answer, ProductInfoUI with ProductInfo, and the launcher's window,
    /// once it is up, is read and closed with its Close button.
    /// </summary>
    class Run
    {
        /// <summary>
        /// Texts of the message boxes, in the order the timer found them.
        /// </summary>
        public readonly List<string> Messages = new List<string>();
        /// <summary>
        /// By default every message box is answered OK; tests replace this to answer Yes, No or
        /// Cancel.
        /// </summary>
        public Func<string, DialogResult> Answer = message => DialogResult.OK;
        public Action<ProductInfoUI> ProductInfo = info => Click(info, "buttonOK");
        /// <summary>
        /// Deployed and the label texts stay null unless the launcher's window was read, which
        /// tests use to tell that the program ended before showing it.
        /// </summary>
        public List<string> Deployed;
        public string Author, Url, Type, Target;
        /// <summary>
        /// Forms already handled, so each dialog is answered only once although the timer fires
        /// every 100 ms.
        /// </summary>
        readonly HashSet<Form> answered = new HashSet<Form>();

        public static Control Find(Control parent, string name)
        {
            // Single throws unless exactly one control in the tree has that name, so a missing or
            // doubled name fails the test.
            return parent.Controls.Find(name, true).Single();
        }

        public static void Click(Control parent, string button)
        {
            ((Button)Find(parent, button)).PerformClick();
        }

        public Run Launcher(params string[] args)
        {
            // The launcher runs with the Standard root as its current directory.
            Environment.CurrentDirectory = Path.Combine(Mrds.Base, "Microsoft Robotics Dev Studio 2008");
            // Starts the launcher assembly's entry point by reflection, as the program would start
            // with these arguments.
            return Main(() => typeof(LauncherForm).Assembly.EntryPoint.Invoke(null, new object[] { args }));
        }

        public Run Main(Action main)
        {
            Exception error = null;
            // The timer is created on the new thread, so its Tick runs on that thread's message
            // loop, which Application.Run and the modal dialogs pump while main runs.
            Thread thread = new Thread(() =>
            {
                using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer())
                {
                    timer.Interval = 100;
                    timer.Tick += Tick;
                    timer.Start();
                    try
                    {
                        main();
                    }
                    catch (TargetInvocationException ex)
                    {
                        // Reflection wraps what Main throws; the inner exception is kept and
                        // asserted null once the thread has ended.
                        error = ex.InnerException;
                    }
                }
            });
            // Windows Forms needs a single-threaded apartment thread.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            // A program stuck on a dialog that nobody answers ends the test here after 60 seconds.
            Assert.True(thread.Join(TimeSpan.FromSeconds(60)), "the program did not end");
            Assert.Null(error);
            return this;
        }

        void Tick(object sender, EventArgs e)
        {
            // Only forms that are neither disposed nor already answered are considered.
            Form[] forms = Application.OpenForms.Cast<Form>().Where(form => !form.IsDisposed && !answered.Contains(form)).ToArray();
            foreach (Form form in forms.Where(form => !(form is LauncherForm)))
            {
                answered.Add(form);
                if (form is ProductInfoUI)
                {
                    ProductInfo((ProductInfoUI)form);
                }
                else
                {
                    // The message box text is read from a private field of the runtime's message
                    // box form.
                    string message = (string)form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
                    Messages.Add(message);
                    // Setting DialogResult on a modal form closes it and makes its ShowDialog
                    // return that value.
                    form.DialogResult = Answer(message);
                }
            }
            //--- the launcher's window is up once its Load has ended and it has been shown
            if (forms.Length == 1 && forms[0] is LauncherForm && (bool)typeof(Form).GetField("shown_raised", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(forms[0]))
            {
                // The launcher is read only when it is the sole unanswered open form, so pending
                // dialogs are answered first.
                Form launcher = forms[0];
                answered.Add(launcher);
                // The list box items are the paths the launcher shows as deployed.
                Deployed = ((ListBox)Find(launcher, "listBox1")).Items.Cast<string>().ToList();
                Author = Find(launcher, "labelAuthor").Text;
                Url = Find(launcher, "labelManufacturerUrl").Text;
                Type = Find(launcher, "labelType").Text;
                Target = Find(launcher, "labelTarget").Text;
                // button1 is the launcher's Close button; closing the window lets Main return and
                // the thread end.
                Click(launcher, "button1");
            }
        }
    }
}
