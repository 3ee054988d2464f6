/*
 * Stand-ins for the application server's sequence generator (a counter per key, from 1) and custom
 * service (the reply carries the request's tranCode and data back).
 */
using System.Collections;

using lib.info;
using lib.proxy;
using lib.service;

namespace AppServer
{
    public class SeqGeneratorService : ISeqGenerator
    {
        private IDictionary counters = new Hashtable();

        public decimal getNextKey(string a_key)
        {
            lock (counters)
            {
                decimal l_next = counters.Contains(a_key) ? (decimal)counters[a_key] + 1 : 1;
                counters[a_key] = l_next;
                return l_next;
            }
        }
    }

    public class SecureSeqGenerator : SeqGeneratorProxy, ISecureService
    {
        private SeqGeneratorService impl = new SeqGeneratorService();

        public override void getNextKey_1(byte[] a_data, out byte[] a_return_data)
        {
            AppServer.call(a_data, out a_return_data, p => impl.getNextKey((string)p[1]));
        }
    }

    public class CustomService : ICustomService
    {
        public CustomReply sendRequest(CustomRequest a_req)
        {
            CustomReply l_reply = new CustomReply();
            l_reply.tranCode = a_req.tranCode;
            l_reply.replyData = a_req.requestData;
            return l_reply;
        }
    }

    public class SecureCustomService : CustomServiceProxy, ISecureService
    {
        private CustomService impl = new CustomService();

        public override void sendRequest_1(byte[] a_data, out byte[] a_return_data)
        {
            AppServer.call(a_data, out a_return_data, p => impl.sendRequest((CustomRequest)p[1]));
        }
    }
}
