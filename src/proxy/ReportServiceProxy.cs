/*
 * Both ends of the report service's remoting calls. ReportServiceProxyImpl is what a client calls:
 * each method packs AppInfo.CurrentSecuritySession followed by its own arguments into an object
 * array and serializes it with the AppInfo compression and encryption flags. It then hands the
 * bytes to the matching byte-array method of the ReportServiceProxy it wraps, and deserializes the
 * reply with the same flags. ReportServiceProxy is the remotable facade: setSecureServiceImpl
 * fetches the implementation registered in ObjectRepository under the service name, and each
 * byte-array method passes the bytes to it unchanged. That implementation must be a
 * ReportServiceProxy, since it is cast to that type and its virtual methods do the work.
 */
using System;

using System.Runtime.Remoting;


using lib.util;
using lib.data;
using lib.info;
using lib.exception;
using lib.remote;

namespace lib.proxy
{
    /// <summary>
    /// The flags are read at the moment of each call, and the reply is read with the same flags the
    /// request was written with. The server has to pack its answer the same way, because the facade
    /// does not touch the bytes.
    /// </summary>
    public class ReportServiceProxyImpl : lib.service.IReportService, lib.service.IService
    {
        private String serviceName = null;
        /// <summary>
        /// Set only by the constructor; an object that is not a ReportServiceProxy fails the cast
        /// there with InvalidCastException.
        /// </summary>
        private ReportServiceProxy service = null;

        public ReportServiceProxyImpl(String a_name, object a_service)
        {
            serviceName = a_name;
            service = (ReportServiceProxy) a_service;
        }

        private void debugOut(object a_msg, params object[] a_param)
        {
            Library.debugOut(this, a_msg, a_param);
        }


        #region IService members

        /// <summary>
        /// Has nothing to do here, since the facade object is handed in through the constructor.
        /// </summary>
        public void connectServerService()
        {
        }

        #endregion

        #region DbxService members

        public String runFoxScript(String a_command, ParameterRow a_param)
        {
            DateTime startTime = System.DateTime.Now;
            String ret;

            try
            {
                // The session always goes first, followed by the arguments in the order the server
                // unpacks them. The number after each byte-array method name equals the count of
                // arguments besides the session: runFoxScript sends 2 and calls runFoxScript_2.
                Object[] add_info = {AppInfo.CurrentSecuritySession, a_command, a_param};
                byte[] uploadBytes = lib.util.Library.serializeToByteArray(add_info, AppInfo.isRemotingDataCompressed, 
                                                                            AppInfo.isRemotingDataEncrypted);
                byte[] downloadBytes = null;
                // The remote call fills downloadBytes through the out parameter.
                service.runFoxScript_2(uploadBytes, out downloadBytes);

                // A reply of no data, which the server sends for a null answer, is read back as
                // null, so ret can be null.
                ret = (String) lib.util.Library.deserializeFromByteArray(downloadBytes, AppInfo.isRemotingDataCompressed,
                                                                         AppInfo.isRemotingDataEncrypted);
            }
            finally
            {
                // Runs whether or not the call throws, so every call logs its time in milliseconds
                // and the flags. Any exception still propagates to the caller unchanged.
                debugOut("run runFoxScript t=" + (System.DateTime.Now - startTime).TotalMilliseconds + ";" +
                         "c/e=" +
                         AppInfo.isRemotingDataCompressed + "/" +
                         AppInfo.isRemotingDataEncrypted);
            }

            return ret;
        }

        #endregion

        #region COMMON OTHER

        public void uploadFile(byte[] a_data, String a_tempfile_type, String a_dest_filename)
        {
            DateTime startTime = System.DateTime.Now;

            try
            {
                // The file bytes travel inside the serialized array, so they are compressed and
                // encrypted together with the session and names.
                Object[] add_info = {AppInfo.CurrentSecuritySession, a_data, a_tempfile_type, a_dest_filename};
                byte[] uploadBytes = lib.util.Library.serializeToByteArray(add_info, AppInfo.isRemotingDataCompressed, 
                                                                           AppInfo.isRemotingDataEncrypted);
                byte[] downloadBytes = null;
                service.uploadFile_3(uploadBytes, out downloadBytes);
                
                // The reply is still deserialized, but its value is dropped, since uploadFile
                // returns nothing.
                lib.util.Library.deserializeFromByteArray(downloadBytes, AppInfo.isRemotingDataCompressed, 
                                                          AppInfo.isRemotingDataEncrypted);
            }
            finally
            {
                debugOut("run uploadFile t=" + (System.DateTime.Now - startTime).TotalMilliseconds + ";" +
                         "c/e=" +
                         AppInfo.isRemotingDataCompressed + "/" +
                         AppInfo.isRemotingDataEncrypted);
            }
        }

