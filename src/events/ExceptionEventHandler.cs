/*
 * Handler signature for events that report an exception through ExceptionEventArgs.
 */
namespace lib.events
{
  public delegate void ExceptionEventHandler(object sender, ExceptionEventArgs e);
}
