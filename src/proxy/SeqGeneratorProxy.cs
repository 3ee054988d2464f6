/*
 * Fetches sequence keys from a server over remoting. SeqGeneratorProxyImpl is the client-facing
 * ISeqGenerator: getNextKey packs the current security session and the key name into a two-element
 * array, serializes it with the compression and encryption flags from AppInfo, and sends the bytes
 * through getNextKey_1 of a SeqGeneratorProxy. It then decodes the reply as a decimal.
 * SeqGeneratorProxy relays those bytes to a secure service found by name in ObjectRepository, the
 * same way the security proxy does.
 */
namespace lib.proxy {
    using System ;

    using lib.info ;
    using lib.service ;
    using lib.remote ;
    using lib.streaming ;
    using lib.util ;

    public class SeqGeneratorProxyImpl : ISeqGenerator, IService
    {
        private string serviceName = null ;
        private SeqGeneratorProxy service = null ;

        public SeqGeneratorProxyImpl(string a_name, object a_service)
        {
            serviceName = a_name ;
            // The (name, proxy object) signature matches the arguments
            // ObjectRepository.bindServerService passes to Activator.CreateInstance for ProxyImpl
            // types; the cast throws unless the object is a SeqGeneratorProxy.
            service = (SeqGeneratorProxy) a_service ;
        }

        private void debugOut(object a_msg, params object[] a_param)
        {
            Library.debugOut(this, a_msg, a_param) ;
        }

        public void connectServerService()
        {
        }

        public decimal getNextKey(string a_key)
        {
            DateTime timer = DateTime.Now ;
            try {
                object[] arg = new object[2] ;
                arg[0] = AppInfo.CurrentSecuritySession ;
                arg[1] = a_key ;
                
                byte[] data = 
                    Library.serializeToByteArray(arg, 
                        AppInfo.isRemotingDataCompressed, 
                            AppInfo.isRemotingDataEncrypted) ;
                byte[] returnData = null ;
                
                service.getNextKey_1(data, out returnData) ;
                
                // The reply is decoded with the same AppInfo flags used to encode the request, and
                // the unboxing cast throws InvalidCastException unless the result is a boxed
                // decimal.
                return (decimal) Library.deserializeFromByteArray(returnData,
                    AppInfo.isRemotingDataCompressed,
                        AppInfo.isRemotingDataEncrypted) ;
            } finally {
                // Runs even when the call throws, logging the elapsed milliseconds together with
                // both flags.
                debugOut("run getNextKey t=" + (DateTime.Now - timer).TotalMilliseconds 
                    + ";c/e=" + AppInfo.isRemotingDataCompressed + "/" 
                        + AppInfo.isRemotingDataEncrypted) ;
            }
        }
    }

    public class SeqGeneratorProxy : AbstractServiceImpl
    {
        SeqGeneratorProxy service = null ;

        private void debugOut(object a_msg, params object[] a_param)
        {
            Library.debugOut(this, a_msg, a_param) ;
        }
        
        public override void setSecureServiceImpl(string a_service_name)
        {
            service = (SeqGeneratorProxy) ObjectRepository.getServerSecureService(a_service_name) ; 
        }
        
        public virtual void getNextKey_1(byte[] a_data, out byte[] a_return_data)
        {
            service.getNextKey_1(a_data, out a_return_data);
        }
    }
}
