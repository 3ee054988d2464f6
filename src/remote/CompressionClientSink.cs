/*
 * Client channel sink that compresses each outgoing request stream and decompresses each reply,
 * for synchronous calls only; both asynchronous entry points throw. ProcessMessage replaces each
 * stream with an in-memory result of Library.compressStream or decompressStream and hands the
 * request to the next sink, which CompressionClientSinkProvider supplies.
 */
namespace lib.remote {
	using System;
	using System.IO;
	using System.Runtime.Remoting;
	using System.Runtime.Remoting.Messaging;
	using System.Runtime.Remoting.Channels;

	using lib.util;
    using lib.info;
    
    public class CompressionClientSink : BaseChannelObjectWithProperties, IClientChannelSink 
    {
	    IClientChannelSink nextChnlSink;

        public CompressionClientSink(IClientChannelSink next) 
        {
            nextChnlSink = next;	
        }

        public void AsyncProcessRequest ( IClientChannelSinkStack stack, IMessage msg, 
	        ITransportHeaders headers, Stream stream)
        {
            throw new Exception("CompressionClientSink - AsyncProcessRequest is Not supported") ;
        }

        public void AsyncProcessResponse(IClientResponseChannelSinkStack stack, object obj, 
	        ITransportHeaders headers, Stream stream)
        {
            throw new Exception("CompressionClientSink - AsyncProcessResponse is Not supported") ;
        }
        
        public Stream GetRequestStream(IMessage msg, ITransportHeaders headers)
        {
	        // Supplying no stream makes the sink ahead write the request into its own stream,
	        // which ProcessMessage then receives.
	        return null ;
        }

        /// <summary>
        /// Empty body, so the size messages in ProcessMessage are discarded.
        /// </summary>
        private void debugOut(object a_msg, params object[] a_param)
        {
        }

        public void ProcessMessage(IMessage msg, // header/body msg
	        ITransportHeaders reqHead, Stream reqStm, 
	        out ITransportHeaders respHead, out Stream respStm)
        {
            if (reqStm != null) {
                MemoryStream ms = new MemoryStream() ;
                Library.compressStream(reqStm, ms) ;
                debugOut("request compression capacity before/after = {0}/{1}", 
                    reqStm.Length, ms.Length) ;
                reqStm = ms ;
                // Writing the compressed bytes leaves the position at the end; without rewinding,
                // the next sink would read nothing.
                reqStm.Position = 0 ;
            }
            
            nextChnlSink.ProcessMessage(msg, reqHead, reqStm, out respHead, out respStm);

            // A null reply stream is handed back as it is.
            if (respStm != null) {
                MemoryStream ms = new MemoryStream() ;
                Library.decompressStream(respStm, ms) ;
                debugOut("response compression capacity after = {0}",
                    ms.Length) ;
                respStm = ms ;
                respStm.Position = 0 ;
            }
        }
        
        public IClientChannelSink NextChannelSink 
        {
	    	get {return nextChnlSink;}
    	}
    }
}
