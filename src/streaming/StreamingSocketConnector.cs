/*
 * Connects to a streaming service: it asks a remote IStreamingSource for the socket port,
 * compression flag and id length, then opens the socket through the base connector. On start it
 * reads a fixed-length distributor id; later data is framed by a HeaderMessageSocketReader,
 * deserialized and raised as StreamingMessageReceived, then passed to each registered
 * BroadcastReceiver whose filter accepts it. Receiver filters are merged into one
 * StreamingSocketConnectorFilter keyed by the receiver's hash code and sent to the server with the
 * distributor id. When the socket drops it retries reconnect up to autoReconnectCount times and
 * resends the filter. Callbacks run inline, or are queued through parentControl.BeginInvoke when a
 * parent control is set.
 */
using System;
using System.Collections;
using System.Data;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Runtime.Remoting;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Web.Caching;
using System.Windows.Forms;
using lib.util;
using lib.info;
using lib.service;
using System.ComponentModel;

namespace lib.streaming
{
	/// <summary>
	/// Summary description for StreamingSocketConnector.
	/// </summary>
	public class StreamingSocketConnector : SocketConnector
	{
		#region event declaration
		public event StreamingSocketConnectorEventHandler StreamingMessageReceived;
		public event StreamingSocketConnectorEventHandler SocketDisconnected;
		public event StreamingSocketConnectorEventHandler SocketReconnected;
		public event StreamingSocketConnectorEventHandler SocketReconnecting;
		#endregion

		#region private declaration
		/// <summary>
		/// Receivers that get filtered messages and connection-state callbacks; locked whenever it
		/// is iterated or changed.
		/// </summary>
		private IList broadcastReceivers = new ArrayList();
		/// <summary>
		/// Merged filter of all receivers, keyed by receiver.GetHashCode().ToString(); a receiver
		/// without an entry here gets no callbacks.
		/// </summary>
		private StreamingSocketConnectorFilter receiverFilters = new StreamingSocketConnectorFilter();
		private HeaderMessageSocketReader msgReader;
		private System.ComponentModel.IContainer components;
		private ConnectorEventHandler funcOnStreamingMessageReceived;
		private ConnectorEventHandler funcOnSocketDisconnected;
		private ConnectorEventHandler funcOnSocketReconnected;
		private ConnectorEventHandler funcOnSocketReconnecting;
		private string _streamingServiceName;
		private string _streamingServiceHost;
		private int _streamingServicePort;
		#endregion
		#region protected/internal declaration
		protected bool isDataCompressed = true;
		protected bool _disconnectWhenSystemError = false;
		protected bool _isFilterSet = false;
		#endregion
		#region public declaration
		/// <summary>
		/// Maximum reconnect attempts after an unexpected disconnect; 0 turns automatic
		/// reconnection off.
		/// </summary>
		public int autoReconnectCount = 0;
		#endregion

		/// <summary>
		/// InitializeComponent must run before init, because init configures the msgReader that
		/// InitializeComponent creates.
		/// </summary>
		public StreamingSocketConnector():base(){ 
			InitializeComponent();
			init();
		}

		public StreamingSocketConnector(System.ComponentModel.IContainer container)
		{
			container.Add(this);
			InitializeComponent();
			init();
		}

		[DefaultValue(false)]
		public bool disconnectWhenSystemError{
			get{
				return _disconnectWhenSystemError;
			}
			set{
				_disconnectWhenSystemError = value;
			}
		}
		private string _distributorId = null;
		/// <summary>
		/// Set by startReader; reported as null whenever there is no socket.
		/// </summary>
		public string distributorId{
			get{
				if(socket!=null){
					return _distributorId;
				}else 
					return null;
			}
		}
		/// <summary>
		/// Bytes of distributor id the server sends first; 0 makes startReader skip the id read.
		/// </summary>
		private int distributorIdLength=0;

		/// <summary>
		/// Tries once per second while still disconnected and the attempt count c does not exceed
		/// autoReconnectCount, returning true on the first reconnect that does not throw. For
		/// example, with a count of 3 and every attempt throwing, it sleeps and fails three times,
		/// logging each error, and returns false.
		/// </summary>
		private bool retryReconnect()
		{
			for(int c=1; !isConnected() && autoReconnectCount >= c; c++ )
			{
				debugOut("reconnecting " + c +"/"+autoReconnectCount);
				try{
					Thread.Sleep(1000);
					reconnect();
					return true;
				}
				catch(Exception e)
				{
					Library.errHandle(this,e);
					continue;
				}
			}
			return false;
		}

