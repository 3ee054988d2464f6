/*
 * The state that a StateEventHandler passes on.
 */
using System;

namespace lib.events
{
  public class StateEventArgs : EventArgs
  {
    public object state;

    public StateEventArgs(object a_state)
    {
      state = a_state;
    }
  }
}
