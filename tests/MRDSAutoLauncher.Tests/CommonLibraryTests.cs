/*
 * Tests the Common library both through the launcher and on its own. A package written by the
 * MakePackage example is opened, and its files and times are checked in the Standard root. Both
 * header types are serialized to XML and read back. Encode and Decode are checked with a matching
 * and with a differing serial number and second key.
 */
extern alias CommonLibrary;
using System;
using System.IO;
using System.Reflection;
using System.Text;
using Xunit;
using Lib = CommonLibrary::Common;

namespace MRDSAutoLauncher.Tests
{
    public class CommonLibraryTests
    {
        [Fact]
        public void PackageWrittenByMakePackageIsDeployedWithItsFilesAndTimes()
        {
            // Only the Standard edition is registered, so the launcher deploys there without
            // asking which edition to use.
            Mrds.Register(true, false);
            string folder = @"tests\" + Guid.NewGuid().ToString("N") + @"\";
            string source = Path.Combine(Mrds.Base, Guid.NewGuid().ToString("N"));
            string package = source + ".mrds";
            File.WriteAllText(source, "robot");
            File.SetLastWriteTime(source, Package.Time);
            // Calls MakePackage's Main by reflection with the same source under two target paths,
            // one of them with non-ASCII characters, so the package holds two entries sharing one
            // content.
            Assembly.Load("MakePackage").EntryPoint.Invoke(null, new object[] { new[] { package, source, folder + @"config\机器人.xml", source, folder + @"src\robot.cs" } });
            Run run = new Run().Launcher(package);

            Assert.Equal(new[] { folder + @"config\机器人.xml", folder + @"src\robot.cs" }, run.Deployed);
            Assert.Equal(new[] { "MRDS Auto Launcher", "http://www.brataro.net", "DeployOnly (Without AutoRunning)" }, new[] { run.Author, run.Url, run.Type });
            foreach (string deployed in run.Deployed)
            {
                Assert.Equal("robot", File.ReadAllText(Mrds.Standard + deployed));
                // The write time is the one set on the source above; the creation time is the one
                // the tool read from the source, so both are checked to survive the trip.
                Assert.Equal(Package.Time, File.GetLastWriteTime(Mrds.Standard + deployed));
                Assert.Equal(File.GetCreationTime(source), File.GetCreationTime(Mrds.Standard + deployed));
            }
        }

        [Fact]
        public void HeadersComeBackFromTheirXml()
        {
            Lib.MRDSHeader header = new Package().Header;
            header.IsSecondKeyNeeded = true;
            header.Manufacturer = "机器人公司";
            // Round trip through ToXml and FromXml, including a non-ASCII manufacturer name.
            Lib.MRDSHeader read = (Lib.MRDSHeader)Lib.SerializeHelper.FromXml(Lib.SerializeHelper.ToXml(header, typeof(Lib.MRDSHeader)), typeof(Lib.MRDSHeader));
            // PostEventCommand comes back as the empty string the Package header set,
            // IsSerialNumberNeeded keeps its unset false, and IsSecondKeyNeeded keeps the true set
            // above.
            Assert.Equal(new object[] { header.PackageGUID, header.Manufacturer, "", false, true },
                new object[] { read.PackageGUID, read.Manufacturer, read.PostEventCommand, read.IsSerialNumberNeeded, read.IsSecondKeyNeeded });

            Lib.AddtionalFileHeader files = new Lib.AddtionalFileHeader();
            files.AdditionsList.Add(new Lib.EmbeddedFile { TargetPath = @"a\b.txt", LastWriteTime = Package.Time, StartPosition = 7, TargetSize = 9, EmbeddedMode = "" });
            // The entry's offset, size and empty mode are checked after the list round trip, as
            // the launcher reads files by them.
            Lib.EmbeddedFile file = ((Lib.AddtionalFileHeader)Lib.SerializeHelper.FromXml(Lib.SerializeHelper.ToXml(files, typeof(Lib.AddtionalFileHeader)), typeof(Lib.AddtionalFileHeader))).AdditionsList[0];
            Assert.Equal(new object[] { @"a\b.txt", Package.Time, 7, 9, "" }, new object[] { file.TargetPath, file.LastWriteTime, file.StartPosition, file.TargetSize, file.EmbeddedMode });
        }

        [Fact]
        public void DecodeWithAWrongSerialNumberOrSecondKeyGivesNull()
        {
            // Decoding with the same pair gives the bytes back; a serial number one digit off, or
            // an empty second key, makes Decode return null.
            byte[] encoded = Lib.SerializeHelper.Encode(Encoding.ASCII.GetBytes("<AddtionalFileHeader />"), "SN-1234", "KEY-5678");
            Assert.Equal("<AddtionalFileHeader />", Encoding.ASCII.GetString(Lib.SerializeHelper.Decode(encoded, "SN-1234", "KEY-5678")));
            Assert.Null(Lib.SerializeHelper.Decode(encoded, "SN-1235", "KEY-5678"));
            Assert.Null(Lib.SerializeHelper.Decode(encoded, "SN-1234", ""));
        }
    }
}
