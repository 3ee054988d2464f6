using System;
using System.Collections;
using System.Text;

namespace lib.info
{
	[Serializable]
	public class Email
	{
		///<summary>
		/// blind carbon copy
		/// multiple addresses can be separated by comma
		///</summary>
		public String bcc;
		///<summary>
		/// carbon copy
		/// multiple addresses can be separated by comma
		///</summary>
		public String cc;
		///<summary>
		/// recipients
		/// multiple addresses can be separated by comma
		///</summary>
		public String to;
		public String subject;
		public String body;
		/// <summary>
		/// has to be qualified user
		/// </summary>
		public String from;
		// list of attachmetned files
		public IList attachments = new ArrayList();
		// encoding of the email
		public Encoding encoding = Encoding.UTF8;
	}
}
