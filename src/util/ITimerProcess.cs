namespace lib.util
{
  /*
  <summary>
  <para>
    The interface of timer handler.</para>
  </summary>
  */
  public interface ITimerProcess
  {
    // execute all the process when the timer interval is up
    void run();

    // get the interval in milliseconds for executing at specific intervals
    int getInterval();
  }
}
