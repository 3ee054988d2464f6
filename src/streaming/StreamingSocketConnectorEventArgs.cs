/*
 * Event data wrapping one optional object: the connector passes a deserialized StreamingMessage,
 * raw message bytes, or nothing for connection-state events.
 */
using System;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Web.Caching;
using System.Windows.Forms;

using lib.util;
using lib.info;

namespace lib.streaming
{
	public class StreamingSocketConnectorEventArgs : EventArgs
	{
		private Object _data = null;
        public StreamingSocketConnectorEventArgs()
			:base()
		{
		}
		public StreamingSocketConnectorEventArgs(Object a_msg)
			:base()
		{
			_data = a_msg;
		}
		public Object data{
			get{
				return _data;
			}
		}
	}
}