		/// <summary>
		/// The order matters: Reconnecting callbacks go out first, then the socket is
		/// re-established, then the merged filter is resent because the new connection has none,
		/// and only then Reconnected callbacks go out. If ensureConnected or the filter refresh
		/// throws, the Reconnected callbacks are skipped and the exception reaches the caller.
		/// </summary>
		public void reconnect(){
			debugOut("reconnecting");
			// inform app reconnecting
			invokeDelegate(funcOnSocketReconnecting, new StreamingSocketConnectorEventArgs());

			// inform receiver reconnecting
			if( broadcastReceivers.Count>0){
				lock(broadcastReceivers){
					foreach(BroadcastReceiver receiver in broadcastReceivers) {
						StreamingFilter receiverFilter = receiverFilters[receiver.GetHashCode().ToString()];
						if(receiverFilter != null){
							invokeBroadcastReceiverDelegate(receiver.funcOnReconnecting, null);
						}
					}
				}
			}

			ensureConnected();
			refreshBroadcastReceiverFilter();

			// inform app reconnected
			invokeDelegate(funcOnSocketReconnected, new StreamingSocketConnectorEventArgs());

			// inform receiver reconnected
			if( broadcastReceivers.Count>0){
				lock(broadcastReceivers){
					foreach(BroadcastReceiver receiver in broadcastReceivers) {
						StreamingFilter receiverFilter = receiverFilters[receiver.GetHashCode().ToString()];
						if(receiverFilter != null){
							invokeBroadcastReceiverDelegate(receiver.funcOnReconnected, null);
						}
					}
				}
			}
		}

		/// <summary>
		/// Sets binary framing with the default header length and wraps each on-method in a
		/// ConnectorEventHandler, so invokeDelegate can pass it to BeginInvoke.
		/// </summary>
		private void init(){
			msgReader.headerSize = Constants.StreamingSourceDefaultBinaryMessageHeaderLength;
			msgReader.formatMethod = MessageFormatMethod.Binary;
			funcOnStreamingMessageReceived = new ConnectorEventHandler(onStreamingMessageReceived);
			funcOnSocketDisconnected = new ConnectorEventHandler(onSocketDisconnected);
			funcOnSocketReconnected = new ConnectorEventHandler(onSocketReconnected);
			funcOnSocketReconnecting = new ConnectorEventHandler(onSocketReconnecting);
		}
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			msgReader = new HeaderMessageSocketReader(components);
			msgReader.MessageReceived+=new HeaderMessageSocketReaderEventHandler(socketReader_MessageReceived);
			msgReader.SocketDisconnected+=new HeaderMessageSocketReaderEventHandler(msgReader_SocketDisconnected);
			socketReader =msgReader;
		}
		private void debugOut(Object a_msg, params Object[] a_param){
			Library.debugOut(this,a_msg, a_param);
		}
		public void setBroadcastReceiverFilter(BroadcastReceiver a_receiver, StreamingFilter a_filter){
			setBroadcastReceiverFilter(a_receiver, a_filter, true);
		}
		/// <summary>
		/// Storing through the indexer also rebuilds the merged broadcast types; passing false lets
		/// a caller set several filters and send them to the server once.
		/// </summary>
		public void setBroadcastReceiverFilter(BroadcastReceiver a_receiver, StreamingFilter a_filter, bool a_refresh_filter){
			receiverFilters[a_receiver.GetHashCode().ToString()] = a_filter;
			if(a_refresh_filter)
				refreshBroadcastReceiverFilter();
		}
		/// <summary>
		/// Sends the request to the remote source, tagged with this connection's distributor id.
		/// </summary>
		public void requestStreamingData(BroadcastReceiver a_receiver, Object a_req){
			IStreamingSource iStreaSvc = getStreamingSource();
			iStreaSvc.requestStreamingData(distributorId, a_req);
		}
		public void refreshBroadcastReceiverFilter(){
			setFilter(receiverFilters);
		}

		/// <summary>
		/// Requires the service name stored by connect and a live connection; otherwise it throws,
		/// and _isFilterSet stays unchanged.
		/// </summary>
		public void setFilter(StreamingFilter a_filter){
			if(streamingServiceName == null){
				throw new Exception("Cannot set filter, no service connection information available");
			}
			if(isConnected()){
				IStreamingSource iStreaSvc = getStreamingSource();
				iStreaSvc.setFilter(distributorId, a_filter);
				_isFilterSet = true;
			}
			else{
				throw new Exception("Cannot set filter, no connection to Broadcast Centre");
			}
		}

