using System;

namespace lib.remote
{
	/// <summary>
	/// base of the remoting services, kept alive without lease expiry
	/// </summary>
	public abstract class AbstractServiceImpl : MarshalByRefObject
	{
		protected AbstractServiceImpl(){
		}

		public abstract void setSecureServiceImpl(String a_service_name);

		public override object InitializeLifetimeService(){
			return null;
		}
	}
}
