/*
 * Sends a single email through SmtpClient. Each overload builds a MailMessage from sender,
 * recipient, subject and body, raises its priority when asked, adds attachments and sends it with
 * a 60-second timeout (Timeout is in milliseconds). The eleven-argument overload forwards to the
 * twelve-argument one with SSL off. The SendMailRequest overload validates the request, then
 * attaches raw streams. The six-argument overload sets neither host, port, credentials nor SSL, so
 * it relies on the defaults of a parameterless SmtpClient.
 */
using System;
using System.Net;
using System.IO;
using System.Net.Mail;
using System.Net.Mime;
using System.Text.RegularExpressions;
using RALBEREN.EvmeFen.Utils;

namespace RALBEREN.EvmeFen.SDK
{
	public class SendMail
	{
		public SendMail ()
		{
		}

		/// <summary>
		/// Determines if a string is a valid email address.
		/// </summary>
		public static bool IsValidEmailAddress (string value)
		{
			// A null address throws instead of returning false, so callers must check for null
			// themselves.
			if (value == null)
			{
				throw new ArgumentNullException ("value");
			}

			var regex = new Regex (@"^[-a-z0-9~!$%^&*_=+}{\'?]+(\.[-a-z0-9~!$%^&*_=+}{\'?]+)*@([a-z0-9_][-a-z0-9_]*(\.[-a-z0-9_]+)*\.(aero|arpa|biz|com|coop|edu|gov|info|int|mil|museum|name|net|org|pro|travel|mobi|[a-z][a-z])|([0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}))(:[0-9]{1,5})?$",
					RegexOptions.IgnoreCase);

			return regex.IsMatch (value);
		}

		public static void Send (string from, string to, string subject, string body, string[] attachments, bool isHighPriority,
			string smtpHost, int smtpPort, bool smtpRequiresAuthorization, string smtpUsername, string smtpPassword)
		{
			// SSL is always off on this path.
			Send (from, to, subject, body, attachments, isHighPriority, smtpHost, smtpPort, smtpRequiresAuthorization, smtpUsername, smtpPassword, false);
		}

		public static void Send (SendMailRequest mailRequest)
		{
			// IsValid must run first, because it is what sets the Valid flag read on the next
			// line.
			mailRequest.IsValid ();

			if (!mailRequest.Valid)
			{
				throw new ArgumentException ("Not enough information to send email.");
			}

			using (var msg = new MailMessage (mailRequest.From, mailRequest.To, mailRequest.Subject, mailRequest.Body))
			{
				if (mailRequest.IsHighPriority)
				{
					msg.Priority = MailPriority.High;
				}

				var client = new SmtpClient (mailRequest.SmtpHost, mailRequest.SmtpPort)
				{
					Timeout = 60000,
					EnableSsl = mailRequest.EnableSsl
				};

				// Username and password are used only when authorization is required, and IsValid
				// has already rejected nulls for that case.
				if (mailRequest.SmtpRequiresAuthorization)
				{
					client.Credentials = new NetworkCredential (mailRequest.SmtpUsername, mailRequest.SmtpPassword);
				}

				// Each stream is attached as application/octet-stream with no file name.
				foreach (Stream attachment in mailRequest.Attachments)
				{
					var contentType = new ContentType ("application/octet-stream");
					msg.Attachments.Add (new Attachment (attachment, contentType));
				}

				client.Send (msg);
			}
		}

		public static void Send (string from, string to, string subject, string body, string[] attachments, bool isHighPriority, 
		                         string smtpHost, int smtpPort, bool smtpRequiresAuthorization, string smtpUsername, string smtpPassword, bool enableSsl)
		{
			// Sender and recipient are checked before any message is built, while the credentials
			// are checked only when authorization is required.
			if (from == null) throw new ArgumentNullException ("from");
			if (to == null) throw new ArgumentNullException ("to");

			using (MailMessage msg = new MailMessage (from, to, subject, body))
			{
				if (isHighPriority)
				{
					msg.Priority = MailPriority.High;
				}

				var client = new SmtpClient (smtpHost, smtpPort)
				{
					Timeout = 60000,
					EnableSsl = enableSsl
				};

				if (smtpRequiresAuthorization)
				{
					if (smtpUsername == null) throw new ArgumentNullException ("smtpUsername");
					if (smtpPassword == null) throw new ArgumentNullException ("smtpPassword");

					client.Credentials = new NetworkCredential (smtpUsername, smtpPassword);
				}

				foreach (string attachment in attachments)
				{
					// Each path is passed through VerifyPath.File, and the attachment is built
					// from the path it returns.
					msg.Attachments.Add (new Attachment (VerifyPath.File(attachment, "attachment")));
				}

				client.Send (msg);
			}
		}

		public static void Send (string from, string to, string subject, string body, string[] attachments, bool isHighPriority)
		{
			if (from == null) 
			{
				throw new ArgumentNullException ("from");
			}

			if (to == null) 
			{
				throw new ArgumentNullException ("to");
			}

			using (MailMessage msg = new MailMessage (from, to, subject, body))
			{
				if (isHighPriority)
				{
					msg.Priority = MailPriority.High;
				}

				// No host, port, SSL or credentials are set here.
				var client = new SmtpClient 
				{
					Timeout = 60000
				};

				foreach (string attachment in attachments)
				{
					msg.Attachments.Add (new Attachment (VerifyPath.File(attachment, null)));
				}

				client.Send (msg);
			}
		}

		/// <summary>
		/// Returns s unchanged when it fits, otherwise its first length characters plus "...". For
		/// example, ("abcdef", 3) gives "abc...", so the result can be three characters longer than
		/// length, and a null s throws.
		/// </summary>
		static string Truncate (string s, int length)
		{
			if (s.Length <= length)
			{
				return s;
			}

			return s.Substring (0, length) + "...";
		}

	}
}
