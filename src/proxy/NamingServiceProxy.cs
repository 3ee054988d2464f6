/*
 * Client-side remoting stubs for the naming service. NamingServiceProxyImpl registers and looks up
 * RemoteInfo entries by serializing the session and argument into bytes. It passes those bytes to
 * a NamingServiceProxy relay, which forwards them to the service it found by name.
 */
using System;
using System.Runtime;

using lib.info;
using lib.util;
using lib.service;
using lib.remote;

namespace lib.proxy
{
      public class NamingServiceProxyImpl : INamingService, IService {

		  private String serviceName = null;
		  private NamingServiceProxy service = null;

          /// <summary>
          /// Stores the relay after casting it to NamingServiceProxy; a wrong type throws here.
          /// </summary>
          public NamingServiceProxyImpl(String a_name, Object a_service)
            {
   		     serviceName = a_name;
             service = (NamingServiceProxy)a_service;
            }
		
		  private void debugOut(object a_msg, params object[] a_param) {
              Library.debugOut(this, a_msg, a_param);
         }

          public void    connectServerService(){
          }
		
		public void registerServiceInfo(RemoteInfo a_info)
        {
         DateTime t0 = DateTime.Now;        
			  try
              {
               Object[] data = {
                   AppInfo.CurrentSecuritySession,
            	   a_info
               };
               // registerServiceInfo uses the AppInfo compression and encryption flags, unlike
               // getServiceInfo below.
               byte[] p_params = Library.serializeToByteArray(data,AppInfo.isRemotingDataCompressed,AppInfo.isRemotingDataEncrypted);
               byte[] p_return = null;
               service.registerServiceInfo_1(p_params, out p_return);
               Library.deserializeFromByteArray(p_return,AppInfo.isRemotingDataCompressed,AppInfo.isRemotingDataEncrypted);
               return;               
              }
             finally
              {
               debugOut("run registerServiceInfo t="+(DateTime.Now - t0).TotalMilliseconds+";c/e="+AppInfo.isRemotingDataCompressed+"/"+AppInfo.isRemotingDataEncrypted);
              }
	     }
        
		public RemoteInfo getServiceInfo (String a_name)
        {
         DateTime t0 = DateTime.Now;        
			  try
              {
               Object[] data = {
                   AppInfo.CurrentSecuritySession,
            	   a_name
               };
               // Always serialized with compression and encryption off, whatever AppInfo holds;
               // the reply is decoded the same way, and the log line reports false/false to match.
               byte[] p_params = Library.serializeToByteArray(data,false,false);
               byte[] p_return = null;
               service.getServiceInfo_1(p_params, out p_return);
               // The decoded object is cast to RemoteInfo: a null reply yields null, and any other
               // type throws InvalidCastException, which the finally block still logs.
               return (RemoteInfo)Library.deserializeFromByteArray(p_return,false,false);
              }
             finally
              {
               debugOut("run getServiceInfo t="+(DateTime.Now - t0).TotalMilliseconds+";c/e="+false+"/"+false);
              }
	     }

      }

      public class NamingServiceProxy :AbstractServiceImpl{

		  private NamingServiceProxy service = null;
		
		  private void debugOut(object a_msg, params object[] a_param) {
              Library.debugOut(this, a_msg, a_param);
         }

          /// <summary>
          /// Must run before either forwarding method, otherwise service is null and the call
          /// throws NullReferenceException.
          /// </summary>
          public override void setSecureServiceImpl(String a_service_name)
            {
             service = (NamingServiceProxy)ObjectRepository.getServerSecureService(a_service_name);
            }
		
		public virtual void registerServiceInfo_1(byte[] a_data, out byte[] a_return_data)
        {
         service.registerServiceInfo_1(a_data, out a_return_data);
        }
		/// <summary>
		/// Forwards the uncompressed, unencrypted buffers built by getServiceInfo without touching
		/// them.
		/// </summary>
		public virtual void getServiceInfo_1(byte[] a_data, out byte[] a_return_data)
        {
         service.getServiceInfo_1(a_data, out a_return_data);
        }
    	}
}
