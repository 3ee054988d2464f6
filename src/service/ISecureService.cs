/*
 * Marks the server-side implementation behind a service facade, the one that the facade's
 * setSecureServiceImpl fetches back from ObjectRepository.
 */
namespace lib.service
{
  public interface ISecureService
  {
  }
}
