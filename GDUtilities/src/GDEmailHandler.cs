/*
 * Builds and sends SMTP mail through System.Net.Mail in several ways. An instance collects To, CC
 * and BCC addresses through its Add methods. Each instance SendMail overload copies those lists
 * into a new MailMessage, adds at most one attachment and sends it. The lists are never cleared,
 * so later sends from the same instance go to the same recipients. The static overloads take every
 * address as an argument and need no instance. Overloads that pass a host take server name and
 * login from the MailServer, MailUserName and MailPassword appSettings; those that build
 * SmtpClient with no host rely on the application's mail configuration.
 */
using System;
using System.Collections.Generic;
using System.Net.Mail;
using System.Net;
using System.Net.Mime;
using System.Configuration;
using System.Linq;
using System.IO;

namespace GDUtilities
{
    public class GDEmailHandler
    {
        #region Private Variables

        /// <summary>
        /// Default sender, set once by the static constructor and shared by all instances. It is
        /// the From of the extension-typed and stream overloads, and of SendHtmlMail when no sender
        /// is given.
        /// </summary>
        private static string _emailFrom;
        private List<string> _ccList;
        /// <summary>
        /// Recipient lists filled by the Add methods and read by the instance SendMail overloads.
        /// Entries are stored as given; MailMessage parses them only at send time, where a
        /// malformed address makes Add throw.
        /// </summary>
        private List<string> _toList; 
        private List<string> _bccList;
        #endregion

        #region Constructors

        static GDEmailHandler()
        {
            _emailFrom = "do-notreply@portal-mailer.example";
        }

        /// <summary>
        /// initializer constructor
        /// </summary>
        public GDEmailHandler()
        {
            // The lists start empty, so sending before any AddToList call fails the "at least one
            // receiver" check.
            _ccList = new List<string>();
            _toList = new List<string>();
            _bccList = new List<string>();
            
        }

        /// <summary>
        /// Sets the to email
        /// </summary>
        public void AddToList(string to)
        {
            // Null or empty entries are kept here and skipped when the To line is built; CC and
            // BCC entries get no such filtering.
            _toList.Add(to);
        }

        public void AddCCList (string CC)
        {
            _ccList.Add(CC);
        }

        public void AddBCCList(string BCC)
        {
            _bccList.Add(BCC);
        }

        #endregion

        /// <summary>
        /// Sends with one attached file whose MIME type is picked from FileExtension. Only
        /// attachments[0] is attached and further paths are ignored. The extension is matched
        /// upper-cased and without a leading dot, so "pdf" matches but ".pdf" falls through to the
        /// default type; a null FileExtension throws at ToUpper.
        /// </summary>
        public void SendMail(string subject, string body, string FileExtension, string[] attachments)
        {
            // Kept when no case below matches; a ContentType built with no arguments defaults to
            // application/octet-stream.
            ContentType ctypes = new ContentType();
            // Fixed SMTP port, assigned to the client below; the server name itself comes from
            // configuration.
            int port = 25;
            string mailServer = "";
            string password = "";
            string userName = "";

            // Upper-casing makes the match case-insensitive: "Jpg" becomes "JPG" and selects
            // image/jpeg.
            string ext = FileExtension.ToUpper();
            switch (ext)
            {
                case "JPG":
                case "JPEG":
                case "JPE":
                    ctypes = new ContentType("image/jpeg");
                    break;

                case "GIF":
                    ctypes = new ContentType("image/gif");
                    break;

                case "BMP":
                    ctypes = new ContentType("image/bmp");
                    break;

                case "WAV":
                    ctypes = new ContentType("audio/x-wav");
                    break;

                case "MP3":
                case "MP2":
                case "MPEG":
                    ctypes = new ContentType("video/mpeg");
                    break;

                case "TXT":
                    ctypes = new ContentType("text/plain");
                    break;

                case "DOC":
                    ctypes = new ContentType("application/msword");
                    break;

                case "XLS":
                    ctypes = new ContentType("application/ms-excel");
                    break;

                case "PPT":
                    ctypes = new ContentType("application/ms-powerpoint");
                    break;

                case "PDF":
                    ctypes = new ContentType("application/pdf");
                    break;
            }

            
            mailServer = ConfigurationSettings.AppSettings["MailServer"];
            userName = ConfigurationSettings.AppSettings["MailUserName"];
            password = ConfigurationSettings.AppSettings["MailPassword"];
            
                MailMessage msg = new MailMessage();
                
                // at least one TO address is required
                if (_toList.Count == 0)
                {
                    // The check counts list entries, including the empty ones the loop below
                    // skips, so it passes as soon as anything has been added.
                    throw new Exception("At least 1 receiver email address is required");
                }
                 
                foreach(string to in _toList)
                {
                    if(!String.IsNullOrEmpty(to))
                    msg.To.Add(to);
                }

                foreach (string cc in _ccList)
                {
                    msg.CC.Add(cc);
                }
                foreach (string bcc in _bccList)
                {
                    msg.Bcc.Add(bcc);
                }

                if (attachments != null && attachments.Length > 0)
                {
                    try
                    {
                        // The content type chosen above labels the attachment. Any failure while
                        // building it is rethrown, so no mail is sent.
                        Attachment att = new Attachment(attachments[0], ctypes);
                        msg.Attachments.Add(att);
                    }
                    catch(Exception ex)
                    {
                        throw ex;
                    }
                }
                

                msg.Subject = subject;
                msg.Body = body;
                // The sender is always the shared default address and can't be chosen per call.
                msg.From = new MailAddress(_emailFrom);

                // send to server
                SmtpClient smtp = new SmtpClient(mailServer);
                smtp.Port = port;
                // Order matters here. UseDefaultCredentials first installs the process's Windows
                // login, and the Credentials assignment that follows replaces it with the
                // configured name and password; swapping the two lines would change which login is
                // used.
                smtp.UseDefaultCredentials = true;
                smtp.Credentials = new NetworkCredential(userName, password);
                smtp.DeliveryMethod = SmtpDeliveryMethod.Network;
                smtp.Send(msg); 
        }

