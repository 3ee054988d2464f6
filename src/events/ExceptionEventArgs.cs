/*
 * The exception that an ExceptionEventHandler reports.
 */
using System;

namespace lib.events
{
  public class ExceptionEventArgs : EventArgs
  {
    public Exception exception;

    public ExceptionEventArgs(Exception a_exception)
    {
      exception = a_exception;
    }
  }
}
