/*
 * Runs the installer through the RunInstaller example inside Run. One test checks that installing
 * copies PackageBuilder.exe from the setup folder into the root and bin folder of each registered
 * edition, overwriting an older copy. The others check the single message box shown when no
 * edition is registered, when TARGETDIR is missing, or when no parameters are given.
 */
using System.IO;
using System.Reflection;
using Xunit;

namespace MRDSAutoLauncher.Tests
{
    public class InstallerTests
    {
        static Run Install(params string[] args)
        {
            // The RunInstaller entry point gets the arguments as a setup would pass them; message
            // boxes are answered OK.
            return new Run().Main(() => Assembly.Load("RunInstaller").EntryPoint.Invoke(null, new object[] { args }));
        }

        [Fact]
        public void InstallCopiesPackageBuilderIntoTheRootAndBinOfEachEdition()
        {
            Mrds.Register(true, true);
            string setup = Mrds.Base + "/Setup/";
            Directory.CreateDirectory(setup);
            File.WriteAllText(setup + "PackageBuilder.exe", "new");
            // An older copy in Express's bin folder checks that installing overwrites an existing
            // file.
            File.WriteAllText(Mrds.Express + @"bin\PackageBuilder.exe", "old");

            // A successful install shows no message box.
            Assert.Empty(Install("TARGETDIR=" + setup).Messages);
            foreach (string folder in new[] { Mrds.Standard, Mrds.Standard + @"bin\", Mrds.Express, Mrds.Express + @"bin\" })
            {
                Assert.Equal("new", File.ReadAllText(folder + "PackageBuilder.exe"));
            }
        }

        [Theory]
        [InlineData(false, new[] { "TARGETDIR=/tmp/" }, "Couldn't fina a Microsoft Robotics Developer Studio 2008. You should install 'Microsoft Robotics Developer Studio 2008 Express Edition' or 'Microsoft Robotics Developer Studio 2008 Standard Edition' before install MRDS Auto Launcher.")]
        [InlineData(true, new[] { "SOURCEDIR=/tmp/" }, "Error in Target directory. MRDS Auto Launcher was not installed successfully.")]
        [InlineData(true, new string[0], "Error in Installer Context. MRDS Auto Launcher was not installed successfully.")]
        public void InstallWithoutMrdsOrTargetDirectoryOrParametersTellsWhy(bool mrds, string[] args, string message)
        {
            // The first case registers no edition; the others register Standard but pass SOURCEDIR
            // instead of TARGETDIR, or no arguments at all.
            Mrds.Register(mrds, false);
            Assert.Equal(new[] { message }, Install(args).Messages);
        }
    }
}
