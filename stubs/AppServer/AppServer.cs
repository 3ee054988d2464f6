/*
 * Stand-in for the application server: not the real server, a plain one in memory that lets the
 * lib.proxy classes make real round trips over .NET Remoting. It listens on 127.0.0.1, marshals
 * one lib.proxy facade per service under its ServiceNames name, and registers each service's
 * RemoteInfo in its naming service.
 *
 *   mono AppServer.exe <port> [compressed] [encrypted] [key=<encryption key>] [<user>=<password> ...]
 */
using System;
using System.Collections;
using System.IO;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Text;
using System.Threading;

using lib.info;
using lib.remote;
using lib.service;
using lib.util;

namespace AppServer
{
    /// <summary>
    /// Main reads the port, then the words compressed and encrypted, key=&lt;key&gt; and
    /// user=password pairs into AppInfo and the security service, starts the server and sleeps
    /// forever. start makes the process-wide Blowfish key from the UTF-8 bytes of the key, which is
    /// a fresh random Guid unless given, and registers a TCP or HTTP channel on 127.0.0.1. It then
    /// publishes each service: ObjectRepository gets the implementation, the facade fetches it
    /// back, the facade is marshalled under the service name, and its RemoteInfo goes to the naming
    /// service. call unpacks arguments and packs answers with the same flags.
    /// </summary>
    public class AppServer
    {
        /// <summary>
        /// the folder that holds the outbox, the uploaded files and the backups
        /// </summary>
        public static string directory = Path.Combine(Path.GetTempPath(), "AppServer");
        public static string encryptionKey = Guid.NewGuid().ToString("N");
        public static int port;

        public static NamingService naming = new NamingService();
        public static DBEngineService dbEngine = new DBEngineService();
        public static SecurityService security = new SecurityService();
        public static StreamingPart streaming = new StreamingPart();
        public static BroadcastCentreService broadcastCentre = new BroadcastCentreService();
        public static QueueManagerService queueManager = new QueueManagerService();

        /// <summary>
        /// the queue manager's service name; ServiceNames has none
        /// </summary>
        public const string QUEUE_MANAGER = "QueueManager";

        public static void Main(string[] a_args)
        {
            int l_port = Convert.ToInt32(a_args[0]);
            for (int l_i = 1; l_i < a_args.Length; l_i++)
            {
                string l_arg = a_args[l_i];
                if (l_arg == "compressed")
                {
                    AppInfo.isRemotingDataCompressed = true;
                }
                else if (l_arg == "encrypted")
                {
                    AppInfo.isRemotingDataEncrypted = true;
                }
                else if (l_arg.StartsWith("key="))
                {
                    encryptionKey = l_arg.Substring(4);
                }
                else if (l_arg.IndexOf('=') > 0)
                {
                    security.addUser(l_arg.Substring(0, l_arg.IndexOf('=')), l_arg.Substring(l_arg.IndexOf('=') + 1));
                }
            }
            start(l_port);
            Console.WriteLine("AppServer listening on 127.0.0.1:" + l_port + " c/e=" + AppInfo.isRemotingDataCompressed + "/" + AppInfo.isRemotingDataEncrypted);
            Thread.Sleep(Timeout.Infinite);
        }

        public static void start(int a_port)
        {
            port = a_port;
            AppInfo.CurrentEncryptionAlgorithm = newEncryption(encryptionKey);

            IDictionary l_props = new Hashtable();
            l_props["name"] = "appserver";
            l_props["port"] = a_port;
            l_props["bindTo"] = "127.0.0.1";
            IChannel l_channel;
            if (AppInfo.ChannelRemoting == "http")
            {
                l_channel = new System.Runtime.Remoting.Channels.Http.HttpChannel(l_props, null, null);
            }
            else
            {
                l_channel = new System.Runtime.Remoting.Channels.Tcp.TcpChannel(l_props, null, null);
            }
            ChannelServices.RegisterChannel(l_channel, false);

            publish(ServiceNames.NAMING, "NamingService", new SecureNamingService(), new lib.proxy.NamingServiceProxy());
            publish(ServiceNames.DB_ENGINE, "DBEngine", new SecureDBEngine(), new lib.proxy.DBEngineProxy());
            publish(ServiceNames.SECURITY, "SecurityService", new SecureSecurityService(), new lib.proxy.SecurityServiceProxy());
            publish(ServiceNames.EMAIL, "EmailService", new SecureEmailService(), new lib.proxy.EmailServiceProxy());
            publish(ServiceNames.FAX, "FaxService", new SecureFaxService(), new lib.proxy.FaxServiceProxy());
            publish(ServiceNames.REPORT, "ReportService", new SecureReportService(), new lib.proxy.ReportServiceProxy());
            publish(ServiceNames.SEQ_GENERATOR, "SeqGenerator", new SecureSeqGenerator(), new lib.proxy.SeqGeneratorProxy());
            publish(ServiceNames.CUSTOM, "CustomService", new SecureCustomService(), new lib.proxy.CustomServiceProxy());
            streaming.start();
            publish(ServiceNames.BROADCAST, "BroadcastCentre", new SecureBroadcastCentre(), new lib.proxy.BroadcastCentreProxy());
            publish(QUEUE_MANAGER, "QueueManager", new SecureQueueManager(), new lib.proxy.QueueManagerProxy());
        }

        public static BlowfishECB newEncryption(string a_key)
        {
            byte[] l_key = Encoding.UTF8.GetBytes(a_key);
            return new BlowfishECB(l_key, 0, l_key.Length);
        }

        /// <summary>
        /// the way a server joins a facade to its secure implementation and publishes it
        /// </summary>
        public static void publish(string a_name, string a_class, ISecureService a_secure, AbstractServiceImpl a_facade)
        {
            ObjectRepository.setServerSecureServiceProxy(a_name, a_secure);
            a_facade.setSecureServiceImpl(a_name);
            RemotingServices.Marshal(a_facade, a_name);

            RemoteInfo l_info = new RemoteInfo();
            l_info.name = a_name;
            l_info.serviceName = a_name;
            l_info.serviceClassName = "lib.proxy." + a_class;
            l_info.serverName = "localhost";
            l_info.servicePort = port;
            l_info.channel = AppInfo.ChannelRemoting;
            naming.registerServiceInfo(l_info);
        }

        /// <summary>
        /// unpacks the argument array of a call (the caller's session first), runs it and packs the
        /// answer; no answer goes as no data, which Library.deserializeFromByteArray reads as null
        /// </summary>
        public static void call(byte[] a_data, out byte[] a_return_data, bool a_compressed, bool a_encrypted, Func<object[], object> a_method)
        {
            object[] l_args = (object[])Library.deserializeFromByteArray(a_data, a_compressed, a_encrypted);
            object l_return = a_method(l_args);
            a_return_data = l_return == null ? null : Library.serializeToByteArray(l_return, a_compressed, a_encrypted);
        }

        public static void call(byte[] a_data, out byte[] a_return_data, Func<object[], object> a_method)
        {
            call(a_data, out a_return_data, AppInfo.isRemotingDataCompressed, AppInfo.isRemotingDataEncrypted, a_method);
        }

        public static string folder(string a_name)
        {
            string l_dir = Path.Combine(directory, a_name);
            Directory.CreateDirectory(l_dir);
            return l_dir;
        }

        public static void log(string a_msg)
        {
            Console.WriteLine("[AppServer] " + a_msg);
        }
    }
}
