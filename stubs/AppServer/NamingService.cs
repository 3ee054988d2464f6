/*
 * Stand-in for the application server's naming service: RemoteInfo by service name, in memory.
 */
using System.Collections;

using lib.proxy;
using lib.remote;
using lib.service;

namespace AppServer
{
    public class NamingService : INamingService
    {
        private IDictionary services = Hashtable.Synchronized(new Hashtable());

        public RemoteInfo getServiceInfo(string a_name)
        {
            return (RemoteInfo)services[a_name];
        }

        public void registerServiceInfo(RemoteInfo a_info)
        {
            services[a_info.serviceName] = a_info;
        }
    }

    public class SecureNamingService : NamingServiceProxy, ISecureService
    {
        public override void registerServiceInfo_1(byte[] a_data, out byte[] a_return_data)
        {
            AppServer.call(a_data, out a_return_data, p => { AppServer.naming.registerServiceInfo((RemoteInfo)p[1]); return null; });
        }

        public override void getServiceInfo_1(byte[] a_data, out byte[] a_return_data)
        {
            AppServer.call(a_data, out a_return_data, false, false, p => AppServer.naming.getServiceInfo((string)p[1]));
        }
    }
}
