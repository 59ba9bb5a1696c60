/*
 * Carries the inputs for SendMail.Send(SendMailRequest) as public fields. IsValid clears Valid
 * when From or To is null, or when authorization is required and either the username or the
 * password is null.
 */
using System.IO;
using System.Collections.Generic;

namespace RALBEREN.EvmeFen.SDK
{
	public class SendMailRequest
	{
		public IEnumerable<Stream> Attachments;
		public string Body;
		public bool IsHighPriority;
		public string SmtpHost;
		public string SmtpPassword;
		public int SmtpPort;
		public bool SmtpRequiresAuthorization;
		public string SmtpUsername;
		public string Subject;
		public string To;
		/// <summary>
		/// Starts true and is only ever set to false by IsValid.
		/// </summary>
		public bool Valid = true;
		public string From;
		public bool EnableSsl;

		public void IsValid ()
		{
			if (From == null)
			{
				Valid = false;
			}

			if (To == null)
			{
				Valid = false;
			}

			if (SmtpRequiresAuthorization)
			{
				if (SmtpUsername == null)
				{
					Valid = false;
				}

				if (SmtpPassword == null)
				{
					Valid = false;
				}
			}
		}
	}
}
