/*
 * Contract for sending one Email or an untyped list of them. Overloads can add a server-side
 * attachment path and an explicit SMTP server with a combined user-and-password string.
 */
using System.Collections;

using lib.info;

namespace lib.service
{
	/// <summary>
	///		IEmailService
	/// </summary>
	public interface IEmailService
	{
		void sendEmail(Email a_email);
		void sendEmails(IList a_list);
		void sendEmail(Email a_email, string a_attach_server_path);
		void sendEmails(IList a_list, string a_attach_server_path);
		void sendEmail(string a_smtp_server, string a_smtp_user_and_pwd, Email a_email, string a_attach_server_path);
		void sendEmails(string a_smtp_server, string a_smtp_user_and_pwd, IList a_list, string a_attach_server_path);
	}
}
