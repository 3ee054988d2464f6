/*
 * Runs CompressionClientSink.ProcessMessage with RecordingSink as the next sink in the chain. The
 * test checks two things: the request bytes that reach the next sink are compressed and come back
 * intact through Library.decompressByteArray, and the compressed response stream from the next
 * sink is handed back decompressed.
 */
using System.Collections;
using System.IO;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Messaging;
using System.Text;
using lib.remote;
using lib.util;
using Xunit;

namespace lib.tests
{
    public class CompressionSinkTests
    {
        /// <summary>
        /// the next sink in the chain: keeps the request it was given and answers a compressed response
        /// </summary>
        private class RecordingSink : IClientChannelSink
        {
            /// <summary>
            /// Holds the whole request stream exactly as CompressionClientSink passed it on, so the
            /// test can inspect it after the call.
            /// </summary>
            public byte[] request;

            public void ProcessMessage(IMessage a_msg, ITransportHeaders a_req_head, Stream a_req_stream, out ITransportHeaders a_resp_head, out Stream a_resp_stream)
            {
                MemoryStream l_request = new MemoryStream();
                a_req_stream.CopyTo(l_request);
                request = l_request.ToArray();
                a_resp_head = new TransportHeaders();
                // The response is compressed with Library.compressByteArray, so the sink under
                // test has to decompress it before the test can read "response" as plain text.
                a_resp_stream = new MemoryStream(Library.compressByteArray(Encoding.ASCII.GetBytes("response")));
            }

            public void AsyncProcessRequest(IClientChannelSinkStack a_stack, IMessage a_msg, ITransportHeaders a_headers, Stream a_stream) { }
            public void AsyncProcessResponse(IClientResponseChannelSinkStack a_stack, object a_state, ITransportHeaders a_headers, Stream a_stream) { }
            public Stream GetRequestStream(IMessage a_msg, ITransportHeaders a_headers) { return null; }
            public IClientChannelSink NextChannelSink { get { return null; } }
            public IDictionary Properties { get { return null; } }
        }

        [Fact]
        public void requestIsCompressedAndResponseDecompressed()
        {
            RecordingSink l_next = new RecordingSink();
            CompressionClientSink l_sink = new CompressionClientSink(l_next);
            // 2000 identical 'r' bytes compress very well. That lets the check below demand a
            // request under 200 bytes (2000 / 10).
            byte[] l_request = Encoding.ASCII.GetBytes(new string('r', 2000));
            ITransportHeaders l_resp_head;
            Stream l_resp_stream;

            l_sink.ProcessMessage(null, new TransportHeaders(), new MemoryStream(l_request), out l_resp_head, out l_resp_stream);

            Assert.True(l_next.request.Length < l_request.Length / 10);
            // This round trip shows the forwarded bytes are in the form
            // Library.decompressByteArray reads and lose nothing.
            Assert.Equal(l_request, Library.decompressByteArray(l_next.request));
            // StreamReader decodes as UTF-8 by default, and that reads these ASCII bytes
            // unchanged.
            Assert.Equal("response", new StreamReader(l_resp_stream).ReadToEnd());
        }
    }
}