		/// <summary>
		/// Always false while disconnected, whatever flag was last stored.
		/// </summary>
		public bool isFilterSet(){
			if(isConnected())
				return _isFilterSet;
			else
				return false;
		}

		public void addBroadcastReceiver(BroadcastReceiver a_receiver){
			lock(broadcastReceivers){
				debugOut("register boardcast receiver");
				broadcastReceivers.Add(a_receiver);
			}
		}
		/// <summary>
		/// The refresh runs while the receiver list is still locked, so the server's filter
		/// reflects the removal before another receiver can be added.
		/// </summary>
		public void removeBroadcastReceiver(BroadcastReceiver a_receiver, bool a_refresh_filter){
			lock(broadcastReceivers){
				debugOut("remove boardcast receiver");
				broadcastReceivers.Remove(a_receiver);
				receiverFilters.remove(a_receiver.GetHashCode().ToString());
				if(a_refresh_filter){
					refreshBroadcastReceiverFilter();
				}
			}
		}
		#region protected methods
		private delegate void ConnectorEventHandler(StreamingSocketConnectorEventArgs e);
		private void onStreamingMessageReceived(StreamingSocketConnectorEventArgs e){
			if(StreamingMessageReceived != null){
				StreamingMessageReceived(this, e);
			}
		}
		private void onSocketReconnecting(StreamingSocketConnectorEventArgs e){
			if (SocketReconnecting != null)
			{
				SocketReconnecting(this,e);
			}
		}
		private void onSocketReconnected(StreamingSocketConnectorEventArgs e){
			if (SocketReconnected != null)
			{
				SocketReconnected(this,e);
			}
		}
		private void onSocketDisconnected(StreamingSocketConnectorEventArgs e){
			if (SocketDisconnected != null)
			{
				SocketDisconnected(this,e);
			}
		}
		#endregion
		#region service event handler
		/// <summary>
		/// Binary messages are deserialized, decompressed when the server reported compression, and
		/// then sent to the application event and to each receiver whose filter listens to the
		/// message's broadcast types and accepts it. An error in one receiver is logged and the
		/// loop goes on to the next. String messages are only decompressed and passed on as raw
		/// bytes. Any other failure is logged, and when disconnectWhenSystemError is set the
		/// connection is closed, ignoring errors from the close.
		/// </summary>
		private void socketReader_MessageReceived(object sender, HeaderMessageSocketReaderEventArgs e)
		{
			try{
				byte[] data = e.message;
				switch(msgReader.formatMethod){
					case MessageFormatMethod.Binary:
						StreamingMessage msg = (StreamingMessage) Library.deserializeFromByteArray(data,isDataCompressed,false);
						StreamingSocketConnectorEventArgs strmEvent=new StreamingSocketConnectorEventArgs(msg);
						invokeDelegate(funcOnStreamingMessageReceived,strmEvent);

						if( broadcastReceivers.Count>0){
							lock(broadcastReceivers){
								foreach(BroadcastReceiver receiver in broadcastReceivers) {
									try{
										StreamingFilter receiverFilter = receiverFilters[receiver.GetHashCode().ToString()];
										if(receiverFilter != null && receiverFilter.isListeningBroadcastType(msg.broadcastTypes) 
											&& receiverFilter.filter(msg) )
										{
											invokeBroadcastReceiverDelegate(receiver.funcOnMsgReceived, msg);
										}
									}
									catch(Exception receiverError){
										Library.errHandle(this, receiverError);
									}
								}
							}
						}
						break;
					case MessageFormatMethod.String:
						if(isDataCompressed)
							data = Library.decompressByteArray(data);
						StreamingSocketConnectorEventArgs mEvent=new StreamingSocketConnectorEventArgs(data);
						invokeDelegate(funcOnStreamingMessageReceived,mEvent);
						break;
				}
			}catch(Exception uExp){
				Library.logMessage(this, "Unexpected Socket Message Exception\n" + uExp);
				Library.errHandle(this, uExp);
				if(disconnectWhenSystemError){
					try{
						disconnect();
					}catch(System.Exception){}
				}
			}
		}
		/// <summary>
		/// Clears _isFilterSet first, since the server's filter belongs to the lost connection.
		/// Disconnected callbacks go out only after every reconnect attempt has failed.
		/// </summary>
		private void msgReader_SocketDisconnected(object sender, HeaderMessageSocketReaderEventArgs e)
		{
			try{
				_isFilterSet = false;
				debugOut("socket disconnected, try to reconnect");
				if(!retryReconnect()){
					debugOut("reconnect fail, socket disconnected");
					// fail to reconnect
					// inform app disconnected
					invokeDelegate(funcOnSocketDisconnected, new StreamingSocketConnectorEventArgs());
					// inform receiver disconnected
					if( broadcastReceivers.Count>0){
						lock(broadcastReceivers){
							foreach(BroadcastReceiver receiver in broadcastReceivers) {
								StreamingFilter receiverFilter = receiverFilters[receiver.GetHashCode().ToString()];
								if(receiverFilter != null){
									invokeBroadcastReceiverDelegate(receiver.funcOnDisconnected, null);
								}
							}
						}
					}
				}
			}catch(Exception exc){
				Library.errHandle(this, exc);
			}
		}
		#endregion
		#region invoke delegate
		/// <summary>
		/// Without a parent control the handler runs on the calling thread before this returns;
		/// with one, BeginInvoke queues it onto the control's thread and returns at once.
		/// </summary>
		private void invokeDelegate(ConnectorEventHandler a_func,StreamingSocketConnectorEventArgs e){
			if(parentControl == null){
				a_func(e);
			}else{
				parentControl.BeginInvoke(a_func, new object[]{e});
			}
		}
		private void invokeBroadcastReceiverDelegate(WaitCallback a_receiver_func, Object e){
			if(parentControl == null){
				a_receiver_func(e);
			}else{
				parentControl.BeginInvoke(a_receiver_func, new object[]{e});
			}
		}
		#endregion

