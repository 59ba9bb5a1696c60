// Written for this build: the defibrillator data of a case file was missing; it hands the data
// to the parser that the parser factory picks for it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using RALBEREN.EvmeFen.Parser;
using RALBEREN.EvmeFen.Utils;

namespace RALBEREN.EvmeFen.SDK
{
    /// <summary>
    /// The defibrillator data of a case file, loaded from the file the first time it is read.
    /// </summary>
    public class Defib : IDefib
    {
        private const string XmlDefibTag = "Defib";
        private const string XmlOperatorTag = "Operator";

        private string _tempFolder;
        private string _zolFile;
        private bool _wasLoad;

        private IDefibParser _parser;
        private int _dataStart;
        private int _dataLength;
        private IDefibConfig _config;
        private string _operator;
        private bool _imageCanceled;

        public Defib()
        {
            _tempFolder = Path.GetTempPath();
        }

        public Defib(string zolFilePath) : this()
        {
            _zolFile = zolFilePath;
        }

        public event ImageToZolFilesProgressDelegate ImageToZolFilesProgress;
        public event EventsProgressDelegate EventsProgress;
        public event VitalsProgressDelegate VitalsProgress;
        public event WaveformsProgressDelegate WaveformsProgress;
        public event Log LogInfo;

        private void EnsureLoad()
        {
            // As in the case's other parts: loaded once, on first use, when a file was given.
            if (!_wasLoad && !string.IsNullOrEmpty(_zolFile))
            {
                Load(_zolFile);
            }
        }

        /// <summary>
        /// Reads where the defib data stands in the case file and its configuration; a file
        /// without defib data gets no parser.
        /// </summary>
        public void Load(string zolFilePath)
        {
            _wasLoad = true;
            _zolFile = VerifyPath.File(zolFilePath, "zolFilePath");
            var zol = new ZolParser(_zolFile, _tempFolder);
            zol.GetDefibData(ref _dataStart, ref _dataLength);
            _parser = null;
            _config = null;
            if (_dataLength > 0)
            {
                _parser = new ParserFactory().CreateParser(_zolFile, _dataStart);
                _parser.LogInfo += (text, level) => LogInfo?.Invoke(text, level);
                _parser.ParseInfo(_zolFile, _dataStart, _dataLength, out _config, out string runNumber, out string lastName, out string firstName);
            }

            var defib = XElement.Parse(zol.Info).Element(XmlDefibTag);
            _operator = defib == null ? null : defib.TextValue<string>(XmlOperatorTag);
        }

        /// <summary>
        /// Writes the operator into the case information; the defib data itself is not changed.
        /// </summary>
        public void Save(string zolFilePath)
        {
            VerifyPath.File(zolFilePath, "zolFilePath");
            var zol = new ZolParser(zolFilePath, _tempFolder);
            var doc = XElement.Parse(zol.Info);
            doc.Elements(XmlDefibTag).Remove();
            var defib = new XElement(XmlDefibTag);
            defib.AddChild(XmlOperatorTag, Operator ?? string.Empty);
            doc.Add(defib);
            zol.Info = doc.ToString();
        }

        /// <summary>
        /// Splits an image into case files in the destination folder, keeping those of at least
        /// minimumLength seconds.
        /// </summary>
        public string[] ImageToZolFiles(string imageFilePath, string destination, int minimumLength)
        {
            VerifyPath.File(imageFilePath, "imageFilePath");
            var folder = VerifyPath.Directory(destination, "destination");
            _imageCanceled = false;

            var parser = new ParserFactory().CreateParser(imageFilePath);
            parser.ImageToFilesProgress += p => ImageToZolFilesProgress?.Invoke(p);
            var imageFolder = SafeFileOperations.CreateTempSubfolder(_tempFolder);
            var zolFiles = new List<string>();
            try
            {
                foreach (var file in parser.ImageToFiles(imageFilePath, imageFolder))
                {
                    if (_imageCanceled)
                    {
                        break;
                    }

                    var zolFile = Path.Combine(folder, Path.GetFileNameWithoutExtension(file) + Name.ZolParser.ZoleFileExtension);
                    new ZolParser(zolFile, _tempFolder) { Info = new XElement("root").ToString() }.AddDefibData(file);
                    var defib = new Defib(zolFile) { TempFolder = _tempFolder };
                    if (defib.Length < minimumLength)
                    {
                        SafeFileOperations.SilentDelete(zolFile);
                        continue;
                    }
                    zolFiles.Add(zolFile);
                }
            }
            finally
            {
                Directory.Delete(imageFolder, true);
            }
            return zolFiles.ToArray();
        }

