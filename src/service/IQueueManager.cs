/*
 * Streaming source that queues messages by queue type and routes them through distribution filters
 * keyed by id. Each filter has a ready flag and an optional callback, and setReady toggles the
 * flag without replacing the filter.
 */
using System.Collections;

using lib.queue;

namespace lib.service
{
  public interface IQueueManager : IStreamingSource
  {
    void setDistributionFilter( string a_id, string a_queue_type, DistributionFilter a_filter, bool a_ready);
    void setDistributionFilter( string a_id, string a_queue_type, DistributionFilter a_filter, DistributionCallback a_callback, bool a_ready);
    void setReady( string a_id, bool a_ready);
    void queueMessage( string a_queue_type, object a_obj );
    void removeQueuedMessage( string a_queue_type, object a_obj );
    IList getReadyDistributionFilters(string a_queue_type);
  }
}
