/*
 * The server's assembly versions (a list of AppVersionInfo) that a client hands to
 * Library.checkVersion.
 */
using System;
using System.Collections;

namespace lib.info
{
    [Serializable]
    public class AppVersion
    {
        public IList versionInfo = new ArrayList();
    }
}
