/*
 * Stand-ins for the application server's mail and fax services: no mail or fax server is reached;
 * each message sent is written as a readable text file to the outbox folder.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;

using lib.info;
using lib.proxy;
using lib.service;

namespace AppServer
{
    public class EmailService : IEmailService
    {
        public void sendEmail(Email a_email)
        {
            sendEmail(null, null, a_email, null);
        }

        public void sendEmails(IList a_list)
        {
            sendEmails(null, null, a_list, null);
        }

        public void sendEmail(Email a_email, string a_attach_server_path)
        {
            sendEmail(null, null, a_email, a_attach_server_path);
        }

        public void sendEmails(IList a_list, string a_attach_server_path)
        {
            sendEmails(null, null, a_list, a_attach_server_path);
        }

        public void sendEmail(string a_smtp_server, string a_smtp_user_and_pwd, Email a_email, string a_attach_server_path)
        {
            StringBuilder l_text = new StringBuilder();
            if (a_smtp_server != null)
            {
                l_text.AppendLine("Smtp: " + a_smtp_server);
            }
            l_text.AppendLine("From: " + a_email.from);
            l_text.AppendLine("To: " + a_email.to);
            l_text.AppendLine("Cc: " + a_email.cc);
            l_text.AppendLine("Bcc: " + a_email.bcc);
            l_text.AppendLine("Subject: " + a_email.subject);
            OutBox.appendAttachments(l_text, a_email.attachments, a_attach_server_path);
            l_text.AppendLine();
            l_text.AppendLine(a_email.body);
            OutBox.write("email", l_text.ToString(), a_email.encoding);
        }

        public void sendEmails(string a_smtp_server, string a_smtp_user_and_pwd, IList a_list, string a_attach_server_path)
        {
            foreach (Email l_email in a_list)
            {
                sendEmail(a_smtp_server, a_smtp_user_and_pwd, l_email, a_attach_server_path);
            }
        }
    }

    public class FaxService : IFaxService
    {
        public void send(Fax a_doc)
        {
            StringBuilder l_text = new StringBuilder();
            l_text.AppendLine("To: " + a_doc.to);
            l_text.AppendLine("Subject: " + a_doc.subject);
            OutBox.appendAttachments(l_text, a_doc.attachments, null);
            OutBox.write("fax", l_text.ToString(), Encoding.UTF8);
        }

        public void sendFaxes(IList a_list)
        {
            foreach (Fax l_fax in a_list)
            {
                send(l_fax);
            }
        }
    }

    public class OutBox
    {
        public static void appendAttachments(StringBuilder a_text, IList a_attachments, string a_server_path)
        {
            foreach (object l_attachment in a_attachments)
            {
                a_text.AppendLine("Attachment: " + (a_server_path == null ? "" : a_server_path + "/") + l_attachment);
            }
        }

        public static void write(string a_kind, string a_text, Encoding a_encoding)
        {
            string l_file = Path.Combine(AppServer.folder("outbox"), a_kind + "-" + DateTime.Now.ToString("yyyyMMddHHmmssfff") + "-" + Guid.NewGuid().ToString("N") + ".txt");
            File.WriteAllText(l_file, a_text, a_encoding);
            AppServer.log(a_kind + " written to " + l_file);
        }
    }

    public class SecureEmailService : EmailServiceProxy, ISecureService
    {
        private EmailService impl = new EmailService();

        public override void sendEmails_4(byte[] a_data, out byte[] a_return_data)
        {
            AppServer.call(a_data, out a_return_data, p => { impl.sendEmails((string)p[1], (string)p[2], (IList)p[3], (string)p[4]); return null; });
        }

        public override void sendEmail_4(byte[] a_data, out byte[] a_return_data)
        {
            AppServer.call(a_data, out a_return_data, p => { impl.sendEmail((string)p[1], (string)p[2], (Email)p[3], (string)p[4]); return null; });
        }

        public override void sendEmails_2(byte[] a_data, out byte[] a_return_data)
        {
            AppServer.call(a_data, out a_return_data, p => { impl.sendEmails((IList)p[1], (string)p[2]); return null; });
        }

        public override void sendEmail_2(byte[] a_data, out byte[] a_return_data)
        {
            AppServer.call(a_data, out a_return_data, p => { impl.sendEmail((Email)p[1], (string)p[2]); return null; });
        }

        public override void sendEmails_1(byte[] a_data, out byte[] a_return_data)
        {
            AppServer.call(a_data, out a_return_data, p => { impl.sendEmails((IList)p[1]); return null; });
        }

        public override void sendEmail_1(byte[] a_data, out byte[] a_return_data)
        {
            AppServer.call(a_data, out a_return_data, p => { impl.sendEmail((Email)p[1]); return null; });
        }
    }

    public class SecureFaxService : FaxServiceProxy, ISecureService
    {
        private FaxService impl = new FaxService();

        public override void sendFaxes_1(byte[] a_data, out byte[] a_return_data)
        {
            AppServer.call(a_data, out a_return_data, p => { impl.sendFaxes((IList)p[1]); return null; });
        }

        public override void send_1(byte[] a_data, out byte[] a_return_data)
        {
            AppServer.call(a_data, out a_return_data, p => { impl.send((Fax)p[1]); return null; });
        }
    }
}
