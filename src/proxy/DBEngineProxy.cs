/*
 * Sends each database-engine request, already packed into a byte array, to a second DBEngineProxy
 * instance looked up by service name, and returns that instance's reply bytes through the out
 * parameter. setSecureServiceImpl must run before any other call, because every forwarding method
 * uses the field it fills. No method here reads, changes or checks the bytes it passes along.
 */
using System.Runtime.Remoting.Messaging;
using lib.remote;
using lib.util;
using lib.data;
using lib.service;

namespace lib.proxy {
	public class DBEngineProxy : AbstractServiceImpl {
		/// <summary>
		/// Set only by setSecureServiceImpl. Until then it is null, and any forwarding call throws
		/// NullReferenceException.
		/// </summary>
		private DBEngineProxy service = null;

		private void debugOut(object a_msg, params object[] a_param) {
			Library.debugOut(this, a_msg, a_param);
		}

		/// <summary>
		/// Looks up the named service in ObjectRepository and casts the result. If the result is
		/// not a DBEngineProxy, InvalidCastException is thrown here rather than on a later call.
		/// </summary>
		public override void setSecureServiceImpl(string a_service_name) {
			this.service = (DBEngineProxy)ObjectRepository.getServerSecureService(a_service_name);
		}
		
		/// <summary>
		/// The number at the end of each method name is how many caller arguments follow the
		/// security session in the packed array, as DBEngineProxyImpl shows. backupDb_0 carries
		/// only the session, and removeTableCache_2 carries the session plus a key and a row.
		/// </summary>
		public virtual void backupDb_0(byte[] a_data , out byte[] a_return_data) {
			this.service.backupDb_0(a_data, out a_return_data);
		}
		
		public virtual void removeTableCache_2(byte[] a_data , out byte[] a_return_data) {
			this.service.removeTableCache_2(a_data, out a_return_data);
		}
		
		public virtual void retrieveControlMasterInfo_1(byte[] a_data , out byte[] a_return_data) {
			this.service.retrieveControlMasterInfo_1(a_data, out a_return_data);
		}
		
		public virtual void retrieveReportCriteria_2(byte[] a_data , out byte[] a_return_data) {
			this.service.retrieveReportCriteria_2(a_data, out a_return_data);
		}
		
		public virtual void retrieveLookupTableSchema_2(byte[] a_data , out byte[] a_return_data) {
			this.service.retrieveLookupTableSchema_2(a_data, out a_return_data);
		}
		
		public virtual void retrieveLookupTable_3(byte[] a_data , out byte[] a_return_data) {
			this.service.retrieveLookupTable_3(a_data, out a_return_data);
		}
		
		public virtual void getControlValidationRule_1(byte[] a_data , out byte[] a_return_data) {
			this.service.getControlValidationRule_1(a_data, out a_return_data);
		}
		
		public virtual void retrieveControlDataSet_2(byte[] a_data , out byte[] a_return_data) {
			this.service.retrieveControlDataSet_2(a_data, out a_return_data);
		}
		
		public virtual void initControlDataSet_1(byte[] a_data , out byte[] a_return_data) {
			this.service.initControlDataSet_1(a_data, out a_return_data);
		}
		
		public virtual void newSeqGuid_0(byte[] a_data , out byte[] a_return_data) {
			this.service.newSeqGuid_0(a_data, out a_return_data);
		}
		
		public virtual void getSysDateTime_0(byte[] a_data , out byte[] a_return_data) {
			this.service.getSysDateTime_0(a_data, out a_return_data);
		}
		
		public virtual void getSysDate_0(byte[] a_data , out byte[] a_return_data) {
			this.service.getSysDate_0(a_data, out a_return_data);
		}
		
		/// <summary>
		/// The two retrieveTableSchema forwarders have the same byte-array signature, so C#
		/// overloading cannot tell them apart. The suffix in the name is the only thing that picks
		/// the variant.
		/// </summary>
		public virtual void retrieveTableSchema_2(byte[] a_data , out byte[] a_return_data) {
			this.service.retrieveTableSchema_2(a_data, out a_return_data);
		}
		
		public virtual void retrieveTableSchema_1(byte[] a_data , out byte[] a_return_data) {
			this.service.retrieveTableSchema_1(a_data, out a_return_data);
		}
		
		/// <summary>
		/// The three retrieveTable forwarders are in the same position: they have identical
		/// signatures, so each must have its own name.
		/// </summary>
		public virtual void retrieveTable_4(byte[] a_data , out byte[] a_return_data) {
			this.service.retrieveTable_4(a_data, out a_return_data);
		}
		
		public virtual void retrieveTable_3(byte[] a_data , out byte[] a_return_data) {
			this.service.retrieveTable_3(a_data, out a_return_data);
		}
		
		public virtual void retrieveTable_2(byte[] a_data , out byte[] a_return_data) {
			this.service.retrieveTable_2(a_data, out a_return_data);
		}
		
		public virtual void executeTransaction_1(byte[] a_data , out byte[] a_return_data) {
			this.service.executeTransaction_1(a_data, out a_return_data);
		}
	}
}
