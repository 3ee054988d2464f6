using System;

using lib.data;

namespace lib.info
{
	/// <summary>
	/// after DataSetDesigner is acknowledged, ReportLaunchServide will invoke
	///
	/// public ReportData getReportData(ReportParam a_param)
	///
	/// at server
	/// ReportGenService will use the above configuration to retrieve required data
	/// and compile one of the following depending on isReportLocalized and isPdfExport
	///
	/// for not localized reports in all export format
	/// for localized reports in DataTable export format
	/// ReportGenService have to return a ReportData object with one of the following attribute
	/// embedded reports -> DataTable/DataSet
	/// pdf export -> byte[]
	/// other off-line export format -> fileName
	///
	/// for localized reports in other default export format
	/// parameter templateKey will also be informed to the ReportGenService
	///
	///
	/// at client
	/// upon the return of the ReportData object
	/// ReportLaunchServide will assign the above data to the ActiveReports object
	/// as follow
	///
	/// for not localized reports in all export format
	/// for localized reports in DataTable export format
	/// an ActiveReport instance will be created on the fly
	/// and associating with appropriate Serializer/Deserialzers
	/// There will be two general purpose Serializer + Deserialzer pair for the above two scenarios
	/// One for binary, ie. DataSet + pdf export
	/// One for text, ie. off-line all other export formats such as rpt, xls, html
	///
	/// for local ized reports in other default export format
	/// dynamically loaded from the designer class with the template name + localization code
	///
	///
	/// Exception will be thrown when
	/// the reports contains Chinese/CJK characters, but the html export is chosen
	///
	/// Two properties will be annotated in the ReportParam class
	/// exportFileName=null
	/// templateKey=null
	/// </summary>
	[Serializable] 
	public class ReportParam
	{
		/// <summary>
		/// 
		/// report definition file + date-time string
		/// </summary>
		public String reportKey;
		/// <summary>
		/// only used in localized reports
		/// for non-localized reports
		/// the templates can be recompiled on the server for different reports
		/// there is no feasible method to reload the merged C# project for new templates,
		/// as the locaized templates need to be compiled as part of the Web DLL
		/// </summary>
		public String templateKey;
		public String reportClassName;
		public String companyName;
		public String reportUser;
		public String reportTitle;
		public String reportCriteria;
		/// <summary>
		/// used for localized reports
		/// not used in ohter cases
		/// </summary>
		public String reportLanguage = "eng";
		public bool isReportLocalized = false;
		public ExportFormat exportFormat = ExportFormat.defaultFormat;

		public String exportFileName = null;
        public enum ExportFormat : int { defaultFormat, pdf, xls, html, doc, txt, csv, datatable, dataset };
		public enum ConnectMode : int { Datatable, DataSet }; 
		public ConnectMode connectMode = ConnectMode.Datatable;
		public ParameterRow reportParam = new ParameterRow();
		public String reportSortName = null;
		/// <summary>
		/// only used for connectmode = Datatable
		/// </summary>
		public Object dataSource = null;
		/// <summary>
		/// used for datatable/off-line export format only
		/// used for single table DataSet only
		/// </summary>
		public String dataMember = null;

		public String newReportName(){
			String t_postfix = null;
            switch (exportFormat) {
                case ReportParam.ExportFormat.pdf: t_postfix = "pdf"; break;
                case ReportParam.ExportFormat.xls: t_postfix = "xls"; break;
                case ReportParam.ExportFormat.doc: t_postfix = "doc"; break;
                case ReportParam.ExportFormat.html: t_postfix = "html"; break;
                case ReportParam.ExportFormat.csv: t_postfix = "csv"; break;
                case ReportParam.ExportFormat.txt: t_postfix = "txt"; break;
                case ReportParam.ExportFormat.defaultFormat: t_postfix = "rpt"; break;
            }
			return reportKey + "_" + DateTime.Now.ToString("yyyyMMddHHmmss") + "." + t_postfix;
		}

	}
}
