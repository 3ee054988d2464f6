/*
 * Looks up the custom server service by name and sends it one empty CustomRequest, without using
 * any result.
 */
using lib.service;

namespace lib.info
{
	/// <summary>
	/// Summary description for DemoCustomClient.
	/// </summary>
	public class DemoCustomClient
	{
		public void callDemoServer(){
			ICustomService t_service = (ICustomService) ObjectRepository.getServerService(ServiceNames.CUSTOM);
			t_service.sendRequest(new CustomRequest());
		}

	}
}
