using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml.Linq;
using System.IO;

namespace Telranor.eNet.Messenger.Forwarding
{
#region Parser
    /// <summary>
    /// Parses forwarding info files one at a time on a single BackgroundWorker and reports each
    /// result through OnParsingCompleted. Files wait in _infoItemsToParse until their own run
    /// completes.
    /// </summary>
    class Parser
    {
        static NLog.Logger _logger = NLog.LogManager.GetCurrentClassLogger();
        XDocument _xDocument;
        private BackgroundWorker _worker;
        private List<Info> _infoItemsToParse;
        private string _newForwardingDirectory;
        private const string CURRENT_FORWARDING_INFO_VERSION = "6";

        // Producers and hand-edited files occasionally embed a bare '&' in free-text fields (a lab
        // name, a message body, a subject line...). That makes the document not well-formed XML and
        // XDocument.Load() throws - so ALL of its values would otherwise be lost (the case templates
        // are only used for destinations, generic settings are needed for everything else). We try to
        // repair that one character by escaping it and, if the document then parses, use it. A bare '&'
        // that is not the start of a valid reference ('&amp;' '&lt;' '&#39;' ...) is defined as a parse
        // error in EVERY XML parser, so we can only target it when the document fails to load first:
        //  - it is never reached for a well-formed document (the file is read + parsed exactly once);
        //  - we refuse it when the document has a CDATA section or a DOCTYPE, because a '&' there can
        //    be legitimate content/definition we must not rewrite.
        private static readonly Regex XmlDeclarationEncoding = new Regex(@"<\?xml[^>]*?encoding\s*=\s*[\x22']([^\x22']+)[\x22']", RegexOptions.IgnoreCase | RegexOptions.Compiled);
        /// <summary>
        /// Matches a '&amp;' not followed by one of the five predefined entity names or a numeric
        /// reference plus ';'. Example: "R&amp;D &amp;amp; Co" becomes "R&amp;amp;D &amp;amp; Co".
        /// </summary>
        private static readonly Regex BareAmpersand = new Regex(@"&(?!(?:amp|lt|gt|quot|apos|#[0-9]+|#x[0-9a-fA-F]+);)", RegexOptions.Compiled);

        public delegate void OnParsingCompletedHandler(Info info);
        public event OnParsingCompletedHandler OnParsingCompleted;
        public Parser(string newForwardingDirectory)
        {
            _newForwardingDirectory = newForwardingDirectory;
            _worker = new BackgroundWorker();
            _worker.DoWork += new DoWorkEventHandler(_worker_DoWork);
            _worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(_worker_RunWorkerCompleted);
            _infoItemsToParse = new List<Info>();
        }

        void _worker_DoWork(object sender, DoWorkEventArgs e)
        {
            Info info = e.Argument as Info;
            // Up to three attempts with 3 seconds between them, so at most 6 seconds of sleeping.
            // The loop stops at the first attempt that ends Parsed; otherwise the third result,
            // ParseError, is returned.
            int tryCount = 0;
            while (true)
            {
                Parse(ref info);
                tryCount++;
                if (tryCount >= 3 || info.Status == Info.Statuses.Parsed)
                    break;

                Thread.Sleep(TimeSpan.FromSeconds(3));
            }
            e.Result = info;
        }

        void _worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            Info info = e.Result as Info;
            // The finished item is removed before the event is raised, so the handler sees only
            // items still waiting.
            _infoItemsToParse.Remove(info);
            if (OnParsingCompleted != null)
                OnParsingCompleted(info);

            if (_infoItemsToParse.Count > 0)
            {
                // Items queued while the worker was busy were only logged, so this is the one
                // place they get started, oldest first.
                Info itemToParse = _infoItemsToParse[0];
                StartParsing(itemToParse);
            }
        }

        /// <summary>
        /// Always queues the file. It starts at once only when the worker is idle.
        /// </summary>
        public void StartParsing(string xmlPath)
        {
            Info info = new Info();
            info.XmlPath = xmlPath;
            _infoItemsToParse.Add(info);
            StartParsing(info);
        }

