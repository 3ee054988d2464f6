using System;

namespace lib.info
{
	/// <summary>
	/// Summary description for CustomRequest.
	/// </summary>
	[Serializable]
	public class CustomRequest
	{
		public string tranCode = null;
		public object requestData = null;
	}
}
