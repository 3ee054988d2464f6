/*
 * Implements IDBEngine on the client side by turning each typed call into a byte-array call on the
 * DBEngineProxy given to the constructor. Each method first builds an object array with the
 * current security session at index 0 and its own arguments after it. It then serializes that
 * array with Library using the AppInfo compression and encryption flags and passes the bytes to
 * the matching suffixed proxy method. Finally it deserializes the reply and casts it to the
 * method's return type. A finally block logs the elapsed milliseconds and both flags, whether the
 * call succeeds or throws.
 */
using System;
using System.Data;
using System.Runtime.Remoting.Messaging;
using System.Security.Policy;
using lib.remote;
using lib.util;
using lib.data;
using lib.info;
using lib.service;

namespace lib.proxy {
	public class DBEngineProxyImpl : IDBEngine, IService {
		private string serviceName = null;
		/// <summary>
		/// Assigned once, in the constructor, and used by every method. Nothing in this class
		/// replaces it later.
		/// </summary>
		private DBEngineProxy service = null;

		/// <summary>
		/// The cast means an object of another type throws InvalidCastException at construction. A
		/// null a_service passes the cast and fails only when a method first calls through it.
		/// </summary>
		public DBEngineProxyImpl(string a_name, object a_service) {
			serviceName = a_name;
			this.service = (DBEngineProxy)a_service;
		}

		private void debugOut(object a_msg, params object[] a_param) {
			Library.debugOut(this, a_msg, a_param);
		}
		
		/// <summary>
		/// Has an empty body. The proxy handed to the constructor is used as it is, so nothing
		/// depends on calling this first.
		/// </summary>
		public void connectServerService() {
		}
		
			public void backupDb() {
			// The start time is taken before the try block, so the finally block can compute the
			// elapsed time even when serialization or the remote call throws.
			DateTime t = DateTime.Now;
			try {
			object[] param = new object[1];
			// The session always occupies slot 0. The _0 suffix on the target method counts only
			// the slots after it, which here is none.
			param[0] = AppInfo.CurrentSecuritySession;

			byte[] data = Library.serializeToByteArray(param, AppInfo.isRemotingDataCompressed, AppInfo.isRemotingDataEncrypted);
			byte[] return_data = null;

		this.service.backupDb_0(data, out return_data);

			// The reply is deserialized even though its value is discarded, so a reply that fails
			// to decode still surfaces as an exception from this void method.
			Library.deserializeFromByteArray(return_data, AppInfo.isRemotingDataCompressed, AppInfo.isRemotingDataEncrypted);
			} finally
			{
				// Because this runs in finally, failed calls are timed as well. For example, a 42
				// ms call with compression on and encryption off writes "run backupDb
				// t=42;c/e=True/False".
				debugOut("run backupDb t=" + (DateTime.Now - t).TotalMilliseconds + ";" +
					"c/e=" + AppInfo.isRemotingDataCompressed + "/" + AppInfo.isRemotingDataEncrypted);
			}
			}
		
			public void removeTableCache(string a_sql_key, ParameterRow a_row) {
			DateTime t = DateTime.Now;
			try {
			// The three slots are the session, the SQL key and the parameter row, which matches
			// the _2 target method.
			object[] param = new object[3];
			param[0] = AppInfo.CurrentSecuritySession;
			param[1] = a_sql_key;
			param[2] = a_row;

			byte[] data = Library.serializeToByteArray(param, AppInfo.isRemotingDataCompressed, AppInfo.isRemotingDataEncrypted);
			byte[] return_data = null;

		this.service.removeTableCache_2(data, out return_data);

			// As in backupDb, the decoded value is dropped and only a decoding failure reaches the
			// caller.
			Library.deserializeFromByteArray(return_data, AppInfo.isRemotingDataCompressed, AppInfo.isRemotingDataEncrypted);
			} finally
			{
				debugOut("run removeTableCache t=" + (DateTime.Now - t).TotalMilliseconds + ";" +
					"c/e=" + AppInfo.isRemotingDataCompressed + "/" + AppInfo.isRemotingDataEncrypted);
			}
			}
		