        /// <summary>
        /// When busy, the item is not lost: it stays in the list and RunWorkerCompleted starts it
        /// later.
        /// </summary>
        void StartParsing(Info info)
        {
            if (!_worker.IsBusy)
                _worker.RunWorkerAsync(info);
            else _logger.Log(NLog.LogLevel.Info,"Parsing worker is busy");
        }

        void Parse(ref Info info)
        {            
            try
            {
                _xDocument = XDocument.Load(info.XmlPath);
                ParseValues(ref info);
                info.Status = Info.Statuses.Parsed;
                _logger.Log(NLog.LogLevel.Info, "Parsed forwarding info file: {0}", info);
            }
            catch (Exception e)
            {
                // Set before the repair attempt, so a refused or failed repair leaves the item as
                // ParseError.
                info.Status = Info.Statuses.ParseError;

                // Not well-formed as produced/edited (almost always a lone '&'). If repairing the
                // ampersands makes it parse we process it as normal; otherwise nothing changes.
                if (TryParseWithEscapedAmpersands(ref info))
                    return;

                // The original load error is logged only when the repair did not produce a parsed
                // document.
                _logger.Log(NLog.LogLevel.Error, e, "Error parsing forwarding file [{0}] ({1})", info.XmlPath, e.Message);
            }
        }

