namespace lib.streaming
{
/*
  Outline and usage of event StreamingSocketConnectorEventHandler
*/
  public delegate void StreamingSocketConnectorEventHandler(object sender, StreamingSocketConnectorEventArgs e);
}
