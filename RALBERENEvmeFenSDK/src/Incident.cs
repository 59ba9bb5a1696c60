// Written for this build: the incident of a case file was missing; it reads and writes its own
// section of the case information, as the case's other parts do.
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using RALBEREN.EvmeFen.Utils;

namespace RALBEREN.EvmeFen.SDK
{
    /// <summary>
    /// The incident of a case file, loaded from the file the first time it is read.
    /// </summary>
    public class Incident : IIncident
    {
        private const string XmlIncidentTag = "Incident";
        private const string XmlCaseLinkTag = "CaseLink";

        private string _tempFolder;
        private string _zolFile;
        private bool _wasLoad;

        private string _runNumber;
        private string _date = string.Empty;
        private string _time = string.Empty;
        private string _comment;
        private string _identifier;
        private string[] _caseLinks = new string[0];

        public Incident()
        {
            _tempFolder = Path.GetTempPath();
        }

        public Incident(string zolFilePath) : this()
        {
            _zolFile = zolFilePath;
        }

        private void EnsureLoad()
        {
            // As in the case's other parts: loaded once, on first use, when a file was given.
            if (!_wasLoad && !string.IsNullOrEmpty(_zolFile))
            {
                Load(_zolFile);
            }
        }

        public void Load(string zolFilePath)
        {
            _wasLoad = true;
            VerifyPath.File(zolFilePath, "zolFilePath");
            var zol = new ZolParser(zolFilePath, _tempFolder);
            FromXml(XElement.Parse(zol.Info));
        }

        public void Save(string zolFilePath)
        {
            VerifyPath.File(zolFilePath, "zolFilePath");
            var zol = new ZolParser(zolFilePath, _tempFolder);
            var doc = XElement.Parse(zol.Info);
            ToXml(doc);
            zol.Info = doc.ToString();
        }

        public string RunNumber { get { EnsureLoad(); return _runNumber; } set { EnsureLoad(); _runNumber = value; } }

        /// <summary>
        /// The recorded date (yyyyMMdd) and time (HH:mm:ss), set by the case from the defib data.
        /// </summary>
        public string Date { get { EnsureLoad(); return _date; } }
        public string Time { get { EnsureLoad(); return _time; } }

        public string Comment { get { EnsureLoad(); return _comment; } set { EnsureLoad(); _comment = value; } }

        /// <summary>
        /// Given to the incident when it is first written, and kept from then on.
        /// </summary>
        public string Identifier { get { EnsureLoad(); return _identifier; } }

        public string[] CaseLinks { get { EnsureLoad(); return _caseLinks; } set { EnsureLoad(); _caseLinks = value ?? new string[0]; } }

        public string TempFolder
        {
            get => _tempFolder;
            set => _tempFolder = VerifyPath.Directory(value);
        }

        /// <summary>
        /// Sets the recorded date and time, which the incident does not let its callers set.
        /// </summary>
        internal void SetRecordedDateTimeValues(string date, string time)
        {
            EnsureLoad();
            _date = date ?? string.Empty;
            _time = time ?? string.Empty;
        }

        /// <summary>
        /// Replaces the incident section of the case information.
        /// </summary>
        public virtual void ToXml(XElement doc)
        {
            if (doc == null)
            {
                throw new ArgumentNullException("doc");
            }

            if (string.IsNullOrEmpty(Identifier))
            {
                _identifier = Guid.NewGuid().ToString("D");
            }

            doc.Elements(XmlIncidentTag).Remove();
            var incident = new XElement(XmlIncidentTag);
            incident.AddChild("Identifier", Identifier);
            incident.AddChild("RunNumber", RunNumber ?? string.Empty);
            incident.AddChild("Date", Date);
            incident.AddChild("Time", Time);
            incident.AddChild("Comment", Comment ?? string.Empty);
            var caseLinks = new XElement("CaseLinks");
            foreach (var caseLink in CaseLinks)
            {
                caseLinks.AddChild(XmlCaseLinkTag, caseLink);
            }
            incident.Add(caseLinks);
            doc.Add(incident);
        }

        /// <summary>
        /// Reads the incident section; without one the incident stays as it is.
        /// </summary>
        public void FromXml(XElement doc)
        {
            if (doc == null)
            {
                throw new ArgumentNullException("doc");
            }

            var incident = doc.Element(XmlIncidentTag);
            if (incident == null)
            {
                return;
            }

            _identifier = incident.TextValue<string>("Identifier");
            RunNumber = incident.TextValue<string>("RunNumber");
            _date = incident.TextValue<string>("Date") ?? string.Empty;
            _time = incident.TextValue<string>("Time") ?? string.Empty;
            Comment = incident.TextValue<string>("Comment");
            var caseLinks = incident.Element("CaseLinks");
            CaseLinks = caseLinks == null ? new string[0] : caseLinks.Elements(XmlCaseLinkTag).Select(e => e.Value).ToArray();
        }
    }
}
