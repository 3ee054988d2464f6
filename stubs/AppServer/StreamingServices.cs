/*
 * Stand-in for the application server's streaming side: the broadcast centre and the queue manager
 * share one streaming part built on lib.streaming.SocketListener. Each accepted connection first
 * receives its distributor id, padded to ID_LENGTH; each message then goes framed as
 * HeaderMessageSocketReader reads it: a 4-byte little-endian length, then the serialized
 * StreamingMessage (compressed as the server is set).
 */
using System;
using System.Collections;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

using lib.info;
using lib.proxy;
using lib.queue;
using lib.security;
using lib.service;
using lib.streaming;
using lib.util;

namespace AppServer
{
    public class StreamingPart
    {
        public const int ID_LENGTH = 8;

        private SocketListener listener = new SocketListener();
        private int port;
        private int lastId = 0;
        private IDictionary connections = Hashtable.Synchronized(new Hashtable());
        private IDictionary filters = Hashtable.Synchronized(new Hashtable());

        public void start()
        {
            TcpListener l_free = new TcpListener(IPAddress.Loopback, 0);
            l_free.Start();
            port = ((IPEndPoint)l_free.LocalEndpoint).Port;
            l_free.Stop();
            listener.SocketConnected += new SocketListenerEventHandler(listener_SocketConnected);
            listener.startListening(IPAddress.Loopback.ToString(), port);
        }

        private void listener_SocketConnected(object sender, SocketListenerEventArgs e)
        {
            string l_id = Interlocked.Increment(ref lastId).ToString();
            connections[l_id] = e.socket;
            e.socket.Send(Encoding.ASCII.GetBytes(l_id.PadRight(ID_LENGTH)));
            AppServer.log("streaming connection " + l_id + " from " + e.socket.RemoteEndPoint);
        }

        public IPConnectionInfo getConnectionInfo()
        {
            IPConnectionInfo l_info = new IPConnectionInfo();
            l_info.host = IPAddress.Loopback.ToString();
            l_info.port = port;
            l_info.idLength = ID_LENGTH;
            l_info.isDataCompressed = AppInfo.isRemotingDataCompressed;
            return l_info;
        }

        public void setFilter(string a_id, StreamingFilter a_filter)
        {
            filters[a_id] = a_filter;
        }

        public StreamingFilter removeFilter(string a_id)
        {
            lock (filters.SyncRoot)
            {
                StreamingFilter l_filter = (StreamingFilter)filters[a_id];
                filters.Remove(a_id);
                return l_filter;
            }
        }

        /// <summary>
        /// sends the message to every connection whose filter takes it
        /// </summary>
        public void sendMsg(StreamingMessage a_msg)
        {
            foreach (DictionaryEntry l_entry in new Hashtable(filters))
            {
                StreamingFilter l_filter = (StreamingFilter)l_entry.Value;
                if (l_filter.isListeningBroadcastType(a_msg.broadcastTypes) && l_filter.filter(a_msg))
                {
                    send((string)l_entry.Key, a_msg);
                }
            }
        }

        public void send(string a_id, StreamingMessage a_msg)
        {
            Socket l_socket = (Socket)connections[a_id];
            if (l_socket == null)
            {
                return;
            }
            byte[] l_data = Library.serializeToByteArray(a_msg, AppInfo.isRemotingDataCompressed, false);
            byte[] l_frame = Library.mergeBytes(Library.convertNumberToByteArray(l_data.Length, 4), l_data);
            try
            {
                lock (l_socket)
                {
                    l_socket.Send(l_frame);
                }
            }
            catch (SocketException e)
            {
                AppServer.log("streaming connection " + a_id + " lost: " + e.Message);
                disconnect(a_id);
            }
        }

        /// <summary>
        /// closes the server side of a connection, as a server does when it drops a client
        /// </summary>
        public void disconnect(string a_id)
        {
            Socket l_socket = (Socket)connections[a_id];
            connections.Remove(a_id);
            filters.Remove(a_id);
            if (l_socket != null)
            {
                l_socket.Close();
            }
        }
    }

    public class BroadcastCentreService : IBroadcastCentre
    {
        public void sendMsg(StreamingMessage a_obj)
        {
            AppServer.streaming.sendMsg(a_obj);
        }

