/*
 * Reads forwarding-info XML files into Info objects on a background worker, one file at a time.
 * StartParsing queues an Info and starts the worker if it is idle. When a run finishes, the Info
 * leaves the queue, OnParsingCompleted fires and the next queued item starts. Parsing fills the
 * version, destinations or case template id, the file to forward, flags, subject and an optional
 * quick message, then forces the auto-send and delete flags in some cases.
 */
using Telranor.Utilities;
using NLog;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Xml.Linq;

namespace Telranor.eNet.Messenger.Forwarding
{
    internal class Parser
    {
        public delegate void OnParsingCompletedHandler(Info info);
        public event OnParsingCompletedHandler OnParsingCompleted;

        private static Logger _logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Shared by Parse and the ReadValue helpers. Only one worker run is active at a time, so
        /// only one file's document is read at a time.
        /// </summary>
        private XDocument _xDocument = null;
        private BackgroundWorker _worker = null;
        /// <summary>
        /// Pending items in arrival order. An item stays here until its run completes.
        /// </summary>
        private List<Info> _infoItemsToParse = null;
        private string _newForwardingDirectory;

        private const string CURRENT_FORWARDING_INFO_VERSION = "6";

        public Parser(string newForwardingDirectory)
        {
            _newForwardingDirectory = newForwardingDirectory;

            _worker = new BackgroundWorker();
            _worker.DoWork += _worker_DoWork;
            _worker.RunWorkerCompleted += _worker_RunWorkerCompleted;

            _infoItemsToParse = new List<Info>();
        }


        /// <summary>
        /// Runs on the worker thread and makes up to three parse attempts, three seconds apart,
        /// stopping early once the status is Parsed. A file that keeps failing returns with
        /// ParseError after about six seconds of waiting.
        /// </summary>
        private void _worker_DoWork(object sender, DoWorkEventArgs e)
        {
            Info info = e.Argument as Info;
            int tryCount = 0;

            do
            {
                Parse(ref info);

                tryCount++;

                if ((tryCount >= 3) || (info.Status == Info.Statuses.Parsed))
                    break;

                Thread.Sleep(TimeSpan.FromSeconds(3));

            } while (true);
            e.Result = info;
        }

        /// <summary>
        /// The finished item is removed before the event fires, so it is never restarted. If items
        /// remain, the head starts next, which also picks up files that arrived while the worker
        /// was busy.
        /// </summary>
        private void _worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            Info info = e.Result as Info;
            _infoItemsToParse.Remove(info);

            if (OnParsingCompleted != null)
            {
                OnParsingCompleted.Invoke(info);
            }

            // Check to see if there are more parsing files
            if (_infoItemsToParse.Count > 0)
            {
                // Parse again
                Info infoInQueue = _infoItemsToParse[0];
                StartParsing(infoInQueue);
            }
        }

        /// <summary>
        /// Every path is queued first, so a file submitted while the worker is busy is only delayed
        /// until the current run completes.
        /// </summary>
        public void StartParsing(string xmlPath)
        {
            Info info = new Info();
            info.XmlPath = xmlPath;
            _infoItemsToParse.Add(info);

            StartParsing(info);
        }

        private void StartParsing(Info info)
        {
            // A busy worker throws on RunWorkerAsync, so here the item is only logged and left in
            // the queue.
            if (_worker.IsBusy == false)
            {
                _worker.RunWorkerAsync((object)info);
            }
            else
            {
                _logger.Info("Parsing worker is busy");
            }
        }

        /// <summary>
        /// Every failure, from loading the file to reading values, is caught and recorded as
        /// ParseError instead of thrown, which lets the retry loop try again. Each retry reloads
        /// the file and overwrites the values.
        /// </summary>
        private void Parse(ref Info info)
        {
            try
            {
                _xDocument = XDocument.Load(info.XmlPath);
                ParseValues(ref info);

                info.Status = Info.Statuses.Parsed;
                _logger.Info("Parsed forwarding info file: {0}", info);
            }
            catch (Exception ex)
            {
                info.Status = Info.Statuses.ParseError;
                _logger.Error("Error parsing forwarding file ({0})", ex.Message);
            }
        }

