using System;

namespace lib.info
{
	/// <summary>
	/// Summary description for CustomReply.
	/// </summary>
	[Serializable]
	public class CustomReply
	{
		public string tranCode = null;
		public object replyData = null;
	}
}
