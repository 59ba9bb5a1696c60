/*
 * Carries the results of one document extraction: page count, form key/value pairs, query answers
 * and an optional transcription.
 */
using System.Collections.Generic;

namespace Telranor.eNet.PatientDataImport
{
    public class ExtractedData
    {
        /// <summary>
        /// Highest page number seen; 0 when no blocks were returned.
        /// </summary>
        public int? PageCount { get; set; }
        public IReadOnlyList<FormField> FormFields { get; set; }
        public IReadOnlyList<QueryAnswer> QueryAnswers { get; set; }

        public Transcription Transcription { get; set; }

        public class FormField
        {
            public string Key { get; set; }
            public string Value { get; set; }
        }

        public class QueryAnswer
        {
            public int PageNumber { get; set; }
            public string QueryText { get; set; }
            public string Alias { get; set; }
            public string Answer { get; set; }
            public float? Confidence { get; set; }
        }

    }
}
