/*
 * Selects the socket protocol; the explicit values 0, 1 and 2 fix each member's numeric form.
 */
namespace lib.streaming
{
  /// <summary>
  /// 
  ///  Tcp passive listener, connector is active
  ///  Udp                 sender is active
  ///  UdpBoardCast        boardcaster is active   
  /// </summary>
  public enum SocketConnectorProtocol
  {
    Tcp = 0,
    Udp = 1,
    UdpBoardcast = 2
  }
}
