/*
 * Registers RemoteInfo for services and looks it up by name.
 */
using lib.remote;

namespace lib.service
{
  public interface INamingService
  {
    RemoteInfo getServiceInfo(string a_name);
    void registerServiceInfo(RemoteInfo a_info);
  }
}