        /// <summary>
        /// Sends email to the list of windows net email addresses
        /// </summary>
        public void SendMail( string subject, string body, params string[] attachments)
        {
            // Recipients are handled as in the overload above, but no From is set and the client
            // below is built with no host, port or explicit login.
            string mailServer = "";
            string password = "";
            string userName = "";


            mailServer = ConfigurationSettings.AppSettings["MailServer"];
            userName = ConfigurationSettings.AppSettings["MailUserName"];
            password = ConfigurationSettings.AppSettings["MailPassword"];

            MailMessage msg = new MailMessage();

            // at least one TO address is required
            if (_toList.Count == 0)
            {
                throw new Exception("At least 1 receiver email address is required");
            }

            foreach (string to in _toList)
            {
                if (!String.IsNullOrEmpty(to))
                    msg.To.Add(to);
            }

            foreach (string cc in _ccList)
            {
                msg.CC.Add(cc);
            }
            foreach (string bcc in _bccList)
            {
                msg.Bcc.Add(bcc);
            }

            if (attachments != null && attachments.Length > 0)
            {
                try
                {
                    // Only the first path is attached, and no content type is passed, unlike the
                    // extension-based overload.
                    Attachment att = new Attachment(attachments[0] );
                    msg.Attachments.Add(att);
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }


            msg.Subject = subject;
            msg.Body = body;

            // send to server
            SmtpClient client = new SmtpClient();

            // With no host given, the SmtpClient takes host, port and sender from the
            // application's system.net mailSettings and authenticates as the process's Windows
            // login.
            client.UseDefaultCredentials = true;
            client.DeliveryMethod = SmtpDeliveryMethod.Network;
            client.Send(msg);
        }

        /// <summary>
        /// Sends the caller's open stream as the single attachment, named fileName. The stream is
        /// not closed here: the caller owns it and must keep it open until this call returns,
        /// because its content is read during Send.
        /// </summary>
        public void SendMail(string subject, string body, FileStream stream, string fileName)
        {
            int port = 25;
            string mailServer = "";
            string password = "";
            string userName = "";

            mailServer = ConfigurationSettings.AppSettings["MailServer"];
            userName = ConfigurationSettings.AppSettings["MailUserName"];
            password = ConfigurationSettings.AppSettings["MailPassword"];

            MailMessage msg = new MailMessage();

            // at least one TO address is required
            if (_toList.Count == 0)
            {
                throw new Exception("At least 1 receiver email address is required");
            }

            foreach (string to in _toList)
            {
                if (!String.IsNullOrEmpty(to))
                    msg.To.Add(to);
            }

            foreach (string cc in _ccList)
            {
                msg.CC.Add(cc);
            }
            foreach (string bcc in _bccList)
            {
                msg.Bcc.Add(bcc);
            }

            {
                try
                {
                    // The attachment is added unconditionally, unlike in the path-based overloads;
                    // a null stream throws here and is rethrown.
                    Attachment att = new Attachment(stream, fileName);
                    msg.Attachments.Add(att);
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }


            msg.Subject = subject;
            msg.Body = body;
            msg.From = new MailAddress(_emailFrom);

            // send to server
            SmtpClient smtp = new SmtpClient(mailServer);
            // Port and credential order are the same as in the extension-typed overload, so the
            // configured login replaces the default one.
            smtp.Port = port;
            smtp.UseDefaultCredentials = true;
            smtp.Credentials = new NetworkCredential(userName, password);
            smtp.DeliveryMethod = SmtpDeliveryMethod.Network;
            smtp.Send(msg);
        }

        /// <summary>
        /// Send a plain email to the specified email id using a windows net email address
        /// can optionally take in n number of file paths for attachements
        /// </summary>
        public static void SendMail(string from, string to, string subject, string body, params string[] attachments)
        {
            // Reads the same settings as the instance overloads, but this variant needs no
            // instance and ignores any recipient lists.
            string mailServer = "";
            string password = "";
            string userName = "";

            mailServer = ConfigurationSettings.AppSettings["MailServer"];
            userName = ConfigurationSettings.AppSettings["MailUserName"];
            password = ConfigurationSettings.AppSettings["MailPassword"];

            // The MailMessage constructor parses both addresses. to may hold several addresses
            // separated by commas, and a malformed one throws FormatException.
            MailMessage message = new MailMessage(from, to, subject, body);

                if (attachments != null && attachments.Length > 0)
                {
                    try
                    {
                        // Only attachments[0] is used; further paths are ignored.
                        Attachment att = new Attachment(attachments[0]);
                        message.Attachments.Add(att);
                    }
                    catch(Exception ex)
                    {
                        throw ex;
                    }
                }
               


                // No port is set, so the client keeps whatever port it gets from configuration or
                // the library default.
                SmtpClient client = new SmtpClient(mailServer);
                client.UseDefaultCredentials = true;
                // As in the instance overloads, this assignment comes after UseDefaultCredentials
                // so that the configured login replaces the default one.
                client.Credentials = new NetworkCredential(userName, password);
                client.DeliveryMethod = SmtpDeliveryMethod.Network;
                client.Send(message);
        }

        /// <summary>
        /// Sends to caller-supplied lists. The attachment dictionary maps the name shown in the
        /// mail to the file path it is read from. Null lists are skipped, and IsHTML adds an HTML
        /// view of the same body, optionally with one inline image.
        /// </summary>
        public static void SendMail(string from, List<string> TOList, List<string> CCList, List<string> BCCList, string subject, string body, Dictionary<string, string> attachments, string baseDir, bool IsHTML, params string[] sImageLocation)
        {
            MailMessage message = new MailMessage();

            message.From = new MailAddress(from);

            message.Subject = subject;
            
            message.Body = body;

            // ASCII encoding replaces any character outside ASCII when the body is encoded.
            message.BodyEncoding = System.Text.Encoding.ASCII;

            // A null or empty TOList just leaves To empty; CC and BCC are added independently of
            // it.
            if(TOList!=null && TOList.Count>0)
            {
                foreach(string to in TOList)
                {
                    message.To.Add(to);
                }
            }

            if (CCList != null)
            {
                foreach (string cc in CCList)
                {
                    message.CC.Add(cc);
                }
            }

            if (BCCList != null)
            {
                foreach (string bcc in BCCList)
                {
                    message.Bcc.Add(bcc);
                }
            }

            {
                if (IsHTML)
                {
                    // The same body text becomes an HTML view alongside the plain Body; mail
                    // readers that show HTML use this view.
                    AlternateView avHtml = AlternateView.CreateAlternateViewFromString(body, new ContentType("text/html"));
                    // The params array is empty when no image is passed, so its Length decides;
                    // only the first location is used.
                    if (sImageLocation.Length > 0)
                    {
                        LinkedResource logoHeader = new LinkedResource((sImageLocation[0]), "image/gif");

                        // For the image to show inline, the caller's HTML must refer to it as
                        // cid:uniqueId.
                        logoHeader.ContentId = "uniqueId";

                        logoHeader.TransferEncoding = System.Net.Mime.TransferEncoding.Base64;

                        avHtml.LinkedResources.Add(logoHeader);
                    }
                    message.AlternateViews.Add(avHtml);
                } 

                #region Attachments

                // Every opened attachment stream is tracked so the finally block can close them
                // after Send. Send is when their contents are read, so closing them earlier would
                // leave nothing to send.
                List<FileStream> attachmentStreams = new List<FileStream>();

                try
                {
                    if (attachments != null && attachments.Count > 0)
                    {
                        // The keys are copied before the loop. For example, a key "Report.pdf"
                        // attaches the file at its value's path under the name Report.pdf.
                        string[] friendlyNames = attachments.Keys.ToArray();

                        foreach (string friendlyName in friendlyNames)
                        {
                            // The file is opened read-only. A missing file throws here, and the
                            // finally block still closes the streams opened for earlier keys.
                            FileStream attachFileStream = new System.IO.FileInfo(attachments[friendlyName]).OpenRead();
                            Attachment attachment = new Attachment(attachFileStream, friendlyName);
                            message.Attachments.Add(attachment);
                            attachmentStreams.Add(attachFileStream);
                        }
                    }

                    // Host, port and credentials come from mailSettings configuration; this
                    // overload doesn't read the appSettings values.
                    SmtpClient client = new SmtpClient();
                    client.UseDefaultCredentials = true;
                    client.DeliveryMethod = SmtpDeliveryMethod.Network;
                    client.Send(message);
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                finally
                {
                    // Runs whether Send succeeded or threw, releasing every file handle taken
                    // above.
                    if (attachmentStreams.Count > 0)
                    {
                        foreach (FileStream fs in attachmentStreams)
                        {
                            if (fs != null)
                            {
                                fs.Close();
                                fs.Dispose();
                            }
                        }
                    }
                }
                #endregion

            }
        }

        /// <summary>
        /// Send HTML formated email to the specified email.
        /// </summary>
        public static void SendHtmlMail(string from, string to, string subject, string body, string image_directory, params string[] attachments)
        {
            // Sends an HTML-only body with a fixed header image and at most one attachment.
            MailMessage message = new MailMessage();

            // to must be exactly one valid address; MailAddress throws on null, empty or malformed
            // input.
            message.To.Add(new MailAddress(to));

            if (String.IsNullOrEmpty(from))
            {
                // Falls back to the shared default sender when from is null or empty.
                from = _emailFrom;
            }

            message.From = new MailAddress(from);

            message.Subject = subject;

            // Link the body with the html
            AlternateView mainHtmlBody = AlternateView.CreateAlternateViewFromString(body, new ContentType("text/html"));

            // create a resource stream for the image
            LinkedResource logoHeader = new LinkedResource((image_directory + "email_header.gif"), "image/gif");

            // The MIME id of the header image
            logoHeader.ContentId = "uniqueId";

            // The header image is read from image_directory + "email_header.gif", so
            // image_directory needs its trailing separator. Base64 carries the binary image in its
            // MIME part.
            logoHeader.TransferEncoding = System.Net.Mime.TransferEncoding.Base64;

            // Add the header to the html alternate view
            mainHtmlBody.LinkedResources.Add(logoHeader);

            // Add the html to the body of the message
            message.AlternateViews.Add(mainHtmlBody);

            if (attachments != null && attachments.Length > 0)
            {
                    try
                    {
                        // Only attachments[0] is attached.
                        Attachment att = new Attachment(attachments[0]);
                        message.Attachments.Add(att);
                    }
                    catch(Exception ex)
                    {
                        throw ex;
                    }
            }

                // Host and port come from mailSettings configuration. Unlike the other overloads,
                // UseDefaultCredentials is left unset.
                SmtpClient client = new SmtpClient();

                client.DeliveryMethod = SmtpDeliveryMethod.Network;
                client.Send(message);
        }
    }
}
