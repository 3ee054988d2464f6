/*
 * Keyed streaming source: filters are set and removed by id, and data is requested per id with a
 * state object.
 */
using lib.streaming;

namespace lib.service
{
  public interface IStreamingSource
  {
    void setFilter( string a_id, StreamingFilter a_filter );
    void requestStreamingData( string a_id, object a_state );
    StreamingFilter removeFilter(string a_id);
    IPConnectionInfo getConnectionInfo();
  }
}