        public void sendMsgToAllSite(StreamingMessage a_obj)
        {
            AppServer.streaming.sendMsg(a_obj);
        }

        public void setFilter(string a_id, StreamingFilter a_filter)
        {
            AppServer.streaming.setFilter(a_id, a_filter);
        }

        public void requestStreamingData(string a_id, object a_state)
        {
            AppServer.streaming.send(a_id, (StreamingMessage)a_state);
        }

        public StreamingFilter removeFilter(string a_id)
        {
            return AppServer.streaming.removeFilter(a_id);
        }

        public IPConnectionInfo getConnectionInfo()
        {
            return AppServer.streaming.getConnectionInfo();
        }
    }

    public class QueueManagerService : BroadcastCentreService, IQueueManager
    {
        private class Distributor
        {
            public bool ready;
            public IDictionary filters = new Hashtable();
            public IDictionary callbacks = new Hashtable();
        }

        private SortedList distributors = new SortedList();
        private IList queued = new ArrayList();

        public void setDistributionFilter(string a_id, string a_queue_type, DistributionFilter a_filter, bool a_ready)
        {
            setDistributionFilter(a_id, a_queue_type, a_filter, null, a_ready);
        }

        public void setDistributionFilter(string a_id, string a_queue_type, DistributionFilter a_filter, DistributionCallback a_callback, bool a_ready)
        {
            lock (distributors)
            {
                Distributor l_dist = (Distributor)distributors[a_id];
                if (l_dist == null)
                {
                    l_dist = new Distributor();
                    distributors[a_id] = l_dist;
                }
                l_dist.filters[a_queue_type] = a_filter;
                l_dist.callbacks[a_queue_type] = a_callback;
                l_dist.ready = a_ready;
            }
            distributeQueued();
        }

        public void setReady(string a_id, bool a_ready)
        {
            lock (distributors)
            {
                Distributor l_dist = (Distributor)distributors[a_id];
                if (l_dist != null)
                {
                    l_dist.ready = a_ready;
                }
            }
            distributeQueued();
        }

        public IList getReadyDistributionFilters(string a_queue_type)
        {
            IList l_list = new ArrayList();
            lock (distributors)
            {
                foreach (Distributor l_dist in distributors.Values)
                {
                    if (l_dist.ready && l_dist.filters.Contains(a_queue_type))
                    {
                        l_list.Add(l_dist.filters[a_queue_type]);
                    }
                }
            }
            return l_list;
        }

        /// <summary>
        /// hands the message to one ready distributor that takes it, or keeps it until one does
        /// </summary>
        public void queueMessage(string a_queue_type, object a_obj)
        {
            if (!distribute(a_queue_type, a_obj))
            {
                lock (queued)
                {
                    queued.Add(new DictionaryEntry(a_queue_type, a_obj));
                }
            }
        }

        public void removeQueuedMessage(string a_queue_type, object a_obj)
        {
            lock (queued)
            {
                foreach (DictionaryEntry l_entry in queued)
                {
                    if (a_queue_type.Equals(l_entry.Key) && Object.Equals(a_obj, l_entry.Value))
                    {
                        queued.Remove(l_entry);
                        return;
                    }
                }
            }
        }

        private void distributeQueued()
        {
            lock (queued)
            {
                foreach (DictionaryEntry l_entry in new ArrayList(queued))
                {
                    if (distribute((string)l_entry.Key, l_entry.Value))
                    {
                        queued.Remove(l_entry);
                    }
                }
            }
        }

        private bool distribute(string a_queue_type, object a_obj)
        {
            StreamingMessage l_streaming = a_obj as StreamingMessage;
            string l_site = l_streaming == null ? null : l_streaming.site;
            string l_id = null;
            DistributionCallback l_callback = null;
            lock (distributors)
            {
                foreach (DictionaryEntry l_entry in distributors)
                {
                    Distributor l_dist = (Distributor)l_entry.Value;
                    DistributionFilter l_filter = (DistributionFilter)l_dist.filters[a_queue_type];
                    if (l_dist.ready && l_filter != null && l_filter.isFilterEnabled(l_site) && l_filter.isMessageDistributed(l_site, a_obj))
                    {
                        l_id = (string)l_entry.Key;
                        l_callback = (DistributionCallback)l_dist.callbacks[a_queue_type];
                        break;
                    }
                }
            }
            if (l_id == null)
            {
                return false;
            }
            DistributionMessage l_msg = new DistributionMessage(l_id, a_queue_type, a_obj);
            if (l_callback != null)
            {
                ThreadPool.QueueUserWorkItem(l_callback.callback, l_msg);
            }
            else
            {
                AppServer.streaming.send(l_id, l_msg);
            }
            return true;
        }
    }

