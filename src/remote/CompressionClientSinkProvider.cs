/*
 * Links compression into a client sink chain. CreateSink asks the next provider for its sink first
 * and wraps it, so compression runs ahead of that sink. Next must be set before CreateSink is
 * called, or it throws NullReferenceException. Both constructors ignore their arguments.
 */
namespace lib.remote {
	using System.Collections;
	using System.Runtime.Remoting.Channels;

	public class CompressionClientSinkProvider : IClientChannelSinkProvider 
	{
		IClientChannelSinkProvider nextSinkProvider = null ;

		public CompressionClientSinkProvider() 
		{
		}

		public CompressionClientSinkProvider(IDictionary properties,
			ICollection providerData)
		{
		}

		public IClientChannelSink CreateSink(IChannelSender channel, 
			string url, object data)
		{
			IClientChannelSink nextSink = 
				nextSinkProvider.CreateSink(channel, url, data) ;
			return new CompressionClientSink(nextSink) ;
		}

		public IClientChannelSinkProvider Next 
		{
			get {return nextSinkProvider;}
			set {nextSinkProvider = value;}
		}
	}
}