        bool TryParseWithEscapedAmpersands(ref Info info)
        {
            try
            {
                string xml = ReadXmlTextHonouringDeclaration(info.XmlPath);

                // A '&' elsewhere (CDATA section, DTD) may be intentional - don't rewrite those.
                if (xml.IndexOf("<![CDATA[", StringComparison.OrdinalIgnoreCase) >= 0 ||
                    xml.IndexOf("<!DOCTYPE", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    _logger.Log(NLog.LogLevel.Warn, "Not attempting ampersand repair on [{0}]: it contains CDATA or a DOCTYPE, where a bare '&' can be legitimate.", info.XmlPath);
                    return false;
                }

                // If nothing was replaced, the load failed for another reason. Returning false
                // lets the original exception be logged.
                string repaired = BareAmpersand.Replace(xml, "&amp;");
                if (repaired == xml)
                    return false; // nothing ampersand-shaped was the problem

                // Parsed from the already-decoded string, so the encoding in the declaration no
                // longer applies.
                _xDocument = XDocument.Parse(repaired);
                ParseValues(ref info);
                info.Status = Info.Statuses.Parsed;
                info.WasRepaired = true;
                _logger.Log(NLog.LogLevel.Warn, "Forwarding info file [{0}] was NOT well-formed XML - it contained one or more unescaped '&' characters, which the producer should be writing as '&amp;'. e-Bridge repaired a copy in memory and processed it; the original is being kept for diagnosis. Parsed: {1}", info.XmlPath, info);
                return true;
            }
            catch (Exception e)
            {
                // ParseValues may have thrown part-way after filling some fields, so the status
                // and repair flag are reset here.
                info.Status = Info.Statuses.ParseError;
                info.WasRepaired = false;
                _logger.Log(NLog.LogLevel.Info, "Ampersand repair did not make forwarding file [{0}] parseable ({1})", info.XmlPath, e.Message);
            }
            return false;
        }

        static string ReadXmlTextHonouringDeclaration(string path)
        {
            byte[] bytes = File.ReadAllBytes(path);

            // A UTF-8 BOM must not reach the parser as text and a UTF-16/32 document must be decoded with
            // its own encoding - otherwise the ampersand repair below would corrupt the file's real content.
            Encoding[] boms = { Encoding.UTF8, Encoding.UTF32, Encoding.Unicode, Encoding.BigEndianUnicode };
            // UTF-32 must be tested before Encoding.Unicode: the UTF-32 LE BOM FF FE 00 00 begins
            // with the UTF-16 LE BOM FF FE. Encoding.UTF32 here is little-endian only.
            foreach (Encoding encoding in boms)
            {
                byte[] preamble = encoding.GetPreamble();
                if (preamble.Length > 0 && bytes.Length >= preamble.Length)
                {
                    bool isMatch = true;
                    for (int i = 0; i < preamble.Length; i++)
                    {
                        if (bytes[i] != preamble[i])
                        {
                            isMatch = false;
                            break;
                        }
                    }
                    if (isMatch)
                        return encoding.GetString(bytes, preamble.Length, bytes.Length - preamble.Length);
                }
            }

            // Otherwise honour the encoding the document actually declares - ASCII for the default
            // forwarding XML, but a document with unescaped non-ASCII text may well declare
            // windows-1252 or ISO-8859-1, and decoding it as UTF-8 here would corrupt its content.
            string header = Encoding.ASCII.GetString(bytes, 0, Math.Min(bytes.Length, 512));
            // Only the first 512 bytes are searched for the declaration. Non-ASCII bytes decode to
            // '?' and cannot break the match. A UTF-16 file without a BOM has interleaved zero
            // bytes, never matches, and is decoded as UTF-8.
            Match declaration = XmlDeclarationEncoding.Match(header);
            Encoding declaredEncoding = Encoding.UTF8;
            if (declaration.Success)
            {
                try
                {
                    declaredEncoding = Encoding.GetEncoding(declaration.Groups[1].Value);
                }
                catch (ArgumentException)
                {
                    // Unrecognized label: fall back to UTF-8.
                }
            }
            return declaredEncoding.GetString(bytes);
        }

        /// <summary>
        /// Requires a root element. Missing elements read as "", which gives false for the flags. A
        /// missing version reads as "6".
        /// </summary>
        void ParseValues(ref Info info)
        {
            string version = ReadValue("version", CURRENT_FORWARDING_INFO_VERSION);
            info.Version = Utilities.Conversion.StringToInt(version);

            string destinations = ReadValue("destinations");
            // A value wrapped in braces is taken as a case template GUID, and Destinations is then
            // left unset. An empty value still creates Destinations from "".
            if (destinations.StartsWith("{") && destinations.EndsWith("}"))
                info.CaseTemplateGuid = destinations;
            else info.Destinations = new Destinations(destinations);

            info.FileToForward = ReadValue("file_to_forward");

            string deleteWhenDone = ReadValue("delete_when_done");
            info.DeleteWhenDone = StringToBool(deleteWhenDone);

            string documentType = ReadValue("document_type");
            info.DocumentType = StringToDocumentType(documentType);

            // Subject is null when the element is absent or holds the literal "undefined".
            info.Subject = ReadValue("subject", null);
            if (info.Subject == "undefined")
                info.Subject = null;

            string autoSend = ReadValue("auto_send");
            info.AutoSend = StringToBool(autoSend);

            info.QuickMessage = ReadQuickMessage();

            info.ReferenceId = ReadValue("reference_id");

            info.HomeScreenButtonText = ReadValue("home_screen_button_text");

            // For versions <= 3, if destinations are specified, then auto_send is assumed to be 'Yes'
            if (info.Version <= 3)
            {
                // The raw destinations text is tested here, so a case template GUID also turns on
                // AutoSend.
                if (!string.IsNullOrEmpty(destinations))
                    info.AutoSend = true;
            }

            // set DeleteWhenDone to true if version <= 3 
            // or file_to_forward is in new forwarding directory
            if (info.Version <= 3 || IsFileInNewForwardingDirectory(info.FileToForward))
                info.DeleteWhenDone = true;
        }

        QuickMessage ReadQuickMessage()
        {
            // quick_message is optional, and the result is null when it is absent.
            XElement xQuickMessage = _xDocument.Root.Element("quick_message");
            if (xQuickMessage == null)
                return null;
            string title = ReadValue(xQuickMessage, "title", null);
            string destinations = ReadValue(xQuickMessage, "destinations", null);
            string subject = ReadValue(xQuickMessage, "subject", null);
            string attachments = ReadValue(xQuickMessage, "attachments", null);
            string deleteAttachmentsAfterSending = ReadValue(xQuickMessage, "delete_attachments_after_sending", null);
            string body = ReadValue(xQuickMessage, "body", null);
            string priority = ReadValue(xQuickMessage, "priority", null);
            string enableTracking = ReadValue(xQuickMessage, "enable_tracking", null);
            string requestAcknowledge = ReadValue(xQuickMessage, "request_acknowledge", null);
            string autoSend = ReadValue(xQuickMessage, "auto_send", null);
            string maximizeWhenAutoSending = ReadValue(xQuickMessage, "maximize_when_auto_sending", null);

            QuickMessage quickMessage;
            // Matched by title against the configured quick messages. A match is copied, so the
            // values below are written onto this file's own instance.
            quickMessage = Globals.QuickMessageSettings.QuickMessages.Find(quickMsg => quickMsg.Title == title);

            if (quickMessage == null)
            {
                // No match: absent text becomes "", absent flags false. MaximizeWhenAutoSending
                // keeps the QuickMessage default unless the element is given.
                quickMessage = new QuickMessage();
                quickMessage.Title = title ?? "";
                quickMessage.DestinationsString = destinations ?? "";
                quickMessage.Subject = subject ?? "";
                quickMessage.AttachmentsString = attachments ?? "";
                quickMessage.DeleteAttachmentsAfterSending = StringToBool(deleteAttachmentsAfterSending);
                quickMessage.Body = body ?? "";
                quickMessage.PriorityString = priority;
                quickMessage.EnableTracking = StringToBool(enableTracking);
                quickMessage.RequestAcknowledge = StringToBool(requestAcknowledge);
                quickMessage.AutoSend = StringToBool(autoSend);
                if (maximizeWhenAutoSending != null)
                    quickMessage.MaximizeWhenAutoSending = StringToBool(maximizeWhenAutoSending);
            }
            else
            {
                // Match: only elements present in the file override the configured values.
                quickMessage = new QuickMessage(quickMessage);
                quickMessage.Title = title ?? "";
                quickMessage.DestinationsString = destinations ?? quickMessage.DestinationsString;
                quickMessage.Subject = subject ?? quickMessage.Subject;
                quickMessage.AttachmentsString = attachments ?? quickMessage.AttachmentsString;
                if (deleteAttachmentsAfterSending != null)
                    quickMessage.DeleteAttachmentsAfterSending = StringToBool(deleteAttachmentsAfterSending);
                quickMessage.Body = body ?? quickMessage.Body;
                quickMessage.PriorityString = priority ?? quickMessage.PriorityString;
                if (enableTracking != null)
                    quickMessage.EnableTracking = StringToBool(enableTracking);
                if (requestAcknowledge != null)
                    quickMessage.RequestAcknowledge = StringToBool(requestAcknowledge);
                if (autoSend != null)
                    quickMessage.AutoSend = StringToBool(autoSend);
                if (maximizeWhenAutoSending != null)
                    quickMessage.MaximizeWhenAutoSending = StringToBool(maximizeWhenAutoSending);
            }
            return quickMessage;
        }

        string ReadValue(XElement xParentElement, string elementName, string defaultValue = "")
        {
            XElement xElement = xParentElement.Element(elementName);
            if (xElement != null)
                return xElement.Value;
            return defaultValue;
        }

        string ReadValue(string elementName, string defaultValue = "")
        {
            XElement xElement = _xDocument.Root.Element(elementName);
            if (xElement != null)
                return xElement.Value;
            return defaultValue;
        }

        /// <summary>
        /// Accepts "yes"/"no" in any case, then "true"/"false" through bool.TryParse. Null or empty
        /// returns defaultValue.
        /// </summary>
        bool StringToBool(string text, bool defaultValue = false)
        {
            if (string.IsNullOrEmpty(text))
                return defaultValue;
            switch (text.ToUpper())
            {
                case "YES":
                    return true;

                case "NO":
                    return false;
            }
            bool value = defaultValue;
            bool.TryParse(text, out value);
            return value;
        }

        Info.DocumentTypes StringToDocumentType(string documentType)
        {
            // The match is exact and case-sensitive. Any other value, including "", maps to
            // Unknown.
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

        bool IsFileInNewForwardingDirectory(string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
                return false;

            // Compares the file's directory with the configured one as plain strings, ignoring
            // case. "C:\Fwd\a.xml" gives "C:\Fwd", which matches "c:\fwd" but not "C:\Fwd\".
            if (string.Compare(Path.GetDirectoryName(filePath), _newForwardingDirectory, true) == 0)
                return true;

            return false;
        }
    }

 #endregion
}
