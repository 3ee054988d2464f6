/*
 * Client-side IBroadcastCentre implementation that turns typed calls into byte-array remoting
 * calls on a BroadcastCentreProxy. Each method puts the current security session first, followed
 * by its arguments, into an object array and serializes it with the global compression and
 * encryption flags. It then calls the matching numbered method on the proxy and deserializes the
 * reply with the same flags. Elapsed milliseconds and the flags are logged in a finally block, so
 * timing is recorded even when a call throws.
 */
using System;
using System.Runtime.Remoting;

using lib.service;
using lib.util;
using lib.streaming;
using lib.info;

namespace lib.proxy
{
	/// <summary>
	/// Summary description for BroadcastCentreProxyImpl.
	/// </summary>
	public class BroadcastCentreProxyImpl : IBroadcastCentre, IService
	{
		private string serviceName = null;
		private BroadcastCentreProxy service = null;
		/// <summary>
		/// If a_service is not a BroadcastCentreProxy, the cast throws InvalidCastException here; a
		/// null passes the cast and fails on the first call instead.
		/// </summary>
		public BroadcastCentreProxyImpl(string a_name, object a_service):base(){
			serviceName = a_name;
			service = (BroadcastCentreProxy) a_service;
		}
		
		private void debugOut(Object a_msg, params Object[] a_param ){
			lib.util.Library.debugOut(this, a_msg, a_param);
		}

		#region IService Members
		/// <summary>
		/// Does nothing, because every call goes through the proxy passed to the constructor.
		/// </summary>
		public void connectServerService () {
		}
		#endregion

		#region IBroadcastCentre Members

