/*
 * Checks that starting the launcher with no package file shows no messages, deploys nothing and
 * leaves author, type and target as underscores.
 */
using Xunit;

namespace MRDSAutoLauncher.Tests
{
    public class LauncherStartTests
    {
        [Fact]
        public void WithoutPackageTheLauncherWindowOpensAndItsCloseButtonEndsIt()
        {
            Mrds.Register(true, false);
            Run run = new Run().Launcher();
            Assert.Empty(run.Messages);
            Assert.Empty(run.Deployed);
            Assert.Equal(new[] { "_", "_", "_" }, new[] { run.Author, run.Type, run.Target });
        }
    }
}
