/*
 * Fills a form template from an uploaded file. The template's controls are collected, and data is
 * extracted from the file either by audio transcription or by document extraction, depending on
 * its extension. A mapper is then given the extracted data together with the names and allowed
 * values of the mappable controls. Each mapping it returns is written into the control with the
 * same name, and that control is highlighted. Any error along the way is logged and reported as a
 * false result instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Telranor.eNet.Workflow.Controls;
using Newtonsoft.Json;
using NLog;

namespace Telranor.eNet.PatientDataImport
{
    public class PatientDataImporter : IPatientDataImporter
    {
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        private readonly IDocumentDataExtractor _documentExtractor;
        private readonly IAudioDataExtractor _audioExtractor;
        private readonly IPatientDataMapper _dataMapper;
        private readonly HashSet<string> _audioExtensions;

        public PatientDataImporter(
            IDocumentDataExtractor documentExtractor,
            IAudioDataExtractor audioExtractor,
            IPatientDataMapper dataMapper)
        {
            _documentExtractor = documentExtractor;
            _audioExtractor = audioExtractor;
            _dataMapper = dataMapper;
        }

        /// <summary>
        /// Returns true once mapping has been applied, even if no control matched; a non-empty
        /// transcriptionText is used instead of transcribing an audio file.
        /// </summary>
        public async Task<bool> Import(string filePath, TemplateControl templateControl, string transcriptionText = null)
        {
            try
            {
                var controls = templateControl.GetControls(true, true).ToList();
                var extractedData = await ExtractDataFromFile(filePath, transcriptionText);

                await MapAndApplyData(extractedData, controls);

                return true;
            }
            catch (Exception ex)
            {
                _logger.Error(ex, $"Error importing form data from file: {filePath}");
                return false;
            }
        }

        private async Task<ExtractedData> ExtractDataFromFile(string filePath, string transcriptionText = null)
        {
            if (IsAudioFile(filePath))
            {
                return await ExtractFromAudioFile(filePath, transcriptionText);
            }

            return await ExtractFromDocumentFile(filePath);
        }

        /// <summary>
        /// The extension keeps its dot and is compared without regard to case, so scan.MP3 counts
        /// as audio, .mp4 also counts as audio, and a file with no extension goes to document
        /// extraction.
        /// </summary>
        private bool IsAudioFile(string filePath)
        {
            var extension = Path.GetExtension(filePath)?.ToLowerInvariant();
            var audioExtensions = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
            {
                ".mp3", ".wav", ".m4a", ".mp4", ".aac", ".wma", ".ogg"
            };
            return audioExtensions.Contains(extension);
        }

        /// <summary>
        /// A non-empty transcription from the caller is wrapped as it is, with no upload or
        /// transcription job; otherwise the result of Transcribe is stored, and that result can be
        /// null after a failed job.
        /// </summary>
        private async Task<ExtractedData> ExtractFromAudioFile(string filePath, string transcriptionText = null)
        {
            _logger.Info($"Processing audio file: {filePath}");

            // If we already have a real-time transcription, skip the batch transcription
            if (!string.IsNullOrEmpty(transcriptionText))
            {
                _logger.Info("Using cached real-time transcription, skipping batch transcription.");
                return new ExtractedData
                {
                    Transcription = new Transcription { Text = transcriptionText }
                };
            }

            var transcription = await _audioExtractor.Transcribe(filePath);
            
            return new ExtractedData { Transcription = transcription };
        }

        private async Task<ExtractedData> ExtractFromDocumentFile(string filePath)
        {
            _logger.Info($"Processing document file: {filePath}");
            return await _documentExtractor.Extract(filePath, null);
        }

        /// <summary>
        /// Target fields are built from the same control list that the mappings are later applied
        /// to, because mappings are matched back to controls by name only.
        /// </summary>
        private async Task MapAndApplyData(ExtractedData extractedData, List<Control> controls)
        {
            var targetFields = GetTargetFields(controls);
            var fieldMappings = await _dataMapper.CreateFieldMappings(extractedData, targetFields);

            ApplyMappedData(controls, fieldMappings);
        }

        private void ApplyMappedData(List<Control> controls, List<FieldMapping> mappedData)
        {
            foreach (var control in controls)
            {
                // Matching is an exact, case-sensitive name comparison; when several mappings
                // share a name only the first is used, and controls with no mapping keep their
                // current values.
                var mappedValue = mappedData.Find(f => f.FieldName == control.Name);
                if (mappedValue != null)
                {
                    // The single mapped string is wrapped in a one-item list because SetValues
                    // takes a list of values.
                    control.SetValues(new List<string> { mappedValue.FieldValue });
                    control.SetIsHighlighted(true);
                }
            }
        }

        private List<TargetField> GetTargetFields(IEnumerable<Control> controls)
        {
            var targetFields = new List<TargetField>();

            foreach (var control in controls)
            {
                // Only the seven types accepted by IsMappableControlType are offered to the
                // mapper.
                if (!IsMappableControlType(control.Type)) continue;

                var targetField = CreateTargetField(control);
                if (targetField != null)
                {
                    targetFields.Add(targetField);
                }
            }

            return targetFields;
        }

        private TargetField CreateTargetField(Control control)
        {
            // Every field carries the control's name, but only checkbox, radio button group and
            // drop-down fields get a list of allowed values here; edit boxes, date and weight
            // fields get none set.
            var targetField = new TargetField { Name = control.Name };

            switch(control.Type)
            {
                case ControlType.CheckBox:
                    targetField.AllowedValues = new List<string> { "True", "False" };
                    break;
                case ControlType.RadioButtonGroup:
                    targetField.AllowedValues = GetRadioButtonValues(control as RadioButtonGroupControl);
                    break;
                case ControlType.DropDown:
                    targetField.AllowedValues = GetDropDownValues(control as DropDownControl);
                    break;
            }

            return targetField;
        }

        private List<string> GetRadioButtonValues(RadioButtonGroupControl control)
        {
            // The allowed values are the options' texts in list order, for example Yes, No,
            // Unknown.
            return control.RadioButtons.Select(rb => rb.Text).ToList();
        }

        private List<string> GetDropDownValues(DropDownControl control)
        {            
            return control.DropDownItems.Select(i => i.Text).ToList();
        }

        private bool IsMappableControlType(ControlType type)
        {
            switch (type)
            {
                case ControlType.EditBox:
                case ControlType.RadioButtonGroup:
                case ControlType.CheckBox:
                case ControlType.DateTimePicker:
                case ControlType.DateOfBirth:
                case ControlType.Weight:
                case ControlType.DropDown:
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Passes the key-value pairs straight to the mapper and returns its text; unlike Import,
        /// this method does not catch errors.
        /// </summary>
        public async Task<string> GenerateNarrative(Dictionary<string, string> keyValuePairs)
        {
            return await _dataMapper.GenerateNarrative(keyValuePairs);
        }
    }
}
