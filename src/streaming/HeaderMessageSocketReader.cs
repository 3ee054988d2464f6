/*
 * Splits the bytes SocketReader buffers per connection into framed messages: a fixed headerSize
 * header followed by a body of messageSize bytes. Parse state for each connection lives in
 * SocketReaderInfo.HandlerState as a HeaderMessageSocketReaderEventArgs, whose status moves from
 * Start to HeaderReceived to DataReceived and back to Start. A HeaderReceived handler may set
 * messageSize; if it does not, the size is derived from the header using formatMethod. Bytes that
 * do not yet make a full header or body stay in allReadBytes until a later receive.
 */
using System;
using System.Net.Sockets;
using lib.util;
using System.ComponentModel;

namespace lib.streaming {
  // read message which include header section
  // call MessageReceived from the socket receive thread
  public class HeaderMessageSocketReader : SocketReader {
    private int p_header_size = 4;
    private MessageFormatMethod p_formatMethod = MessageFormatMethod.Binary;
    System.ComponentModel.Container components = null;

    public HeaderMessageSocketReader(System.ComponentModel.IContainer container) {
      container.Add(this);
      InitializeComponent();
      init();
    }

    public HeaderMessageSocketReader() {
      InitializeComponent();
      init();
    }

    private void init() {
    }


    private void InitializeComponent() {
      components = new System.ComponentModel.Container();
    }

    [DefaultValue(4)]
    public int headerSize {
      get { return p_header_size; }
      set { p_header_size = value; }
    }

    [DefaultValue(MessageFormatMethod.Binary)]
    public MessageFormatMethod formatMethod {
      get { return p_formatMethod; }
      set { p_formatMethod = value; }
    }

    public event HeaderMessageSocketReaderEventHandler HeaderReceived;
    public event HeaderMessageSocketReaderEventHandler MessageReceived;
    public event HeaderMessageSocketReaderEventHandler SocketDisconnected;

    protected override void socketDisconnected(SocketReaderInfo a_info) {
      if(SocketDisconnected != null) {
        SocketDisconnected(this,new HeaderMessageSocketReaderEventArgs(a_info));
      }
    }

    private void parseMessage(SocketReaderInfo a_info) {
      debugOut("parse message");

      // The first receive on a connection creates the state object, and every later message on
      // that socket reuses it, overwriting its header, message and size.
      if (a_info.HandlerState == null) {
        a_info.HandlerState = new HeaderMessageSocketReaderEventArgs(a_info);
      }

      HeaderMessageSocketReaderEventArgs arg = a_info.HandlerState as HeaderMessageSocketReaderEventArgs;

      // With fewer than headerSize bytes buffered nothing is consumed. For example, with
      // headerSize 4 and 3 bytes buffered, the call returns and the next receive tries again.
      if (arg.status == HeaderMessageSocketReaderEventArgs.Status.Start && a_info.allReadBytes.Length >= headerSize) {
        arg.header = new byte[headerSize];

        // get header
        debugOut("bytes total before read header = " + a_info.allReadBytes.Length);
        int receivedBytes = a_info.allReadBytes.Read(arg.header, 0, headerSize);
        debugOut("bytes total after read header = " + a_info.allReadBytes.Length + "," + receivedBytes);

        arg.status = HeaderMessageSocketReaderEventArgs.Status.HeaderReceived;
        debugOut("message size before header received = {0}", arg.messageSize);
        // Reset to -1 so that a value of zero or more after the event can only have come from a
        // handler.
        arg.messageSize = -1;
        if (HeaderReceived != null) {
          HeaderReceived(this, arg);
        }
        debugOut("message size after header received = {0}", arg.messageSize);

        // if messageSize not define, convert header to messageSize
        if (arg.messageSize < 0) setDefaultMessageSize(arg);
        debugOut("message size after set default header = {0}", arg.messageSize);
        // A negative size means no body length could be found, so the connection is closed instead
        // of reading misaligned data.
        if (arg.messageSize < 0) {
          // no message has this size, so the rest of the stream cannot be read: drop the connection
          a_info.socket.Close();
          return;
        }
      }

      // Also reached on a later call once the header has already been consumed. For example, a
      // header giving 10 with 6 body bytes buffered leaves the status at HeaderReceived; once a
      // receive brings the buffer to 10 or more, the body is read.
      if (arg.status == HeaderMessageSocketReaderEventArgs.Status.HeaderReceived && a_info.allReadBytes.Length >= arg.messageSize) {
        debugOut("message size = "+arg.messageSize);
        arg.message = new byte[arg.messageSize];

        debugOut("bytes total before read data = " + a_info.allReadBytes.Length);
        int receivedBytes = a_info.allReadBytes.Read(arg.message, 0, arg.messageSize);
        debugOut("bytes total after read data = " + a_info.allReadBytes.Length + "," + receivedBytes);
        arg.status = HeaderMessageSocketReaderEventArgs.Status.DataReceived;
        if (MessageReceived != null) {
          MessageReceived(this, arg);
        }

        // parse next message
        arg.status = HeaderMessageSocketReaderEventArgs.Status.Start;
        // The status goes back to Start and parsing recurses, so a single receive holding several
        // complete messages raises MessageReceived for each of them. The recursion gets one level
        // deeper for each complete message in the buffer.
        parseMessage(a_info);
      }
    }

    /// <summary>
    /// This reader's debugOut has an empty body, so its trace calls produce no output.
    /// </summary>
    private void debugOut(object a_msg, params object[] a_param) {
    }

    /// <summary>
    /// a_data is ignored because SocketReader has already appended it to allReadBytes, which is
    /// where parseMessage reads.
    /// </summary>
    protected override void processMessage(SocketReaderInfo a_info, byte[] a_data) {
      parseMessage(a_info);
    }

    private void setDefaultMessageSize(HeaderMessageSocketReaderEventArgs a_arg) {
      // A formatMethod matching neither case leaves messageSize at -1, which makes parseMessage
      // close the socket.
      switch (formatMethod) {
        case MessageFormatMethod.Binary :
          // Byte order and width follow Library.convertByteArrayToInt.
          a_arg.messageSize = Library.convertByteArrayToInt(a_arg.header);
          debugOut("binary header translation {0}-> {1}", a_arg.header, a_arg.messageSize);
          break;

        case MessageFormatMethod.String :
          // The header text is parsed as a decimal Int32: if the conversion yields "0012", the
          // size is 12. Text that does not parse gives -1.
          if (!Int32.TryParse(Library.convertByteArrayToString(a_arg.header), out a_arg.messageSize)) a_arg.messageSize = -1;
          debugOut("string header translation {0}-> {1}", a_arg.header, a_arg.messageSize);
          break;
      }
    }
  }

  /// <summary>
  /// socket and id are copied from the reader info; message is left for the reader to fill.
  /// </summary>
  public class SocketReaderEventArgs : System.EventArgs {
    public Socket socket = null;
    public string id = null;
    public byte[] message = null;

    public SocketReaderEventArgs(SocketReaderInfo a_info) {
      this.socket = a_info.socket;
      this.id = a_info.id;
    }
  }

  public class HeaderMessageSocketReaderEventArgs : SocketReaderEventArgs {
    /// <summary>
    /// -1 means the body length is not yet known.
    /// </summary>
    public int messageSize = -1;
    public byte[] header = null;
    public enum Status {
      Start,
      HeaderReceived,
      DataReceived,
      SocketClosed
    };
    public Status status = Status.Start;

    public HeaderMessageSocketReaderEventArgs(SocketReaderInfo a_info) : base(a_info) {
    }	
  }
}
