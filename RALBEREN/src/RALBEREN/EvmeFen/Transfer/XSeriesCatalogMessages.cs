// Written for this build: the catalog messages of the monitors' web service, which CatalogClient
// reads, were missing. A catalog is a JSON object holding one list of entries; each entry turns
// into the matching WebServiceCatalog*Item, its metadata in the order ID, CaseID, RTCTime,
// ElapsedTime for 12-leads, trends and snapshots.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace RALBEREN.EvmeFen.Transfer
{
    /// <summary>
    /// The case catalog.
    /// </summary>
    public class XSeriesCaseCatalogMessage
    {
        public List<XSeriesCaseCatalogItem> CaseList { get; set; }

        public static XSeriesCaseCatalogMessage FromJSON(string json)
        {
            return JsonConvert.DeserializeObject<XSeriesCaseCatalogMessage>(json);
        }
    }

    /// <summary>
    /// One case of the case catalog.
    /// </summary>
    public class XSeriesCaseCatalogItem
    {
        public Guid? ID { get; set; }
        public DateTime? CaseStart { get; set; }
        public DateTime? CaseEnd { get; set; }
        public int? NumberShocks { get; set; }
        public int? Number12Leads { get; set; }
        public string Status { get; set; }
        public bool? AudioAvailable { get; set; }

        [JsonIgnore]
        public WebServiceCatalogCaseItem AsCaseItem
        {
            get
            {
                return new WebServiceCatalogCaseItem
                {
                    ID = ID,
                    CaseStart = CaseStart,
                    CaseEnd = CaseEnd,
                    NumberShocks = NumberShocks,
                    Number12Leads = Number12Leads,
                    Status = Status,
                    AudioAvailable = AudioAvailable
                };
            }
        }
    }

    /// <summary>
    /// The 12-lead catalog.
    /// </summary>
    public class XSeries12LeadCatalogMessage
    {
        public List<XSeries12LeadCatalogItem> TwelveLeadList { get; set; }

        public static XSeries12LeadCatalogMessage FromJSON(string json)
        {
            return JsonConvert.DeserializeObject<XSeries12LeadCatalogMessage>(json);
        }
    }

    /// <summary>
    /// One entry of the 12-lead catalog.
    /// </summary>
    public class XSeries12LeadCatalogItem
    {
        public Guid? ID { get; set; }
        public Guid? CaseID { get; set; }
        public DateTime? RTCTime { get; set; }
        public int? ElapsedTime { get; set; }

        [JsonIgnore]
        public WebServiceCatalogTwelveLeadItem AsTwelveLeadItem
        {
            get
            {
                return new WebServiceCatalogTwelveLeadItem
                {
                    ID = ID,
                    CaseID = CaseID,
                    RTCTime = RTCTime,
                    ElapsedTime = ElapsedTime
                };
            }
        }
    }

    /// <summary>
    /// The trend catalog.
    /// </summary>
    public class XSeriesTrendCatalogMessage
    {
        public List<XSeriesTrendCatalogItem> TrendList { get; set; }

        public static XSeriesTrendCatalogMessage FromJSON(string json)
        {
            return JsonConvert.DeserializeObject<XSeriesTrendCatalogMessage>(json);
        }
    }

    /// <summary>
    /// One entry of the trend catalog.
    /// </summary>
    public class XSeriesTrendCatalogItem
    {
        public Guid? ID { get; set; }
        public Guid? CaseID { get; set; }
        public DateTime? RTCTime { get; set; }
        public int? ElapsedTime { get; set; }

        [JsonIgnore]
        public WebServiceCatalogTrendItem AsTrendItem
        {
            get
            {
                return new WebServiceCatalogTrendItem
                {
                    ID = ID,
                    CaseID = CaseID,
                    RTCTime = RTCTime,
                    ElapsedTime = ElapsedTime
                };
            }
        }
    }

    /// <summary>
    /// The snapshot catalog.
    /// </summary>
    public class XSeriesSnapshotCatalogMessage
    {
        public List<XSeriesSnapshotCatalogItem> SnapshotList { get; set; }

        public static XSeriesSnapshotCatalogMessage FromJSON(string json)
        {
            return JsonConvert.DeserializeObject<XSeriesSnapshotCatalogMessage>(json);
        }
    }

    /// <summary>
    /// One entry of the snapshot catalog.
    /// </summary>
    public class XSeriesSnapshotCatalogItem
    {
        public Guid? ID { get; set; }
        public Guid? CaseID { get; set; }
        public DateTime? RTCTime { get; set; }
        public int? ElapsedTime { get; set; }

        [JsonIgnore]
        public WebServiceCatalogSnapshotItem AsSnapshotItem
        {
            get
            {
                return new WebServiceCatalogSnapshotItem
                {
                    ID = ID,
                    CaseID = CaseID,
                    RTCTime = RTCTime,
                    ElapsedTime = ElapsedTime
                };
            }
        }
    }
}
