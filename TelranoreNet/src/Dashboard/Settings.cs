/*
 * Holds the dashboard options with their defaults, plus one Action field per display setting that
 * Card instances subscribe to so open cards follow font, colour and highlight changes. Nothing in
 * this class invokes those fields, and the properties hold plain values with no change logic.
 */
using System;
using System.Collections.Generic;

namespace Telranor.eNet.Dashboard
{
    public class Settings
    {
        /// <summary>
        /// Public multicast delegate fields: Card attaches with += in its constructor and detaches
        /// in Unsubscribe, and each field is null until a handler is attached.
        /// </summary>
        public Action<string> HeaderFontNameChanged;
        public Action<int> HeaderFontSizeChanged;
        public Action<bool> IsHeaderFontBoldChanged;
        public Action<string> HeaderFontColorChanged;
        public Action<string> ContentFontNameChanged;
        public Action<int> ContentFontSizeChanged;
        public Action<bool> IsFontBoldChanged;
        public Action<bool> IsContentFontColorDeterminedByPriorityChanged;
        public Action<string> ContentFontColorChanged;
        public Action<string> ContentBackgroundColorChanged;
        public Action<string> HighlightColorChanged;
        public Action<int> HighlightOpacityPercentageChanged;

        public bool Enable { get; set; }
        public bool RunInDashboardMode { get; set; }
        public bool ShowInSeparateWindow { get; set; }
        public bool MakeDashboardWindowTopmost { get; set; } = true;
        public bool EnableExport { get; set; }
        public string ExportPath { get; set; }
        public bool EnableImport { get; set; }
        public string ImportPath { get; set; }
        public bool SortOrderChangedViaImport { get; set; }
        public bool UseLocalSortOrder { get; set; }
        public bool IsHeaderFontBold { get; set; }

        public bool UseCaseEtaValues { get; set; }

        public bool ShowLocalCasesOnly { get; set; }
        /// <summary>
        /// 600 seconds is ten minutes; the one-hour default below is 3600 seconds.
        /// </summary>
        public int RemoveCaseCardAfterTripArrivalDelayInSeconds { get; set; } = 600;

        public int AddCaseCardAgeThresholdInSeconds { get; set; } = 3600;

        public string LocalDeviceId { get; set; }
        public CardSortOrder CardSortOrder { get; set; } = CardSortOrder.HighestPriority;
        /// <summary>
        /// Maps each of the six CardSortOrder values to its display text.
        /// </summary>
        public Dictionary<CardSortOrder, string> CardSortOrderNameDictionary = new()
        {
            { CardSortOrder.HighestPriority, "Highest Priority First" },
            { CardSortOrder.LowestPriority, "Lowest Priority First" },
            { CardSortOrder.ShortestEta, "Shortest ETA First" },
            { CardSortOrder.LongestEta, "Longest ETA First" },
            { CardSortOrder.Newest, "Newest First" },
            { CardSortOrder.Oldest, "Oldest First" }
        };

        public string HeaderFontName { get; set; } = "Calibri";
        public int HeaderFontSize { get; set; } = 17;
        public string HeaderFontColor { get; set; } = "White";

        public string ContentFontName { get; set; } = "Arial";
        public int ContentFontSize { get; set; } = 75;
        public bool IsContentFontBold { get; set; } = true;
        public string ContentFontColor { get; set; } = "White";
        public bool IsContentFontColorDeterminedByPriority { get; set; } = true;
        /// <summary>
        /// An empty value makes Card.ContentBackgroundColor fall back to the application's
        /// ButtonBrush resource.
        /// </summary>
        public string ContentBackgroundColor { get; set; } = "";
        public string HighlightColor { get; set; } = "";
        /// <summary>
        /// Card divides this by 100 to get an opacity, so the default 100 becomes 1.0.
        /// </summary>
        public int HighlightOpacityPercentage { get; set; } = 100;

        public bool AppendSubjectToAmbulance { get; set; } = true;
        public List<string> RemoteDeviceIds { get; set; } = new List<string>();
    }
}
