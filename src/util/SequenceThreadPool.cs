/*
 * Runs queued callbacks on up to maxThread worker threads, keeping callbacks that share a non-null
 * sort key one at a time and in queue order. One dispatcher thread, started in the constructor,
 * waits until both an idle worker and a message exist, creating workers on demand, and then hands
 * the message to a worker. The first message for a key marks the key busy, and later ones are
 * parked in a per-key queue. The worker that finishes each callback asks freeSortKey for the next
 * parked message before it returns itself to the idle queue.
 */
using System;
using System.Threading;
using System.ComponentModel;
using System.Collections;

namespace lib.util
{
	/// <summary>
	/// Summary description for SequenceThreadPool.
	/// </summary>
	public class SequenceThreadPool : System.ComponentModel.Component
	{
		/// <summary>
		/// Maps each busy sort key to its parked messages; the shared emptyList value means the key
		/// is busy with nothing parked.
		/// </summary>
		private System.Collections.IDictionary processingSortKeys
			=Hashtable.Synchronized(new Hashtable());
		/// <summary>
		/// Signalled on every new message, on every newly idle worker and on disposal, to wake the
		/// dispatcher.
		/// </summary>
		System.Threading.AutoResetEvent runReady = new System.Threading.AutoResetEvent(false);
		/// <summary>
		/// Idle workers waiting for a message.
		/// </summary>
		System.Collections.Queue threads = System.Collections.Queue.Synchronized(new Queue());
		System.Collections.Queue messages = System.Collections.Queue.Synchronized(new Queue());
		int p_maxThread= 5;
		/// <summary>
		/// Counts the workers created so far; only the dispatcher thread increments it, and nothing
		/// ever decrements it.
		/// </summary>
		int numThread = 0;
		/// <summary>
		/// Cleared by Dispose; the dispatcher and every worker loop only while it is true.
		/// </summary>
		public bool isRunning=true;

		#region event section
		public event System.EventHandler MessageQueueSizeChanged;
		public event System.EventHandler AvailableThreadSizeChanged;
		#endregion
		private System.ComponentModel.Container components = null;

		public SequenceThreadPool(System.ComponentModel.IContainer container)	{
			/// Required for Windows.Forms Class Composition Designer support
			container.Add(this);
			InitializeComponent();
			init();
		}

		public SequenceThreadPool(int a_max_thread)	{
			/// Required for Windows.Forms Class Composition Designer support
			InitializeComponent();
			init();
			this.maxThread=a_max_thread;
		}