			public DataTable retrieveControlMasterInfo(string a_control_key) {
			DateTime t = DateTime.Now;
			try {
			object[] param = new object[2];
			param[0] = AppInfo.CurrentSecuritySession;
			param[1] = a_control_key;

			byte[] data = Library.serializeToByteArray(param, AppInfo.isRemotingDataCompressed, AppInfo.isRemotingDataEncrypted);
			byte[] return_data = null;

		this.service.retrieveControlMasterInfo_1(data, out return_data);

			// If deserialization yields null, the cast to DataTable lets it through and the caller
			// receives null. A reply of any other type throws InvalidCastException.
			return (DataTable)Library.deserializeFromByteArray(return_data, AppInfo.isRemotingDataCompressed, AppInfo.isRemotingDataEncrypted);
			} finally
			{
				debugOut("run retrieveControlMasterInfo t=" + (DateTime.Now - t).TotalMilliseconds + ";" +
					"c/e=" + AppInfo.isRemotingDataCompressed + "/" + AppInfo.isRemotingDataEncrypted);
			}
			}
		
			public ReportCriteria retrieveReportCriteria(string a_report_key, string a_lang) {
			DateTime t = DateTime.Now;
			try {
			// The three slots hold the session, the report key and the language string, in that
			// order.
			object[] param = new object[3];
			param[0] = AppInfo.CurrentSecuritySession;
			param[1] = a_report_key;
			param[2] = a_lang;

			byte[] data = Library.serializeToByteArray(param, AppInfo.isRemotingDataCompressed, AppInfo.isRemotingDataEncrypted);
			byte[] return_data = null;

		this.service.retrieveReportCriteria_2(data, out return_data);

			return (ReportCriteria)Library.deserializeFromByteArray(return_data, AppInfo.isRemotingDataCompressed, AppInfo.isRemotingDataEncrypted);
			} finally
			{
				debugOut("run retrieveReportCriteria t=" + (DateTime.Now - t).TotalMilliseconds + ";" +
					"c/e=" + AppInfo.isRemotingDataCompressed + "/" + AppInfo.isRemotingDataEncrypted);
			}
			}
		
			/// <summary>
			/// Only the key and the SQL parameters are sent, with no ParameterRow. That is why this
			/// method maps to the _2 target while retrieveLookupTable maps to _3.
			/// </summary>
			public DataTable retrieveLookupTableSchema(string a_lookup_key, SqlParameterRow a_sql_param) {
			DateTime t = DateTime.Now;
			try {
			object[] param = new object[3];
			param[0] = AppInfo.CurrentSecuritySession;
			param[1] = a_lookup_key;
			param[2] = a_sql_param;

			byte[] data = Library.serializeToByteArray(param, AppInfo.isRemotingDataCompressed, AppInfo.isRemotingDataEncrypted);
			byte[] return_data = null;

		this.service.retrieveLookupTableSchema_2(data, out return_data);

			return (DataTable)Library.deserializeFromByteArray(return_data, AppInfo.isRemotingDataCompressed, AppInfo.isRemotingDataEncrypted);
			} finally
			{
				debugOut("run retrieveLookupTableSchema t=" + (DateTime.Now - t).TotalMilliseconds + ";" +
					"c/e=" + AppInfo.isRemotingDataCompressed + "/" + AppInfo.isRemotingDataEncrypted);
			}
			}
		
			public DataTable retrieveLookupTable(string a_lookup_key, ParameterRow a_row, SqlParameterRow a_sql_param) {
			DateTime t = DateTime.Now;
			try {
			// The four slots hold the session, the lookup key, the ParameterRow and the
			// SqlParameterRow, in that order, for the _3 target.
			object[] param = new object[4];
			param[0] = AppInfo.CurrentSecuritySession;
			param[1] = a_lookup_key;
			param[2] = a_row;
			param[3] = a_sql_param;

			byte[] data = Library.serializeToByteArray(param, AppInfo.isRemotingDataCompressed, AppInfo.isRemotingDataEncrypted);
			byte[] return_data = null;

		this.service.retrieveLookupTable_3(data, out return_data);

			return (DataTable)Library.deserializeFromByteArray(return_data, AppInfo.isRemotingDataCompressed, AppInfo.isRemotingDataEncrypted);
			} finally
			{
				debugOut("run retrieveLookupTable t=" + (DateTime.Now - t).TotalMilliseconds + ";" +
					"c/e=" + AppInfo.isRemotingDataCompressed + "/" + AppInfo.isRemotingDataEncrypted);
			}
			}
		
