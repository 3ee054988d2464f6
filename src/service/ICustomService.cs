/*
 * Single request/reply contract taking a CustomRequest and returning a CustomReply.
 */
using lib.info;

namespace lib.service
{
  public interface ICustomService
  {
    CustomReply sendRequest(CustomRequest a_req);
  }
}