		public SequenceThreadPool()	{
			/// Required for Windows.Forms Class Composition Designer support
			InitializeComponent();
			init();
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent(){
			components = new System.ComponentModel.Container();
		}
		#endregion

		#region event triggers
		protected virtual void onMessageQueueSizeChanged(System.EventArgs e) {
			if (MessageQueueSizeChanged != null) {
				MessageQueueSizeChanged(this,e);
			}
		}
		protected virtual void onAvailableThreadSizeChanged(System.EventArgs e) {
			if (AvailableThreadSizeChanged != null) {
				AvailableThreadSizeChanged(this,e);
			}
		}
		#endregion

		#region properties
		public int availableThreadSize { get { return threads.Count;  } }
		public int messageQueueSize { get { return messages.Count;  } }
		public int totalThreadCount { get { return numThread;  } }

		[DefaultValue(5)]
		public int maxThread { get {return p_maxThread;} set{p_maxThread=value;} }
		
		#endregion

		/// <summary>
		/// Stops the loops, wakes each idle worker so that it sees isRunning false and exits, drops
		/// pending messages and wakes the dispatcher. A busy worker first finishes its current
		/// chain of same-key messages.
		/// </summary>
		protected override void Dispose( bool disposing )	{
			// the dispatcher dequeues under the same lock, so the queues are not emptied under it
			lock(this){
				this.isRunning=false;
				while(threads.Count>0){
					WorkerThreadRunnable r = (WorkerThreadRunnable)threads.Dequeue();
					onAvailableThreadSizeChanged(EventArgs.Empty);
					r.run(null);
				}
				messages.Clear();
			}
			runReady.Set();
			base.Dispose( disposing );
		}

		//start thread to deal with running process
		void init(){
			new Thread(new ThreadStart(processWorkItem)).Start();
		}

		public void QueueWorkerThread(WorkerThreadRunnable a_runnable){
			this.threads.Enqueue(a_runnable);
			this.onAvailableThreadSizeChanged(EventArgs.Empty);
			this.runReady.Set();
		}

		public bool QueueUserWorkItem(WaitCallback a_func,object a_state){
			return QueueUserWorkItem(a_func,a_state,null);
		}

		public bool QueueUserWorkItem(WaitCallback a_func,object a_state,object a_sortkey){
				SeqMessage msg = new SeqMessage();
				msg.callback = a_func;
				msg.data = a_state;
				msg.sortkey = a_sortkey;
				//mark messages
				messages.Enqueue(msg);
				onMessageQueueSizeChanged(EventArgs.Empty);
				this.runReady.Set();
				return true;
		}

		void debugOut(object a_msg,params object[] a_param){
		}

		/// <summary>
		/// Returns once an idle worker and a message both exist. If messages wait, no worker is
		/// idle and the cap is not reached, it creates a worker and queues it as idle. Otherwise it
		/// sleeps until signalled, checking again at least every 30 seconds.
		/// </summary>
		void waitForReady(){
			while(isRunning && (threads.Count==0 || messages.Count==0)){
				if(threads.Count==0 && messages.Count>0 && numThread<maxThread){
					this.numThread++;
					QueueWorkerThread(new WorkerThreadRunnable(this));
				}else{
					//判斷不到什麼時候有被解決，所以等一下還是有機會停住。
					this.runReady.WaitOne(30000,true);
				}
			}
		}
		/// <summary>
		/// A message whose key is busy is parked by markItemWorking and takes no worker; the worker
		/// now holding that key runs it later.
		/// </summary>
		void processWorkItem(){
			while(isRunning){
				waitForReady();
				lock(this){
					if(isRunning){
						SeqMessage msg = (SeqMessage)messages.Dequeue();
						onMessageQueueSizeChanged(EventArgs.Empty);
						//make sure follow by same sort key only run one at a time.
						if(this.markItemWorking(msg)){
							WorkerThreadRunnable runnable=(WorkerThreadRunnable)threads.Dequeue();
							onAvailableThreadSizeChanged(EventArgs.Empty);
							runnable.run(msg);
						}
					}
				}
			}//end while
		}

		static readonly Queue emptyList = new Queue();

		public int getSortKeyMessageQueueSize(object a_sortkey){
			Queue q = (Queue)processingSortKeys[a_sortkey];
			if(q!=null){
				return q.Count;
			}else{
				return 0;
			}
		}

		/// <summary>
		///  return false if need to wait
		/// </summary>
		/// <param name="a_msg"></param>
		/// <returns></returns>
		bool markItemWorking(SeqMessage a_msg){
			// Messages without a key are never held back.
			if(a_msg.sortkey==null){
				return true;
			}
			lock(processingSortKeys){
				Queue q = (Queue)this.processingSortKeys[a_msg.sortkey];

				// First message for this key marks it busy with the shared empty queue. Nothing is
				// ever enqueued into that queue, because a fresh queue replaces it when the first
				// message is parked.
				if(q==null){
					this.processingSortKeys[a_msg.sortkey]=emptyList;
					return true;
				}else{
					if(q.Count==0){
						q=new Queue();
						this.processingSortKeys[a_msg.sortkey]=q;
					}
					//add to holding queue
					q.Enqueue(a_msg);
					return false;
				}
			}//end lock
		}

		/// <summary>
		/// return null if all done or more requests with the same sortkey start.
		/// </summary>
		/// <param name="a_sortkey"></param>
		/// <returns></returns>
		public SeqMessage freeSortKey(object a_sortkey){
			// Called by a worker after each callback for the key. It returns the next parked
			// message so the same worker runs it, or it removes the key when nothing is parked, so
			// the next message with that key runs at once. For example, if key A is queued three
			// times, the first message runs and the next two are parked, and this call then hands
			// them back one after another.
			if(a_sortkey==null)return null;
			lock(processingSortKeys){
				Queue q = (Queue)this.processingSortKeys[a_sortkey];
				if(q!=null){
					if(q.Count==0){
						this.processingSortKeys.Remove(a_sortkey);
						return null;
					}else{
						//get next item to run
						return (SeqMessage)q.Dequeue();
					}
				}else{
					return null;
				}
			}
		}
		
	}//end class SequenceThreadPool

	/// <summary>
	/// Owns one thread that waits for a message from run(SeqMessage), runs it and every parked
	/// follower with the same key, and then queues itself as idle in the pool again.
	/// </summary>
	public class WorkerThreadRunnable{
		public WorkerThreadRunnable(SequenceThreadPool a_pool){
			pool=a_pool;
			runningThread=new Thread(new ThreadStart(run));
			runningThread.Start();
		}
		AutoResetEvent readyForRun = new AutoResetEvent(false);
		SeqMessage seqMsg=null;
		SequenceThreadPool pool=null;
		Thread runningThread=null;
		void run(){
			while(pool.isRunning){
				waitForReady();
				if(pool.isRunning){
					//execute current message first, then continue to fetch same sort key messages to run
					SeqMessage tmpMsg=this.seqMsg;
					try{
						while(tmpMsg!=null){
							//run seqmessage one by one unless keysort decide to wait for sortkey
							try{
								try{
									tmpMsg.callback(tmpMsg.data);
								}catch(Exception x){
									Library.errHandle(this,x);
								}
							}
							finally{
								// This runs in finally, so a throwing callback still advances or
								// releases its key; otherwise the key would stay busy and its
								// parked messages would never run.
								tmpMsg=pool.freeSortKey(tmpMsg.sortkey);
							}
						}	
					}
					finally{
						//notify pool that current runner does not busy
						this.seqMsg = null;
						// Queueing itself again also signals the dispatcher, which may be waiting
						// for an idle worker.
						this.pool.QueueWorkerThread(this);
					}
				}
			}
		}
		
		void waitForReady(){
			while(pool.isRunning && seqMsg==null){
				readyForRun.WaitOne(30000,true);
			}
		}

		/// <summary>
		/// Hands a message to this worker; Dispose passes null only to wake the worker so that it
		/// sees isRunning false.
		/// </summary>
		public void run(SeqMessage a_msg){
			seqMsg = a_msg;
			readyForRun.Set();
		}

	}//end class WorkerThreadRunnable

	/// <summary>
	/// One queued callback with its state and an optional sort key.
	/// </summary>
	public class SeqMessage{
		public WaitCallback callback=null;
		public object data=null;
		public object sortkey=null;
	}
}
