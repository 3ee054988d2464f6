/*
 * Holds a WaitCallback in an object so QueueDistributor can pass it to the queue manager along
 * with a filter.
 */
namespace lib.queue {
    using System.Threading ;

    public class DistributionCallback {
        public WaitCallback callback = null ;

        public DistributionCallback(WaitCallback a_callback)
        {
            callback = a_callback ;
        }
    }
}