			public string getControlValidationRule(string a_control_key) {
			DateTime t = DateTime.Now;
			try {
			object[] param = new object[2];
			param[0] = AppInfo.CurrentSecuritySession;
			param[1] = a_control_key;

			byte[] data = Library.serializeToByteArray(param, AppInfo.isRemotingDataCompressed, AppInfo.isRemotingDataEncrypted);
			byte[] return_data = null;

		this.service.getControlValidationRule_1(data, out return_data);

			// The cast to string lets a null result through to the caller.
			return (string)Library.deserializeFromByteArray(return_data, AppInfo.isRemotingDataCompressed, AppInfo.isRemotingDataEncrypted);
			} finally
			{
				debugOut("run getControlValidationRule t=" + (DateTime.Now - t).TotalMilliseconds + ";" +
					"c/e=" + AppInfo.isRemotingDataCompressed + "/" + AppInfo.isRemotingDataEncrypted);
			}
			}
		
			public DataSet retrieveControlDataSet(string a_control_key, ParameterRow a_row) {
			DateTime t = DateTime.Now;
			try {
			object[] param = new object[3];
			param[0] = AppInfo.CurrentSecuritySession;
			param[1] = a_control_key;
			param[2] = a_row;

			byte[] data = Library.serializeToByteArray(param, AppInfo.isRemotingDataCompressed, AppInfo.isRemotingDataEncrypted);
			byte[] return_data = null;

		this.service.retrieveControlDataSet_2(data, out return_data);

			// The result is a whole DataSet rather than a DataTable, so a reply that decodes to a
			// DataTable throws InvalidCastException here.
			return (DataSet)Library.deserializeFromByteArray(return_data, AppInfo.isRemotingDataCompressed, AppInfo.isRemotingDataEncrypted);
			} finally
			{
				debugOut("run retrieveControlDataSet t=" + (DateTime.Now - t).TotalMilliseconds + ";" +
					"c/e=" + AppInfo.isRemotingDataCompressed + "/" + AppInfo.isRemotingDataEncrypted);
			}
			}
		
			public DataSet initControlDataSet(string a_control_key) {
			DateTime t = DateTime.Now;
			try {
			// Only the session and the control key are sent; there is no parameter row as in
			// retrieveControlDataSet, hence the _1 target.
			object[] param = new object[2];
			param[0] = AppInfo.CurrentSecuritySession;
			param[1] = a_control_key;

			byte[] data = Library.serializeToByteArray(param, AppInfo.isRemotingDataCompressed, AppInfo.isRemotingDataEncrypted);
			byte[] return_data = null;

		this.service.initControlDataSet_1(data, out return_data);

			return (DataSet)Library.deserializeFromByteArray(return_data, AppInfo.isRemotingDataCompressed, AppInfo.isRemotingDataEncrypted);
			} finally
			{
				debugOut("run initControlDataSet t=" + (DateTime.Now - t).TotalMilliseconds + ";" +
					"c/e=" + AppInfo.isRemotingDataCompressed + "/" + AppInfo.isRemotingDataEncrypted);
			}
			}
		
			public string newSeqGuid() {
			DateTime t = DateTime.Now;
			try {
			// The session is the only thing sent, so the _0 target receives no caller arguments.
			object[] param = new object[1];
			param[0] = AppInfo.CurrentSecuritySession;

			byte[] data = Library.serializeToByteArray(param, AppInfo.isRemotingDataCompressed, AppInfo.isRemotingDataEncrypted);
			byte[] return_data = null;

		this.service.newSeqGuid_0(data, out return_data);

			return (string)Library.deserializeFromByteArray(return_data, AppInfo.isRemotingDataCompressed, AppInfo.isRemotingDataEncrypted);
			} finally
			{
				debugOut("run newSeqGuid t=" + (DateTime.Now - t).TotalMilliseconds + ";" +
					"c/e=" + AppInfo.isRemotingDataCompressed + "/" + AppInfo.isRemotingDataEncrypted);
			}
			}
		
