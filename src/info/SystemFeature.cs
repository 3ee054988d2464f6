/*
 * Typed read-only view over a settings dictionary supplied by the caller. Format properties return
 * the stored pattern, or a built-in default when Library.isEmpty reports it empty. Flag properties
 * are true only for the exact string "Y", and the rest return the raw entry.
 */
using System;
using System.Collections;

namespace lib.info
{
	/// <summary>
	/// 
	/// </summary>
	public class SystemFeature
	{
		/// <summary>
		/// Held by reference, not copied, so later changes to the dictionary show through every
		/// property.
		/// </summary>
		private IDictionary data;

		public SystemFeature(IDictionary a_data){
			this.data = a_data;
		}

		/// <summary>
		/// A non-string value throws InvalidCastException, and a null entry comes back as null.
		/// </summary>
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
		/// <summary>
		/// Defaults to the same pattern as FormatReportDateTime.
		/// </summary>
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
		/// <summary>
		/// This is a case-sensitive exact match, so "y", "Yes" or a null entry all give false.
		/// </summary>
		public bool IncludeReportDataSource{
			get{
				return getString("IncludeReportDataSource") == "Y";
			}
		}
		
		public bool PdfReporting{
			get{
				return getString("PdfReporting") == "Y";
			}
		}
		public bool IsSingleUserLogin{
			get{
				return getString("IsSingleUserLogin") == "Y";
			}
		}
		/// <summary>
		/// db backup related
		/// </summary>
		public String DbBackupPath{
			get{
				return getString("DbBackupPath");
			}
		}
		public String SMTP{
			get{
				return getString("SMTP");
			}
		}
		public String SMTPUserAndPassword{
			get{
				return getString("SMTPUserAndPassword");
			}
		}
	}
}
