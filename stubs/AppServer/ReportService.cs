/*
 * Stand-in for the application server's report service: no report renderer. getReport takes the DB
 * engine stand-in's table for the SQL key and returns it as it is (datatable format) or as CSV
 * (file formats), named by ReportParam.newReportName() and kept in the "report" folder; files are
 * kept in a folder per temp-file type; runFoxScript fills the command's [name] fields.
 */
using System.IO;

using lib.convert;
using lib.data;
using lib.info;
using lib.proxy;
using lib.service;
using lib.util;

namespace AppServer
{
    public class ReportService : IReportService
    {
        public ReportData getReport(ReportParam a_param)
        {
            return getReport(a_param.reportKey, a_param.reportParam, a_param);
        }

        public ReportData getReport(string a_sqlkey, ParameterRow a_param_row, ReportParam a_param)
        {
            System.Data.DataTable l_table = AppServer.dbEngine.retrieveTable(a_sqlkey, a_param_row);
            ReportData l_data = new ReportData();
            l_data.isNoData = l_table.Rows.Count == 0;
            if (a_param.exportFormat == ReportParam.ExportFormat.datatable)
            {
                l_data.datasource = l_table;
            }
            else
            {
                l_data.data = Library.exportCsv(l_table);
                l_data.savedFileName = a_param.newReportName();
                uploadFile(l_data.data, "report", l_data.savedFileName);
            }
            return l_data;
        }

        public byte[] downloadFile(string a_tempfile_type, string a_filename)
        {
            return Library.readBinaryFile(Path.Combine(AppServer.folder(a_tempfile_type), Path.GetFileName(a_filename)));
        }

        public void uploadFile(byte[] a_data, string a_tempfile_type, string a_dest_filename)
        {
            Library.writeBinaryFile(Path.Combine(AppServer.folder(a_tempfile_type), Path.GetFileName(a_dest_filename)), a_data);
        }

        public string runFoxScript(string a_command, ParameterRow a_param)
        {
            return TemplateConvertor.convertTemplate("[", "]", a_command, a_param == null ? null : a_param.values);
        }
    }

    public class SecureReportService : ReportServiceProxy, ISecureService
    {
        private ReportService impl = new ReportService();

        public override void runFoxScript_2(byte[] a_data, out byte[] a_return_data)
        {
            AppServer.call(a_data, out a_return_data, p => impl.runFoxScript((string)p[1], (ParameterRow)p[2]));
        }

        public override void uploadFile_3(byte[] a_data, out byte[] a_return_data)
        {
            AppServer.call(a_data, out a_return_data, p => { impl.uploadFile((byte[])p[1], (string)p[2], (string)p[3]); return null; });
        }

        public override void downloadFile_2(byte[] a_data, out byte[] a_return_data)
        {
            AppServer.call(a_data, out a_return_data, p => impl.downloadFile((string)p[1], (string)p[2]));
        }

        public override void getReport_3(byte[] a_data, out byte[] a_return_data)
        {
            AppServer.call(a_data, out a_return_data, p => impl.getReport((string)p[1], (ParameterRow)p[2], (ReportParam)p[3]));
        }

        public override void getReport_1(byte[] a_data, out byte[] a_return_data)
        {
            AppServer.call(a_data, out a_return_data, p => impl.getReport((ReportParam)p[1]));
        }
    }
}
