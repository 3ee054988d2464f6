/*
 * Exercises the streaming layer against the fixture server: broadcast receivers filtered by user,
 * queue distributors, and the low-level socket readers and connectors on loopback ports. Events
 * arrive on reader threads and are pushed into BlockingCollections, so assertions run on the test
 * thread, each bounded by WAIT. Each test builds its own connections and closes them at its end.
 * The constructor starts the server, and Dispose puts back the compression flag, because AppInfo
 * is shared by the whole process.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using lib.info;
using lib.queue;
using lib.service;
using lib.streaming;
using lib.util;
using Xunit;

namespace lib.tests
{
    [Serializable]
    public class PrefixDistributionFilter : DistributionFilter
    {
        /// <summary>
        /// Only string messages can pass, since a non-string makes the cast throw. An empty prefix
        /// passes every string.
        /// </summary>
        public string prefix;

        public override bool isMessageDistributed(string a_site, object a_obj)
        {
            return ((string)a_obj).StartsWith(prefix);
        }
    }

    public class StreamingTests : IDisposable
    {
        /// <summary>
        /// The longest wait in milliseconds for any one expected arrival.
        /// </summary>
        private const int WAIT = 10000;

        public StreamingTests()
        {
            ServerFixture.ensureStarted();
        }

        public void Dispose()
        {
            AppInfo.isRemotingDataCompressed = false;
        }

        /// <summary>
        /// Fails with "nothing arrived" instead of blocking forever when no event comes within
        /// WAIT.
        /// </summary>
        private static T next<T>(BlockingCollection<T> a_items)
        {
            T l_item;
            Assert.True(a_items.TryTake(out l_item, WAIT), "nothing arrived");
            return l_item;
        }

        /// <summary>
        /// With a null user, sendUsers stays empty. That is the form used for the sent-to-all
        /// message.
        /// </summary>
        private static InboxMessage inbox(string a_type, string a_user, bool a_all)
        {
            InboxMessage l_msg = new InboxMessage();
            l_msg.messageType = a_type;
            l_msg.sentToAll = a_all;
            if (a_user != null)
            {
                l_msg.sendUsers.Add(a_user);
            }
            return l_msg;
        }

        /// <summary>
        /// Connects to the broadcast service, then attaches the receiver to that connector before
        /// setting the filter. Every delivery records only its messageType. The filter is for user
        /// alice, session session-a.
        /// </summary>
        private static StreamingSocketConnector connectReceiver<T>(BlockingCollection<string> a_received, out T a_receiver) where T : BroadcastReceiver, new()
        {
            StreamingSocketConnector l_connector = new StreamingSocketConnector();
            l_connector.connect(ServiceNames.BROADCAST);
            a_receiver = new T();
            // disposed while the connection may be gone, so it leaves the server's filter alone
            a_receiver.autoRefreshFilterWhenRemove = false;
            a_receiver.socketReceiver = l_connector;
            a_receiver.MessageReceived += (s, e) => a_received.Add(((InboxMessage)e.data).messageType);
            a_receiver.setFilter(new InboxMessageFilter("alice", "session-a"));
            return l_connector;
        }

        [Fact]
        public void broadcastReceiverGetsInboxMessagesOfItsUserCompressed()
        {
            AppInfo.isRemotingDataCompressed = true;
            BlockingCollection<string> l_received = new BlockingCollection<string>();
            BroadcastReceiver l_receiver;
            StreamingSocketConnector l_connector = connectReceiver(l_received, out l_receiver);
            Assert.True(l_connector.isFilterSet());
            IBroadcastCentre l_centre = (IBroadcastCentre)ObjectRepository.getServerService(ServiceNames.BROADCAST);

            // Bob's message is sent first. It is the one that would arrive first if the filter let
            // it through, so the order asserted below also proves that it was dropped.
            l_centre.sendMsg(inbox("to-bob", "bob", false));
            l_centre.sendMsg(inbox("to-alice", "alice", false));
            l_centre.sendMsgToAllSite(inbox("to-all", null, true));

            Assert.Equal("to-alice", next(l_received));
            Assert.Equal("to-all", next(l_received));
            l_receiver.Dispose();
            l_connector.disconnect();
        }

        [Fact]
        public void removedFilterStopsBroadcastButNotRequestedData()
        {
            BlockingCollection<string> l_received = new BlockingCollection<string>();
            BroadcastReceiver l_receiver;
            StreamingSocketConnector l_connector = connectReceiver(l_received, out l_receiver);
            IBroadcastCentre l_centre = (IBroadcastCentre)ObjectRepository.getServerService(ServiceNames.BROADCAST);

            // The first removal returns the removed filter and the second returns null. After
            // that, the broadcast sent next is not delivered.
            Assert.IsType<StreamingSocketConnectorFilter>(l_centre.removeFilter(l_connector.distributorId));
            Assert.Null(l_centre.removeFilter(l_connector.distributorId));
            l_centre.sendMsg(inbox("broadcast", "alice", false));
            // A reply asked for by the receiver still comes back on the connection, and it is the
            // first item seen, although the broadcast was sent before it.
            l_receiver.requestStreamingData(inbox("requested", "alice", false));

            Assert.Equal("requested", next(l_received));
            // a cleared filter is sent on with the others
            l_receiver.setFilter(null);
            l_receiver.Dispose();
            l_connector.disconnect();
        }

        /// <summary>
        /// Makes the finalizer path, Dispose(false), callable directly.
        /// </summary>
        private class FinalizedReceiver : BroadcastReceiver
        {
            public void finalize()
            {
                Dispose(false);
            }
        }

        [Fact]
        public void serverClosingTheConnectionRaisesDisconnected()
        {
            BlockingCollection<string> l_events = new BlockingCollection<string>();
            FinalizedReceiver l_receiver;
            StreamingSocketConnector l_connector = connectReceiver(new BlockingCollection<string>(), out l_receiver);
            l_connector.SocketDisconnected += (s, e) => l_events.Add("connector");
            l_receiver.Disconnected += (s, e) => l_events.Add("receiver");

            // The server closes the connection by its distributor id. The connector raises its
            // event before the receiver does, and afterwards it no longer reports a filter.
            AppServer.AppServer.streaming.disconnect(l_connector.distributorId);

            Assert.Equal("connector", next(l_events));
            Assert.Equal("receiver", next(l_events));
            Assert.False(l_connector.isFilterSet());
            // the finalizer's path leaves the connector alone, so the lost connection does not throw there
            l_receiver.autoRefreshFilterWhenRemove = true;
            // Stops the garbage collector from running the finalizer again after this direct call.
            GC.SuppressFinalize(l_receiver);
            l_receiver.finalize();
        }

        private static QueueDistributor newDistributor(BlockingCollection<object> a_distributed)
        {
            QueueDistributor l_dist = new QueueDistributor();
            // Records each distributed message as data@queueType.
            l_dist.MessageDistributed += (s, e) => a_distributed.Add(e.message.data + "@" + e.message.queueType);
            return l_dist;
        }

        [Fact]
        public void queuedMessageIsDistributedOnceTheDistributorIsReady()
        {
            // A unique queue name keeps messages of other tests and runs on the shared server out
            // of this queue.
            string l_queue = "orders-" + Guid.NewGuid();
            BlockingCollection<object> l_distributed = new BlockingCollection<object>();
            QueueDistributor l_dist = newDistributor(l_distributed);
            l_dist.connect(AppServer.AppServer.QUEUE_MANAGER);
            IQueueManager l_manager = (IQueueManager)ObjectRepository.getServerService(AppServer.AppServer.QUEUE_MANAGER);

            // The A message removed again is never distributed, and B-other fails the A prefix, so
            // A-1 is the only expected arrival.
            l_manager.queueMessage(l_queue, "A-dropped");
            l_manager.removeQueuedMessage(l_queue, "A-dropped");
            l_manager.queueMessage(l_queue, "B-other");
            l_manager.queueMessage(l_queue, "A-1");
            PrefixDistributionFilter l_filter = new PrefixDistributionFilter();
            l_filter.prefix = "A";
            // Given false, the filter is not listed as ready until setReady(true) is called.
            l_dist.setDistributionFilter(l_queue, l_filter, false);
            Assert.Empty(l_dist.getReadyDistributionFilters(l_queue));

            l_dist.setReady(true);

            Assert.Equal("A-1@" + l_queue, next(l_distributed));
            Assert.Equal("A", ((PrefixDistributionFilter)l_dist.getReadyDistributionFilters(l_queue)[0]).prefix);
            l_dist.disconnect();
        }

        [Fact]
        public void nativeCallbackModeDistributesInProcess()
        {
            string l_queue = "native-" + Guid.NewGuid();
            string l_name = AppServer.AppServer.QUEUE_MANAGER;
            object l_remote = ObjectRepository.getServerService(l_name);
            // The cache entry for this host, port and name is replaced with the in-process queue
            // manager, so lookups return the local object. The finally block puts the remote one
            // back for the other tests.
            ObjectRepository.setServerServiceCache(AppInfo.HostRemoting, AppInfo.PortRemoting, l_name, AppServer.AppServer.queueManager);
            try
            {
                BlockingCollection<object> l_distributed = new BlockingCollection<object>();
                QueueDistributor l_dist = newDistributor(l_distributed);
                l_dist.isNativeCallbackMode = true;
                l_dist.connect(l_name);
                PrefixDistributionFilter l_filter = new PrefixDistributionFilter();
                // An empty prefix accepts every message.
                l_filter.prefix = "";
                l_dist.setDistributionFilter(l_queue, l_filter, true);

                // Queued on the local object, so the distribution takes place in this process.
                AppServer.AppServer.queueManager.queueMessage(l_queue, "native");

                Assert.Equal("native@" + l_queue, next(l_distributed));
                l_dist.disconnect();
            }
            finally
            {
                ObjectRepository.setServerServiceCache(AppInfo.HostRemoting, AppInfo.PortRemoting, l_name, l_remote);
            }
        }

        /// <summary>
        /// a listener on a free port of this machine; the accepted sockets arrive in a_accepted
        /// </summary>
        private static SocketListener listen(BlockingCollection<Socket> a_accepted, out int a_port)
        {
            // The port is picked first, then the listener starts on it. Each accepted server-side
            // socket is pushed into a_accepted.
            a_port = ServerFixture.freePort();
            SocketListener l_listener = new SocketListener();
            l_listener.SocketConnected += (s, e) => a_accepted.Add(e.socket);
            l_listener.startListening(IPAddress.Loopback.ToString(), a_port);
            return l_listener;
        }

        private static Socket connect(SocketConnector a_connector, BlockingCollection<Socket> a_accepted, int a_port)
        {
            a_connector.hostName = IPAddress.Loopback.ToString();
            a_connector.portNo = a_port;
            a_connector.connect();
            // Returns the server side of this connection. This depends on the tests making one
            // connect at a time.
            return next(a_accepted);
        }

        private static byte[] frame(string a_text)
        {
            byte[] l_data = Encoding.ASCII.GetBytes(a_text);
            // A 4-byte length header followed by the ASCII bytes: "first" becomes 4 + 5 = 9 bytes.
            return Library.mergeBytes(Library.convertNumberToByteArray(l_data.Length, 4), l_data);
        }

        [Fact]
        public void headerReaderSplitsAndJoinsMessages()
        {
            BlockingCollection<Socket> l_accepted = new BlockingCollection<Socket>();
            int l_port;
            SocketListener l_listener = listen(l_accepted, out l_port);
            HeaderMessageSocketReader l_reader = new HeaderMessageSocketReader();
            BlockingCollection<string> l_received = new BlockingCollection<string>();
            l_reader.MessageReceived += (s, e) => l_received.Add(Encoding.ASCII.GetString(e.message));
            l_reader.SocketDisconnected += (s, e) => l_received.Add("disconnected");
            SocketConnector l_connector = new SocketConnector();
            l_connector.socketReader = l_reader;
            Socket l_server = connect(l_connector, l_accepted, l_port);

            // Two frames in one send must come out as two messages.
            l_server.Send(Library.mergeBytes(frame("first"), frame("second")));
            byte[] l_split = frame("third message");
            // The first 6 bytes are the 4-byte header plus "th". The pause makes them arrive as a
            // separate read, and the rest then completes the message.
            l_server.Send(l_split, 0, 6, SocketFlags.None);
            Thread.Sleep(200);
            l_server.Send(l_split, 6, l_split.Length - 6, SocketFlags.None);

            Assert.Equal("first", next(l_received));
            Assert.Equal("second", next(l_received));
            Assert.Equal("third message", next(l_received));
            // a header of size -1 leaves the stream unreadable, so the reader drops it
            l_server.Send(new byte[] { 0xFF, 0xFF, 0xFF, 0xFF });
            Assert.Equal("disconnected", next(l_received));
            l_connector.disconnect();
            l_listener.stopListening();
        }

        [Fact]
        public void distributorIdArrivingInPiecesIsReadWhole()
        {
            BlockingCollection<Socket> l_accepted = new BlockingCollection<Socket>();
            int l_port;
            SocketListener l_listener = listen(l_accepted, out l_port);
            StreamingSocketConnector l_connector = new StreamingSocketConnector();
            IPConnectionInfo l_info = new IPConnectionInfo();
            l_info.host = IPAddress.Loopback.ToString();
            l_info.port = l_port;
            // The distributor id is 8 bytes long.
            l_info.idLength = 8;
            l_connector.setConnectionInfo(l_info);
            // connect returns once the whole id is read
            Thread l_connect = new Thread(new ThreadStart(l_connector.connect));
            l_connect.Start();
            Socket l_server = next(l_accepted);

            // "abc" and "defgh" add up to the 8 id bytes, sent in two parts.
            l_server.Send(Encoding.ASCII.GetBytes("abc"));
            Thread.Sleep(200);
            l_server.Send(Encoding.ASCII.GetBytes("defgh"));

            Assert.True(l_connect.Join(WAIT));
            Assert.Equal("abcdefgh", l_connector.distributorId);
            l_connector.disconnect();
            l_listener.stopListening();
        }

        [Fact]
        public void rawAndTagReadersOverTcp()
        {
            BlockingCollection<Socket> l_accepted = new BlockingCollection<Socket>();
            int l_port;
            SocketListener l_listener = listen(l_accepted, out l_port);

            RawMessageSocketReader l_raw = new RawMessageSocketReader();
            BlockingCollection<string> l_raw_received = new BlockingCollection<string>();
            l_raw.MessageReceived += (s, e) => l_raw_received.Add(Encoding.ASCII.GetString(e.message));
            SocketConnector l_raw_connector = new SocketConnector();
            l_raw_connector.socketReader = l_raw;
            // The raw reader hands on the bytes as they arrive, without any framing.
            connect(l_raw_connector, l_accepted, l_port).Send(Encoding.ASCII.GetBytes("raw bytes"));
            Assert.Equal("raw bytes", next(l_raw_received));

            TagMessageSocketReader l_tag = new TagMessageSocketReader();
            BlockingCollection<string> l_tag_received = new BlockingCollection<string>();
            l_tag.MessageReceived += (s, e) => l_tag_received.Add(Encoding.ASCII.GetString(e.message));
            SocketConnector l_tag_connector = new SocketConnector();
            l_tag_connector.socketReader = l_tag;
            // The second connect takes the next socket accepted by the same listener.
            Socket l_server = connect(l_tag_connector, l_accepted, l_port);
            l_server.Send(Encoding.ASCII.GetBytes("pa"));
            Thread.Sleep(200);
            // Newline ends each message. "pa" plus "rt" gives "part", then "b" and "c". "rest" has
            // no newline, so nothing more comes within 300 ms.
            l_server.Send(Encoding.ASCII.GetBytes("rt\nb\nc\nrest"));
            Assert.Equal("part", next(l_tag_received));
            Assert.Equal("b", next(l_tag_received));
            Assert.Equal("c", next(l_tag_received));
            string l_more;
            Assert.False(l_tag_received.TryTake(out l_more, 300));

            l_raw_connector.disconnect();
            l_tag_connector.disconnect();
            l_listener.stopListening();
        }

        [Fact]
        public void tagAsciiCodeMustBeAByte()
        {
            TagMessageSocketReader l_tag = new TagMessageSocketReader();
            l_tag.tagAsciiCode = "59";
            Assert.Equal("59", l_tag.tagAsciiCode);
            // Both 0 and 300 are rejected, and a failed set keeps the earlier value 59.
            Assert.Throws<Exception>(() => l_tag.tagAsciiCode = "0");
            Assert.Throws<Exception>(() => l_tag.tagAsciiCode = "300");
            Assert.Equal("59", l_tag.tagAsciiCode);
        }

        [Fact]
        public void udpConnectorsSendAndReceive()
        {
            RawMessageSocketReader l_raw = new RawMessageSocketReader();
            BlockingCollection<string> l_received = new BlockingCollection<string>();
            l_raw.MessageReceived += (s, e) => l_received.Add(Encoding.ASCII.GetString(e.message));
            SocketConnector l_receiver = new SocketConnector();
            // The UDP receiver binds only portNo and reads datagrams from it.
            l_receiver.protocol = SocketConnectorProtocol.Udp;
            l_receiver.portNo = ServerFixture.freePort();
            l_receiver.socketReader = l_raw;
            l_receiver.connect();

            SocketConnector l_sender = new SocketConnector();
            l_sender.protocol = SocketConnectorProtocol.Udp;
            l_sender.hostName = IPAddress.Loopback.ToString();
            l_sender.portNo = ServerFixture.freePort();
            // The sender binds its own free port and sends to the receiver's port on hostName.
            l_sender.portNoUdpSend = l_receiver.portNo;
            l_sender.connect();
            l_sender.sendMessage(Encoding.ASCII.GetBytes("datagram"));

            Assert.Equal("datagram", next(l_received));
            l_sender.disconnect();
            l_receiver.disconnect();
        }

        [Fact]
        public void bufferPoolRunsOut()
        {
            // One buffer of 16 bytes. A second checkout throws until the buffer is checked back
            // in, and then the same array is handed out again.
            SocketReaderBufferPool l_pool = new SocketReaderBufferPool(1, 16);
            byte[] l_buffer = l_pool.checkout();
            Assert.Equal(16, l_buffer.Length);
            Exception l_e = Assert.Throws<Exception>(() => l_pool.checkout());
            Assert.Contains("No Buffer In Buffer Pool", l_e.Message);
            l_pool.checkin(l_buffer);
            Assert.Same(l_buffer, l_pool.checkout());
        }
    }
}