        private void ParseValues(ref Info info)
        {
            // Get forwarding version. If version tag is not available then it defaults to the current version
            string strVersion = ReadValue("version", CURRENT_FORWARDING_INFO_VERSION);
            // A missing version element yields 6, so such files get none of the version-3
            // behaviour below.
            info.Version = Conversion.StringToInt(strVersion, 0);

            string destinationsStr = ReadValue("destinations", "");
            // A value wrapped in braces is stored whole as the case template GUID, and
            // Destinations stays unset. Any other value, an empty one included, is parsed as a
            // destinations list.
            if (destinationsStr.StartsWith("{") && destinationsStr.EndsWith("}"))
            {
                info.CaseTemplateGuid = destinationsStr;
            }
            else
            {
                info.Destinations = new Destinations(destinationsStr);
            }

            info.FileToForward = ReadValue("file_to_forward", "");

            string deleteWhenDone = ReadValue("delete_when_done", "");
            info.DeleteWhenDone = StringToBool(deleteWhenDone);

            string documentType = ReadValue("document_type", "");
            info.DocumentType = StringToDocumentType(documentType);

            info.Subject = ReadValue("subject", null);
            // The literal text undefined counts as no subject.
            if (info.Subject == "undefined") info.Subject = null;

            string autoSend = ReadValue("auto_send", "");    // Default to false
            info.AutoSend = StringToBool(autoSend);

            // This is null when the file has no quick_message element.
            info.QuickMessage = ReadQuickMessage();

            info.ReferenceId = ReadValue("reference_id", "");
            info.HomeScreenButtonText = ReadValue("home_screen_button_text", "");

            // Force some behaviors
            // In versions prior to 4: forwarded file was always autosent
            if (info.Version <= 3 && !string.IsNullOrEmpty(destinationsStr))
            {
                // This applies only when destinations were given. For example, version 3 with an
                // empty destinations element keeps the file's auto_send value.
                info.AutoSend = true;
            }
            // In versions prior to 4 and files forwarded through midaTra, file was forwarded from tempforwarding folder and program flow ensured it was deleted when done
            if (info.Version <= 3 || IsFileInNewForwardingDirectory(info.FileToForward))
            {
                // This also applies to any version when the file's folder equals the new
                // forwarding directory, overriding a delete_when_done of no.
                info.DeleteWhenDone = true;
            }

        }

