/*
 * Client-side remoting stubs for the email service. Each public method of EmailServiceProxyImpl
 * packs the current security session and its arguments into an object array and serializes it to
 * bytes. It hands those bytes to an EmailServiceProxy and decodes the bytes that come back. The
 * compression and encryption switches are read from AppInfo at every serialize and deserialize
 * step. EmailServiceProxy is a thin relay: once setSecureServiceImpl has looked up the server-side
 * object by name, each byte-array method forwards the same buffers unchanged. Every call is timed
 * and logged in a finally block, so failed calls are logged too.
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
      /// Implements IEmailService by turning each typed call into a byte-array call on the relay.
      /// The numeric suffix of the relay method equals the number of caller arguments: sendEmails
      /// with server, credentials, list and path maps to sendEmails_4, and sendEmails(list) maps to
      /// sendEmails_1.
      /// </summary>
      public class EmailServiceProxyImpl : IEmailService, IService {

		  private String serviceName = null;
		  private EmailServiceProxy service = null;

          /// <summary>
          /// a_service is cast straight to EmailServiceProxy, so any other type throws
          /// InvalidCastException here, while null is accepted and only fails at the first send.
          /// </summary>
          public EmailServiceProxyImpl(String a_name, Object a_service)
            {
   		     serviceName = a_name;
             service = (EmailServiceProxy)a_service;
            }
		
		  private void debugOut(object a_msg, params object[] a_param) {
              Library.debugOut(this, a_msg, a_param);
         }

          public void    connectServerService(){
          }
		
		public void sendEmails(String a_smtp_server,String a_smtp_user_and_pwd,IList a_list,String a_attach_server_path)
        {
         // Wall-clock start time; the finally block subtracts it to log the call's duration in
         // milliseconds, whether the call returned or threw.
         DateTime t0 = DateTime.Now;        
			  try
              {
               // The session always goes first, then the arguments in parameter order; an object
               // array carries no names, so position is the only thing tying each value to its
               // parameter.
               Object[] data = {
                   AppInfo.CurrentSecuritySession,
                   a_smtp_server, 
	               a_smtp_user_and_pwd,
            	   a_list,
                   a_attach_server_path
               };
               // The flags are read from AppInfo here and read again when the reply is decoded, so
               // a change between the two reads makes the two steps use different settings.
               byte[] p_params = Library.serializeToByteArray(data,AppInfo.isRemotingDataCompressed,AppInfo.isRemotingDataEncrypted);
               byte[] p_return = null;
               service.sendEmails_4(p_params, out p_return);
               // The decoded value is thrown away because the method is void; only an exception
               // raised while decoding reaches the caller.
               Library.deserializeFromByteArray(p_return,AppInfo.isRemotingDataCompressed,AppInfo.isRemotingDataEncrypted);
               return;               
              }
             finally
              {
               // Logs the method name, elapsed milliseconds and the two flags as read at this
               // moment.
               debugOut("run sendEmails t="+(DateTime.Now - t0).TotalMilliseconds+";c/e="+AppInfo.isRemotingDataCompressed+"/"+AppInfo.isRemotingDataEncrypted);
              }
	     }

		/// <summary>
		/// Same steps as the list version above with one Email instead of a list, routed to
		/// sendEmail_4.
		/// </summary>
		public void sendEmail ( String a_smtp_server,String a_smtp_user_and_pwd,Email a_email,String a_attach_server_path)
        {
         DateTime t0 = DateTime.Now;        
			  try
              {
               Object[] data = {
                   AppInfo.CurrentSecuritySession,
                   a_smtp_server, 
	               a_smtp_user_and_pwd,
            	   a_email,
                   a_attach_server_path
               };
               byte[] p_params = Library.serializeToByteArray(data,AppInfo.isRemotingDataCompressed,AppInfo.isRemotingDataEncrypted);
               byte[] p_return = null;
               service.sendEmail_4(p_params, out p_return);
               Library.deserializeFromByteArray(p_return,AppInfo.isRemotingDataCompressed,AppInfo.isRemotingDataEncrypted);
               return;               
              }
             finally
              {
               debugOut("run sendEmail t="+(DateTime.Now - t0).TotalMilliseconds+";c/e="+AppInfo.isRemotingDataCompressed+"/"+AppInfo.isRemotingDataEncrypted);
              }
	     }
		
		/// <summary>
		/// Overload without SMTP server or credentials; the array shrinks to three elements and
		/// goes to sendEmails_2.
		/// </summary>
		public void sendEmails(IList a_list,String a_attach_server_path) 
        {
         DateTime t0 = DateTime.Now;        
			  try
              {
               Object[] data = {
                   AppInfo.CurrentSecuritySession,
            	   a_list,
                   a_attach_server_path
               };
               byte[] p_params = Library.serializeToByteArray(data,AppInfo.isRemotingDataCompressed,AppInfo.isRemotingDataEncrypted);
               byte[] p_return = null;
               service.sendEmails_2(p_params, out p_return);
               Library.deserializeFromByteArray(p_return,AppInfo.isRemotingDataCompressed,AppInfo.isRemotingDataEncrypted);
               return;               
              }
             finally
              {
               debugOut("run sendEmails t="+(DateTime.Now - t0).TotalMilliseconds+";c/e="+AppInfo.isRemotingDataCompressed+"/"+AppInfo.isRemotingDataEncrypted);
              }
	     }
        
		public void sendEmail (Email  a_email,String a_attach_server_path) 
        {
         DateTime t0 = DateTime.Now;        
			  try
              {
               Object[] data = {
                   AppInfo.CurrentSecuritySession,
            	   a_email,
                   a_attach_server_path
               };
               byte[] p_params = Library.serializeToByteArray(data,AppInfo.isRemotingDataCompressed,AppInfo.isRemotingDataEncrypted);
               byte[] p_return = null;
               service.sendEmail_2(p_params, out p_return);
               Library.deserializeFromByteArray(p_return,AppInfo.isRemotingDataCompressed,AppInfo.isRemotingDataEncrypted);
               return;               
              }
             finally
              {
               debugOut("run sendEmail t="+(DateTime.Now - t0).TotalMilliseconds+";c/e="+AppInfo.isRemotingDataCompressed+"/"+AppInfo.isRemotingDataEncrypted);
              }
	     }
		
		public void sendEmails(IList a_list)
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
               service.sendEmails_1(p_params, out p_return);
               Library.deserializeFromByteArray(p_return,AppInfo.isRemotingDataCompressed,AppInfo.isRemotingDataEncrypted);
               return;               
              }
             finally
              {
               debugOut("run sendEmails t="+(DateTime.Now - t0).TotalMilliseconds+";c/e="+AppInfo.isRemotingDataCompressed+"/"+AppInfo.isRemotingDataEncrypted);
              }
	     }
        
		/// <summary>
		/// Smallest form: session and one Email, sent through sendEmail_1.
		/// </summary>
		public void sendEmail (Email  a_email)
        {
         DateTime t0 = DateTime.Now;        
			  try
              {
               Object[] data = {
                   AppInfo.CurrentSecuritySession,
            	   a_email
               };
               byte[] p_params = Library.serializeToByteArray(data,AppInfo.isRemotingDataCompressed,AppInfo.isRemotingDataEncrypted);
               byte[] p_return = null;
               service.sendEmail_1(p_params, out p_return);
               Library.deserializeFromByteArray(p_return,AppInfo.isRemotingDataCompressed,AppInfo.isRemotingDataEncrypted);
               return;               
              }
             finally
              {
               debugOut("run sendEmail t="+(DateTime.Now - t0).TotalMilliseconds+";c/e="+AppInfo.isRemotingDataCompressed+"/"+AppInfo.isRemotingDataEncrypted);
              }
	     }

      }

      /// <summary>
      /// Relay object for the byte-array calls; its service field holds another EmailServiceProxy
      /// looked up by name, and each method hands the caller's buffers to it unchanged.
      /// </summary>
      public class EmailServiceProxy :AbstractServiceImpl{

		  private EmailServiceProxy service = null;
		
		  private void debugOut(object a_msg, params object[] a_param) {
              Library.debugOut(this, a_msg, a_param);
         }

          /// <summary>
          /// Must run before any forwarding method: until then service is null and every call
          /// throws NullReferenceException. The cast throws if the repository returns another type
          /// for this name.
          /// </summary>
          public override void setSecureServiceImpl(String a_service_name)
            {
             service = (EmailServiceProxy)ObjectRepository.getServerSecureService(a_service_name);
            }
		
		/// <summary>
		/// Passes the out parameter straight through, so a_return_data is exactly what the
		/// looked-up service assigned.
		/// </summary>
		public virtual void sendEmails_4(byte[] a_data, out byte[] a_return_data)
        {
         service.sendEmails_4(a_data, out a_return_data);
        }
		public virtual void sendEmail_4(byte[] a_data, out byte[] a_return_data)
        {
         service.sendEmail_4(a_data, out a_return_data);
        }
		public virtual void sendEmails_2(byte[] a_data, out byte[] a_return_data)
        {
         service.sendEmails_2(a_data, out a_return_data);
        }
		public virtual void sendEmail_2(byte[] a_data, out byte[] a_return_data)
        {
         service.sendEmail_2(a_data, out a_return_data);
        }
		public virtual void sendEmails_1(byte[] a_data, out byte[] a_return_data)
        {
         service.sendEmails_1(a_data, out a_return_data);
        }
		public virtual void sendEmail_1(byte[] a_data, out byte[] a_return_data)
        {
         service.sendEmail_1(a_data, out a_return_data);
        }
    	}
}
