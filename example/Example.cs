/*
 * The README example: a client of the application server (or of stubs/AppServer) that logs in,
 * saves rows and reads them back, takes two keys from the sequence generator, and receives an inbox
 * message through the broadcast centre.
 *
 *   mono Example.exe <host> <port> <user> <password>
 */
using System;
using System.Data;
using System.Text;
using System.Threading;

using lib.data;
using lib.info;
using lib.security;
using lib.service;
using lib.streaming;
using lib.util;

/// <summary>
/// Logs in to the application server and exercises four of its services through the process-wide
/// settings in AppInfo. The program first reads the host, port, user and password from the command
/// line and asks the security service for login info. It then logs in with the password encrypted
/// by the hash method the server names, and stores the session, the compression and encryption
/// flags and a Blowfish key made from the UTF-8 bytes of the returned key. Every proxy call after
/// that serializes with these settings, so they must be set first. Next it saves two rows under the
/// "product" key, reads that table back with an empty ParameterRow, and takes two keys from the
/// "order" sequence. Last, it attaches a handler and a filter for this user's session to a
/// broadcast receiver and sends an inbox message addressed to the same user. It then waits at most
/// 10000 ms for the handler to signal the event, and disposes the receiver and disconnects.
/// </summary>
public class Example
{
    public static void Main(string[] a_args)
    {
        AppInfo.HostRemoting = a_args[0];
        AppInfo.PortRemoting = Convert.ToInt32(a_args[1]);
        string l_user = a_args[2];

        ISecurityService l_security = (ISecurityService)ObjectRepository.getServerService(ServiceNames.SECURITY);
        SecurityServiceBeforeLoginInfo l_before = l_security.getLoginInfo("site", Environment.MachineName, l_user, "eng");
        SecurityServiceLoginInfo l_login = l_security.login(l_before, Library.encryptPassword(l_before.hashMethod, l_user, a_args[3]));
        AppInfo.CurrentSecuritySession = l_login.session.createClientSecuritySession();
        AppInfo.isRemotingDataCompressed = l_login.compressed;
        AppInfo.isRemotingDataEncrypted = l_login.encrypted;
        byte[] l_key = Encoding.UTF8.GetBytes(l_login.encryptionKey);
        AppInfo.CurrentEncryptionAlgorithm = new BlowfishECB(l_key, 0, l_key.Length);
        Console.WriteLine("logged in as " + l_login.session.user + ", compressed/encrypted = " + l_login.compressed + "/" + l_login.encrypted);

        IDBEngine l_db = (IDBEngine)ObjectRepository.getServerService(ServiceNames.DB_ENGINE);
        DataTable l_table = new DataTable();
        l_table.Columns.Add("code", typeof(string));
        l_table.Columns.Add("name", typeof(string));
        l_table.Rows.Add("P1", "pen");
        l_table.Rows.Add("P2", "paper");
        Transaction l_tran = new Transaction();
        l_tran.addTable("product", l_table);
        Console.WriteLine("saved " + l_db.executeTransaction(l_tran) + " rows");
        foreach (DataRow l_row in l_db.retrieveTable("product", new ParameterRow()).Rows)
        {
            Console.WriteLine("read " + l_row["code"] + " = " + l_row["name"]);
        }

        ISeqGenerator l_seq = (ISeqGenerator)ObjectRepository.getServerService(ServiceNames.SEQ_GENERATOR);
        Console.WriteLine("keys " + l_seq.getNextKey("order") + ", " + l_seq.getNextKey("order"));

        StreamingSocketConnector l_connector = new StreamingSocketConnector();
        l_connector.connect(ServiceNames.BROADCAST);
        BroadcastReceiver l_receiver = new BroadcastReceiver();
        l_receiver.socketReceiver = l_connector;
        ManualResetEvent l_received = new ManualResetEvent(false);
        l_receiver.MessageReceived += delegate(object a_sender, BroadcastReceiverEventArgs a_e)
        {
            Console.WriteLine("inbox message: " + ((InboxMessage)a_e.data).alertMessage);
            l_received.Set();
        };
        l_receiver.setFilter(new InboxMessageFilter(l_user, l_login.session.session_id));
        InboxMessage l_msg = new InboxMessage();
        l_msg.alertMessage = "hello " + l_user;
        l_msg.sendUsers.Add(l_user);
        ((IBroadcastCentre)ObjectRepository.getServerService(ServiceNames.BROADCAST)).sendMsg(l_msg);
        l_received.WaitOne(10000);
        l_receiver.Dispose();
        l_connector.disconnect();

        Library.closeConsoleWriter();
    }
}
