/*
 * Handler signature for header-message socket reader events and their arguments.
 */
namespace lib.streaming
{
  public delegate void HeaderMessageSocketReaderEventHandler(object sender, HeaderMessageSocketReaderEventArgs e);
}
