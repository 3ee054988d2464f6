using System;

namespace lib.info
{
	/// <summary>
	/// Summary description for ServiceNames.
	/// </summary>
	public class ServiceNames
	{
		public static String BROADCAST = "Boardcast";
		public static String CUSTOM = "Custom";
		public static String DB_ENGINE = "DBEngine";
		public static String EMAIL = "Email";
		public static String FAX = "Fax";
		public static String NAMING = "Naming";
		public static String REPORT = "Report";
		// system admin invokes to activate others to logoff with invalid token
		public static String SECURITY = "Security";
		public static String SEQ_GENERATOR = "SeqGenerator";
		// datalookup
		public static String STATIC_DATA = "StaticData";
	}
}
