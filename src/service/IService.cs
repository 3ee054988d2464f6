/*
 * Single-method contract for connecting a component to its server service.
 */
using lib.remote;

namespace lib.service
{
  public interface IService
  {
    void connectServerService();
  }
}
