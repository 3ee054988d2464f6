/*
 * Serializable address of a remote service; ObjectRepository appends "Proxy" and "ProxyImpl" to
 * serviceClassName, and channel defaults to AppInfo.ChannelRemoting.
 */
namespace lib.remote {
    using System ;
    using System.Runtime.CompilerServices ;

    using lib.info ;

    [Serializable]
    public class RemoteInfo {
        public string site ;
        public string name ;
        public string serverName ;
        public string serviceName ;
        public string serviceClassName ;
        public int servicePort ;
        public string channel = AppInfo.ChannelRemoting ;
    }
}