			public DateTime getSysDateTime() {
			DateTime t = DateTime.Now;
			try {
			object[] param = new object[1];
			param[0] = AppInfo.CurrentSecuritySession;

			byte[] data = Library.serializeToByteArray(param, AppInfo.isRemotingDataCompressed, AppInfo.isRemotingDataEncrypted);
			byte[] return_data = null;

		this.service.getSysDateTime_0(data, out return_data);

			// Unlike the reference-type casts elsewhere, this unboxes to DateTime. A null result
			// therefore throws NullReferenceException, and any other type throws
			// InvalidCastException.
			return (DateTime)Library.deserializeFromByteArray(return_data, AppInfo.isRemotingDataCompressed, AppInfo.isRemotingDataEncrypted);
			} finally
			{
				debugOut("run getSysDateTime t=" + (DateTime.Now - t).TotalMilliseconds + ";" +
					"c/e=" + AppInfo.isRemotingDataCompressed + "/" + AppInfo.isRemotingDataEncrypted);
			}
			}
		
			public DateTime getSysDate() {
			DateTime t = DateTime.Now;
			try {
			object[] param = new object[1];
			param[0] = AppInfo.CurrentSecuritySession;

			byte[] data = Library.serializeToByteArray(param, AppInfo.isRemotingDataCompressed, AppInfo.isRemotingDataEncrypted);
			byte[] return_data = null;

		this.service.getSysDate_0(data, out return_data);

			// This follows the same unboxing rule as getSysDateTime: a null result throws instead
			// of returning.
			return (DateTime)Library.deserializeFromByteArray(return_data, AppInfo.isRemotingDataCompressed, AppInfo.isRemotingDataEncrypted);
			} finally
			{
				debugOut("run getSysDate t=" + (DateTime.Now - t).TotalMilliseconds + ";" +
					"c/e=" + AppInfo.isRemotingDataCompressed + "/" + AppInfo.isRemotingDataEncrypted);
			}
			}
		
			/// <summary>
			/// This overload, which takes SQL parameters, calls the _2 target; the key-only
			/// overload below calls _1. Both log under the same name, so the log line does not show
			/// which overload ran.
			/// </summary>
			public DataTable retrieveTableSchema(string a_key, SqlParameterRow a_sql_param) {
			DateTime t = DateTime.Now;
			try {
			object[] param = new object[3];
			param[0] = AppInfo.CurrentSecuritySession;
			param[1] = a_key;
			param[2] = a_sql_param;

			byte[] data = Library.serializeToByteArray(param, AppInfo.isRemotingDataCompressed, AppInfo.isRemotingDataEncrypted);
			byte[] return_data = null;

		this.service.retrieveTableSchema_2(data, out return_data);

			return (DataTable)Library.deserializeFromByteArray(return_data, AppInfo.isRemotingDataCompressed, AppInfo.isRemotingDataEncrypted);
			} finally
			{
				debugOut("run retrieveTableSchema t=" + (DateTime.Now - t).TotalMilliseconds + ";" +
					"c/e=" + AppInfo.isRemotingDataCompressed + "/" + AppInfo.isRemotingDataEncrypted);
			}
			}
		
			public DataTable retrieveTableSchema(string a_key) {
			DateTime t = DateTime.Now;
			try {
			// The two slots hold the session and the key, so this overload maps to the _1 target.
			object[] param = new object[2];
			param[0] = AppInfo.CurrentSecuritySession;
			param[1] = a_key;

			byte[] data = Library.serializeToByteArray(param, AppInfo.isRemotingDataCompressed, AppInfo.isRemotingDataEncrypted);
			byte[] return_data = null;

		this.service.retrieveTableSchema_1(data, out return_data);

			return (DataTable)Library.deserializeFromByteArray(return_data, AppInfo.isRemotingDataCompressed, AppInfo.isRemotingDataEncrypted);
			} finally
			{
				debugOut("run retrieveTableSchema t=" + (DateTime.Now - t).TotalMilliseconds + ";" +
					"c/e=" + AppInfo.isRemotingDataCompressed + "/" + AppInfo.isRemotingDataEncrypted);
			}
			}
		
