/*
 * Handler signature for events that pass state details in StateEventArgs.
 */
namespace lib.events
{
  public delegate void StateEventHandler(object sender, StateEventArgs e);
}
