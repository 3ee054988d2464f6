/*
 * Opens a socket according to protocol, hands it to socketReader to begin asynchronous receiving,
 * and sends bytes over it. connect always closes the previous clients first. TCP connects to
 * hostName:portNo; UDP binds local portNo; UdpBoardcast also parses hostName as a group address
 * and joins that multicast group. hostName, portNo, portNoUdpSend, protocol and socketReader must
 * be set before connect or sendMessage. Dispose closes the clients.
 */
using System.Net;
using System.Net.Sockets;
using System.IO.Compression;
using lib.util;
using System.Net.NetworkInformation;
using System.Windows.Forms;
using System.ComponentModel;
using System.Runtime.Remoting.Contexts;
using lib.data;

namespace lib.streaming {
  public class SocketConnector : System.ComponentModel.Component {
    private Socket _socket = null;
    private string p_hostName = null;
    private SocketReader p_socketReader = null;
    private SocketConnectorProtocol p_protocol = SocketConnectorProtocol.Tcp;
    private int p_port_no = -1;
    private int p_udp_send_port_no = -1;
    private bool _connectProxyServer = true;
    private Control _parentControl = null;

    System.ComponentModel.Container components = null;

    public SocketConnector(System.ComponentModel.IContainer container) {
      container.Add(this);
      InitializeComponent();
    }

    public SocketConnector() {
      InitializeComponent();
    }

    public Socket socket {
      get { return _socket; }
    }

    private void InitializeComponent() {
      components = new System.ComponentModel.Container();
    }

    [System.ComponentModel.DefaultValue(null)]
    public Control parentControl {
      get { return _parentControl; }
      set { _parentControl = value; }
    }

    /// <summary> 
    /// 사용되고 있는 모든 리소스를 정리합니다.
    /// </summary>
    protected override void Dispose(bool disposing) {
      debugOut("dispose socket receiver");
      disconnect();

      base.Dispose(disposing);
    }

    #region socket

    [System.ComponentModel.DefaultValue(true)]
    public bool connectProxyServer {
      get { return _connectProxyServer; }
      set { _connectProxyServer = value; }
    }

    [System.ComponentModel.DefaultValue(null)]
    public string hostName {
      get { return p_hostName; }
      set { p_hostName = Library.toNonZeroLengthString(value); }
    }

    [System.ComponentModel.DefaultValue(-1)]
    public int portNo {
      get { return p_port_no; }
      set { p_port_no = value; }
    }

    [System.ComponentModel.DefaultValue(-1)]
    public int portNoUdpSend {
      get { return p_udp_send_port_no; }
      set { p_udp_send_port_no = value; }
    }

    public object getSocketOption(SocketOptionLevel a_level, SocketOptionName a_name) {
      // Needs connect to have run; before that socket is null.
      return socket.GetSocketOption(a_level, a_name);
    }

    public void setSocketOption(SocketOptionLevel a_level, SocketOptionName a_name, int a_value) {
      socket.SetSocketOption(a_level, a_name, a_value);
    }

    [System.ComponentModel.DefaultValue(null)]
    public SocketReader socketReader {
      get { return p_socketReader; }
      set { p_socketReader = value; }
    }

    [System.ComponentModel.DefaultValue(SocketConnectorProtocol.Tcp)]
    public SocketConnectorProtocol protocol {
      get { return p_protocol; }
      set { p_protocol = value; }
    }

    /// <summary>
    /// Returns true only when it had to connect; returns false when already connected.
    /// </summary>
    public virtual bool ensureConnected() {
      if (!isConnected()) {
        connect();
        return true;
      }

      return false;
    }

    public bool isConnected() {
      // For the UDP protocols the socket is bound, not connected, so Socket.Connected is false and
      // this reports false.
      return socket != null && socket.Connected;
    }

    public virtual void connect() {
      disconnect();

      switch (protocol) {
        case SocketConnectorProtocol.Tcp:
          debugOut("connect tcp " + hostName + ":" + portNo);
          // The TcpClient constructor connects synchronously and throws if that fails, in which
          // case startReader is not reached.
          tcpSocket = new SocketConnectorTcpClient(hostName, portNo);
          _socket = tcpSocket.getSocket();

          debugOut(socket.LocalEndPoint + "-" + socket.RemoteEndPoint);

          break;

        case SocketConnectorProtocol.Udp:
          udpSocket = new SocketConnectorUdpClient(portNo);
          _socket = udpSocket.getSocket();

          break;

        case SocketConnectorProtocol.UdpBoardcast:
          // hostName must be an IP address literal here; IPAddress.Parse throws on a name.
          GroupAddress = IPAddress.Parse(hostName);
          udpSocket = new SocketConnectorUdpClient(portNo);
          groupEP = new IPEndPoint(GroupAddress, portNo);
          udpSocket.JoinMulticastGroup(GroupAddress);
          _socket = udpSocket.getSocket();

          break;
      }
      
      // Without a socketReader nothing reads from the new socket.
      startReader();
    }

    protected virtual void startReader() {
      if (socketReader != null) {
        debugOut("socket reader start read");
        socketReader.startRead(socket);
      }
    }

    /// <summary>
    /// Closes whichever clients exist; the fields and the socket property keep their references.
    /// </summary>
    public void disconnect() {
      if (tcpSocket != null) {
        tcpSocket.Close();
      }

      if (udpSocket != null) {
        udpSocket.Close();
      }
    }

    IPAddress GroupAddress;
    IPEndPoint groupEP;
    
    private void debugOut(object a_msg, params object[] a_param) {
      lib.util.Library.debugOut(this, a_msg, a_param);
    }

    // be careful with its memory use
    public void sendMessage(byte[] a_msg) {
      // For UDP, portNo is the local bound port and datagrams go to hostName:portNoUdpSend.
      // Multicast sends go to the group endpoint set in connect.
      switch (protocol) {
        case SocketConnectorProtocol.Tcp:
          socket.Send(a_msg, 0, a_msg.Length, 0);
          break;

        case SocketConnectorProtocol.Udp:
          udpSocket.Send(a_msg, a_msg.Length, hostName, portNoUdpSend);
          break;

        case SocketConnectorProtocol.UdpBoardcast:
          udpSocket.Send(a_msg, a_msg.Length, groupEP);
          break;
      }
    }

    /// <summary>
    /// -1 tells "no socket" apart from "zero bytes pending".
    /// </summary>
    public int available {
      get {
        if (socket != null) {
          return socket.Available;
        }
        return -1;
      }
    }

    SocketConnectorTcpClient tcpSocket = null;
    SocketConnectorUdpClient udpSocket = null;

    /// <summary>
    /// Both subclasses exist only to expose the protected Client socket.
    /// </summary>
    public class SocketConnectorTcpClient : TcpClient {
      public SocketConnectorTcpClient(string a_host, int a_port): base(a_host, a_port) { }
      public Socket getSocket() { return Client; }
    }

    public class SocketConnectorUdpClient : UdpClient {
      public SocketConnectorUdpClient(int a_port) : base(a_port) { }
      public Socket getSocket() { return Client; }
    }
    #endregion
  }
}