			public DataTable retrieveTable(string a_key, ParameterRow a_row, SqlParameterRow a_sql_param, int a_max_record) {
			DateTime t = DateTime.Now;
			try {
			object[] param = new object[5];
			param[0] = AppInfo.CurrentSecuritySession;
			param[1] = a_key;
			param[2] = a_row;
			param[3] = a_sql_param;
			// a_max_record is boxed as an int in the last slot, which makes this the five-slot _4
			// variant.
			param[4] = a_max_record;

			byte[] data = Library.serializeToByteArray(param, AppInfo.isRemotingDataCompressed, AppInfo.isRemotingDataEncrypted);
			byte[] return_data = null;

		this.service.retrieveTable_4(data, out return_data);

			return (DataTable)Library.deserializeFromByteArray(return_data, AppInfo.isRemotingDataCompressed, AppInfo.isRemotingDataEncrypted);
			} finally
			{
				// All three retrieveTable overloads log "run retrieveTable", so the variant has to
				// be inferred from the call site, not from the log.
				debugOut("run retrieveTable t=" + (DateTime.Now - t).TotalMilliseconds + ";" +
					"c/e=" + AppInfo.isRemotingDataCompressed + "/" + AppInfo.isRemotingDataEncrypted);
			}
			}
		
			public DataTable retrieveTable(string a_key, ParameterRow a_row, SqlParameterRow a_sql_param) {
			DateTime t = DateTime.Now;
			try {
			// This matches the overload above without the record limit: four slots, targeting _3.
			object[] param = new object[4];
			param[0] = AppInfo.CurrentSecuritySession;
			param[1] = a_key;
			param[2] = a_row;
			param[3] = a_sql_param;

			byte[] data = Library.serializeToByteArray(param, AppInfo.isRemotingDataCompressed, AppInfo.isRemotingDataEncrypted);
			byte[] return_data = null;

		this.service.retrieveTable_3(data, out return_data);

			return (DataTable)Library.deserializeFromByteArray(return_data, AppInfo.isRemotingDataCompressed, AppInfo.isRemotingDataEncrypted);
			} finally
			{
				debugOut("run retrieveTable t=" + (DateTime.Now - t).TotalMilliseconds + ";" +
					"c/e=" + AppInfo.isRemotingDataCompressed + "/" + AppInfo.isRemotingDataEncrypted);
			}
			}
		
			public DataTable retrieveTable(string a_key, ParameterRow a_row) {
			DateTime t = DateTime.Now;
			try {
			// This is the shortest overload: the session, the key and the row only, targeting _2.
			object[] param = new object[3];
			param[0] = AppInfo.CurrentSecuritySession;
			param[1] = a_key;
			param[2] = a_row;

			byte[] data = Library.serializeToByteArray(param, AppInfo.isRemotingDataCompressed, AppInfo.isRemotingDataEncrypted);
			byte[] return_data = null;

		this.service.retrieveTable_2(data, out return_data);

			return (DataTable)Library.deserializeFromByteArray(return_data, AppInfo.isRemotingDataCompressed, AppInfo.isRemotingDataEncrypted);
			} finally
			{
				debugOut("run retrieveTable t=" + (DateTime.Now - t).TotalMilliseconds + ";" +
					"c/e=" + AppInfo.isRemotingDataCompressed + "/" + AppInfo.isRemotingDataEncrypted);
			}
			}
		
			public int executeTransaction(Transaction a_tran) {
			DateTime t = DateTime.Now;
			try {
			object[] param = new object[2];
			param[0] = AppInfo.CurrentSecuritySession;
			// The Transaction object is serialized whole into slot 1.
			param[1] = a_tran;

			byte[] data = Library.serializeToByteArray(param, AppInfo.isRemotingDataCompressed, AppInfo.isRemotingDataEncrypted);
			byte[] return_data = null;

		this.service.executeTransaction_1(data, out return_data);

			// The reply is unboxed to int, so a null result throws NullReferenceException rather
			// than returning a count.
			return (int)Library.deserializeFromByteArray(return_data, AppInfo.isRemotingDataCompressed, AppInfo.isRemotingDataEncrypted);
			} finally
			{
				debugOut("run executeTransaction t=" + (DateTime.Now - t).TotalMilliseconds + ";" +
					"c/e=" + AppInfo.isRemotingDataCompressed + "/" + AppInfo.isRemotingDataEncrypted);
			}
			}
	}
}
