/*
 * Remotable pass-through for the broadcast service: each method forwards an already serialized
 * payload unchanged to the secure server service set by setSecureServiceImpl and hands back its
 * serialized reply. The numeric suffix on each method name equals the count of arguments
 * BroadcastCentreProxyImpl packs after the security session.
 */
using System;
using lib.remote;
using lib.service;
using lib.info;
using lib.util;

namespace lib.proxy
{
	/// <summary>
	/// Summary description for BroadcastCentreProxy.
	/// </summary>
	public class BroadcastCentreProxy : 
		lib.remote.AbstractServiceImpl
	{
		private BroadcastCentreProxy service = null;
		private void debugOut(Object a_msg, params Object[] a_param ){
			lib.util.Library.debugOut(this, a_msg, a_param);
		}
		/// <summary>
		/// This must run before any forwarding method, since service stays null until then; the
		/// looked-up object must be a BroadcastCentreProxy or the cast throws InvalidCastException.
		/// </summary>
		public override void setSecureServiceImpl(String a_service_name){
			service = (BroadcastCentreProxy) lib.service.ObjectRepository.getServerSecureService(a_service_name);
		}

		public virtual void sendMsgToAllSite_1(
			byte[] a_data, 
			out byte[] a_return_data){
			this.service.sendMsgToAllSite_1(a_data, out a_return_data);
		}
		public virtual void sendMsg_1(
			byte[] a_data, 
			out byte[] a_return_data){
			this.service.sendMsg_1(a_data, out a_return_data);
		}
		public virtual void getConnectionInfo_0(
			byte[] a_data, 
			out byte[] a_return_data){
			this.service.getConnectionInfo_0(a_data, out a_return_data);
		}
		public virtual void removeFilter_1(
			byte[] a_data, 
			out byte[] a_return_data){
			this.service.removeFilter_1(a_data, out a_return_data);
		}
		public virtual void requestStreamingData_2(
			byte[] a_data, 
			out byte[] a_return_data){
			this.service.requestStreamingData_2(a_data, out a_return_data);
		}
		public virtual void setFilter_2(
			byte[] a_data, 
			out byte[] a_return_data){
			this.service.setFilter_2(a_data, out a_return_data);
		}
	}
}
