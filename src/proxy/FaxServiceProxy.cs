/*
 * Client-side remoting stubs for the fax service. FaxServiceProxyImpl packs the security session
 * and arguments into an object array and serializes it with the AppInfo compression and encryption
 * flags. It hands the bytes to a FaxServiceProxy relay, which forwards them to the service object
 * it looked up by name.
 */
using System;
using System.Runtime;
using System.Collections;

using lib.info;
using lib.util;
using lib.service;
using lib.remote;

namespace lib.proxy
{
      /// <summary>
      /// sendFaxes maps to sendFaxes_1 and send maps to send_1; both send a two-element array,
      /// session first, then the argument.
      /// </summary>
      public class FaxServiceProxyImpl : IFaxService, IService {

		  private String serviceName = null;
		  private FaxServiceProxy service = null;

          /// <summary>
          /// The cast throws InvalidCastException unless a_service is a FaxServiceProxy or null.
          /// </summary>
          public FaxServiceProxyImpl(String a_name, Object a_service)
            {
   		     serviceName = a_name;
             service = (FaxServiceProxy)a_service;
            }
		
		  private void debugOut(object a_msg, params object[] a_param) {
              Library.debugOut(this, a_msg, a_param);
         }

          public void    connectServerService(){
          }
		
		public void sendFaxes(IList a_list)
        {
         DateTime t0 = DateTime.Now;        
			  try
              {
               Object[] data = {
                   AppInfo.CurrentSecuritySession,
            	   a_list
               };
               byte[] p_params = Library.serializeToByteArray(data,AppInfo.isRemotingDataCompressed,AppInfo.isRemotingDataEncrypted);
               byte[] p_return = null;
               service.sendFaxes_1(p_params, out p_return);
               // Reply decoded and dropped; both fax calls return void.
               Library.deserializeFromByteArray(p_return,AppInfo.isRemotingDataCompressed,AppInfo.isRemotingDataEncrypted);
               return;               
              }
             finally
              {
               // Runs on success and on exception, so every attempt is timed and logged.
               debugOut("run sendFaxes t="+(DateTime.Now - t0).TotalMilliseconds+";c/e="+AppInfo.isRemotingDataCompressed+"/"+AppInfo.isRemotingDataEncrypted);
              }
	     }
        
		public void send (Fax  a_doc)
        {
         DateTime t0 = DateTime.Now;        
			  try
              {
               Object[] data = {
                   AppInfo.CurrentSecuritySession,
            	   a_doc
               };
               byte[] p_params = Library.serializeToByteArray(data,AppInfo.isRemotingDataCompressed,AppInfo.isRemotingDataEncrypted);
               byte[] p_return = null;
               service.send_1(p_params, out p_return);
               Library.deserializeFromByteArray(p_return,AppInfo.isRemotingDataCompressed,AppInfo.isRemotingDataEncrypted);
               return;               
              }
             finally
              {
               debugOut("run send t="+(DateTime.Now - t0).TotalMilliseconds+";c/e="+AppInfo.isRemotingDataCompressed+"/"+AppInfo.isRemotingDataEncrypted);
              }
	     }

      }

      public class FaxServiceProxy :AbstractServiceImpl{

		  private FaxServiceProxy service = null;
		
		  private void debugOut(object a_msg, params object[] a_param) {
              Library.debugOut(this, a_msg, a_param);
         }

          /// <summary>
          /// Has to be called before sendFaxes_1 or send_1, since until then service is null. A
          /// repository object of another type fails the cast here.
          /// </summary>
          public override void setSecureServiceImpl(String a_service_name)
            {
             service = (FaxServiceProxy)ObjectRepository.getServerSecureService(a_service_name);
            }
		
		public virtual void sendFaxes_1(byte[] a_data, out byte[] a_return_data)
        {
         service.sendFaxes_1(a_data, out a_return_data);
        }
		/// <summary>
		/// Forwards the buffers unchanged; the out value is whatever the looked-up service assigns.
		/// </summary>
		public virtual void send_1(byte[] a_data, out byte[] a_return_data)
        {
         service.send_1(a_data, out a_return_data);
        }
    	}
}
