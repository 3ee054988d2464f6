/*
 * Handler signature for socket listener events carrying SocketListenerEventArgs.
 */
namespace lib.streaming
{
  public delegate void SocketListenerEventHandler(object sender, SocketListenerEventArgs e);
}
