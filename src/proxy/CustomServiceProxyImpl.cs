/*
 * Client-side ICustomService that packs the current security session and a CustomRequest into a
 * byte array using the global compression and encryption flags. It sends the array through a
 * CustomServiceProxy and returns the deserialized CustomReply. Elapsed time is logged in a finally
 * block.
 */
using System;
using System.Runtime.Remoting;

using lib.service;
using lib.util;
using lib.info;

namespace lib.proxy
{
	/// <summary>
	/// Summary description for CustomServiceProxyImpl.
	/// </summary>
	public class CustomServiceProxyImpl : ICustomService, IService
	{
		private string serviceName = null;
		private CustomServiceProxy service = null;

		/// <summary>
		/// If a_service is not a CustomServiceProxy, the cast throws InvalidCastException here.
		/// </summary>
		public CustomServiceProxyImpl(string a_name, object a_service):base() {
			serviceName = a_name;
			service = (CustomServiceProxy) a_service;
		}
		
		private void debugOut(Object a_msg, params Object[] a_param ){
			lib.util.Library.debugOut(this, a_msg, a_param);
		}

		#region IService Members
		public void connectServerService () {
		}
		#endregion

		#region ICustomService Members
		public CustomReply sendRequest(CustomRequest a_req){                
			DateTime t_start = System.DateTime.Now;
			try {
				Object[] t_msg = new object[]{AppInfo.CurrentSecuritySession, a_req};
				byte[] t_data = lib.util.Library.serializeToByteArray(t_msg, AppInfo.isRemotingDataCompressed, AppInfo.isRemotingDataEncrypted);
				byte[] t_return_data = null;
				this.service.sendRequest_1(t_data, out t_return_data);
				// A reply of any other type throws InvalidCastException, and a null reply is
				// returned as null.
				return (CustomReply)lib.util.Library.deserializeFromByteArray(t_return_data, AppInfo.isRemotingDataCompressed, AppInfo.isRemotingDataEncrypted);
			} finally{
				debugOut ( 
					"run sendRequest t=" 
					+ (DateTime.Now-t_start).TotalMilliseconds
					+ ";c/e=" + AppInfo.isRemotingDataCompressed + "/" + AppInfo.isRemotingDataEncrypted
					);
			}	
		}
		#endregion
	}
}
