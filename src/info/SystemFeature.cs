using System;
using System.Collections;

namespace lib.info
{
	/// <summary>
	/// 
	/// </summary>
	public class SystemFeature
	{
		private IDictionary data;

		public SystemFeature(IDictionary a_data){
			this.data = a_data;
		}

		private string getString(string a_key){
			return (string) this.data[a_key];
		}
		public string FormatReportDate{
			get{
				string t_format = getString("FormatReportDate");
				if ( !lib.util.Library.isEmpty( t_format)){
					return t_format;
				}else{
					return "dd-MMM-yyyy";
				}
			}
		}
		public string FormatReportTime{
			get{
				string t_format = getString("FormatReportTime");
				if ( !lib.util.Library.isEmpty( t_format)){
					return t_format;
				}else{
					return "HH:mm:ss";
				}
			
			}
		}
		public string FormatReportDateTime{
			get{
				string t_format= getString("FormatReportDateTime");
				if ( !lib.util.Library.isEmpty( t_format)){
					return t_format;
				}else{
					return "dd-MMM-yyyy HH:mm:ss";
				}
			}
		}
		public string FormatReportDateTimeShort{
			get{
				string t_format = getString("FormatReportDateTimeShort");
				if ( !lib.util.Library.isEmpty( t_format)){
					return t_format;
				}else{
					return "dd-MMM-yyyy HH:mm:ss";
				}			
			}
		}		
		public bool IncludeReportDataSource{
			get{
				string t_input = getString("IncludeReportDataSource");
				return t_input == "Y";
			}
		}
		
		public bool PdfReporting{
			get{
				string t_pdfInput = getString("PdfReporting");
				return t_pdfInput == "Y";
			}
		}
		public bool IsSingleUserLogin{
			get{
				String t_item = getString("IsSingleUserLogin");
				return t_item == "Y";
			}
		}
		/// <summary>
		/// db backup related
		/// </summary>
		public String DbBackupPath{
			get{
				String t_item = getString("DbBackupPath");
				return t_item;
			}
		}
		public String SMTP{
			get{
				String t_item = getString("SMTP");
				return t_item;
			}
		}
		public String SMTPUserAndPassword{
			get{
				String t_item = getString("SMTPUserAndPassword");
				return t_item;
			}
		}
	}
}
