/*
 * Contract for building ReportData from parameters or from a keyed SQL query, moving files as byte
 * arrays by temp-file type, and running a script command.
 */
using lib.info;
using lib.data;

namespace lib.service
{
  public interface IReportService
  {
    ReportData getReport(ReportParam a_param);
    ReportData getReport(string a_sqlkey, ParameterRow a_param_row, ReportParam a_param);
    byte[] downloadFile(string a_tempfile_type, string a_filename);
    void uploadFile(byte[] a_data, string a_tempfile_type, string a_dest_filename);
    string runFoxScript(string a_command, ParameterRow a_param);
  }
}
