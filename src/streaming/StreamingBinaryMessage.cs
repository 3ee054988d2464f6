/*
 * Groups a StreamingBinaryMessageData with a site id and a socket id; every field is public and
 * null until set.
 */
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Web.Caching;
using System.Windows.Forms;

using lib.util;
using lib.info;
namespace lib.streaming
{
	public class StreamingBinaryMessage
	{
		public StreamingBinaryMessageData data = null;
		public string siteId = null;
		public string socketId = null;

		public StreamingBinaryMessage()
		{
		}
	}
}