        public void CancelImageToZolFiles()
        {
            _imageCanceled = true;
        }

        /// <summary>
        /// The events between the two seconds, both included, of the types in the filter; an empty
        /// or missing filter takes every type.
        /// </summary>
        public IEvent[] GetEvents(int startSecond, int endSecond, ref EventType[] filter)
        {
            EnsureLoad();
            if (_parser == null)
            {
                return new IEvent[0];
            }

            Utils.Progress progress = p => EventsProgress?.Invoke(p);
            _parser.ParseCaseProgress += progress;
            try
            {
                _parser.ParseCase(_zolFile, _dataStart, _dataLength, out IDefibConfig config, out string runNumber, out string lastName, out string firstName, out IEvent[] events, out IVital[] vitals);
                var types = filter;
                return events.Where(e => e.Second >= startSecond && e.Second <= endSecond && (types == null || types.Length == 0 || types.Contains(e.Type))).ToArray();
            }
            finally
            {
                _parser.ParseCaseProgress -= progress;
            }
        }

        public void CancelGetEvents()
        {
            _parser?.Cancel();
        }

        /// <summary>
        /// The vitals between the two seconds, both included, whose type is among the VitalType
        /// flags of the filter; a filter of 0 takes every type.
        /// </summary>
        public IVital[] GetVitals(int startSecond, int endSecond, int vitalFilter)
        {
            EnsureLoad();
            if (_parser == null)
            {
                return new IVital[0];
            }

            Utils.Progress progress = p => VitalsProgress?.Invoke(p);
            _parser.ParseCaseProgress += progress;
            try
            {
                _parser.ParseCase(_zolFile, _dataStart, _dataLength, out IDefibConfig config, out string runNumber, out string lastName, out string firstName, out IEvent[] events, out IVital[] vitals);
                return vitals.Where(v => v.Second >= startSecond && v.Second <= endSecond && (vitalFilter == 0 || ((int)v.Type & vitalFilter) != 0)).ToArray();
            }
            finally
            {
                _parser.ParseCaseProgress -= progress;
            }
        }

        public void CancelGetVitals()
        {
            _parser?.Cancel();
        }

        public void GetWaveforms(out IDefibConfig defibConfig, out IEcgData[] ecg, out string audioFile)
        {
            EnsureLoad();
            if (_parser == null)
            {
                defibConfig = null;
                ecg = new IEcgData[0];
                audioFile = null;
                return;
            }

            Utils.Progress progress = p => WaveformsProgress?.Invoke(p);
            _parser.ParseWaveformsProgress += progress;
            try
            {
                _parser.ParseWaveforms(_zolFile, _dataStart, _dataLength, out defibConfig, out ecg, out audioFile);
            }
            finally
            {
                _parser.ParseWaveformsProgress -= progress;
            }
        }

        public void CancelGetWaveforms()
        {
            _parser?.Cancel();
        }

        public bool HasAudio { get { EnsureLoad(); return _config != null && _config.HasAudio; } }

        public string Date { get { EnsureLoad(); return _config?.Date; } }
        public string Time { get { EnsureLoad(); return _config?.Time; } }
        public int Length { get { EnsureLoad(); return _config?.Length ?? 0; } }

        public string SerialNumber { get { EnsureLoad(); return _config?.SerialNumber; } }
        public string UnitId { get { EnsureLoad(); return _config?.UnitId; } }
        public string SoftwareVersion { get { EnsureLoad(); return _config?.Software; } }
        public string Operator { get { EnsureLoad(); return _operator; } set { EnsureLoad(); _operator = value; } }
        public DefibType Model { get { EnsureLoad(); return _config?.Model ?? DefibType.Unknown; } }

        public string TempFolder
        {
            get => _tempFolder;
            set => _tempFolder = VerifyPath.Directory(value);
        }
    }
}
