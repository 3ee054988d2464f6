/*
 * Serializable holder for a host, port, compression flag and id length.
 */
using System;
using System.Net.Sockets;
using System.Web;

namespace lib.streaming {
  [Serializable()]
  public class IPConnectionInfo {
    public string host;
    public int port = 0;
    public bool isDataCompressed = false;
    public int idLength = 0;
  }
}
