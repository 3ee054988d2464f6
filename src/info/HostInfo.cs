using System;

namespace lib.info
{
	/// <summary>
	/// Summary description for HostInfo.
	/// </summary>
	[Serializable]
	public class HostInfo
	{
		public String name;
		public String serverName;
		public String lanIP;
		public String wanIP;
		public Int32 servicePort;
	}
}
