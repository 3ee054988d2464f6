/*
 * Splits a received byte stream into messages ended by a single tag byte. Each new chunk is
 * searched for the tag; for each one found, the bytes before it are taken out of the connection's
 * allReadBytes and raised through MessageReceived without the tag. Bytes after the last tag stay
 * in allReadBytes and join the next chunk. A disconnection from the base reader is passed on as
 * the SocketDisconnected event.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Web.Caching;
using System.Windows.Forms;
using lib.util;
using lib.info;

namespace lib.streaming
{
	/// <summary>
	/// Summary description for TagMessageSocketReader.
	/// </summary>
	public class TagMessageSocketReader: SocketReader
	{
		public event SocketReaderEventHandler MessageReceived;
		public event SocketReaderEventHandler SocketDisconnected;
		private string p_tag_ascii = "10";
		[DefaultValue("10")]
		public string tagAsciiCode{
			get{
				return p_tag_ascii;
			}
			set{
				int number = Convert.ToInt16(value);
				if(number > 0 && number < 256){
					p_tag_ascii = value;
				}else{
					throw new Exception("ASCII code must be between 1 - 255");
				}
			}

		}
		private System.ComponentModel.Container components = null;

		public TagMessageSocketReader(System.ComponentModel.IContainer container)
		{
			container.Add(this);
			InitializeComponent();
			init();
		}
		public TagMessageSocketReader()
		{
			InitializeComponent();
			init();
		}
		private void init(){
		}
		#region overriding
		protected override void socketDisconnected(SocketReaderInfo a_info){
			if (SocketDisconnected != null)
			{
				SocketDisconnected(this,new SocketReaderEventArgs(a_info));
			}
		}
		#endregion
		#region message handling methods

		/// <summary>
		/// Check the beginning Tag
		/// </summary>
		/// <param name="a_data">Data Buffer</param>
		/// <param name="a_start_pos">Start Position To Find</param>
		/// <returns></returns>
		private int findTag(byte[] a_data, int a_start_pos){
			Byte ascii = (Byte)Convert.ToInt16(tagAsciiCode);
			return System.Array.IndexOf(a_data, ascii, a_start_pos);
		}
		/// <summary>
		/// Removes a_length bytes from the front of the buffer: the first a_length-1 become the
		/// message and the last one, the tag, is discarded.
		/// </summary>
		private byte[] getTagMessage(SocketReaderInfo a_info, int a_length){
			byte[] message = new byte[(a_length-1)];
			if(a_length > 1){
				a_info.allReadBytes.Read(message,0,(a_length - 1));
			}
			byte[] tagEndByte = new byte[1];
			a_info.allReadBytes.Read(tagEndByte,0,1);
			return message;
		}
		#endregion
		private void debugOut(Object a_msg, params Object[] a_param){
			Library.debugOut(this,a_msg, a_param);
		}
		/// <summary>
		/// The arithmetic treats a_data as the last a_data.Length bytes of allReadBytes. For
		/// example, with 10 bytes buffered, a 4-byte chunk and a tag at chunk index 2, the first
		/// message takes 10-4+2+1=9 bytes, 8 of them data. A following tag at index 5 takes 5-2=3
		/// bytes, 2 of them data. One event-args object, kept in HandlerState, is reused, so its
		/// message is overwritten for each message raised.
		/// </summary>
		protected override void processMessage(SocketReaderInfo a_info, byte[] a_data){
			if(a_info.HandlerState == null){
				a_info.HandlerState = new SocketReaderEventArgs(a_info);
			}
			// Check begining Tag
			int startTagPos = findTag(a_data,0);
			if( startTagPos >= 0){
				SocketReaderEventArgs eventArg = a_info.HandlerState as SocketReaderEventArgs;
				eventArg.message = getTagMessage(a_info, (a_info.allReadBytes.Length - a_data.Length + startTagPos+1));
				if (MessageReceived != null)
				{
					MessageReceived(this,eventArg);
				}
				int nextTagPos = findTag(a_data,startTagPos+1);
				while( nextTagPos >= 0){
					eventArg.message = getTagMessage(a_info,(nextTagPos - startTagPos));
					if (MessageReceived != null)
					{
						MessageReceived(this,eventArg);
					}
					startTagPos = nextTagPos;
					nextTagPos = findTag(a_data,startTagPos+1);
				}
			}
		}
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}
	}
}
