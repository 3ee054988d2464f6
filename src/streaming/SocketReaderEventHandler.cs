namespace lib.streaming
{
/*
  Signature of SocketReader event handler.
*/

  public delegate void SocketReaderEventHandler(object sender, SocketReaderEventArgs e);
}