        public byte[] downloadFile(String a_tempfile_type, String a_filename)
        {
            DateTime startTime = System.DateTime.Now;

            byte[] ret;

            try
            {
                Object[] add_info = {AppInfo.CurrentSecuritySession, a_tempfile_type, a_filename};
                byte[] uploadBytes = lib.util.Library.serializeToByteArray(add_info, AppInfo.isRemotingDataCompressed, AppInfo.isRemotingDataEncrypted);
                byte[] downloadBytes = null;
                service.downloadFile_2(uploadBytes, out downloadBytes);
                
                // The reply must deserialize to a byte array or this cast fails.
                ret = (byte[]) lib.util.Library.deserializeFromByteArray(downloadBytes, AppInfo.isRemotingDataCompressed, AppInfo.isRemotingDataEncrypted);
            }
            finally
            {
                debugOut("run downloadFile t=" + (System.DateTime.Now - startTime).TotalMilliseconds + ";" +
                         "c/e=" +
                         AppInfo.isRemotingDataCompressed + "/" +
                         AppInfo.isRemotingDataEncrypted);
            }

            return ret;
        }

        #endregion COMMON OTHER

        #region REPORT

        /// <summary>
        /// This overload sends three arguments and goes through getReport_3. The one below sends
        /// only the ReportParam and goes through getReport_1.
        /// </summary>
        public ReportData getReport(String a_sqlkey, ParameterRow a_param_row, ReportParam a_param)
        {
            DateTime startTime = System.DateTime.Now;

            ReportData ret;

            try
            {
                Object[] add_info = { AppInfo.CurrentSecuritySession, a_sqlkey, a_param_row, a_param };
                byte[] uploadBytes = lib.util.Library.serializeToByteArray(add_info, AppInfo.isRemotingDataCompressed, AppInfo.isRemotingDataEncrypted);
                byte[] downloadBytes = null;
                service.getReport_3(uploadBytes, out downloadBytes);
                
                ret = (ReportData) lib.util.Library.deserializeFromByteArray(downloadBytes, AppInfo.isRemotingDataCompressed, AppInfo.isRemotingDataEncrypted);
            }
            finally
            {
                debugOut("run getReport t=" + (System.DateTime.Now - startTime).TotalMilliseconds + ";" +
                         "c/e=" +
                         AppInfo.isRemotingDataCompressed + "/" +
                         AppInfo.isRemotingDataEncrypted);
            }

            return ret;
        }

        public ReportData getReport(ReportParam a_param)
        {
            DateTime startTime = System.DateTime.Now;

            ReportData ret;

            try
            {
                Object[] add_info = { AppInfo.CurrentSecuritySession, a_param };
                byte[] uploadBytes = lib.util.Library.serializeToByteArray(add_info, AppInfo.isRemotingDataCompressed, AppInfo.isRemotingDataEncrypted);
                byte[] downloadBytes = null;
                service.getReport_1(uploadBytes, out downloadBytes);
                
                ret = (ReportData) lib.util.Library.deserializeFromByteArray(downloadBytes, AppInfo.isRemotingDataCompressed, AppInfo.isRemotingDataEncrypted);
            }
            finally
            {
                debugOut("run getReport t=" + (System.DateTime.Now - startTime).TotalMilliseconds + ";" +
                         "c/e=" +
                         AppInfo.isRemotingDataCompressed + "/" +
                         AppInfo.isRemotingDataEncrypted);
            }

            return ret;
        }

        #endregion
    }

    
    /// <summary>
    /// The server-side facade that is marshalled under the service name. It is an
    /// AbstractServiceImpl, so publish can join it to its implementation.
    /// </summary>
    public class ReportServiceProxy : AbstractServiceImpl
    {
        /// <summary>
        /// Stays null until setSecureServiceImpl runs, so any byte-array method called earlier
        /// throws NullReferenceException.
        /// </summary>
        private ReportServiceProxy service = null;

        public ReportServiceProxy()
        {
        }

        private void debugOut(object a_msg, params object[] a_param)
        {
            Library.debugOut(this, a_msg, a_param);
        }

        /// <summary>
        /// Must run before the facade is used. The object registered under a_service_name has to be
        /// a ReportServiceProxy, or the cast throws.
        /// </summary>
        public override void setSecureServiceImpl(String a_service_name)
        {
            service = (ReportServiceProxy) lib.service.ObjectRepository.getServerSecureService(a_service_name);
        }

        #region Service member functions
        
        /// <summary>
        /// This and every other byte-array method forward the bytes as they are; the facade neither
        /// unpacks them nor checks the session.
        /// </summary>
        public virtual void runFoxScript_2(byte[] a_data, out byte[] a_return_data)
        {
            service.runFoxScript_2(a_data, out a_return_data);
        }

        #endregion
        
        #region COMMON OTHER

        public virtual void uploadFile_3(byte[] a_data, out byte[] a_return_data)
        {
            service.uploadFile_3(a_data, out a_return_data);
        }
        
        public virtual void downloadFile_2(byte[] a_data, out byte[] a_return_data)
        {
            service.downloadFile_2(a_data, out a_return_data);
        }

        #endregion COMMON OTHER
        
        #region REPORT

        public virtual void getReport_3(byte[] a_data, out byte[] a_return_data)
        {
            service.getReport_3(a_data, out a_return_data);
        }

        public virtual void getReport_1(byte[] a_data, out byte[] a_return_data)
        {
            service.getReport_1(a_data, out a_return_data);
        }

        #endregion
    }
}
