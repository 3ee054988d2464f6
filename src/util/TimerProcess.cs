/*
 * Runs an ITimerProcess job repeatedly on its own thread, waiting getInterval milliseconds between
 * runs, or until requestRun when the interval is negative. requestRun also cuts a wait short, and
 * endProcess stops the loop after waking it.
 */
using System;
using System.Threading;

namespace lib.util
{
	/// <summary>
	/// Summary description for Timer.
	/// </summary>
	public class TimerProcess
	{
		AutoResetEvent ready = new AutoResetEvent(false);
		bool quit=true;
		Thread worker=null;
		ITimerProcess func=null;
		public TimerProcess(ITimerProcess a_func)
		{
			func=a_func;
		}

		public bool isStarted(){return quit==false;}

		public void endProcess(){
			quit=true;
			ready.Set();
		}

		void debugOut(object a_msg,params object[] a_param){
			Library.debugOut(this,a_msg,a_param);
		}

		/// <summary>
		/// start in a separate thread
		/// </summary>
		public void start(){
			if(!isStarted()){
				quit=false;
				worker=new Thread(new ThreadStart(run));
				worker.Start();
			}else{
				debugOut("timer already started");
			}
		}

		/// <summary>
		/// run in same thread
		/// </summary>
		public void runFunc(){
			func.run();
		}

		public void requestRun(){
			ready.Set();
		}

		void run(){
			// a thread that a later start replaced stops, though quit is false again
			while(quit==false && worker==Thread.CurrentThread){
				try{
					int interval = func.getInterval();
					// The interval is read again each cycle, so the job can change its own period;
					// an exception from the job is reported and the loop goes on.
					if(interval>=0){
						ready.WaitOne(interval,true);
					}else{
						ready.WaitOne();
					}

					if(quit==false && worker==Thread.CurrentThread){
						func.run();
					}
				}catch(Exception x){
					Library.errHandle(this,x);
				}
			}
		}

	}//end class TimerProcess
}
