/*
 * Stores call history records under a CallHistory root in an XML file in the application data
 * directory, as Call elements with one attribute per field. The constructor loads the file or
 * builds a new in-memory document with a Version attribute. Reads and writes then work on that
 * in-memory document, and only AddCall and DeleteCall write it back to disk. Every field is
 * written as a string and parsed back on read. A missing attribute falls back to the value of a
 * fresh CallHistoryItem.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.IO;
using Telranor.Utilities;

namespace Telranor.eNet.midaTra.History
{
    internal class CallHistoryXmlFile : ICallHistoryRepository
    {
        string _xmlPath;
        XmlDocument _xmlDocument;
        XmlNode _callHistoryNode;
        const int _version = 1;

        public CallHistoryXmlFile()
        {
            _xmlPath = Path.Combine(Paths.GetGdAppDataDirectory(), "e-Net", "Video", "CallHistory.xml");
            _xmlDocument = new XmlDocument();

            // A new document is built only in memory and its directory created; the file itself
            // appears on the first AddCall or DeleteCall.
            if (File.Exists(_xmlPath))
            {
                _xmlDocument.Load(_xmlPath);              
                // If the loaded file has no CallHistory root element, this node is null.
                _callHistoryNode = GetNode("CallHistory");
            }
            else
            {
                Files.CreateDirectoryRecursively(Path.GetDirectoryName(_xmlPath));
                XmlDeclaration xmlDeclaration = 
                    _xmlDocument.CreateXmlDeclaration("1.0", "utf-8", null);
                _xmlDocument.AppendChild(xmlDeclaration);
                _callHistoryNode  = AddChildNode("CallHistory");
                AddAttribute(_callHistoryNode, "Version", _version.ToString());           
            }
        }

        /// <summary>
        /// An empty filter returns every call; otherwise a call is kept only when its local or
        /// remote caller name equals the filter exactly, and the SIP address attributes are not
        /// compared.
        /// </summary>
        public List<CallHistoryItem> GetCalls(string loggedInUserSipAddressOrDeviceName = "")
        {
            var calls = new List<CallHistoryItem>();

            foreach (XmlNode node in _callHistoryNode.SelectNodes("Call"))
            {
                CallHistoryItem call = new CallHistoryItem();

                // Each fallback is the matching value of a new CallHistoryItem turned into a
                // string, so a missing attribute parses back to that item's own default.
                call.Guid = Guid.Parse(GetAttribute(node, "Guid", call.Guid.ToString()));
                // StartTime and EndTime are written with DateTime.ToString and read with
                // DateTime.Parse, both using the current culture.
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

                if (!String.IsNullOrEmpty(loggedInUserSipAddressOrDeviceName))
                {
                   
                    string remoteCaller = call.RemoteCallerName;
                    string localCaller = call.LocalCallerName;

                    if (remoteCaller == loggedInUserSipAddressOrDeviceName || localCaller == loggedInUserSipAddressOrDeviceName)
                    {
                        calls.Add(call);
                    }
                }else
                {
                    calls.Add(call);
                }

            }
            return calls;
        }

        /// <summary>
        /// Matches the enum member names that AddCall writes through ToString; any other text gives
        /// Undefined.
        /// </summary>
        private CallDirection StringToDirection(string text)
        {
            switch (text)
            {
                case nameof(CallDirection.Incoming):
                    return CallDirection.Incoming;
                case nameof(CallDirection.Outgoing):
                    return CallDirection.Outgoing;
                default:
                    break;
            }

            return CallDirection.Undefined;
        }

        /// <summary>
        /// With no parent the XPath is evaluated from the document node; the result is null when
        /// nothing matches.
        /// </summary>
        public XmlNode GetNode(string xPath, XmlNode parentNode = null)
        {
            XmlNode node;

            if (parentNode == null)
                node = _xmlDocument.SelectSingleNode(xPath);
            else
                node = parentNode.SelectSingleNode(xPath);

            return node;
        }


        /// <summary>
        /// Falls back to the default both for a null node and for an absent attribute; an attribute
        /// that is present but empty returns its empty value.
        /// </summary>
        string GetAttribute(XmlNode node, string name, string defaultValue)
        {
            if (node == null)
                return defaultValue;

            var att = node.Attributes[name];

            if (att == null)
                return defaultValue;

            return att.Value;
        }

        /// <summary>
        /// Appends the new Call element after the existing ones and saves at once; a failed save is
        /// ignored, which leaves the call only in memory.
        /// </summary>
        public void AddCall(CallHistoryItem call)
        {
            XmlNode newCallNode = AddChildNode("Call", _callHistoryNode);
            AddAttribute(newCallNode, "Guid", call.Guid.ToString());
            AddAttribute(newCallNode, "StartTime", call.StartTime.ToString());
            AddAttribute(newCallNode, "EndTime", call.EndTime.ToString());
            AddAttribute(newCallNode, "Direction", call.Direction.ToString());
            AddAttribute(newCallNode, "LocalCallerName", call.LocalCallerName);
            AddAttribute(newCallNode, "LocalCallerSipAddress", call.LocalCallerSipAddress);
            AddAttribute(newCallNode, "RemoteCallerName", call.RemoteCallerName);
            AddAttribute(newCallNode, "RemoteCallerSipAddress", call.RemoteCallerSipAddress);
            AddAttribute(newCallNode, "LocalVideoFile", call.LocalVideoFile);
            AddAttribute(newCallNode, "RemoteVideoFile", call.RemoteVideoFile);
            AddAttribute(newCallNode, "CombinedVideoFile", call.CombinedVideoFile);

            SaveFile();
        }

        private XmlNode AddChildNode(string nodeName, XmlNode parentNode = null, string nodeText = "")
        {
            var newNode = _xmlDocument.CreateElement(nodeName);

            // With no parent the element is appended to the document itself and becomes its root;
            // the constructor does this once, for CallHistory.
            if (parentNode == null)
                _xmlDocument.AppendChild(newNode);
            else
                parentNode.AppendChild(newNode);

            if (newNode != null && !String.IsNullOrEmpty(nodeText))
            {
                newNode.InnerText = nodeText;
            }

            return newNode;
        }

        private void AddAttribute(XmlNode node, string attributeName, string attributeValue)
        {
            var attribute = _xmlDocument.CreateAttribute(attributeName);
            attribute.Value = attributeValue;
            node.Attributes.Append(attribute);
        }

        /// <summary>
        /// Any exception from saving is caught and reported only as false.
        /// </summary>
        private bool SaveFile()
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
        /// Only the first Call with a matching Guid is removed, together with its three video
        /// files; the document is saved even when no call matched.
        /// </summary>
        public void DeleteCall(CallHistoryItem callToDelete)
        {
            foreach (XmlNode node in _callHistoryNode.SelectNodes("Call"))
            {
                CallHistoryItem call = new CallHistoryItem();
                Guid guid = Guid.Parse(GetAttribute(node, "Guid", call.Guid.ToString()));

                if (callToDelete.Guid == guid)
                {
                    var localVideoFile = GetAttribute(node, "LocalVideoFile", call.LocalVideoFile);
                    var remoteVideoFile = GetAttribute(node, "RemoteVideoFile", call.RemoteVideoFile);
                    var combinedVideoFile = GetAttribute(node, "CombinedVideoFile", call.CombinedVideoFile);

                    SafeDelete(localVideoFile);
                    SafeDelete(remoteVideoFile);
                    SafeDelete(combinedVideoFile);

                    // The loop breaks right after the removal, so the node list is not enumerated
                    // any further once the document has changed.
                    _callHistoryNode.RemoveChild(node);
                    break;
                }
            }

            SaveFile();
        }

        /// <summary>
        /// Skips paths that do not exist and ignores any error from the delete itself, so a file
        /// that cannot be deleted does not stop the record from being removed.
        /// </summary>
        private void SafeDelete(string file)
        {
            if (!File.Exists(file))
                return;

            try
            {
                File.Delete(file);
            }
            catch
            {

            }
        }
    }
}
