/*
 * Base component that runs an asynchronous receive loop for each socket. startRead builds a
 * SocketReaderInfo holding the socket, the id and a buffer, then issues BeginReceive. Each
 * completion copies the bytes into allReadBytes, calls the processMessage override and issues the
 * next receive. A zero-byte read or an exception triggers socketDisconnected, returns the buffer
 * to the pool and closes the socket.
 */
using System;
using System.ComponentModel;
using System.Net.Sockets;
using lib.util;

namespace lib.streaming {
  public class SocketReader : System.ComponentModel.Component {
    System.ComponentModel.Container components = null;
    private int _readBufferSize = 1024;
    private int _bufferPoolSize = 0;
    private SocketReaderBufferPool bufferPool = null;

    public SocketReader(IContainer container) {
      container.Add(this);
      InitializeComponent();
    }

    public SocketReader() {
      InitializeComponent();
    }

    private void InitializeComponent() {
      components = new System.ComponentModel.Container();
    }

    public void startRead(Socket a_socket, string a_id) {
      SocketReaderInfo l_info = new SocketReaderInfo();
      l_info.socket = a_socket;
      l_info.id = a_id;

      startRead(l_info);
    }

    public void startRead(Socket a_socket) {
      startRead(a_socket, null);
    }

    [DefaultValue(1024)]
    public int readBufferSize {
      get { return _readBufferSize; }
      set { _readBufferSize = value; }
    }

    [DefaultValue(0)]
    public int bufferPoolSize {
      get { return _bufferPoolSize; }
      set { _bufferPoolSize = value; }
    }

    [DefaultValue(-1)]
    public int availBufferCount {
      get {
        if (bufferPool != null) return bufferPool.getSize();

        return -1;
      }
    }

    /// <summary>
    /// With bufferPoolSize 0 each connection gets a new buffer. Otherwise one shared pool is
    /// created under a lock on first use, sized from bufferPoolSize and readBufferSize at that
    /// moment; later changes to those properties do not affect it.
    /// </summary>
    private byte[] getReadBuffer() {
      if (bufferPoolSize == 0) {
        return new byte[readBufferSize];
      } else {
        lock (this) {
          if (bufferPool == null) {
            bufferPool = new SocketReaderBufferPool(bufferPoolSize, readBufferSize);
          }
        }

        return bufferPool.checkout();
      }
    }

    private void startRead(SocketReaderInfo a_info) {
      // The buffer is kept across receives on the same connection, so only the first call
      // allocates or checks one out.
      if (a_info.buffer == null) {
        a_info.buffer = getReadBuffer();
      }

      a_info.socket.BeginReceive(a_info.buffer, 0, a_info.buffer.Length, 0, new AsyncCallback(this.startReadBack), a_info);
    }

    private void startReadBack(IAsyncResult a_result) {
      try {
        SocketReaderInfo l_info = a_result.AsyncState as SocketReaderInfo;
        if (l_info != null) {
          try {
            int l_receivedBytes = l_info.socket.EndReceive(a_result);

            if (l_receivedBytes > 0) {
              // The received bytes are copied because the next BeginReceive reuses the same
              // buffer.
              byte[] l_readBytes = new byte[l_receivedBytes];
              Array.Copy(l_info.buffer, 0, l_readBytes, 0, l_receivedBytes);
              l_info.allReadBytes.Write(l_readBytes);

              try {
                // An exception in processMessage is reported without stopping the read loop.
                processMessage(l_info, l_readBytes);
              } catch (Exception a_ex) {
                Library.errHandle(this, a_ex);
              }

              // The next receive is issued only after processing, so processMessage calls for one
              // socket never overlap.
              startRead(l_info);
            } else if (l_receivedBytes == 0) {
              // A zero-byte read means the peer shut the connection down.
              notifySocketDisconnect(l_info);

              l_info.socket.Close();
            }
          } catch (Exception a_ex) {
            // A failed EndReceive, for example on a socket already closed, is treated as a
            // disconnect.
            debugOut("socket disconnected : " + a_ex.Message);

            notifySocketDisconnect(l_info);
            l_info.socket.Close();
          }
        } else {
          if (a_result.AsyncState == null) {
            throw new Exception("Unexpected Read Data Type : null");
          } else {
            throw new Exception("Unexpected Read Data Type : " + a_result.AsyncState.GetType());
          }
        }
      } catch (System.Exception a_ex) {
        Library.errHandle(this, a_ex);
      }
    }

    protected virtual void processMessage(SocketReaderInfo a_info, byte[] a_data) {
    }

    private void notifySocketDisconnect(SocketReaderInfo a_info) {
      try {
        // Handler exceptions are caught so that the buffer is still handled afterwards.
        socketDisconnected(a_info);
      } catch (System.Exception a_ex) {
        Library.errHandle(this, a_ex);
      }

      // Buffers go back only when a pool exists. Clearing the field makes a later startRead on
      // this info take a new buffer.
      if (bufferPool != null) {
        bufferPool.checkin(a_info.buffer);
      }

      a_info.buffer = null;
    }

    protected virtual void socketDisconnected(SocketReaderInfo a_info) {
    }

    private void debugOut(object a_msg, params object[] a_param) {
      lib.util.Library.debugOut(this, a_msg, a_param);
    }
  }
}
