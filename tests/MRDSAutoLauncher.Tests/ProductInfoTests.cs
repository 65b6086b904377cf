using System.IO;
using Common;
using Microsoft.Win32;
using Xunit;

namespace MRDSAutoLauncher.Tests
{
    public class ProductInfoTests
    {
        static Package Protected()
        {
            // The tests' answers are judged against these SN and SecondKey values, and the two
            // header flags enable both boxes, as the first test checks.
            Package package = new Package { SN = "SN-1234", SecondKey = "KEY-5678" }.Add("a.txt");
            package.Header.IsSerialNumberNeeded = true;
            package.Header.IsSecondKeyNeeded = true;
            package.Header.SerialNumberRequestUrl = "http://maker.example/request";
            return package;
        }

        static Run Answer(string sn, string secondKey, string button)
        {
            return new Run
            {
                ProductInfo = info =>
                {
                    Run.Find(info, "textBoxSN").Text = sn;
                    Run.Find(info, "textBoxSecondKey").Text = secondKey;
                    // The button is pressed last, so both boxes already hold the answers when the
                    // dialog acts on them.
                    Run.Click(info, button);
                }
            };
        }

        [Fact]
        public void RightSerialNumberAndSecondKeyDeployAndAreKeptForTheNextOpening()
        {
            Mrds.Register(true, false);
            Package package = Protected();
            string file = package.Save();
            string shown = null;
            Run run = Answer("SN-1234", "KEY-5678", "buttonOK");
            // += keeps the answering handler from Answer and adds one that records the labels and
            // whether both boxes were enabled.
            run.ProductInfo += info => shown = string.Join("|", Run.Find(info, "labelManufacturer").Text, Run.Find(info, "labelManufacturerUrl").Text,
                Run.Find(info, "labelSerialNumberRequestUrl").Text, Run.Find(info, "textBoxSN").Enabled, Run.Find(info, "textBoxSecondKey").Enabled);
            run.Launcher(file);

            Assert.Equal("Test Maker|http://maker.example|http://maker.example/request|True|True", shown);
            string deployed = Mrds.Standard + package.Folder + "a.txt";
            Assert.True(File.Exists(deployed));
            RegistryKey key = RegistryHelper.QueryFromPackGUID(package.Header.PackageGUID);
            Assert.Equal(new object[] { "SN-1234", "KEY-5678" }, new[] { key.GetValue("SN"), key.GetValue("SecondKey") });

            File.Delete(deployed);
            bool asked = false;
            // This dialog would cancel if shown, so asked staying false while the file is deployed
            // again shows the stored key let the launch skip the dialog.
            new Run { ProductInfo = info => { asked = true; Run.Click(info, "buttonCancel"); } }.Launcher(file);
            Assert.False(asked);
            Assert.True(File.Exists(deployed));
        }

        [Theory]
        [InlineData("", "KEY-5678", "buttonOK", "Serial number is not correct. Please check your Serial Number or Secondary Key String.")]
        [InlineData("SN-1234", "KEY-5678", "buttonCancel", null)]
        public void EmptySerialNumberOrCancelDeploysNothing(string sn, string secondKey, string button, string message)
        {
            Mrds.Register(true, false);
            Package package = Protected();
            Run run = Answer(sn, secondKey, button).Launcher(package.Save());

            // A blank serial number yields exactly one message and Cancel yields none, and in both
            // cases nothing is deployed or stored in the registry.
            Assert.Equal(message == null ? new string[0] : new[] { message }, run.Messages);
            Assert.Null(run.Deployed);
            Assert.False(Directory.Exists(Mrds.Standard + package.Folder));
            Assert.Null(RegistryHelper.QueryFromPackGUID(package.Header.PackageGUID));
        }

        [Fact]
        public void CopyrightOnlyIsShownWithBothBoxesDisabledAndItsCheckIsKept()
        {
            Mrds.Register(true, false);
            Package package = new Package { Copyright = "(c) Test Maker. All rights reserved." }.Add("a.txt");
            string shown = null;
            Run run = new Run();
            run.ProductInfo = info =>
            {
                shown = string.Join("|", Run.Find(info, "textBoxCopyright").Text, Run.Find(info, "textBoxSN").Enabled, Run.Find(info, "textBoxSecondKey").Enabled);
                Run.Click(info, "buttonOK");
            };
            run.Launcher(package.Save());

            Assert.Equal("(c) Test Maker. All rights reserved.|False|False", shown);
            Assert.True(File.Exists(Mrds.Standard + package.Folder + "a.txt"));
            Assert.Equal("Checked", RegistryHelper.QueryFromPackGUID(package.Header.PackageGUID).GetValue("Copyright"));
        }
    }
}
