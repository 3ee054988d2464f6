using System;
using System.Collections;

namespace lib.info
{
	/// <summary>
	/// Summary description for Fax.
	/// </summary>
	[Serializable]
	public class Fax
	{
		public string subject;
		public string to;
		// list of attachmetned files
		public IList attachments = new ArrayList();
	}
}
