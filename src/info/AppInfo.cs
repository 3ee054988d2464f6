/*
 * Process-wide settings of the client: the remoting channel and server, the flags and key of the
 * remoting data, the session every proxy call sends, the setup and data folders and the caches of
 * localized messages. Callers set them; the defaults work on one machine.
 */
using System;
using System.Collections;

using lib.security;
using lib.util;

namespace lib.info
{
    public class AppInfo
    {
        public static string ChannelRemoting = "tcp";
        public static string HostRemoting = "localhost";
        public static int PortRemoting = 8085;

        public static bool isRemotingDataCompressed = false;
        public static bool isRemotingDataEncrypted = false;

        public static ClientSecuritySession CurrentSecuritySession = null;
        public static BlowfishECB CurrentEncryptionAlgorithm = null;

        public static string CurrentDirectory = Environment.CurrentDirectory;
        public static string DirectorySystemSetup = AppDomain.CurrentDomain.BaseDirectory;
        public static string DirectorySystemData = AppDomain.CurrentDomain.BaseDirectory;

        /// <summary>
        /// messages by language, each an IDictionary of message key to text
        /// </summary>
        public static IDictionary msgCache = Hashtable.Synchronized(new Hashtable());
        /// <summary>
        /// class name by language of the IDictionary that holds that language's messages
        /// </summary>
        public static IDictionary msgClassCache = Hashtable.Synchronized(new Hashtable());
    }
}
