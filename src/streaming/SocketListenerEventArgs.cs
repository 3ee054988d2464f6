/*
 * Event data that hands one Socket to its handlers; the constructor stores the given socket
 * unchanged in the public field.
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
	/// <summary>
	/// Summary description for SocketListenerEventArgs.
	/// </summary>
	public class SocketListenerEventArgs : EventArgs
	{
		public Socket socket = null;

		public SocketListenerEventArgs(Socket a_socket)
		{
			socket = a_socket;
		}
	}
}
