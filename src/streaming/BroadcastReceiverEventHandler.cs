/*
 * Handler signature for broadcast receiver events carrying BroadcastReceiverEventArgs.
 */
namespace lib.streaming
{
  public delegate void BroadcastReceiverEventHandler(object sender, BroadcastReceiverEventArgs e);
}