        /// <summary>
        /// Builds the quick message from the quick_message element, matched by title against the
        /// global quick message list. Without a match, every field comes from the element: missing
        /// text fields become empty, missing flags become false, and priority may stay null. With a
        /// match, each present element overrides the copied stored value and each absent one keeps
        /// it.
        /// </summary>
        private QuickMessage ReadQuickMessage()
        {
            XElement emailElement = _xDocument.Root.Element("quick_message");
            if (emailElement == null) return null;

            string title = ReadValue(emailElement, "title", null);
            string destinations = ReadValue(emailElement, "destinations", null);
            string subject = ReadValue(emailElement, "subject", null);
            string attachments = ReadValue(emailElement, "attachments", null);
            string deleteAttachments = ReadValue(emailElement, "delete_attachments_after_sending", null);
            string body = ReadValue(emailElement, "body", null);
            string priority = ReadValue(emailElement, "priority", null);
            string enableTracking = ReadValue(emailElement, "enable_tracking", null);
            string requestAcknowledge = ReadValue(emailElement, "request_acknowledge", null);
            string autoSend = ReadValue(emailElement, "auto_send", null);
            string maximizeWhenAutoSending = ReadValue(emailElement, "maximize_when_auto_sending", null);

            // The match is the instance held in the global settings, so the overrides below are
            // applied to a copy of it.
            QuickMessage quickMessage = Globals.QuickMessageSettings.QuickMessages.Find(quickMsg => quickMsg.Title == title);
            if (quickMessage == null)
            {
                quickMessage = new QuickMessage(null);

                quickMessage.Title = title ?? "";
                quickMessage.DestinationsString = destinations ?? "";
                quickMessage.Subject = subject ?? "";
                quickMessage.AttachmentsString = attachments ?? "";
                quickMessage.DeleteAttachmentsAfterSending = StringToBool(deleteAttachments);
                quickMessage.Body = body ?? "";
                quickMessage.PriorityString = priority;
                quickMessage.EnableTracking = StringToBool(enableTracking);
                quickMessage.RequestAcknowledge = StringToBool(requestAcknowledge);
                quickMessage.AutoSend = StringToBool(autoSend);
                // MaximizeWhenAutoSending keeps the value QuickMessage starts with unless the
                // element is present.
                if (maximizeWhenAutoSending != null)
                {
                    quickMessage.MaximizeWhenAutoSending = StringToBool(maximizeWhenAutoSending);
                }
            }
            else
            {
                quickMessage = new QuickMessage(quickMessage);
                quickMessage.Title = title ?? "";
                quickMessage.DestinationsString = destinations ?? quickMessage.DestinationsString;
                quickMessage.Subject = subject ?? quickMessage.Subject;
                quickMessage.AttachmentsString = attachments ?? quickMessage.AttachmentsString;
                if (deleteAttachments != null)
                {
                    quickMessage.DeleteAttachmentsAfterSending = StringToBool(deleteAttachments);
                }
                quickMessage.Body = body ?? quickMessage.Body;
                quickMessage.PriorityString = priority ?? quickMessage.PriorityString;
                if (enableTracking != null)
                {
                    quickMessage.EnableTracking = StringToBool(enableTracking);
                }
                if (requestAcknowledge != null)
                {
                    quickMessage.RequestAcknowledge = StringToBool(requestAcknowledge);
                }
                if (autoSend != null)
                {
                    quickMessage.AutoSend = StringToBool(autoSend);
                }
                if (maximizeWhenAutoSending != null)
                {
                    quickMessage.MaximizeWhenAutoSending = StringToBool(maximizeWhenAutoSending);
                }
            }

            return quickMessage;
        }

        /// <summary>
        /// Returns the element's text content. An empty element gives an empty string, while a
        /// missing one gives defaultValue, which callers use to tell an absent value from a blank
        /// one.
        /// </summary>
        private string ReadValue(XElement xParentElement, string elementName, string defaultValue = "")
        {
            XElement element = xParentElement.Element(elementName);
            if (element != null)
            {
                return element.Value;
            }

            return defaultValue;
        }

        private string ReadValue(string elementName, string defaultValue = "")
        {
            XElement element = _xDocument.Root.Element(elementName);
            if (element != null)
            {
                return element.Value;
            }

            return defaultValue;
        }

        /// <summary>
        /// Accepts yes and no in any case, then true and false through bool.TryParse. Null or empty
        /// text gives defaultValue. An unrecognized word such as maybe gives false, because
        /// TryParse writes false when it fails.
        /// </summary>
        private bool StringToBool(string text, bool defaultValue = false)
        {
            if (string.IsNullOrEmpty(text))
            {
                return defaultValue;
            }

            switch (text.ToUpper())
            {
                case "YES":
                    return true;
                case "NO":
                    return false;
                default:
                    bool b = defaultValue;
                    bool.TryParse(text, out b);
                    return b;
            }
        }

        private Info.DocumentTypes StringToDocumentType(string documentType)
        {
            // Matching is case-sensitive, so wav or an empty string gives Unknown.
            switch (documentType)
            {
                case "TELEMETRY":
                    return Info.DocumentTypes.Telemetry;
                case "FORM":
                    return Info.DocumentTypes.Form;
                case "WAV":
                    return Info.DocumentTypes.AudioClip;
            }
            return Info.DocumentTypes.Unknown;
        }

        /// <summary>
        /// Compares only the containing folder, ignoring case. For C:\Fwd\a.txt the folder C:\Fwd
        /// matches a directory of c:\fwd, but a file in a subfolder of it does not.
        /// </summary>
        private bool IsFileInNewForwardingDirectory(string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
                return false;

            string d = Path.GetDirectoryName(filePath);
            if (string.Compare(d, _newForwardingDirectory, true) == 0) return true;

            return false;
        }
    }
}
