/*
 * Streaming source contract that adds single-message and all-site message sending.
 */
using lib.streaming;

namespace lib.service
{
  public interface IBroadcastCentre : IStreamingSource
  {
    void sendMsg( StreamingMessage a_obj );
    void sendMsgToAllSite( StreamingMessage a_obj );
  }
}
