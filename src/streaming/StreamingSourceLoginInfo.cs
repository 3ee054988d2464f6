/*
 * Serializable holder for an id and a service name, both null until set; being serializable lets
 * it be passed wherever the program serializes objects.
 */
using System;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Web.Caching;
using System.Windows.Forms;

using lib.util;
using lib.info;

namespace lib.streaming
{
	/// <summary>
	/// Summary description for StreamingSourceLoginInfo.
	/// </summary>
	[Serializable]
	public class StreamingSourceLoginInfo
	{
		public String id = null;
		public String serviceName = null;
		public StreamingSourceLoginInfo()
		{
		}
	}
}
