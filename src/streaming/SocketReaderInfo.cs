/*
 * Per-connection state for a socket reader: the socket, its receive buffer, the bytes received but
 * not yet consumed, and a slot for reader-specific state. ByteArrayList is a growable byte queue
 * backed by an ArrayList of boxed bytes, so readers append whole chunks and then consume counted
 * runs.
 */
using System;
using System.Collections;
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
	/// Summary description for SocketReaderInfo.
	/// </summary>
	public class SocketReaderInfo
	{
		public ByteArrayList allReadBytes = new ByteArrayList();
		public byte[] buffer = null;
		public Socket socket = null;
		public object HandlerState = null;
		public string id = null;

		public class ByteArrayList{
			private ArrayList data = new ArrayList();

			public ByteArrayList()
			{
			}
			public int Length{
				get{
					return data.Count;
				}
			}
			/// <summary>
			/// Copies a_count items starting at a_offset into a_array from index 0, then removes
			/// them; with a_offset 0 this consumes from the front. It returns a_count unchanged.
			/// </summary>
			public int Read(Array a_array,int a_offset, int a_count){
				data.CopyTo(a_offset,a_array,0,a_count);
				data.RemoveRange(a_offset,a_count);
				return a_count;
			}
			public void Write(byte[] a_data){
				data.AddRange(a_data);
			}
		}
	}
}
