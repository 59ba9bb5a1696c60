/*
 * Keeps call history in an XML file under the app data directory, with one Call element per call,
 * each field stored as an attribute, all under a CallHistory root. The whole document is loaded
 * into memory once, in the constructor. GetCalls reads from that in-memory copy, while AddCall and
 * DeleteCall change it and then rewrite the whole file. New calls are appended, so document order
 * is the order in which calls were added. A file that fails to load is copied aside and replaced
 * in memory by an empty document.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Telranor.Utilities;
using NLog;

namespace Telranor.eNet.Video.History
{
    internal class CallHistoryXmlFile : ICallHistoryRepository
    {
        string _xmlPath;
        XmlDocument _xmlDocument;
        XmlNode _callHistoryNode;
        /// <summary>
        /// Written as the root's Version attribute whenever a new document is created.
        /// </summary>
        int _version = 1;
        static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        public CallHistoryXmlFile()
        {
            _xmlPath = System.IO.Path.Combine(Paths.GetGdAppDataDirectory(), "e-Net", "Video", "CallHistory.xml");
            _xmlDocument = new XmlDocument();
            // A readable file is loaded as it is. An unreadable one is logged, copied to
            // CallHistoryInvalid.xml (overwriting any earlier copy, with copy errors ignored) and
            // replaced by a fresh document. A nonexistent file gets its directory created and a
            // fresh document. A fresh document reaches disk only on the next AddCall or
            // DeleteCall.
            if (File.Exists(_xmlPath))
            {
                try
                {
                    _xmlDocument.Load(_xmlPath);
                    _callHistoryNode = GetNode("CallHistory");
                }
                catch(Exception e)
                {
                    _logger.Error(e, "Error Loading CallHistoryXmlFile.");
                    try
                    {
                        File.Copy(_xmlPath, 
                            System.IO.Path.Combine(Paths.GetGdAppDataDirectory(), "e-Net", "Video", "CallHistoryInvalid.xml"), 
                            true);
                    }
                    catch { }
                    _xmlDocument = new XmlDocument();
                    XmlDeclaration decl = _xmlDocument.CreateXmlDeclaration("1.0", "utf-8", null);
                    _xmlDocument.AppendChild(decl);
                    _callHistoryNode = AddChildNode("CallHistory");
                    AddAttribute(_callHistoryNode, "Version", _version.ToString());
                }
            }
            else
            {
                Files.CreateDirectoryRecursively(Path.GetDirectoryName(_xmlPath));
                XmlDeclaration decl = _xmlDocument.CreateXmlDeclaration("1.0", "utf-8", null);
                _xmlDocument.AppendChild(decl);
                _callHistoryNode = AddChildNode("CallHistory");
                AddAttribute(_callHistoryNode, "Version", _version.ToString());
            }
        }

        /// <summary>
        /// Builds a new CallHistoryItem for each Call element, in document order. An absent
        /// attribute falls back to the value a fresh CallHistoryItem holds, so absent strings stay
        /// null. Times are written with DateTime.ToString() and read back with DateTime.Parse, both
        /// in the current culture, so reading expects the format the writing culture produced. An
        /// empty or omitted name returns every call. Otherwise a call is kept when RemoteCallerName
        /// contains the name as a case-sensitive substring or when LocalCallerName equals it; for
        /// example, "Lobby" keeps a call whose remote name is "Lobby 2".
        /// </summary>
        public List<CallHistoryItem> GetCalls(string loggedInUserSipAddressOrDeviceName="")
        {
            List<CallHistoryItem> calls = new List<CallHistoryItem>();
            foreach (XmlNode node in _callHistoryNode.SelectNodes("Call"))
            {
                CallHistoryItem call = new CallHistoryItem();

                call.Guid = Guid.Parse(GetAttribute(node, "Guid", call.Guid.ToString()));
                call.StartTime = DateTime.Parse(GetAttribute(node, "StartTime", call.StartTime.ToString()));
                call.EndTime = DateTime.Parse(GetAttribute(node, "EndTime", call.EndTime.ToString()));
                call.Direction = StringToDirection(GetAttribute(node, "Direction", call.Direction.ToString()));
                call.LocalCallerName = GetAttribute(node, "LocalCallerName", call.LocalCallerName);
                call.LocalCallerSipAddress = GetAttribute(node, "LocalCallerSipAddress", call.LocalCallerSipAddress);
                call.RemoteCallerName = GetAttribute(node, "RemoteCallerName", call.RemoteCallerName);
                call.RemoteCallerSipAddress = GetAttribute(node, "RemoteCallerSipAddress", call.RemoteCallerSipAddress);
                call.LocalVideoFile = GetAttribute(node, "LocalVideoFile", call.LocalVideoFile);
                call.RemoteVideoFile = GetAttribute(node, "RemoteVideoFile", call.RemoteVideoFile);
                call.CombinedVideoFile = GetAttribute(node, "CombinedVideoFile", call.CombinedVideoFile);
                call.CallBackDeviceIds = Conversion.StringToIntList(GetAttribute(node, "CallBackDeviceIds", ""), ",");

                if (!string.IsNullOrEmpty(loggedInUserSipAddressOrDeviceName))
                {
                    if ((call.RemoteCallerName.Contains(loggedInUserSipAddressOrDeviceName)) ||
                        (call.LocalCallerName == loggedInUserSipAddressOrDeviceName))
                    {
                        calls.Add(call);
                    }
                }
                else
                {
                    calls.Add(call);
                }
            }
            return calls;
        }

        /// <summary>
        /// Accepts the names that CallDirection.ToString() writes for Incoming and Outgoing; any
        /// other text becomes Undefined.
        /// </summary>
        CallDirection StringToDirection(string text)
        {
            switch (text)
            {
                case "Incoming":
                    return CallDirection.Incoming;
                case "Outgoing":
                    return CallDirection.Outgoing;
                default:
                    return CallDirection.Undefined;
            }
        }

        /// <summary>
        /// The XPath is evaluated from the document when no parent is given; no match returns null.
        /// </summary>
        public XmlNode GetNode(string xPath, XmlNode parentNode = null)
        {
            XmlNode node;
            if (parentNode == null)
            {
                node = _xmlDocument.SelectSingleNode(xPath);
            }
            else
            {
                node = parentNode.SelectSingleNode(xPath);
            }

            return node;
        }

        string GetAttribute(XmlNode node, string name, string defaultValue)
        {
            if (node == null)
                return defaultValue;

            XmlAttribute attribute = node.Attributes[name];
            if (attribute == null)
                return defaultValue;

            return attribute.Value;
        }

        /// <summary>
        /// Appends the call as the last Call child and saves at once. If saving fails, the call
        /// still exists in memory and is written by the next successful save.
        /// </summary>
        public void AddCall(CallHistoryItem call)
        {
            XmlNode node = AddChildNode("Call", _callHistoryNode);
            AddAttribute(node, "Guid", call.Guid.ToString());
            AddAttribute(node, "StartTime", call.StartTime.ToString());
            AddAttribute(node, "EndTime", call.EndTime.ToString());
            AddAttribute(node, "Direction", call.Direction.ToString());
            AddAttribute(node, "LocalCallerName", call.LocalCallerName);
            AddAttribute(node, "LocalCallerSipAddress", call.LocalCallerSipAddress);
            AddAttribute(node, "RemoteCallerName", call.RemoteCallerName);
            AddAttribute(node, "RemoteCallerSipAddress", call.RemoteCallerSipAddress);
            AddAttribute(node, "LocalVideoFile", call.LocalVideoFile);
            AddAttribute(node, "RemoteVideoFile", call.RemoteVideoFile);
            AddAttribute(node, "CombinedVideoFile", call.CombinedVideoFile);
            AddAttribute(node, "CallBackDeviceIds", Conversion.ListToString(call.CallBackDeviceIds, ","));

            SaveFile();
        }

        /// <summary>
        /// Without a parent, the element is appended to the document itself and becomes its root;
        /// XmlDocument allows only one root element, so only the CallHistory setup uses that path.
        /// </summary>
        XmlNode AddChildNode(string nodeName, XmlNode parentNode = null, string nodeText = "")
        {
            XmlElement currentNode = _xmlDocument.CreateElement(nodeName);
            if (parentNode == null)
            {
                _xmlDocument.AppendChild(currentNode);
            }
            else
            {
                parentNode.AppendChild(currentNode);
            }

            if (currentNode != null)
            {
                // Set the node inner text
                if (!String.IsNullOrEmpty(nodeText))
                {
                    currentNode.InnerText = nodeText;
                }
            }

            return currentNode;
        }

        void AddAttribute(XmlNode node, string attributeName, string attributeValue)
        {
            XmlAttribute att = _xmlDocument.CreateAttribute(attributeName);
            att.Value = attributeValue;
            node.Attributes.Append(att);
        }

        /// <summary>
        /// Rewrites the whole file; any exception is caught and reported only as false.
        /// </summary>
        bool SaveFile()
        {
            try
            {
                _xmlDocument.Save(_xmlPath);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Finds the first Call element whose Guid attribute equals the item's Guid, deletes its
        /// recording files, then removes the element and saves. The break limits removal to the
        /// first match. With no match nothing changes, but the file is still rewritten.
        /// </summary>
        public void DeleteCall(CallHistoryItem callToDelete)
        {
            foreach (XmlNode node in _callHistoryNode.SelectNodes("Call"))
            {
                CallHistoryItem call = new CallHistoryItem();
                Guid guid = Guid.Parse(GetAttribute(node, "Guid", call.Guid.ToString()));
                if (callToDelete.Guid == guid)
                {
                    // Delete files
                    string localVideo  = GetAttribute(node, "LocalVideoFile", call.LocalVideoFile);
                    string remoteVideo = GetAttribute(node, "RemoteVideoFile", call.RemoteVideoFile);
                    string combinedVideo = GetAttribute(node, "CombinedVideoFile", call.CombinedVideoFile);

                    SafeDelete(localVideo);
                    SafeDelete(remoteVideo);
                    SafeDelete(combinedVideo);

                    // Remove item
                    _callHistoryNode.RemoveChild(node);
                    break;
                }
            }
            SaveFile();
        }

        /// <summary>
        /// Skips paths that do not exist, including null, and swallows delete errors, so a locked
        /// recording stays on disk while its record is still removed.
        /// </summary>
        void SafeDelete(string file)
        {
            if (!File.Exists(file))
                return;

            try
            {
                File.Delete(file);
            }
            catch { }
        }
    }
}