		public void sendMsgToAllSite(StreamingMessage a_obj){
			DateTime t_start = System.DateTime.Now;
			try {
				// The array order, session then message, is the payload layout the remote side
				// receives, so reordering it changes what that side gets.
				Object[] t_message = new object[]{lib.info.AppInfo.CurrentSecuritySession, a_obj};
				// The compression and encryption flags are read again to decode the reply, so both
				// directions of one call must use the same settings.
				byte[] t_data = lib.util.Library.serializeToByteArray(t_message, AppInfo.isRemotingDataCompressed, AppInfo.isRemotingDataEncrypted);
				byte[] t_return_data = null;
				this.service.sendMsgToAllSite_1(t_data, out t_return_data);
				// The decoded value is discarded because this method returns void.
				lib.util.Library.deserializeFromByteArray(t_return_data, AppInfo.isRemotingDataCompressed, AppInfo.isRemotingDataEncrypted);
			}finally{
				// Logged in finally, so a line appears even when the call throws, for example "run
				// sendMsgToAllSite t=12.5;c/e=True/False".
				debugOut ( 
					"run sendMsgToAllSite t=" 
					+ (DateTime.Now-t_start).TotalMilliseconds
					+ ";c/e=" + AppInfo.isRemotingDataCompressed + "/" + AppInfo.isRemotingDataEncrypted
					);
			}
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="a_obj"></param>
		public void sendMsg(StreamingMessage a_obj){
			DateTime t_start = System.DateTime.Now;
			try {
				// Same packing and flow as sendMsgToAllSite; only the proxy method differs.
				Object[] t_message = new object[]{lib.info.AppInfo.CurrentSecuritySession, a_obj};
				byte[] t_data = lib.util.Library.serializeToByteArray(t_message, AppInfo.isRemotingDataCompressed, AppInfo.isRemotingDataEncrypted);
				byte[] t_return_data = null;
				this.service.sendMsg_1(t_data, out t_return_data);
				lib.util.Library.deserializeFromByteArray(t_return_data, AppInfo.isRemotingDataCompressed, AppInfo.isRemotingDataEncrypted);
			} finally{
				debugOut ( 
					"run sendMsg t=" 
					+ (DateTime.Now-t_start).TotalMilliseconds
					+ ";c/e=" + AppInfo.isRemotingDataCompressed + "/" + AppInfo.isRemotingDataEncrypted
					);
			}
		}

		#endregion

		#region IStreamingSource Members

		/// <summary>
		/// 
		/// </summary>
		/// <returns></returns>
		public IPConnectionInfo getConnectionInfo(){
			DateTime t_start = System.DateTime.Now;
			try {
				// Only the session is sent, matching the _0 suffix on getConnectionInfo_0.
				byte[] t_data = lib.util.Library.serializeToByteArray(
					new object[]{ AppInfo.CurrentSecuritySession}
					, AppInfo.isRemotingDataCompressed
					, AppInfo.isRemotingDataEncrypted
					);
				byte[] t_return_data = null;
				this.service.getConnectionInfo_0(t_data, out t_return_data);
				// A reply of another type throws InvalidCastException, and a null reply is
				// returned as null.
				return (IPConnectionInfo)lib.util.Library.deserializeFromByteArray(t_return_data, AppInfo.isRemotingDataCompressed, AppInfo.isRemotingDataEncrypted);
			} finally{
				debugOut ( 
					"run getConnectionInfo t=" 
					+ (DateTime.Now-t_start).TotalMilliseconds
					+ ";c/e=" + AppInfo.isRemotingDataCompressed + "/" + AppInfo.isRemotingDataEncrypted
					);
			}
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="a_id"></param>
		/// <returns></returns>
		public StreamingFilter removeFilter(string a_id){
			DateTime t_start = System.DateTime.Now;
			try {
				// The payload is the session followed by the filter id.
				byte[] t_data = lib.util.Library.serializeToByteArray(
					new object[]{ AppInfo.CurrentSecuritySession, a_id}
					, AppInfo.isRemotingDataCompressed
					, AppInfo.isRemotingDataEncrypted
					);
				byte[] t_return_data = null; 
				this.service.removeFilter_1(t_data, out t_return_data);
				// Returns whatever filter object the reply deserializes to; a null reply passes
				// the cast.
				return (StreamingFilter) lib.util.Library.deserializeFromByteArray(t_return_data, AppInfo.isRemotingDataCompressed, AppInfo.isRemotingDataEncrypted);
			}finally{
				debugOut ( 
					"run removeFilter t=" 
					+ (DateTime.Now-t_start).TotalMilliseconds
					+ ";c/e=" + AppInfo.isRemotingDataCompressed + "/" + AppInfo.isRemotingDataEncrypted
					);
			}
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="a_id"></param>
		/// <param name="a_state"></param>
		public void requestStreamingData(string a_id, object a_state){
			DateTime t_start = System.DateTime.Now;
			try {
				// a_state is serialized along with the id, so any object passed must be
				// serializable by the same mechanism.
				byte[] t_data = lib.util.Library.serializeToByteArray(
					new object[]{ AppInfo.CurrentSecuritySession, a_id, a_state}
					, AppInfo.isRemotingDataCompressed
					, AppInfo.isRemotingDataEncrypted
					);
				byte[] t_return_data = null;
				this.service.requestStreamingData_2(t_data, out t_return_data);
				lib.util.Library.deserializeFromByteArray(t_return_data, AppInfo.isRemotingDataCompressed, AppInfo.isRemotingDataEncrypted);
			} finally{
				debugOut ( 
					"run requestStreamingData t=" 
					+ (DateTime.Now-t_start).TotalMilliseconds
					+ ";c/e=" + AppInfo.isRemotingDataCompressed + "/" + AppInfo.isRemotingDataEncrypted
					);
			}			
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="a_id"></param>
		/// <param name="a_filter"></param>
		public void setFilter(string a_id, StreamingFilter a_filter){
			DateTime t_start = System.DateTime.Now;
			try {
				// The payload is session, id and filter, and the reply is decoded and dropped as
				// in requestStreamingData.
				byte[] t_data = lib.util.Library.serializeToByteArray(
					new object[]{ AppInfo.CurrentSecuritySession, a_id, a_filter}
					, AppInfo.isRemotingDataCompressed
					, AppInfo.isRemotingDataEncrypted
					);
				byte[] t_return_data = null; 
				this.service.setFilter_2(t_data, out t_return_data);
				lib.util.Library.deserializeFromByteArray(t_return_data, AppInfo.isRemotingDataCompressed, AppInfo.isRemotingDataEncrypted);
			} finally{
				debugOut ( 
					"run setFilter t=" 
					+ (DateTime.Now-t_start).TotalMilliseconds
					+ ";c/e=" + AppInfo.isRemotingDataCompressed + "/" + AppInfo.isRemotingDataEncrypted
					);
			}			
		}

		#endregion
	}
}
