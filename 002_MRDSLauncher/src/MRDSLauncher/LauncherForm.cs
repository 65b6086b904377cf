using Common;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace MRDSLauncher
{
    public partial class LauncherForm : Form
    {

        /// <summary>
        /// Command-line arguments; only the first is read, as the package path.
        /// </summary>
        private string[] _args;
        /// <summary>
        /// Highest package format version this launcher accepts. The header's FormatVersion is
        /// parsed as a double with the invariant culture and compared against it: "1.0" passes,
        /// "1.5" is rejected with a prompt to update, and text that does not parse is reported as a
        /// bad format.
        /// </summary>
        private double MRDS_FORMAT_NUMBER_OF_THIS_LAUNCHER = 1.0;
        /// <summary>
        /// Installation root chosen in LauncherForm_Load. Every target path, tool path and working
        /// directory is derived from it, and target paths are appended to it by plain string
        /// concatenation with no separator added.
        /// </summary>
        string _MRDSRootDirectory = @"";
        /// <summary>
        /// Path of the package being processed; an empty string means none was given or the given
        /// path did not exist.
        /// </summary>
        string _targetFile = @"";

        /// <summary>
        /// Only keeps the arguments; all the work starts later in LauncherForm_Load.
        /// </summary>
        public LauncherForm(string[] args)
        {
            InitializeComponent();
            _args = args;
        }

        /// <summary>
        /// Processes _targetFile in stream order, since each block can only be read after the ones
        /// before it. nFileSize starts at the file length and is reduced by every block consumed,
        /// and a block is read only if that many bytes remain, so a short file skips the later
        /// blocks instead of reading past the end. Each fatal check closes the form, calls
        /// Application.Exit and returns; the return is what stops this method, because Exit returns
        /// to its caller.
        /// </summary>
        private void Unpack()
        {
            // These default instances are what later steps see when their block is too short to be
            // read.
            MRDSHeader mrdsHeader = new MRDSHeader();
            AddtionalFileHeader targetHeader = new AddtionalFileHeader();

            // Collect, in turn, the .csproj files written (migrated afterwards), link entries to
            // fetch with UnpackExternal, and existing files whose metadata differs from the
            // package (for the overwrite prompt).
            List<string> _listExtractedDssProj = new List<string>();
            List<string> _listExternalLink = new List<string>();
            List<string> _listOverwrtie = new List<string>();

            // Reset the list and target labels so a second Unpack from the Open button does not
            // show the previous package's values.
            listBox1.Items.Clear();

            labelTarget.Text = "-";
            labelPath.Text = "-";
            labelType.Text = "-";

            if (_targetFile != @"")
            {
                string writerRelativePath = System.IO.Path.GetDirectoryName(_targetFile);
                string _SN = string.Empty;
                string _SecondKey = string.Empty;

                // The file length drives the remaining-bytes bookkeeping below.
                System.IO.FileInfo fi = new System.IO.FileInfo(_targetFile);
                long nFileSize = fi.Length;

                using (FileStream fs = new FileStream(_targetFile, FileMode.Open, FileAccess.Read))
                using (BinaryReader binReader = new BinaryReader(fs))
                {
                    // The three block sizes stay zero when the file is too short to hold them.
                    int mrdsPackageSize = 0;
                    int serialNumberSize = 0;
                    int encryptedFilesInfoSize = 0;

                    //+++ $1. Calculate data Length 
                    //--- MRDSPackage info size
                    if (nFileSize >= 4)
                    {
                        mrdsPackageSize = binReader.ReadInt32();
                        nFileSize -= 4;
                    }
                    //--- SerialNumber size
                    if (nFileSize >= 4)
                    {
                        serialNumberSize = binReader.ReadInt32();
                        nFileSize -= 4;
                    }
                    //--- Encrypted data size
                    if (nFileSize >= 4)
                    {
                        encryptedFilesInfoSize = binReader.ReadInt32();
                        nFileSize -= 4;
                    }
                    //--- $end.

                    //+++ $2. Copyright & MRDSHeader Processing 
                    //--- MRDS Header 
                    if (nFileSize >= mrdsPackageSize)
                    {

                        // The header block is decoded with empty keys and read as UTF-8 XML into
                        // MRDSHeader; only the file table can depend on a serial number.
                        byte[] descyptMsrdsHeader = SerializeHelper.Decode(binReader.ReadBytes(mrdsPackageSize), string.Empty, string.Empty);
                        mrdsHeader = (MRDSHeader)SerializeHelper.FromXml(Encoding.UTF8.GetString(descyptMsrdsHeader), typeof(MRDSHeader));

                        // An empty version is treated as a malformed package and ends the program.
                        if (mrdsHeader.FormatVersion == string.Empty)
                        {
                            MessageBox.Show("This mrds file does not have correct msrds format.");
                            Close();
                            System.Windows.Forms.Application.Exit();
                            return;
                        }

                        // A null or non-numeric version makes Double.Parse throw, which lands in
                        // the catch below and is reported the same way as an empty one.
                        try
                        {
                            // The invariant culture keeps "1.0" parsing as one regardless of the
                            // user's decimal separator.
                            if (System.Double.Parse(mrdsHeader.FormatVersion, System.Globalization.CultureInfo.InvariantCulture) > MRDS_FORMAT_NUMBER_OF_THIS_LAUNCHER)
                            {
                                MessageBox.Show("This mrds file need higher MRDS Auto Launcher. Please install latest version of MRDS Launcher from the http://www.brataro.net.");
                                string targetUrl = "http://www.brataro.net";
                                // Opens the site through the shell before exiting; a failure to
                                // open it is only shown, and the exit still happens.
                                ProcessStartInfo info = new ProcessStartInfo(targetUrl);
                                try
                                {
                                    Process.Start(info);
                                }
                                catch (Exception ex)
                                {
                                    MessageBox.Show(ex.ToString());
                                }
                                Close();
                                System.Windows.Forms.Application.Exit();
                                return;
                            }
                        }
                        catch
                        {
                            MessageBox.Show("This mrds file does not have correct msrds format.");
                            Close();
                            System.Windows.Forms.Application.Exit();
                            return;
                        }

                        // Deploy-only packages keep the window visible to show the file list;
                        // packages that launch something start minimized.
                        if (mrdsHeader.PackageType == "DeployOnly (Without AutoRunning)")
                        {
                            this.WindowState = FormWindowState.Normal;
                        }
                        else
                        {
                            this.WindowState = FormWindowState.Minimized;
                        }
                        labelAuthor.Text = mrdsHeader.Manufacturer;
                        labelManufacturerUrl.Text = mrdsHeader.ManufacturerUrl;
                        labelType.Text = mrdsHeader.PackageType;
                        // For these types AutoRunningTarget is a path under the root: for
                        // "samples\a\b.xml" the labels show "b.xml" and "\samples\a\". A contract
                        // target gets only its file name shown, and the path label stays "-".
                        if (mrdsHeader.PackageType == "VPL (AutoRunning)" ||
                            mrdsHeader.PackageType == "Manifest (AutoRunning)" ||
                                mrdsHeader.PackageType == "SimulationState (AutoRunning)" ||
                                mrdsHeader.PackageType == "DLL (AutoRunning)")
                        {
                            labelTarget.Text = System.IO.Path.GetFileName(mrdsHeader.AutoRunningTarget);
                            labelPath.Text = @"\" + System.IO.Path.GetDirectoryName(mrdsHeader.AutoRunningTarget) + @"\";
                        }
                        else if (mrdsHeader.PackageType == "Contract (AutoRunning)")
                        {
                            labelTarget.Text = System.IO.Path.GetFileName(mrdsHeader.AutoRunningTarget);
                        }
                        // Subtracted only when the header block was read; a short file leaves
                        // nFileSize unchanged and the header at its defaults.
                        nFileSize -= mrdsPackageSize;
                    }

                    //--- Copyright string
                    string descryptedCopyright = string.Empty;
                    if (serialNumberSize > 0)
                    {
                        if (nFileSize >= serialNumberSize)
                        {
                            //--- Read buffer from fileStream
                            byte[] descyptCopyrightStr = SerializeHelper.Decode(binReader.ReadBytes(serialNumberSize), string.Empty, string.Empty);
                            descryptedCopyright = Encoding.ASCII.GetString(descyptCopyrightStr);
                            nFileSize -= serialNumberSize;
                        }
                    }
                    //--- $end.
                    //+++ $2. End

                    //+++ $3. SerialNumber Process 
                    string _buttonResult = string.Empty;
                    if (mrdsHeader.IsSerialNumberNeeded || mrdsHeader.IsSecondKeyNeeded || descryptedCopyright != string.Empty)
                    {
                        RegistryKey rk = RegistryHelper.QueryFromPackGUID(mrdsHeader.PackageGUID);
                        if (rk != null)
                        {
                            // Value names other than SN and SecondKey are ignored; a missing value
                            // leaves its key as an empty string.
                            foreach (string key in rk.GetValueNames())
                            {
                                if (key == "SN")
                                {
                                    _SN = (string)rk.GetValue(key);
                                }
                                else if (key == "SecondKey")
                                {
                                    _SecondKey = (string)rk.GetValue(key);
                                }
                            }
                        }
                        else
                        {
                            // The form is restored while the dialog is up and minimized again
                            // afterwards unless the package is deploy-only, matching the state
                            // chosen from the header.
                            this.WindowState = FormWindowState.Normal;
                            //--- ProductInfoUI for SerialNumbers and Copyright check
                            ProductInfoUI pinfo = new ProductInfoUI();
                            pinfo.SetCopyright(mrdsHeader.Manufacturer, mrdsHeader.ManufacturerUrl, descryptedCopyright);
                            pinfo.SetEnable(mrdsHeader.IsSerialNumberNeeded, mrdsHeader.IsSecondKeyNeeded, mrdsHeader.SerialNumberRequestUrl);
                            // Modal: the entered keys and the pressed button are read back from
                            // the dialog's fields only after it closes.
                            pinfo.ShowDialog();
                            _SN = pinfo._SN;
                            _SecondKey = pinfo._SecondKey;
                            _buttonResult = pinfo._ButtonRes;
                            pinfo.Dispose();
                            pinfo = null;
                            if (mrdsHeader.PackageType != "DeployOnly (Without AutoRunning)")
                            {
                                this.WindowState = FormWindowState.Minimized;
                            }
                        }

                        //--- if click 'Cancel' -> Close
                        if (_buttonResult == "Cancel")
                        {
                            // Cancel in the dialog ends the program before any file is touched.
                            Close();
                            System.Windows.Forms.Application.Exit();
                            return;
                        }
                    }
                    //--- $end.
                    //+++ $3. End

                    //+++ $4. TargetHeader Process 
                    if (nFileSize >= encryptedFilesInfoSize)
                    {
                        //--- verify Serialnumber & Decode AdditionalFileHeader 
                        byte[] decyptedTargetHeader = null;
                        // With a serial or second key required, the file table is decoded with the
                        // entered keys; otherwise with empty keys. A null result is treated as a
                        // wrong key.
                        if (mrdsHeader.IsSerialNumberNeeded || mrdsHeader.IsSecondKeyNeeded)
                        {
                            decyptedTargetHeader = SerializeHelper.Decode(binReader.ReadBytes(encryptedFilesInfoSize), _SN, _SecondKey);
                        }
                        else
                        {
                            decyptedTargetHeader = SerializeHelper.Decode(binReader.ReadBytes(encryptedFilesInfoSize), string.Empty, string.Empty);
                        }

                        if (decyptedTargetHeader == null)
                        {
                            MessageBox.Show("Serial number is not correct. Please check your Serial Number or Secondary Key String.");
                            Close();
                            System.Windows.Forms.Application.Exit();
                            return;
                        }
                        else
                        {
                            if (mrdsHeader.IsSerialNumberNeeded || mrdsHeader.IsSecondKeyNeeded)
                            {
                                RegistryHelper.StoreSerialNumber(mrdsHeader.PackageGUID, _SN, _SecondKey);
                            }
                            if (descryptedCopyright != string.Empty)
                            {
                                RegistryHelper.StoreCopyrightCheck(mrdsHeader.PackageGUID);
                            }
                            // The decoded table is UTF-8 XML listing each entry's relative path,
                            // size, timestamps and mode; its order is also the order in which the
                            // file bodies follow in the stream.
                            targetHeader = (AddtionalFileHeader)SerializeHelper.FromXml(Encoding.UTF8.GetString(decyptedTargetHeader), typeof(AddtionalFileHeader));
                            nFileSize -= encryptedFilesInfoSize;
                        }
                    }
                    //--- $end.
                    if (targetHeader.AdditionsList.Count == 0)
                    {
                        // Shown when the table lists nothing; both loops then do nothing and the
                        // flow goes straight to migration, links and launch.
                        listBox1.Items.Add("None of additional files");
                    }
                    //--- overwrite confirm
                    foreach (EmbeddedFile efile in targetHeader.AdditionsList)
                    {
                        // This first pass only inspects: it writes nothing and reads no bytes, so
                        // the stream position stays at the first file body.
                        string targetFile = _MRDSRootDirectory + efile.TargetPath;
                        //--- External link Processed in Only one loop 
                        if (efile.EmbeddedMode == string.Empty)
                        {
                            // Entries with an empty mode are embedded files; each full path must
                            // resolve inside the root, otherwise the whole package is rejected
                            // before any file is written.
                            if (!IsInMRDSRootDirectory(targetFile))
                            {
                                MessageBox.Show("This mrds file does not have correct msrds format.");
                                Close();
                                System.Windows.Forms.Application.Exit();
                                return;
                            }
                            // An existing file counts as changed if its creation time, last write
                            // time or length differs from the table; only these go into the
                            // overwrite prompt.
                            if (System.IO.File.Exists(targetFile))
                            {
                                FileInfo fileInfo = new FileInfo(targetFile);
                                DateTime dtCreationTime = System.IO.File.GetCreationTime(targetFile);
                                DateTime dtLastWriteTime = System.IO.File.GetLastWriteTime(targetFile);
                                if (dtCreationTime != efile.CreationTime || dtLastWriteTime != efile.LastWriteTime || fileInfo.Length != efile.TargetSize)
                                {
                                    _listOverwrtie.Add(targetFile);
                                }
                            }
                        }
                        else if (efile.EmbeddedMode == "EXLINK")
                        {
                            // EXLINK entries carry no bytes in this package, and TargetPath is
                            // kept as the location for UnpackExternal. Entries with any other mode
                            // are skipped in both passes.
                            _listExternalLink.Add(efile.TargetPath);
                        }
                    }
                    //--- overwrite confirm        
                    bool bAccessUserAlloted = false;
                    // One answer covers every changed file. Up to five are listed by path relative
                    // to the root, e.g. root "C:\MRDS\" and "C:\MRDS\bin\a.dll" gives "bin\a.dll";
                    // six or more are reported only as a count.
                    if (_listOverwrtie.Count > 0)
                    {
                        string overwriteMsg = "";
                        if (_listOverwrtie.Count <= 5)
                        {
                            foreach (string str in _listOverwrtie)
                            {
                                overwriteMsg += System.Environment.NewLine + str.Substring(_MRDSRootDirectory.Length, str.Length - _MRDSRootDirectory.Length);
                            }
                            overwriteMsg = "Do you want to overwrite below files:" + overwriteMsg;
                        }
                        else
                        {
                            overwriteMsg = "Do you want to overwrite " + _listOverwrtie.Count.ToString() + " files";
                        }

                        // No leaves the changed files as they are; files that do not exist yet are
                        // still written.
                        if (MessageBox.Show(overwriteMsg, "Confirm to overwrite", MessageBoxButtons.YesNo) == DialogResult.Yes)
                        {
                            bAccessUserAlloted = true;
                        }
                        else
                        {
                            bAccessUserAlloted = false;
                        }
                    }

                    //--- Unpack file & output
                    foreach (EmbeddedFile efile in targetHeader.AdditionsList)
                    {
                        // The second pass walks the same list in the same order, which keeps the
                        // reads aligned with the bodies stored one after another in the stream.
                        if (efile.EmbeddedMode == string.Empty)
                        {
                            listBox1.Items.Add(efile.TargetPath);
                            //--- Extract EmbeddedFile from binary from this if-sentence
                            if (nFileSize >= efile.TargetSize)
                            {
                                //--- Get binary data from fileStream
                                byte[] fileByte = binReader.ReadBytes(efile.TargetSize);

                                //--- Output data to real file 
                                writerRelativePath = System.IO.Path.GetDirectoryName(_MRDSRootDirectory + efile.TargetPath);
                                // The body has already been read before the write decision, so a
                                // skipped file still consumes its bytes and reduces nFileSize;
                                // reading only when writing would shift every later file.
                                if (!Directory.Exists(writerRelativePath))
                                {
                                    // Creates any missing parent folders for the target under the
                                    // root.
                                    System.IO.Directory.CreateDirectory(writerRelativePath);
                                }
                                string targetFile = _MRDSRootDirectory + efile.TargetPath;

                                //---file existence check
                                bool writeFile = false;
                                // An identical file (both timestamps and length equal) is never
                                // rewritten, a differing one only if the prompt was answered Yes,
                                // and a missing one always.
                                if (System.IO.File.Exists(targetFile))
                                {
                                    FileInfo fileInfo = new FileInfo(targetFile);
                                    DateTime dtCreationTime = System.IO.File.GetCreationTime(targetFile);
                                    DateTime dtLastWriteTime = System.IO.File.GetLastWriteTime(targetFile);
                                    if (dtCreationTime == efile.CreationTime && dtLastWriteTime == efile.LastWriteTime && fileInfo.Length == efile.TargetSize)
                                    {
                                        writeFile = false;
                                    }
                                    else if (bAccessUserAlloted == true)//--- confirm overwrite 
                                    {
                                        writeFile = true;
                                    }
                                    else
                                    {
                                        writeFile = false;
                                    }
                                }
                                else
                                {
                                    writeFile = true;
                                }

                                if (writeFile)
                                {
                                    //--- write file
                                    System.IO.File.WriteAllBytes(targetFile, fileByte);
                                    //--- adjust file information
                                    System.IO.File.SetCreationTime(targetFile, efile.CreationTime);
                                    // Timestamps are restored after writing, since writing the
                                    // file gives it new ones; they are what the identity check
                                    // compares on the next run.
                                    System.IO.File.SetLastWriteTime(targetFile, efile.LastWriteTime);
                                    System.IO.File.SetLastAccessTime(targetFile, efile.LastAccessTime);
                                    // Only .csproj files written in this run are queued for
                                    // migration; the extension test is case-sensitive.
                                    if (System.IO.Path.GetExtension(targetFile) == ".csproj")
                                    {
                                        _listExtractedDssProj.Add(targetFile);
                                    }
                                }
                                nFileSize -= efile.TargetSize;
                            }
                        }
                    }
                }

                // Migration runs after the package stream is closed and blocks the form: each
                // project's folder is passed, quoted, to bin\dssprojectmigration.exe with the root
                // as working directory, and the loop polls every 100 ms until the tool exits.
                if (_listExtractedDssProj.Count > 0)
                {
                    //--- migrate csproj
                    foreach (string str in _listExtractedDssProj)
                    {
                        string path = @"bin\dssprojectmigration.exe";
                        string arg = @"""" + System.IO.Path.GetDirectoryName(str) + @"""";
                        ProcessStartInfo launcherStartInfo = new ProcessStartInfo(path, arg);
                        launcherStartInfo.WorkingDirectory = _MRDSRootDirectory;
                        try
                        {
                            Process newProcess = Process.Start(launcherStartInfo);
                            //--- wait untill program exit
                            while (true)
                            {
                                if (newProcess.HasExited == true)
                                {
                                    // Then every .bak file in that project folder is deleted,
                                    // whether or not the tool created it.
                                    foreach (string s in System.IO.Directory.GetFiles(System.IO.Path.GetDirectoryName(str)))
                                    {
                                        if (System.IO.Path.GetExtension(s) == ".bak")
                                        {
                                            System.IO.File.Delete(s);
                                        }
                                    }
                                    break;//--- while exit
                                }
                                System.Threading.Thread.Sleep(100);
                            }
                        }
                        catch (Exception e)
                        {
                            // A tool that fails to start is reported and the next project is still
                            // tried.
                            MessageBox.Show(e.ToString());
                        }
                    }
                }

                //--- Download external mrds files 
                if (_listExternalLink.Count > 0)
                {
                    // Each link is listed in brackets and the message loop is pumped so the entry
                    // is painted before UnpackExternal blocks the UI thread on the download.
                    foreach (string extPath in _listExternalLink)
                    {
                        listBox1.Items.Add("[ " + extPath + " ]");
                        Application.DoEvents();
                        Application.DoEvents();
                        Application.DoEvents();
                        Thread.Sleep(100);
                        UnpackExternal(extPath);
                    }
                }

                // The launch happens after all links are fetched, so files from linked packages
                // are in place first; deploy-only packages launch nothing.
                if (mrdsHeader.PackageType != "DeployOnly (Without AutoRunning)")
                {
                    LaunchTarget(mrdsHeader);
                }

                // A non-empty post-event command from the header is run only after the user
                // confirms it, through the shell with the root as working directory, and is not
                // waited for.
                if (mrdsHeader.PostEventCommand != string.Empty &&
                    MessageBox.Show("Do you want to run below command:" + System.Environment.NewLine + mrdsHeader.PostEventCommand, "Confirm to run", MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    ProcessStartInfo launcherStartInfo = new ProcessStartInfo(mrdsHeader.PostEventCommand);
                    launcherStartInfo.WorkingDirectory = _MRDSRootDirectory;
                    try
                    {
                        Process newProcess = Process.Start(launcherStartInfo);
                    }
                    catch (Exception e)
                    {
                        MessageBox.Show(e.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Repeats Unpack's layout for a package read from the location in a link entry, but
        /// without remaining-size bookkeeping, since the stream's length is not read. Its errors
        /// show a message and return, so Unpack continues with the next link and still launches its
        /// own target. No serial number is asked for here: the file table is always decoded with
        /// empty keys.
        /// </summary>
        private void UnpackExternal(string extPath)
        {
            List<string> _listExtractedDssProj = new List<string>();
            List<string> _listExternalLink = new List<string>();
            List<string> _listOverwrtie = new List<string>();

            MRDSHeader _mrdsHeader = new MRDSHeader();
            AddtionalFileHeader _targetHeader = new AddtionalFileHeader();

            //--- Read Extranl File Package from Website 
            if (extPath != "")
            {
                try
                {
                    // OpenRead gives a forward-only stream, so the blocks are read strictly in
                    // order, as in Unpack.
                    using (System.Net.WebClient wc = new System.Net.WebClient())
                    using (Stream stream = wc.OpenRead(extPath))
                    using (BinaryReader binReader = new BinaryReader(stream))
                    {
                        int mrdsPackageSize = 0;
                        int serialNumberSize = 0;
                        int encryptedFilesInfoSize = 0;

                        mrdsPackageSize = binReader.ReadInt32();
                        serialNumberSize = binReader.ReadInt32();
                        encryptedFilesInfoSize = binReader.ReadInt32();

                        byte[] binBuffer = SerializeHelper.Decode(binReader.ReadBytes(mrdsPackageSize), string.Empty, string.Empty);
                        _mrdsHeader = (MRDSHeader)SerializeHelper.FromXml(Encoding.UTF8.GetString(binBuffer), typeof(MRDSHeader));
                        if (_mrdsHeader.FormatVersion == string.Empty)
                        {
                            MessageBox.Show("External mrds file does not have correct msrds format.");
                            return;
                        }

                        try
                        {
                            if (System.Double.Parse(_mrdsHeader.FormatVersion, System.Globalization.CultureInfo.InvariantCulture) > MRDS_FORMAT_NUMBER_OF_THIS_LAUNCHER)
                            {
                                MessageBox.Show("External mrds file need higher MRDS Auto Launcher. Please install latest version of MRDS Launcher.");
                                return;
                            }
                        }
                        catch
                        {
                            MessageBox.Show("External mrds file does not have correct msrds format.");
                            return;
                        }

                        string descryptedCopyright = string.Empty;
                        if (serialNumberSize > 0)
                        {
                            //--- Read buffer from fileStream
                            byte[] descyptCopyrightStr = SerializeHelper.Decode(binReader.ReadBytes(serialNumberSize), string.Empty, string.Empty);
                            descryptedCopyright = Encoding.ASCII.GetString(descyptCopyrightStr);
                        }
                        //--- verify Serialnumber & Decode AdditionalFileHeader 

                        byte[] decyptedTargetHeader = decyptedTargetHeader = SerializeHelper.Decode(binReader.ReadBytes(encryptedFilesInfoSize), string.Empty, string.Empty);

                        // A null decode is taken to mean the table is protected by keys, which
                        // this path cannot supply.
                        if (decyptedTargetHeader == null)
                        {
                            MessageBox.Show("External mrds file needs serial number or secondary key string");
                            return;
                        }
                        _targetHeader = (AddtionalFileHeader)SerializeHelper.FromXml(Encoding.UTF8.GetString(decyptedTargetHeader), typeof(AddtionalFileHeader));

                        // Same inspection pass as in Unpack, with the same root check and change
                        // test.
                        foreach (EmbeddedFile efile in _targetHeader.AdditionsList)
                        {
                            string targetFile = _MRDSRootDirectory + efile.TargetPath;
                            if (efile.EmbeddedMode == string.Empty)
                            {
                                if (!IsInMRDSRootDirectory(targetFile))
                                {
                                    MessageBox.Show("External mrds file does not have correct msrds format.");
                                    return;
                                }
                                if (System.IO.File.Exists(targetFile))
                                {
                                    FileInfo fileInfo = new FileInfo(targetFile);
                                    DateTime dtCreationTime = System.IO.File.GetCreationTime(targetFile);
                                    DateTime dtLastWriteTime = System.IO.File.GetLastWriteTime(targetFile);
                                    if (dtCreationTime != efile.CreationTime || dtLastWriteTime != efile.LastWriteTime || fileInfo.Length != efile.TargetSize)
                                    {
                                        _listOverwrtie.Add(targetFile);
                                    }
                                }
                            }
                            else if (efile.EmbeddedMode == "EXLINK")
                            {
                                _listExternalLink.Add(efile.TargetPath);
                            }
                        }
                        //--- overwrite confirm        
                        bool bAccessUserAlloted = false;
                        // Each linked package gets its own prompt; the answer does not carry over
                        // to or from the main package.
                        if (_listOverwrtie.Count > 0)
                        {
                            string overwriteMsg = "";
                            if (_listOverwrtie.Count <= 5)
                            {
                                foreach (string str in _listOverwrtie)
                                {
                                    overwriteMsg += System.Environment.NewLine + str.Substring(_MRDSRootDirectory.Length, str.Length - _MRDSRootDirectory.Length);
                                }
                                overwriteMsg = "Do you want to overwrite below files:" + overwriteMsg;
                            }
                            else
                            {
                                overwriteMsg = "Do you want to overwrite " + _listOverwrtie.Count.ToString() + " files";
                            }

                            if (MessageBox.Show(overwriteMsg, "Confirm to overwrite", MessageBoxButtons.YesNo) == DialogResult.Yes)
                            {
                                bAccessUserAlloted = true;
                            }
                            else
                            {
                                bAccessUserAlloted = false;
                            }
                        }
                        //--- Unpack file & output
                        foreach (EmbeddedFile efile in _targetHeader.AdditionsList)
                        {
                            // Bodies are read in table order, each before its write decision,
                            // exactly as in Unpack.
                            if (efile.EmbeddedMode == string.Empty)
                            {
                                listBox1.Items.Add(efile.TargetPath);
                                //--- Extract EmbeddedFile from binary from this if-sentence

                                //--- Get binary data from fileStream
                                byte[] fileByte = binReader.ReadBytes(efile.TargetSize);

                                //--- Output data to real file 
                                string writerRelativePath = System.IO.Path.GetDirectoryName(_MRDSRootDirectory + efile.TargetPath);
                                if (!Directory.Exists(writerRelativePath))
                                {
                                    System.IO.Directory.CreateDirectory(writerRelativePath);
                                }
                                string targetFile = _MRDSRootDirectory + efile.TargetPath;

                                //---file existence check
                                bool writeFile = false;
                                if (System.IO.File.Exists(targetFile))
                                {
                                    FileInfo fileInfo = new FileInfo(targetFile);
                                    DateTime dtCreationTime = System.IO.File.GetCreationTime(targetFile);
                                    DateTime dtLastWriteTime = System.IO.File.GetLastWriteTime(targetFile);
                                    if (dtCreationTime == efile.CreationTime && dtLastWriteTime == efile.LastWriteTime && fileInfo.Length == efile.TargetSize)
                                    {
                                        writeFile = false;
                                    }
                                    else if (bAccessUserAlloted == true)//--- confirm overwrite 
                                    {
                                        writeFile = true;
                                    }
                                    else
                                    {
                                        writeFile = false;
                                    }
                                }
                                else
                                {
                                    writeFile = true;
                                }

                                if (writeFile)
                                {
                                    //--- write file
                                    System.IO.File.WriteAllBytes(targetFile, fileByte);
                                    //--- adjust file information
                                    System.IO.File.SetCreationTime(targetFile, efile.CreationTime);
                                    System.IO.File.SetLastWriteTime(targetFile, efile.LastWriteTime);
                                    System.IO.File.SetLastAccessTime(targetFile, efile.LastAccessTime);
                                    if (System.IO.Path.GetExtension(targetFile) == ".csproj")
                                    {
                                        _listExtractedDssProj.Add(targetFile);
                                    }
                                }
                            }
                        }
                    }

                    // Projects from a linked package are migrated here, inside the outer try,
                    // after its stream is closed.
                    if (_listExtractedDssProj.Count > 0)
                    {
                        //--- migrate csproj
                        foreach (string str in _listExtractedDssProj)
                        {
                            string path = @"bin\dssprojectmigration.exe";
                            string arg = @"""" + System.IO.Path.GetDirectoryName(str) + @"""";
                            ProcessStartInfo launcherStartInfo = new ProcessStartInfo(path, arg);
                            launcherStartInfo.WorkingDirectory = _MRDSRootDirectory;
                            try
                            {
                                Process newProcess = Process.Start(launcherStartInfo);
                                //--- wait untill program exit
                                while (true)
                                {
                                    if (newProcess.HasExited == true)
                                    {
                                        foreach (string s in System.IO.Directory.GetFiles(System.IO.Path.GetDirectoryName(str)))
                                        {
                                            if (System.IO.Path.GetExtension(s) == ".bak")
                                            {
                                                System.IO.File.Delete(s);
                                            }
                                        }
                                        break;//--- while exit
                                    }
                                    System.Threading.Thread.Sleep(100);
                                }
                            }
                            catch (Exception e)
                            {
                                MessageBox.Show(e.ToString());
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // Download or parse failures are only reported; files already written are left
                    // in place.
                    MessageBox.Show(e.ToString());
                }
            }
        }

        //--- a package's file is written only inside the MRDS root directory
        private bool IsInMRDSRootDirectory(string targetFile)
        {
            // Both sides go through GetFullPath, so ".." segments are resolved before the prefix
            // test: with root "C:\MRDS\", "C:\MRDS\bin\..\x.dll" passes, while "C:\MRDS\..\x.dll"
            // becomes "C:\x.dll" and fails. Case is ignored.
            return System.IO.Path.GetFullPath(targetFile).StartsWith(System.IO.Path.GetFullPath(_MRDSRootDirectory), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Runs once as the form loads and does all the work: choose the root, then unpack the
        /// package named on the command line.
        /// </summary>
        private void LauncherForm_Load(object sender, EventArgs e)
        {
            string mrdsRootPath = RegistryHelper.GetMRDSRootDirectory();
            string mrdsExpressRootPath = RegistryHelper.GetMRDSExpressRootDirectory();

            // Only the Standard root registered: use it; only the Express root: use that one.
            if (!string.IsNullOrEmpty(mrdsRootPath) && string.IsNullOrEmpty(mrdsExpressRootPath))
            {
                _MRDSRootDirectory = mrdsRootPath;
            }
            else if (string.IsNullOrEmpty(mrdsRootPath) && !string.IsNullOrEmpty(mrdsExpressRootPath))
            {
                _MRDSRootDirectory = mrdsExpressRootPath;
            }
            else if (!string.IsNullOrEmpty(mrdsRootPath) && !string.IsNullOrEmpty(mrdsExpressRootPath))
            {
                // Both editions present: a stored default wins if that folder still exists;
                // otherwise the user chooses, Yes for Express and No for Standard, and the choice
                // is saved as the new default. Cancel exits.
                bool bUserDefaultChecking = true;
                string _defaultMRDSRootDirectory = RegistryHelper.GetDefaultMRDSRootDirectory();

                if (!string.IsNullOrEmpty(_defaultMRDSRootDirectory) && Directory.Exists(_defaultMRDSRootDirectory))
                {
                    _MRDSRootDirectory = _defaultMRDSRootDirectory;
                    bUserDefaultChecking = false;
                }

                if (bUserDefaultChecking)
                {
                    string langStatusMsg = "Do you want to set MRDS Express Edition as a defualt program?";
                    langStatusMsg += System.Environment.NewLine + "If you choose 'No', MRDS Standard Edition will be set as a defualt program";
                    DialogResult result = MessageBox.Show(langStatusMsg, "Default MRDS Edition Selection", MessageBoxButtons.YesNoCancel);
                    if (result == DialogResult.Cancel)
                    {
                        MessageBox.Show("You should select one among the two MRDS editions");
                        System.Windows.Forms.Application.Exit();
                        return;
                    }
                    else if (result == DialogResult.Yes)
                    {
                        _MRDSRootDirectory = mrdsExpressRootPath;
                        RegistryHelper.WriteDefaultMRDSRootDirectory(mrdsExpressRootPath);
                    }
                    else
                    {
                        _MRDSRootDirectory = mrdsRootPath;
                        RegistryHelper.WriteDefaultMRDSRootDirectory(mrdsRootPath);
                    }
                }
            }
            else
            {
                // Neither root is registered, so there is nowhere to deploy to.
                MessageBox.Show("You need to install Microsoft Robotics Developer Studio in order to open MRDS package file");
                System.Windows.Forms.Application.Exit();
                return;
            }

            // Before unpacking, every other process named MRDSLauncher or MRDSLauncherExpress is
            // killed, leaving only this instance running.
            if (_args.Length > 0)
            {
                //--- for double cliking mrds file
                Process currentProcess = Process.GetCurrentProcess();
                Process[] processList = Process.GetProcesses();
                foreach (Process p in processList)
                {
                    if (p.ProcessName == "MRDSLauncherExpress" || p.ProcessName == "MRDSLauncher")
                    {
                        if (p.Id != currentProcess.Id)
                        {
                            p.Kill();
                        }
                    }
                }
                // A path that does not exist is ignored without a message and nothing is loaded.
                if (File.Exists(_args[0]))
                {
                    _targetFile = _args[0];
                    Unpack();
                }
                else
                {
                    _targetFile = "";
                }
            }
            else
            {
                // Without arguments the form is shown normally with its placeholder labels.
                _targetFile = "";
                this.WindowState = FormWindowState.Normal;
            }
        }

        /// <summary>
        /// Starts the target named in the header according to its package type, each with the root
        /// as working directory; launch errors are shown but do not stop the program, and an
        /// unknown type starts nothing. DssHost always gets /p:50000 /t:50001, followed by /m: for
        /// a manifest, /c: for a contract or /d: for a DLL, with the target quoted.
        /// </summary>
        private void LaunchTarget(MRDSHeader _mrdsHeader)
        {
            string dsshost = @"bin\DssHost.exe";
            if (_mrdsHeader.PackageType == "Manifest (AutoRunning)")
            {
                string fileName = dsshost;
                string option = @"/p:50000 /t:50001 /m:""" + _mrdsHeader.AutoRunningTarget + @"""";
                ProcessStartInfo launcherStartInfo = new ProcessStartInfo(fileName, option);
                launcherStartInfo.WorkingDirectory = _MRDSRootDirectory;
                try
                {
                    Process newProcess = Process.Start(launcherStartInfo);
                }
                catch (Exception e)
                {
                    MessageBox.Show(e.ToString());
                }
            }
            else if (_mrdsHeader.PackageType == "Contract (AutoRunning)")
            {
                string fileName = dsshost;
                string option = @"/p:50000 /t:50001 /c:""" + _mrdsHeader.AutoRunningTarget + @"""";
                ProcessStartInfo launcherStartInfo = new ProcessStartInfo(fileName, option);
                launcherStartInfo.WorkingDirectory = _MRDSRootDirectory;
                try
                {
                    Process newProcess = Process.Start(launcherStartInfo);
                }
                catch (Exception e)
                {
                    MessageBox.Show(e.ToString());
                }
            }
            else if (_mrdsHeader.PackageType == "DLL (AutoRunning)")
            {
                string fileName = dsshost;
                string option = @"/p:50000 /t:50001 /d:""" + _mrdsHeader.AutoRunningTarget + @"""";
                ProcessStartInfo launcherStartInfo = new ProcessStartInfo(fileName, option);
                launcherStartInfo.WorkingDirectory = _MRDSRootDirectory;
                try
                {
                    Process newProcess = Process.Start(launcherStartInfo);
                }
                catch (Exception e)
                {
                    MessageBox.Show(e.ToString());
                }
            }
            else if (_mrdsHeader.PackageType == "VPL (AutoRunning)")
            {
                // VPL targets are opened by passing the quoted path to bin\vpl.exe.
                string fileName = @"bin\vpl.exe";
                string option = @"""" + _mrdsHeader.AutoRunningTarget + @"""";
                ProcessStartInfo launcherStartInfo = new ProcessStartInfo(fileName, option);
                launcherStartInfo.WorkingDirectory = _MRDSRootDirectory;
                try
                {
                    Process newProcess = Process.Start(launcherStartInfo);
                }
                catch (Exception e)
                {
                    MessageBox.Show(e.ToString());
                }
            }
            else if (_mrdsHeader.PackageType == "SimulationState (AutoRunning)")
            {
                //--- Make manifest file for SimulationState 
                //--- get path for state file
                string stateFilePath = System.IO.Path.GetDirectoryName(_mrdsHeader.AutoRunningTarget);
                string stateFileName = System.IO.Path.GetFileName(_mrdsHeader.AutoRunningTarget);
                // The last three characters of the file name are dropped: "robot.xml" gives
                // "robot.", so the manifest is "robot.launcher.manifest.xml" in the same folder.
                string stateServiceName = stateFileName.Substring(0, stateFileName.Length - 3);
                //--- target path for manifest file
                string manifestFile = stateFilePath + @"\" + stateServiceName + "launcher.manifest.xml";

                //--- Generate manifest in xml form
                StringBuilder sb = new StringBuilder();
                sb.Append("<?xml version=" + '"' + "1.0" + '"' + " ?>");
                sb.Append("<Manifest ");
                sb.Append("xmlns:dssp=" + '"' + "http://schemas.microsoft.com/xw/2004/10/dssp.html" + '"' + " ");
                sb.Append("xmlns:simulation=" + '"' + "http://schemas.microsoft.com/robotics/2006/04/simulation.html" + '"' + " ");
                sb.Append("xmlns:simulationengine=" + '"' + "http://schemas.microsoft.com/robotics/2006/04/simulationengine.html" + '"' + " ");
                sb.Append("xmlns=" + '"' + "http://schemas.microsoft.com/xw/2004/10/manifest.html" + '"' + " ");
                sb.Append("xmlns:this=" + '"' + "http://schemas.microsoft.com/robotics/2009/02/mrdslauncher.html" + '"' + "> ");
                sb.Append("  <CreateServiceList>");
                sb.Append("    <ServiceRecordType>");
                sb.Append("      <dssp:Contract>http://schemas.microsoft.com/robotics/2006/04/simulationengine.html</dssp:Contract>");
                sb.Append("      <dssp:PartnerList>");
                sb.Append("        <dssp:Partner>");
                sb.Append("          <dssp:Contract>http://schemas.microsoft.com/robotics/2006/04/simulationengine.html</dssp:Contract>");
                // The partner service is the state file's name alone, not its path.
                sb.Append("          <dssp:Service>" + stateFileName + "</dssp:Service>");
                sb.Append("          <dssp:PartnerList />");
                sb.Append("          <dssp:Name>dssp:StateService</dssp:Name>");
                sb.Append("        </dssp:Partner>");
                sb.Append("      </dssp:PartnerList>");
                sb.Append("      <Name>this:simulationengine</Name>");
                sb.Append("    </ServiceRecordType>");
                sb.Append("  </CreateServiceList>");
                sb.Append("</Manifest>");
                // Written as ASCII under the root; the path passed to DssHost stays relative,
                // since the root is its working directory.
                System.IO.File.WriteAllText(_MRDSRootDirectory + manifestFile, sb.ToString(), System.Text.Encoding.ASCII);

                //--- execute DssHost with manifest file path
                string fileName = dsshost;
                string option = @"/p:50000 /t:50001 /m:""" + manifestFile + @"""";
                ProcessStartInfo launcherStartInfo = new ProcessStartInfo(fileName, option);
                launcherStartInfo.WorkingDirectory = _MRDSRootDirectory;
                try
                {
                    Process newProcess = Process.Start(launcherStartInfo);
                }
                catch (Exception e)
                {
                    MessageBox.Show(e.ToString());
                }
            }
        }


        /// <summary>
        /// Close button: closes the form and ends the application.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            Close();
            System.Windows.Forms.Application.Exit();
        }

        /// <summary>
        /// Open button, created hidden in the designer: lets the user pick an .mrds file, starting
        /// in the root, and runs Unpack on it.
        /// </summary>
        private void button2_Click(object sender, EventArgs e)
        {
            openFileDialog.Multiselect = false;
            openFileDialog.InitialDirectory = _MRDSRootDirectory;
            openFileDialog.FileName = "";
            openFileDialog.Filter = "mrds files (*.mrds)|*.mrds";
            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                _targetFile = openFileDialog.FileName;
                Unpack();
            }
        }

        private void labelManufacturerUrl_Click(object sender, EventArgs e)
        {
            // The label text is replaced by the package header's manufacturer URL once a header is
            // read, and is opened through the shell.
            ProcessStartInfo launcherStartInfo = new ProcessStartInfo(labelManufacturerUrl.Text);
            launcherStartInfo.WorkingDirectory = _MRDSRootDirectory;
            try
            {
                Process newProcess = Process.Start(launcherStartInfo);
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.ToString());
            }
        }
    }
}
