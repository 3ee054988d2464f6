/*
 * Contract for sending one Fax or an untyped list of them.
 */
using System.Collections;
using lib.info;

namespace lib.service
{
  /// <summary>
  ///		IFaxService
  /// </summary>
  public interface IFaxService
  {
    void send(Fax a_doc);
    void sendFaxes(IList a_list);
  }
}
