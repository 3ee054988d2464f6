using System;
using System.Data;

namespace lib.info
{
	/// <summary>
	/// sent from client to server for datasource retrieval.
	/// server will transform the final SQL/SP based on the dynamic column/parameter name
	/// </summary>
	[Serializable] 
	public class ReportCriteria
	{
		public DataTable reportParam;
		public DataTable reportSort;
	}
}
