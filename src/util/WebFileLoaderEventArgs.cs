/*
 * Carries one log message string to handlers of a file-loading event; the constructor sets it.
 */
using System;

namespace lib.util
{
  /*
  Class contains information about the event

  Classes Used:
    - Nil

  Parameters Passed:
    - Nil
  */
  public class WebFileLoaderEventArgs : System.EventArgs
  {
    public string logMessage;
    public WebFileLoaderEventArgs(string a_msg)
    {
      this.logMessage=a_msg;
    }
  }
}//namespace
