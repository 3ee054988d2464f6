/*
 * Finds and caches remote services for the client. getServerService fills in host and port from
 * AppInfo when they are absent and returns a cached object keyed "host:port:name". On a miss, it
 * asks that host's naming service for the service's RemoteInfo, binds it and caches the result.
 * Binding registers a client channel on first use, obtains a remote Proxy object from its URL and
 * wraps it in a local ProxyImpl. Secure services live in a separate name-keyed table, and
 * ServiceHostConfig.xml supplies optional per-server host and port overrides.
 */
namespace lib.service {
    using System ;
    using System.Collections ;
    using System.Runtime.Remoting.Channels ;

    using lib.util;
    using lib.remote;
    using lib.info;

    public class ObjectRepository 
    {
        /// <summary>
        /// Maps a server code to its HostInfo; empty until initServiceHost runs, and replaced whole
        /// by it.
        /// </summary>
        static IDictionary serverHostInfo = new Hashtable() ;
        
        /// <summary>
        /// Keys join host, port and name with colons, e.g. "srv:8085:X".
        /// </summary>
        static IDictionary services = new Hashtable() ;
        static IDictionary secureServices = new Hashtable() ;
        public static bool isClientInitialized = false ;
        static IDictionary remoteNamingService = new Hashtable() ;

        public static IClientChannelSinkProvider createClientSinkProvider()
        {
            // The binary formatter provider becomes the client sink chain of the channel
            // registered in initClient.
            return new BinaryClientFormatterSinkProvider() ;
        }

        private static void initClient() 
        {
            // The flag prevents a second registration; it is set only after RegisterChannel
            // returns, so a failed registration is attempted again on the next bind.
            if (!isClientInitialized) {
                Library.logMessage("ObjectRepository", "init client called") ;

                IClientChannelSinkProvider provider = createClientSinkProvider() ;
                
                IChannel channel ;
                
                // Only the exact value "http" selects HTTP; any other value selects TCP.
                if (AppInfo.ChannelRemoting == "http") {
                    channel = new System.Runtime.Remoting.Channels.Http.HttpChannel(
                        null, provider, null) ;
                } else {
                    channel = new System.Runtime.Remoting.Channels.Tcp.TcpChannel(
                    null, provider, null) ;
                }
                
                ChannelServices.RegisterChannel(channel) ;
                isClientInitialized = true ;
            }
        }
        
        public static void initServiceHost() 
        {
            IDictionary info = new Hashtable() ;
            
            try {
                string configFile = AppInfo.DirectorySystemSetup + "/ServiceHostConfig.xml";

                HostInfo[] hostInfos = 
                    Library.readObjectFromXmlFile(configFile, typeof(HostInfo[])) as HostInfo[] ;

                foreach (HostInfo i in hostInfos) {
                    // Duplicate names keep the last entry read.
                    info[i.name] = i ;
                }
            }  catch (System.IO.FileNotFoundException) {
            
            } catch (Exception) {
                Library.debugOut("ObjectRepository", "error in reading configuratio file ServiceHostConfig.xml") ;
                throw ;
            } 
            
            serverHostInfo = info ;
        }

        public static HostInfo findServerHostInfo(string a_host)
        {
            // Null or empty codes return null without a lookup, and an unknown code also returns
            // null through the Hashtable indexer.
            if (!Library.isEmpty(a_host)) {
                return (HostInfo) serverHostInfo[a_host] ;
            } else {
                return null ;
            }
        }
        
        public static string getServerHostName(string a_server_code)
        {
            HostInfo info = (HostInfo) serverHostInfo[a_server_code] ;
            
            if (info != null && !Library.isEmpty(info.serverName)) {
                return info.serverName ;
            }
            
            // Falls back to the default host when the code is unknown or its server name is empty;
            // getServerPort does the same for ports of zero or less.
            return AppInfo.HostRemoting ;
        }
              
        public static int getServerPort(string a_server_code)
        {
            HostInfo info = (HostInfo) serverHostInfo[a_server_code] ;
            
            if (info != null && info.servicePort > 0) {
                return info.servicePort  ;
            } 
            
            return AppInfo.PortRemoting ;
        }

