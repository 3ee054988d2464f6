/*
 * Remotable pass-through that forwards a serialized custom request unchanged to the secure server
 * service looked up by name, returning its serialized reply through the out parameter.
 */
using System;
using lib.remote;
using lib.service;
using lib.info;
using lib.util;

namespace lib.proxy
{
	/// <summary>
	/// Summary description for CustomServiceProxy.
	/// </summary>
	public class CustomServiceProxy : 
		lib.remote.AbstractServiceImpl
	{
		private CustomServiceProxy service = null;
		private void debugOut(Object a_msg, params Object[] a_param ){
			lib.util.Library.debugOut(this, a_msg, a_param);
		}

		/// <summary>
		/// This must run before sendRequest_1, because service is null until then.
		/// </summary>
		public override void setSecureServiceImpl(String a_service_name){
			service = (CustomServiceProxy)lib.service.ObjectRepository.getServerSecureService(a_service_name);
		}

		public virtual void sendRequest_1(
			byte[] a_data, 
			out byte[] a_return_data){
			this.service.sendRequest_1(a_data, out a_return_data);
		}
	}
}
