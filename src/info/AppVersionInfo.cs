/*
 * Name and four-part version of one assembly, as compared by Library.checkVersion.
 */
using System;

namespace lib.info
{
    /// <summary>
    /// Holds one assembly's name and four version parts. setVersion parses the trimmed text with
    /// System.Version, which reports a missing build or revision as -1; Math.Max stores those as 0,
    /// so "1.2" becomes 1.2.0.0. getVersionNo joins the four parts with dots, and ToString puts the
    /// name and " v" in front.
    /// </summary>
    [Serializable]
    public class AppVersionInfo
    {
        public string name;
        public int majorVersion;
        public int minorVersion;
        public int buildVersion;
        public int revisionVersion;

        /// <summary>
        /// takes a version written as major.minor.build.revision
        /// </summary>
        public void setVersion(string a_version)
        {
            Version l_version = new Version(a_version.Trim());
            majorVersion = l_version.Major;
            minorVersion = l_version.Minor;
            buildVersion = Math.Max(l_version.Build, 0);
            revisionVersion = Math.Max(l_version.Revision, 0);
        }

        public string getVersionNo()
        {
            return majorVersion + "." + minorVersion + "." + buildVersion + "." + revisionVersion;
        }

        public override string ToString()
        {
            return name + " v" + getVersionNo();
        }
    }
}
