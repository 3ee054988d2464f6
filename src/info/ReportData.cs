using System;

namespace lib.info
{
	/// <summary>
	/// used for building the final report output
	/// </summary>
	[Serializable] 
	public class ReportData
	{
		public bool isNoData = false;
		public byte[] data;
		public string savedFileName = null;
		public Object datasource = null;
	}
}
