/*
 * Tests the launcher end to end. Each test registers editions, builds a package with Package and
 * runs the launcher through Run. It then checks the message box texts, the paths listed as
 * deployed and the files under the edition roots. The cases cover choosing an edition and keeping
 * it as the default, a missing MRDS, empty packages, overwrite prompts, and refused formats or
 * paths leaving the package folder. They also cover project migration, external links, auto-run
 * targets and post-event commands, whose launches are read from the log the edition's programs
 * write.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using Common;
using Xunit;

namespace MRDSAutoLauncher.Tests
{
    public class LauncherJobTests
    {
        [Theory]
        [InlineData(true, false)]
        [InlineData(false, true)]
        public void TheOnlyRegisteredEditionIsDeployedInto(bool standard, bool express)
        {
            // With one edition registered no question is asked, and the file is written only into
            // that edition's folder.
            Mrds.Register(standard, express);
            Package package = new Package().Add("a.txt");
            Run run = new Run().Launcher(package.Save());

            Assert.Empty(run.Messages);
            Assert.Equal(standard, File.Exists(Mrds.Standard + package.Folder + "a.txt"));
            Assert.Equal(express, File.Exists(Mrds.Express + package.Folder + "a.txt"));
        }

        [Fact]
        public void WithBothEditionsTheAnswerToTheQuestionIsKeptAsTheDefault()
        {
            Mrds.Register(true, true);
            Package package = new Package().Add("a.txt");
            string file = package.Save();
            // Answering Yes to the question that asks whether Express should be the default.
            Run first = new Run { Answer = message => DialogResult.Yes }.Launcher(file);

            Assert.StartsWith("Do you want to set MRDS Express Edition as a defualt program?", Assert.Single(first.Messages));
            // That answer is stored as the default root directory in the registry.
            Assert.Equal(Mrds.Express, RegistryHelper.GetDefaultMRDSRootDirectory());
            string deployed = Mrds.Express + package.Folder + "a.txt";
            Assert.True(File.Exists(deployed));

            // On a second run the file has been deleted: no question is asked, since the stored
            // default is used, and the file is deployed into Express again and never into
            // Standard.
            File.Delete(deployed);
            Assert.Empty(new Run().Launcher(file).Messages);
            Assert.True(File.Exists(deployed));
            Assert.False(Directory.Exists(Mrds.Standard + package.Folder));
        }

        [Fact]
        public void WithBothEditionsCancellingTheQuestionEndsTheProgramDeployingNothing()
        {
            Mrds.Register(true, true);
            Package package = new Package().Add("a.txt");
            // Cancel is given to every message box; the second one asks the user to choose, and
            // the program ends before its window is read, so Deployed stays null.
            Run run = new Run { Answer = message => DialogResult.Cancel }.Launcher(package.Save());

            Assert.Equal("You should select one among the two MRDS editions", run.Messages[1]);
            Assert.Null(run.Deployed);
            Assert.False(Directory.Exists(Mrds.Standard + package.Folder));
            // Cancelling stores no default root.
            Assert.Equal("", RegistryHelper.GetDefaultMRDSRootDirectory());
        }

        [Fact]
        public void WithoutMrdsTheUserIsToldToInstallItAndTheProgramEndsDeployingNothing()
        {
            // Neither edition registered: one message tells the user to install MRDS, and the
            // program ends before its window opens.
            Mrds.Register(false, false);
            Package package = new Package().Add("a.txt");
            Run run = new Run().Launcher(package.Save());

            Assert.Equal(new[] { "You need to install Microsoft Robotics Developer Studio in order to open MRDS package file" }, run.Messages);
            Assert.Null(run.Deployed);
            Assert.False(Directory.Exists(Mrds.Standard + package.Folder));
        }

        [Fact]
        public void PackageWithoutFilesListsNone()
        {
            Mrds.Register(true, false);
            // A package with no entries shows a single placeholder line in the list.
            Assert.Equal(new[] { "None of additional files" }, new Run().Launcher(new Package().Save()).Deployed);
        }

        [Fact]
        public void ReopeningLeavesIdenticalFilesAndAsksBeforeOverwritingAChangedOne()
        {
            Mrds.Register(true, false);
            Package package = new Package().Add("a.txt", "first").Add("b.txt", "second");
            string file = package.Save();
            string a = Mrds.Standard + package.Folder + "a.txt";
            // The first run deploys; a second run of the same package asks nothing because the
            // files on disk are identical.
            new Run().Launcher(file);
            Assert.Empty(new Run().Launcher(file).Messages);

            File.WriteAllText(a, "changed");
            // Answering No keeps the changed file; the question names only that file, by its path
            // relative to the root.
            Run no = new Run { Answer = message => DialogResult.No }.Launcher(file);
            Assert.Equal("Do you want to overwrite below files:" + Environment.NewLine + package.Folder + "a.txt", Assert.Single(no.Messages));
            Assert.Equal("changed", File.ReadAllText(a));

            // Answering Yes writes the package content back and also restores the package's write
            // time.
            new Run { Answer = message => DialogResult.Yes }.Launcher(file);
            Assert.Equal("first", File.ReadAllText(a));
            Assert.Equal(Package.Time, File.GetLastWriteTime(a));
        }

        [Theory]
        [InlineData("", "This mrds file does not have correct msrds format.", "b.txt")]
        [InlineData("one", "This mrds file does not have correct msrds format.", "b.txt")]
        [InlineData("1.1", "This mrds file need higher MRDS Auto Launcher. Please install latest version of MRDS Launcher from the http://www.brataro.net.", "b.txt")]
        [InlineData("1.0", "This mrds file does not have correct msrds format.", @"..\..\..\b.txt")]
        public void PackageOfAnotherFormatIsRefusedAndNothingIsDeployed(string formatVersion, string message, string path)
        {
            // The four cases are an empty FormatVersion, a non-numeric one, 1.1 (above 1.0), and a
            // 1.0 package whose second entry climbs three folders up. Each is refused before
            // anything is written, so not even a.txt is deployed.
            Mrds.Register(true, false);
            Package package = new Package().Add("a.txt").Add(path);
            package.Header.FormatVersion = formatVersion;
            Run run = new Run().Launcher(package.Save());

            Assert.Equal(message, run.Messages[0]);
            Assert.Null(run.Deployed);
            Assert.False(Directory.Exists(Mrds.Standard + package.Folder));
            Assert.False(File.Exists(Mrds.Standard + package.Folder + path));
        }

        [Fact]
        public void ProjectFileIsMigratedAndTheBakFilesOfItsFolderRemoved()
        {
            Mrds.Register(true, false);
            // A .csproj with a .bak beside it: after deploying, the migration tool is started once
            // with the project's folder, and the .bak is removed.
            Package package = new Package().Add(@"robot\robot.csproj").Add(@"robot\robot.csproj.bak");
            new Run().Launcher(package.Save());

            string launched = Assert.Single(Mrds.Launched());
            Assert.StartsWith("dssprojectmigration.exe ", launched);
            Assert.EndsWith("robot", launched);
            Assert.True(File.Exists(Mrds.Standard + package.Folder + @"robot\robot.csproj"));
            Assert.False(File.Exists(Mrds.Standard + package.Folder + @"robot\robot.csproj.bak"));
        }

        [Theory]
        [InlineData("", "b.txt", null)]
        [InlineData("de-DE", "b.txt", null)]
        [InlineData("", @"..\..\..\b.txt", "External mrds file does not have correct msrds format.")]
        public void ExternalLinkDeploysTheLinkedPackageInAnyCultureButNoFileOutsideMrds(string culture, string path, string message)
        {
            Mrds.Register(true, false);
            // One case runs the launcher under a German culture; the default culture is reset
            // after the run so later tests are unaffected.
            CultureInfo.DefaultThreadCurrentCulture = culture == "" ? null : new CultureInfo(culture);
            // Port 0 makes the listener take a free port, which is read and then released for the
            // HTTP server.
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            string url = "http://127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port + "/other.mrds";
            free.Stop();
            Package other = new Package().Add(path);
            byte[] body = other.ToBytes();
            HttpListener server = new HttpListener();
            server.Prefixes.Add(url.Replace("other.mrds", ""));
            server.Start();
            // Answers one request with the linked package's bytes and closes the response.
            server.BeginGetContext(result =>
            {
                HttpListenerResponse response = server.EndGetContext(result).Response;
                response.OutputStream.Write(body, 0, body.Length);
                response.Close();
            }, null);
            // The EXLINK entry's path is the URL; the launcher downloads that package and deploys
            // it too.
            Package package = new Package().Add("a.txt").Add(url, mode: "EXLINK");
            Run run = new Run().Launcher(package.Save());
            server.Stop();
            CultureInfo.DefaultThreadCurrentCulture = null;

            // A linked package whose entry climbs out of the root gives one message and writes
            // nothing there.
            Assert.Equal(message == null ? new string[0] : new[] { message }, run.Messages);
            // The list shows a.txt, the URL in brackets, then the linked package's file; when the
            // link is refused, Take(2) drops that last line.
            Assert.Equal(new[] { package.Folder + "a.txt", "[ " + url + " ]", other.Folder + path }.Take(message == null ? 3 : 2), run.Deployed);
            Assert.Equal(message == null, File.Exists(Mrds.Standard + other.Folder + path));
        }

        [Theory]
        [InlineData("Manifest (AutoRunning)", "robot.manifest.xml", "DssHost.exe /p:50000 /t:50001 /m:")]
        [InlineData("Contract (AutoRunning)", "robot.contract", "DssHost.exe /p:50000 /t:50001 /c:")]
        [InlineData("DLL (AutoRunning)", "robot.dll", "DssHost.exe /p:50000 /t:50001 /d:")]
        [InlineData("VPL (AutoRunning)", "robot.mvpl", "vpl.exe ")]
        public void AutoRunningPackageStartsItsTargetInMrds(string packageType, string target, string command)
        {
            Mrds.Register(true, false);
            Package package = new Package().Add(target);
            package.Header.PackageType = packageType;
            package.Header.AutoRunningTarget = package.Folder + target;
            Run run = new Run().Launcher(package.Save());

            // The target label shows only the file name, while AutoRunningTarget holds the path
            // under the package folder.
            Assert.Equal(target, run.Target);
            // Each package type starts its own program with the target path appended; for DLL, for
            // example, the log line is DssHost.exe /p:50000 /t:50001 /d: followed by that path.
            Assert.Equal(new[] { command + package.Folder + target }, Mrds.Launched());
        }

        [Fact]
        public void SimulationStateStartsDssHostWithALauncherManifestBesideTheState()
        {
            Mrds.Register(true, false);
            Package package = new Package().Add("world.xml");
            package.Header.PackageType = "SimulationState (AutoRunning)";
            package.Header.AutoRunningTarget = package.Folder + "world.xml";
            new Run().Launcher(package.Save());

            // A launcher manifest named after the state file is written beside it, listing
            // world.xml as a service, and DssHost is started with /m: pointing at that manifest.
            string manifest = Mrds.Standard + package.Folder + "world.launcher.manifest.xml";
            Assert.Contains("<dssp:Service>world.xml</dssp:Service>", File.ReadAllText(manifest));
            string launched = Assert.Single(Mrds.Launched());
            Assert.StartsWith("DssHost.exe /p:50000 /t:50001 /m:", launched);
            Assert.EndsWith(@"\world.launcher.manifest.xml", launched);
        }

        [Theory]
        [InlineData(DialogResult.Yes, new[] { "vpl.exe " })]
        [InlineData(DialogResult.No, new string[0])]
        public void PostEventCommandIsStartedInMrdsAfterDeployingOnlyIfTheUserSaysYes(DialogResult answer, string[] launched)
        {
            Mrds.Register(true, false);
            Package package = new Package().Add("a.txt");
            package.Header.PostEventCommand = @"bin\vpl.exe";
            // The post-event command is asked about once; Yes starts it and logs "vpl.exe " with
            // no arguments, while No starts nothing and leaves the log empty.
            Run run = new Run { Answer = message => answer }.Launcher(package.Save());

            Assert.Equal("Do you want to run below command:" + Environment.NewLine + @"bin\vpl.exe", Assert.Single(run.Messages));
            Assert.Equal(launched, Mrds.Launched());
        }
    }
}