        private static INamingService connectNamingService(string a_host, int a_port)
        {
            // Checks the cache under ServiceNames.NAMING, but a binding made below is not added to
            // it here.
            INamingService nsProxy = (INamingService) getServerServiceFromCache(a_host, a_port, 
                        ServiceNames.NAMING) ;
                        
            if (nsProxy == null) {
                RemoteInfo server = new RemoteInfo() ;
                server.serviceName = ServiceNames.NAMING ;
                server.serverName = a_host ;
                server.servicePort = a_port ;
                server.channel = AppInfo.ChannelRemoting ;
                server.serviceClassName = "lib.proxy.NamingService" ;

                debugOut("connecting naming service {0}, {1}, {2}", server.serviceName,
                    server.serverName, server.servicePort) ;
                    
                nsProxy = (INamingService) bindServerService(server) ;
            }
            
            return nsProxy ;
        }
        
        public static object bindServerServiceProxy(RemoteInfo a_info)
        {
            initClient() ;

            Type proxyType = Library.getType(a_info.serviceClassName + "Proxy" ) ;
            return Activator.GetObject(proxyType,
                a_info.channel + "://" + a_info.serverName + ":" + a_info.servicePort 
                    + "/" + a_info.serviceName) ;
        }
        
        public static IService bindServerService(RemoteInfo a_info)
        {
            object proxyObject = bindServerServiceProxy(a_info) ;
            
            // The remote object is wrapped in the matching ProxyImpl through a constructor taking
            // the service name and the remote object, as SeqGeneratorProxyImpl declares.
            Type proxyImplType = Library.getType(a_info.serviceClassName + "ProxyImpl" ) ;
            return (IService) Activator.CreateInstance(proxyImplType, 
                new object[] {a_info.serviceName, proxyObject}) ;
        }
        
        public static RemoteInfo getServerServiceInfo(string a_name)
        {
            string host = AppInfo.HostRemoting ;
            int port = AppInfo.PortRemoting ;
            
            INamingService nsService = connectNamingService(host, port) ;
                                                                
            // Always asks the naming service at the default host and port.
            return nsService.getServiceInfo(a_name);
        }

        private static void debugOut(object a_msg, params object[] a_param)
        {
            Library.debugOut("ObjectRepository: ", a_msg, a_param) ;
        }
        
        public static void setServerSecureServiceProxy(string a_name, ISecureService a_proxy)
        {
            secureServices[a_name] = a_proxy ;
        }
        
        public static IList getAllLocalServices()
        {
            IList list = new ArrayList() ;
            
            foreach (string key in services.Keys) {
                if (key.Split(':')[0] == "127.0.0.1") {
                    list.Add(services[key]) ;
                }
            }
            
            return list ;
        }
        
        public static object getServerSecureService(string a_name)
        {
            return secureServices[a_name] ;
        }
        
        public static object getServerServiceFromCache(string a_host, int a_port, string a_name)
        {
            return services[a_host + ":" + a_port + ":" + a_name] ;
        }
        
         public static void setServerServiceCache(string a_host, int a_port, string a_name, object a_proxy)
        {
            services[a_host + ":" + a_port + ":" + a_name] = a_proxy ;
        }
        
        public static object getServerService(string a_name) 
        {
            return getServerService(a_name, null);
        }

        public static object getServerService(string a_name, string a_host)
        {
            return getServerService(a_name, a_host, 0);
        }
        
        public static object getServerService(string a_name, string a_host, int a_port)
        {
            // An empty host or a port of zero or less takes the AppInfo default, so
            // getServerService("X") and getServerService("X", null, 0) share one cache entry.
            string host = (Library.isEmpty(a_host)) ? AppInfo.HostRemoting : a_host ;
            int port = (a_port > 0) ? a_port :AppInfo.PortRemoting ;
            
            object proxy = getServerServiceFromCache(host, port, a_name) ;
            
            if (proxy == null) {
                debugOut("connect application server object " + host + ":" + port + ":" + a_name) ;
                   
                INamingService nsService = connectNamingService(host, port) ;
                RemoteInfo info = nsService.getServiceInfo(a_name);
                
                if (info == null) {
                    // A name the naming service does not know throws before anything is cached.
                    throw new Exception("Service " + a_name + " Cannot Be Found") ;
                }
                
                // The requested host replaces the server name the naming service reported, but the
                // URL keeps the reported port while the cache key uses the requested one.
                info.serverName = host ;
                proxy = bindServerService(info);
                 
                setServerServiceCache(host, port, a_name, proxy) ;
                debugOut("end connect application server object " + a_name) ;
                if (proxy == null)
                    throw new Exception("Service " + a_name + " Cannot Be Found") ;
            }
            
            return proxy;
        }
    }
}
