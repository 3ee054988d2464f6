/*
 * Tests version checking by taking the xunit assertion assembly's own version info, shifting each
 * version part by a given offset to make a fake server entry, and passing that entry to
 * Library.checkVersion.
 */
using System.Collections;
using System.Linq;
using lib.exception;
using lib.info;
using lib.util;
using Xunit;

namespace lib.tests
{
    public class VersionTests
    {
        private static IList serverVersions(int a_major, int a_minor, int a_build, int a_revision)
        {
            AppVersionInfo l_client = Library.getAssemblyVersionInfo(typeof(Assert).Assembly);
            AppVersionInfo l_server = new AppVersionInfo();
            l_server.name = l_client.name;
            // The server keeps the client's name and adds each offset to the matching part, so (0,
            // 0, 0, 10) gives the client's version with the revision raised by 10.
            l_server.setVersion((l_client.majorVersion + a_major) + "." + (l_client.minorVersion + a_minor) + "."
                + (l_client.buildVersion + a_build) + "." + (l_client.revisionVersion + a_revision));
            return new ArrayList { l_server };
        }

        [Fact]
        public void sameVersionsPass()
        {
            Library.checkVersion(serverVersions(0, 0, 0, 10));
        }

        [Theory]
        [InlineData(1, 0, 0, 0)]
        [InlineData(0, 1, 0, 0)]
        [InlineData(0, 0, 1, 0)]
        [InlineData(0, 0, 0, 11)]
        public void otherVersionThrows(int a_major, int a_minor, int a_build, int a_revision)
        {
            // A revision raised by 11, or a raise in major, minor or build, is expected to throw.
            // The message should name the assembly.
            VersionTooOldException l_e = Assert.Throws<VersionTooOldException>(
                () => Library.checkVersion(serverVersions(a_major, a_minor, a_build, a_revision)));
            Assert.Contains("xunit.assert", l_e.Message);
        }
    }
}
