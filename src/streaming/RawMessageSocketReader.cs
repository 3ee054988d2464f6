/*
 * Reader that does no framing: each time data arrives it drains everything buffered for the
 * connection and raises MessageReceived with those bytes as one message.
 */
using System.Net.Sockets;
using lib.data;
using lib.util;

namespace lib.streaming {
  // read message as read by byte
  // call MessageReceived from the socket receive thread
  public class RawMessageSocketReader : SocketReader {
    System.ComponentModel.Container components = null;

    public RawMessageSocketReader(System.ComponentModel.IContainer container) {
      container.Add(this);
      InitializeComponent();
      init();
    }

    public RawMessageSocketReader() {
      InitializeComponent();
      init();
    }

    private void init() {
    }

    private void InitializeComponent() {
      components = new System.ComponentModel.Container();
    }

    public event SocketReaderEventHandler MessageReceived;
    public event SocketReaderEventHandler SocketDisconnected;

    protected override void socketDisconnected(SocketReaderInfo a_info) {
      if(SocketDisconnected != null) {
        SocketDisconnected(this,new SocketReaderEventArgs(a_info));
      }
    }

    private void debugOut(object a_msg, params object[] a_param) {
      lib.util.Library.debugOut(this, a_msg, a_param);
    }

    protected override void processMessage(SocketReaderInfo a_info, byte[] a_data) {
      // One args object per connection is reused, and its message array is replaced on every
      // receive.
      if (a_info.HandlerState == null) {
        a_info.HandlerState = new SocketReaderEventArgs(a_info);
      }

      SocketReaderEventArgs msgArg = a_info.HandlerState as SocketReaderEventArgs;
      // Draining the whole buffer leaves allReadBytes empty, so a sender's single message split
      // across receives arrives as several events.
      msgArg.message = new byte[a_info.allReadBytes.Length];
      a_info.allReadBytes.Read(msgArg.message, 0, a_info.allReadBytes.Length);

      if (MessageReceived != null) {
        MessageReceived(this, msgArg);
      }
    }
  }
}
