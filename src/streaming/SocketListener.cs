/*
 * Accepts TCP connections on a dedicated thread and raises SocketConnected on that thread for each
 * accepted socket. startListening binds and starts the listener, then spawns the accept loop.
 * stopListening clears the flag and stops the listener, which makes the blocked AcceptSocket
 * throw; the loop reports the error, sees the flag and ends.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using lib.util;
using System.ComponentModel;

namespace lib.streaming {
  public class SocketListener : System.ComponentModel.Component {
    System.Net.Sockets.TcpListener serverSocket = null;
    Thread waitConnectionThread;
    public event SocketListenerEventHandler SocketConnected;

    private bool listening = true;
    private int p_listeningPort = -1;
    private string p_listeningIP = null;
    System.ComponentModel.Container components = null;

    public int listeningPort {
      get { return p_listeningPort; }
      set { p_listeningPort = value; }
    }

    [DefaultValue(null)]
    public string listeningIP {
      get { return p_listeningIP; }
      set { p_listeningIP = value; }
    }

    public SocketListener(System.ComponentModel.IContainer container) {
      container.Add(this);
      InitializeComponent();
    }

    public SocketListener() {
      InitializeComponent();
    }

    public void startListening(string a_ip, int a_port) {
      listeningIP = a_ip;
      listeningPort = a_port;
      startListening();
    }

    public void startListening(int a_port) {
      startListening(null, a_port);
    }

    public void startListening() {
      listening = true;
      debugOut("start listening at port " + p_listeningPort);

      // An empty or null IP listens on all interfaces.
      if (Library.isEmpty(listeningIP)) {
        serverSocket = new TcpListener(IPAddress.Any, p_listeningPort);
      } else {
				serverSocket = new TcpListener(IPAddress.Parse(p_listeningIP), p_listeningPort);
      }
      serverSocket.Start();

      // The thread is not a background thread, so it keeps the process alive until stopListening
      // ends the loop.
      waitConnectionThread = new Thread(new ThreadStart(waitForConnection));
      waitConnectionThread.Start();
    }

    /// <summary> 
    /// 사용되고 있는 모든 리소스를 정리합니다.
    /// </summary>
    protected override void Dispose(bool disposing) {
      debugOut("dispose");
      if (disposing && components != null) {
        components.Dispose();
      }
      base.Dispose(disposing);

      stopListening();
    }

    public void stopListening() {
      // The flag is cleared before Stop so that, after AcceptSocket throws, the loop exits instead
      // of accepting again.
      listening = false;
      if (serverSocket != null) {
        serverSocket.Stop();
      }
    }

    private void debugOut(object a_msg, params object[] a_param) {
      lib.util.Library.debugOut(this, a_msg, a_param);
    }

    public void waitForConnection() {
      while (listening) {
        try {
          // Handlers run on this thread, so a slow SocketConnected handler delays the next accept.
          Socket l_socket = serverSocket.AcceptSocket();
          onSocketConnected(l_socket);
        } catch (System.Exception a_ex) {
          // Accept errors are reported and the loop carries on while listening stays true.
          Library.errHandle(this, a_ex);
        }
      }
      debugOut("Listener End");
    }

    protected virtual void onSocketConnected(Socket a_socket) {
      if (SocketConnected != null) {
        SocketListenerEventArgs l_arg = new SocketListenerEventArgs(a_socket);
        SocketConnected(this, l_arg);
      }
    }

    private void InitializeComponent() {
      components = new System.ComponentModel.Container();
    }
  }
}
