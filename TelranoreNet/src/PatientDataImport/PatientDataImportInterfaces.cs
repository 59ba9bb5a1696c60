/*
 * Declares the parts of patient data import: an audio transcriber, a document extractor driven by
 * a list of queries, a mapper from extracted data to target fields, and an importer that fills a
 * TemplateControl from a file. Both the importer and the mapper expose GenerateNarrative over
 * key-value pairs.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Telranor.eNet.Workflow.Controls;

namespace Telranor.eNet.PatientDataImport
{
    public interface IAudioDataExtractor
    {
        Task<Transcription> Transcribe(string audioFilePath);
    }

    public interface IDocumentDataExtractor
    {
        Task<ExtractedData> Extract(string filePath, List<TextractQuery> queries);
    }

    public interface IPatientDataImporter
    {
        Task<bool> Import(string filePath, TemplateControl templateControl, string transcriptionText = null);
        Task<string> GenerateNarrative(Dictionary<string, string> keyValuePairs);
    }

    public interface IPatientDataMapper
    {
        Task<List<FieldMapping>> CreateFieldMappings(ExtractedData extractedData, List<TargetField> targetFields);
        Task<string> GenerateNarrative(Dictionary<string, string> keyValuePairs);
    }
}
