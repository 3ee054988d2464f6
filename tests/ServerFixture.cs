/*
 * Starts one in-process application server the first time any static member of this class is
 * touched, because that access runs the static constructor. The server listens on loopback, on a
 * port chosen at runtime, with a fresh temporary directory and one registered user. Other tests
 * call ensureStarted to force that start, use freePort for their own listeners, and call login to
 * fill the process-wide AppInfo with a client session, the transport flags and a cipher.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using lib.info;
using lib.security;
using lib.service;
using lib.util;

namespace lib.tests
{
    /// <summary>
    /// starts the application server stand-in once, in this process, on a free port of this machine
    /// </summary>
    public static class ServerFixture
    {
        /// <summary>
        /// A GUID suffix gives each test run its own temporary directory.
        /// </summary>
        public static readonly string directory = Path.Combine(Path.GetTempPath(), "lib.tests." + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// Host and port are written to AppInfo before start, because other code reads them back
        /// from there: StreamingTests uses the same pair as the key of the server service cache.
        /// </summary>
        static ServerFixture()
        {
            AppInfo.HostRemoting = IPAddress.Loopback.ToString();
            AppInfo.PortRemoting = freePort();
            AppServer.AppServer.directory = directory;
            AppServer.AppServer.security.addUser("alice", "wonderland");
            AppServer.AppServer.start(AppInfo.PortRemoting);
        }

        /// <summary>
        /// Its empty body is enough: calling any static member first runs the static constructor,
        /// and that happens only once per process.
        /// </summary>
        public static void ensureStarted()
        {
        }

        /// <summary>
        /// Binding to port 0 lets the OS pick a port. The port is read from the bound endpoint, and
        /// stopping the listener releases it for the caller.
        /// </summary>
        public static int freePort()
        {
            TcpListener l_listener = new TcpListener(IPAddress.Loopback, 0);
            l_listener.Start();
            int l_port = ((IPEndPoint)l_listener.LocalEndpoint).Port;
            l_listener.Stop();
            return l_port;
        }

        /// <summary>
        /// logs in as a client does and adopts the session, the flags and the key of the login
        /// </summary>
        public static SecurityServiceLoginInfo login(string a_user, string a_pw)
        {
            ensureStarted();
            ISecurityService l_security = (ISecurityService)ObjectRepository.getServerService(ServiceNames.SECURITY);
            SecurityServiceBeforeLoginInfo l_before = l_security.getLoginInfo("site", "station", a_user, "eng");
            // The password is encrypted with the hash method that getLoginInfo reported, so this
            // step must follow that call.
            SecurityServiceLoginInfo l_info = l_security.login(l_before, Library.encryptPassword(l_before.hashMethod, a_user, a_pw));
            AppInfo.CurrentSecuritySession = l_info.session.createClientSecuritySession();
            AppInfo.isRemotingDataCompressed = l_info.compressed;
            AppInfo.isRemotingDataEncrypted = l_info.encrypted;
            // The cipher key is the UTF-8 bytes of the key string returned by the login.
            byte[] l_key = Encoding.UTF8.GetBytes(l_info.encryptionKey);
            AppInfo.CurrentEncryptionAlgorithm = new BlowfishECB(l_key, 0, l_key.Length);
            return l_info;
        }
    }
}