		#region public methods
		public string streamingServiceName{
			get{
				return _streamingServiceName;
			}
		}

		public string streamingServiceHost{
			get{
				return _streamingServiceHost;
			}
		}

		public int streamingServicePort{
			get{
				return _streamingServicePort;
			}
		}

		/// <summary>
		/// Uses the application's default remoting host and port to reach the service.
		/// </summary>
		public void connect(String a_service)
		{
			connect(a_service, AppInfo.HostRemoting, AppInfo.PortRemoting);
		}

		/// <summary>
		/// The remote service is contacted at a_host:a_port, but the socket uses a_host with the
		/// port from the returned connection info. The compression flag and id length are also
		/// taken from that info before base.connect opens the socket.
		/// </summary>
		public void connect(String a_service, string a_host, int a_port)
		{
			_streamingServiceName = a_service;
			_streamingServiceHost = a_host;
			_streamingServicePort = a_port;
			IStreamingSource iStreaSvc = getStreamingSource();
			IPConnectionInfo info = iStreaSvc.getConnectionInfo();
			hostName = a_host;
			portNo = info.port;
			debugOut("connect " + a_service + "=" + hostName + ":" + portNo);
			isDataCompressed = info.isDataCompressed;
			distributorIdLength = info.idLength;
			base.connect();
		}

		private IStreamingSource getStreamingSource(){
			return (IStreamingSource)ObjectRepository.getServerService(streamingServiceName, streamingServiceHost, streamingServicePort);
		}

		/// <summary>
		/// Unlike connect, this takes the host from the info and leaves the service name unset, so
		/// setFilter will throw until connect has run.
		/// </summary>
		public void setConnectionInfo(IPConnectionInfo a_info){
			hostName = a_info.host;
			portNo = a_info.port;
			isDataCompressed = a_info.isDataCompressed;
			distributorIdLength = a_info.idLength;
		}
		#endregion

		#region overriding
		/// <summary>
		/// Reads the distributor id synchronously before the base reader starts. The loop ends when
		/// the buffer is full or Receive returns 0. For example, with an id length of 8, receives
		/// of 5 and then 3 bytes give t_read 8. The bytes are decoded as ASCII and trimmed.
		/// </summary>
		protected override void startReader()
		{
			if(distributorIdLength > 0){
				debugOut("waiting for distributor id");
				byte[] idbuffer = new byte[distributorIdLength];
				int t_read = 0, t_count = 1;
				while(t_read < idbuffer.Length && t_count > 0){
					t_count = socket.Receive(idbuffer, t_read, idbuffer.Length - t_read, SocketFlags.None);
					t_read += t_count;
				}
				_distributorId = System.Text.Encoding.ASCII.GetString(idbuffer).Trim();
				debugOut("distributor id received = " + _distributorId);
			}
			base.startReader ();
		}

		#endregion
	}
}