    public class SecureBroadcastCentre : BroadcastCentreProxy, ISecureService
    {
        private BroadcastCentreService impl = AppServer.broadcastCentre;

        public override void sendMsgToAllSite_1(byte[] a_data, out byte[] a_return_data)
        {
            AppServer.call(a_data, out a_return_data, p => { impl.sendMsgToAllSite((StreamingMessage)p[1]); return null; });
        }

        public override void sendMsg_1(byte[] a_data, out byte[] a_return_data)
        {
            AppServer.call(a_data, out a_return_data, p => { impl.sendMsg((StreamingMessage)p[1]); return null; });
        }

        public override void getConnectionInfo_0(byte[] a_data, out byte[] a_return_data)
        {
            AppServer.call(a_data, out a_return_data, p => impl.getConnectionInfo());
        }

        public override void removeFilter_1(byte[] a_data, out byte[] a_return_data)
        {
            AppServer.call(a_data, out a_return_data, p => impl.removeFilter((string)p[1]));
        }

        public override void requestStreamingData_2(byte[] a_data, out byte[] a_return_data)
        {
            AppServer.call(a_data, out a_return_data, p => { impl.requestStreamingData((string)p[1], p[2]); return null; });
        }

        public override void setFilter_2(byte[] a_data, out byte[] a_return_data)
        {
            AppServer.call(a_data, out a_return_data, p => { impl.setFilter((string)p[1], (StreamingFilter)p[2]); return null; });
        }
    }

    public class SecureQueueManager : QueueManagerProxy, ISecureService
    {
        private QueueManagerService impl = AppServer.queueManager;

        public override void getReadyDistributionFilters_1(byte[] a_data, out byte[] a_return_data)
        {
            AppServer.call(a_data, out a_return_data, p => impl.getReadyDistributionFilters((string)p[1]));
        }

        public override void removeQueuedMessage_2(byte[] a_data, out byte[] a_return_data)
        {
            AppServer.call(a_data, out a_return_data, p => { impl.removeQueuedMessage((string)p[1], p[2]); return null; });
        }

        public override void queueMessage_2(byte[] a_data, out byte[] a_return_data)
        {
            AppServer.call(a_data, out a_return_data, p => { impl.queueMessage((string)p[1], p[2]); return null; });
        }

        public override void setReady_2(byte[] a_data, out byte[] a_return_data)
        {
            AppServer.call(a_data, out a_return_data, p => { impl.setReady((string)p[1], (bool)p[2]); return null; });
        }

        public override void setDistributionFilter_5(byte[] a_data, out byte[] a_return_data)
        {
            AppServer.call(a_data, out a_return_data, p => { impl.setDistributionFilter((string)p[1], (string)p[2], (DistributionFilter)p[3], (DistributionCallback)p[4], (bool)p[5]); return null; });
        }

        public override void setDistributionFilter_4(byte[] a_data, out byte[] a_return_data)
        {
            AppServer.call(a_data, out a_return_data, p => { impl.setDistributionFilter((string)p[1], (string)p[2], (DistributionFilter)p[3], (bool)p[4]); return null; });
        }

        public override void getConnectionInfo_0(byte[] a_data, out byte[] a_return_data)
        {
            AppServer.call(a_data, out a_return_data, p => impl.getConnectionInfo());
        }

        public override void removeFilter_1(byte[] a_data, out byte[] a_return_data)
        {
            AppServer.call(a_data, out a_return_data, p => impl.removeFilter((string)p[1]));
        }

        public override void requestStreamingData_2(byte[] a_data, out byte[] a_return_data)
        {
            AppServer.call(a_data, out a_return_data, p => { impl.requestStreamingData((string)p[1], p[2]); return null; });
        }

        public override void setFilter_2(byte[] a_data, out byte[] a_return_data)
        {
            AppServer.call(a_data, out a_return_data, p => { impl.setFilter((string)p[1], (StreamingFilter)p[2]); return null; });
        }
    }
}
