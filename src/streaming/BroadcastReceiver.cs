/*
 * Exposes a connector's streaming traffic as component events: assigning socketReceiver registers
 * this receiver with a StreamingSocketConnector and detaches it from the previous one. Four public
 * WaitCallback fields, filled by init, point at private raisers that fire MessageReceived,
 * Disconnected, Reconnected and Reconnecting, so outside code can invoke them with a single state
 * object. setFilter and requestStreamingData only forward to the attached connector and throw when
 * none is set.
 */
using System;
using System.Threading;

namespace lib.streaming {
  public class BroadcastReceiver : System.ComponentModel.Component {
    System.ComponentModel.Container components = null;

    public BroadcastReceiver(System.ComponentModel.IContainer container) {
      container.Add(this);
      InitializeComponent();
      // init fills the four public callbacks; until it has run they are null, so both constructors
      // call it.
      init();
    }

    public BroadcastReceiver() {
      InitializeComponent();
      init();
    }

    private void InitializeComponent() {
      components = new System.ComponentModel.Container();
    }

    private void init() {
      funcOnMsgReceived = new WaitCallback(onMessageReceived);
      funcOnDisconnected = new WaitCallback(onDisconnected);
      funcOnReconnected = new WaitCallback(onReconnected);
      funcOnReconnecting = new WaitCallback(onReconnecting);
    }

    /// <summary>
    /// Read by the socketReceiver setter when detaching: it is passed to removeBroadcastReceiver to
    /// say whether the connector should refresh its filters.
    /// </summary>
    [System.ComponentModel.DefaultValue(true)]
    public bool autoRefreshFilterWhenRemove {
      get { return _autoRefreshFilterWhenRemove; }
      set { _autoRefreshFilterWhenRemove = value; }
    }

    private void debugOut(object a_msg, params object[] a_param) {
      lib.util.Library.debugOut(this, a_msg, a_param);
    }

    /// <summary> 
    /// 사용되고 있는 모든 리소스를 정리합니다.
    /// </summary>
    protected override void Dispose(bool disposing) {
      if (disposing && components != null) {
        components.Dispose();
      }
      base.Dispose(disposing);

      debugOut("dispose broadcast receiver");
      // Assigning null goes through the property setter, which asks the current connector to
      // remove this receiver, honouring autoRefreshFilterWhenRemove.
      if (disposing) socketReceiver = null;
    }

    #region event handling
    public event BroadcastReceiverEventHandler MessageReceived;
    private bool _autoRefreshFilterWhenRemove = true;
    private StreamingSocketConnector p_socketReceiver = null;

    public WaitCallback funcOnMsgReceived = null;
    public WaitCallback funcOnDisconnected = null;
    public WaitCallback funcOnReconnected = null;
    public WaitCallback funcOnReconnecting = null;

    public event BroadcastReceiverEventHandler Disconnected;
    public event BroadcastReceiverEventHandler Reconnected;
    public event BroadcastReceiverEventHandler Reconnecting;

    /// <summary>
    /// Each raiser wraps its state object unchanged in a BroadcastReceiverEventArgs; with no
    /// subscribers it does nothing.
    /// </summary>
    private void onReconnecting(object a_state) {
      if (Reconnecting != null)
        Reconnecting(this, new BroadcastReceiverEventArgs(a_state));
    }

    private void onReconnected(object a_state) {
      if (Reconnected != null)
        Reconnected(this, new BroadcastReceiverEventArgs(a_state));
    }

    private void onDisconnected(object a_state) {
      if (Disconnected != null)
        Disconnected(this, new BroadcastReceiverEventArgs(a_state));
    }

    private void onMessageReceived(object a_state) {
      if (MessageReceived != null)
        MessageReceived(this, new BroadcastReceiverEventArgs(a_state));
    }

    [System.ComponentModel.DefaultValue(null)]
    public StreamingSocketConnector socketReceiver {
      get { return p_socketReceiver; }
      set {
        // Assigning the connector already held does nothing, so the receiver is never added to it
        // twice. Otherwise the old connector drops this receiver before the field changes, and the
        // new one adds it afterwards.
        if (p_socketReceiver != value) {
          if (p_socketReceiver != null) {
            p_socketReceiver.removeBroadcastReceiver(this, autoRefreshFilterWhenRemove);
          }
          p_socketReceiver = value;
          if (p_socketReceiver != null) {
            p_socketReceiver.addBroadcastReceiver(this);
          }
        }
      }
    }

    public void setFilter(StreamingFilter a_filter) {
      setFilter(a_filter, true);
    }

    /// <summary>
    /// a_refresh_filter is passed through to the connector unchanged; the one-argument overload
    /// passes true.
    /// </summary>
    public void setFilter(StreamingFilter a_filter, bool a_refresh_filter) {
      if (socketReceiver != null) {
        socketReceiver.setBroadcastReceiverFilter(this, a_filter, a_refresh_filter);
      } else {
        throw new Exception("No SocketReceiver Defined");
      }
    }

    public void requestStreamingData(object a_req) {
      if (socketReceiver != null) {
        socketReceiver.requestStreamingData(this, a_req);
      } else {
        throw new Exception("No SocketReceiver Defined");
      }
    }
    #endregion
  }

  /// <summary>
  /// data carries whatever object the raiser received, with no conversion.
  /// </summary>
  public class BroadcastReceiverEventArgs : System.EventArgs {
    public object data = null;

    public BroadcastReceiverEventArgs(object a_data) {
      this.data = a_data;
    }
  }
}
