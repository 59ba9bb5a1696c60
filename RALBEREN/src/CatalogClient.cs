/// <summary>
/// Fetches catalogs and single items from a web service whose kind is set by _ServiceType. Each
/// Get…Url helper first fills the caller's header collection (authorization, accept type and mostly
/// deflate compression) and then returns a URL from BuildUrl, so that same collection must go with
/// the request. GetAvailableItems reads the catalog JSON and hands it to the matching Parse method.
/// The Read overloads all go through ReadInto, which writes one item into a stream and can merge
/// case audio or retry trend and snapshot reads. Audio travels between the overloads as Base64
/// text.
/// </summary>
internal sealed class CatalogClient : RALBEREN.EvmeFen.Transfer.WebServiceClient {
    /// <summary>
    /// Backing field for IncludeXSeriesAudioInCase; when true, a case read also fetches the audio
    /// for the same id and tries to merge it into the report.
    /// </summary>
    private bool _includeAudioInCase;
    internal CatalogClient(RALBEREN.EvmeFen.Transfer.WebServiceType serviceType) : base(serviceType) {
    }
    private string GetCaseCatalogUrl(System.Net.WebHeaderCollection headers) {
        AddAuthorizationHeader(headers);
        AddCompressionHeader(headers, RALBEREN.EvmeFen.Transfer.CompressionMethod.Deflate);
        AddAcceptHeader(headers, StringLookup.gc(-2137528423));
        return BuildUrl(StringLookup.gc(-2137526001), System.Array.Empty<object>());
    }
    private string GetCaseUrl(System.Net.WebHeaderCollection headers, System.Guid id) {
        AddAuthorizationHeader(headers);
        AddCompressionHeader(headers, RALBEREN.EvmeFen.Transfer.CompressionMethod.Deflate);
        AddAcceptHeader(headers, StringLookup.gc(-2137528423));
        return BuildUrl(StringLookup.gc(-2137525998), new object[]{id.ToString(StringLookup.gc(-2137526046))});
    }
    /// <summary>
    /// This uses the same path format and id text as GetCaseUrl, so it produces the same URL. Only
    /// the headers differ: a different accept value and no compression header.
    /// </summary>
    private string GetAudioUrl(System.Net.WebHeaderCollection headers, System.Guid id) {
        AddAuthorizationHeader(headers);
        AddAcceptHeader(headers, StringLookup.gc(-2137526038));
        return BuildUrl(StringLookup.gc(-2137525998), new object[]{id.ToString(StringLookup.gc(-2137526046))});
    }
    private string GetTwelveLeadCatalogUrl(System.Net.WebHeaderCollection headers) {
        AddAuthorizationHeader(headers);
        AddCompressionHeader(headers, RALBEREN.EvmeFen.Transfer.CompressionMethod.Deflate);
        AddAcceptHeader(headers, StringLookup.gc(-2137528423));
        return BuildUrl(StringLookup.gc(-2137526022), System.Array.Empty<object>());
    }
    private string GetTwelveLeadUrl(System.Net.WebHeaderCollection headers, System.Guid id) {
        AddAuthorizationHeader(headers);
        AddCompressionHeader(headers, RALBEREN.EvmeFen.Transfer.CompressionMethod.Deflate);
        AddAcceptHeader(headers, StringLookup.gc(-2137528423));
        return BuildUrl(StringLookup.gc(-2137526057), new object[]{id.ToString(StringLookup.gc(-2137526046))});
    }
    private string GetTrendCatalogUrl(System.Net.WebHeaderCollection headers) {
        AddAuthorizationHeader(headers);
        AddCompressionHeader(headers, RALBEREN.EvmeFen.Transfer.CompressionMethod.Deflate);
        AddAcceptHeader(headers, StringLookup.gc(-2137528423));
        return BuildUrl(StringLookup.gc(-2137526111), System.Array.Empty<object>());
    }
    /// <summary>
    /// upperCaseId only changes the case of the formatted id text; ReadInto passes true only on its
    /// retry.
    /// </summary>
    private string GetTrendUrl(System.Net.WebHeaderCollection headers, System.Guid id, bool upperCaseId) {
        AddAuthorizationHeader(headers);
        AddCompressionHeader(headers, RALBEREN.EvmeFen.Transfer.CompressionMethod.Deflate);
        AddAcceptHeader(headers, StringLookup.gc(-2137528423));
        string idText = id.ToString(StringLookup.gc(-2137526046));
        return BuildUrl(StringLookup.gc(-2137526093), new object[]{upperCaseId ? idText.ToUpperInvariant() : idText.ToLowerInvariant()});
    }
    private string GetSnapshotCatalogUrl(System.Net.WebHeaderCollection headers) {
        AddAuthorizationHeader(headers);
        AddCompressionHeader(headers, RALBEREN.EvmeFen.Transfer.CompressionMethod.Deflate);
        AddAcceptHeader(headers, StringLookup.gc(-2137528423));
        return BuildUrl(StringLookup.gc(-2137526142), System.Array.Empty<object>());
    }
    private string GetSnapshotUrl(System.Net.WebHeaderCollection headers, System.Guid id, bool upperCaseId) {
        AddAuthorizationHeader(headers);
        AddCompressionHeader(headers, RALBEREN.EvmeFen.Transfer.CompressionMethod.Deflate);
        AddAcceptHeader(headers, StringLookup.gc(-2137528423));
        string idText = id.ToString(StringLookup.gc(-2137526046));
        return BuildUrl(StringLookup.gc(-2137526127), new object[]{upperCaseId ? idText.ToUpperInvariant() : idText.ToLowerInvariant()});
    }
    /// <summary>
    /// Only BaseURL's host and port are carried into the result, together with the formatted path.
    /// A port of 60100 or higher is kept and anything lower becomes 443. For example, a base port
    /// of 80 gives 443, while 60100 stays 60100.
    /// </summary>
    private string BuildUrl(string pathFormat, object[] args) {
        System.UriBuilder builder = new System.UriBuilder(BaseURL);
        string path = string.Format(pathFormat, args);
        int port = builder.Port >= 60100 ? builder.Port : 443;
        return string.Format(StringLookup.gc(-2137526163), builder.Host, port, path);
    }
    /// <summary>
    /// A null message or a null list logs one message and adds nothing. Entries whose converted
    /// item is null or lacks an ID are skipped, and survivors are appended to the caller's list.
    /// </summary>
    private void ParseCaseCatalog(string json, System.Collections.Generic.List<RALBEREN.EvmeFen.Transfer.WebServiceCatalogItem> items) {
        RALBEREN.EvmeFen.Transfer.XSeriesCaseCatalogMessage message = RALBEREN.EvmeFen.Transfer.XSeriesCaseCatalogMessage.FromJSON(json);
        if (message != null && message.CaseList != null) {
            foreach (RALBEREN.EvmeFen.Transfer.XSeriesCaseCatalogItem entry in message.CaseList) {
                RALBEREN.EvmeFen.Transfer.WebServiceCatalogCaseItem item = entry.AsCaseItem;
                if (item != null && item.ID.HasValue) {
                    items.Add(item);
                }
            }
            return;
        }
        Log(StringLookup.gc(-2137526204));
    }
    /// <summary>
    /// Same steps as ParseCaseCatalog, applied to the twelve-lead list.
    /// </summary>
    private void ParseTwelveLeadCatalog(string json, System.Collections.Generic.List<RALBEREN.EvmeFen.Transfer.WebServiceCatalogItem> items) {
        RALBEREN.EvmeFen.Transfer.XSeries12LeadCatalogMessage message = RALBEREN.EvmeFen.Transfer.XSeries12LeadCatalogMessage.FromJSON(json);
        if (message != null && message.TwelveLeadList != null) {
            foreach (RALBEREN.EvmeFen.Transfer.XSeries12LeadCatalogItem entry in message.TwelveLeadList) {
                RALBEREN.EvmeFen.Transfer.WebServiceCatalogTwelveLeadItem item = entry.AsTwelveLeadItem;
                if (item != null && item.ID.HasValue) {
                    items.Add(item);
                }
            }
            return;
        }
        Log(StringLookup.gc(-2137526204));
    }
    /// <summary>
    /// Same steps as ParseCaseCatalog, applied to the trend list.
    /// </summary>
    private void ParseTrendCatalog(string json, System.Collections.Generic.List<RALBEREN.EvmeFen.Transfer.WebServiceCatalogItem> items) {
        RALBEREN.EvmeFen.Transfer.XSeriesTrendCatalogMessage message = RALBEREN.EvmeFen.Transfer.XSeriesTrendCatalogMessage.FromJSON(json);
        if (message != null && message.TrendList != null) {
            foreach (RALBEREN.EvmeFen.Transfer.XSeriesTrendCatalogItem entry in message.TrendList) {
                RALBEREN.EvmeFen.Transfer.WebServiceCatalogTrendItem item = entry.AsTrendItem;
                if (item != null && item.ID.HasValue) {
                    items.Add(item);
                }
            }
            return;
        }
        Log(StringLookup.gc(-2137526204));
    }
    /// <summary>
    /// Same steps as ParseCaseCatalog, applied to the snapshot list.
    /// </summary>
    private void ParseSnapshotCatalog(string json, System.Collections.Generic.List<RALBEREN.EvmeFen.Transfer.WebServiceCatalogItem> items) {
        RALBEREN.EvmeFen.Transfer.XSeriesSnapshotCatalogMessage message = RALBEREN.EvmeFen.Transfer.XSeriesSnapshotCatalogMessage.FromJSON(json);
        if (message != null && message.SnapshotList != null) {
            foreach (RALBEREN.EvmeFen.Transfer.XSeriesSnapshotCatalogItem entry in message.SnapshotList) {
                RALBEREN.EvmeFen.Transfer.WebServiceCatalogSnapshotItem item = entry.AsSnapshotItem;
                if (item != null && item.ID.HasValue) {
                    items.Add(item);
                }
            }
            return;
        }
        Log(StringLookup.gc(-2137526204));
    }
    /// <summary>
    /// A null or whitespace user name or password is replaced by its own looked-up default before
    /// formatting. The credentials text is UTF-8 encoded, Base64 encoded and set with the indexer,
    /// which replaces any earlier Authorization value rather than adding a second one.
    /// </summary>
    protected override void AddAuthorizationHeader(System.Net.WebHeaderCollection headers) {
        if (headers == null) {
            return;
        }
        string credentials = string.Format(StringLookup.gc(-2137529385), string.IsNullOrWhiteSpace(_UserName) ? StringLookup.gc(-2137526798) : _UserName, string.IsNullOrWhiteSpace(_Password) ? StringLookup.gc(-2137526845) : _Password);
        headers[System.Net.HttpRequestHeader.Authorization] = string.Format(StringLookup.gc(-2137526821), System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(credentials)));
    }
    /// <summary>
    /// The first switch fills the headers and picks the URL; the second parses the reply for the
    /// same service type into items.
    /// </summary>
    public override System.Collections.Generic.List<RALBEREN.EvmeFen.Transfer.WebServiceCatalogItem> GetAvailableItems() {
        System.Collections.Generic.List<RALBEREN.EvmeFen.Transfer.WebServiceCatalogItem> items = new System.Collections.Generic.List<RALBEREN.EvmeFen.Transfer.WebServiceCatalogItem>();
        System.Net.WebHeaderCollection headers = new System.Net.WebHeaderCollection();
        string url = string.Empty;
        switch (_ServiceType) {
        case RALBEREN.EvmeFen.Transfer.WebServiceType.XCase:
            url = GetCaseCatalogUrl(headers);
            break;
        case RALBEREN.EvmeFen.Transfer.WebServiceType.XTwelveLead:
            url = GetTwelveLeadCatalogUrl(headers);
            break;
        case RALBEREN.EvmeFen.Transfer.WebServiceType.XTrend:
            url = GetTrendCatalogUrl(headers);
            break;
        case RALBEREN.EvmeFen.Transfer.WebServiceType.XSnapshot:
            url = GetSnapshotCatalogUrl(headers);
            break;
        }
        // headers must be the collection filled by the Get…Url call above, or the request goes out
        // without them.
        string json = ReadWebServiceString(url, headers);
        switch (_ServiceType) {
        case RALBEREN.EvmeFen.Transfer.WebServiceType.XCase:
            ParseCaseCatalog(json, items);
            break;
        case RALBEREN.EvmeFen.Transfer.WebServiceType.XTwelveLead:
            ParseTwelveLeadCatalog(json, items);
            break;
        case RALBEREN.EvmeFen.Transfer.WebServiceType.XTrend:
            ParseTrendCatalog(json, items);
            break;
        case RALBEREN.EvmeFen.Transfer.WebServiceType.XSnapshot:
            ParseSnapshotCatalog(json, items);
            break;
        }
        return items;
    }
    public override void Read(string path, System.Guid id) {
        Read(path, id, false);
    }
    public override void Read(string path, System.Guid id, bool option) {
        string content = Read(id, option);
        // For audio, Read(Guid, bool) returns Base64, which is decoded back to raw bytes here;
        // other types are written as their UTF-8 text. FileMode.Create truncates an existing file.
        byte[] data = IsAudioType() ? System.Convert.FromBase64String(content) : System.Text.Encoding.UTF8.GetBytes(content);
        using (System.IO.FileStream file = new System.IO.FileStream(path, System.IO.FileMode.Create)) {
            file.Position = 0L;
            file.Write(data, 0, data.Length);
        }
    }
    /// <summary>
    /// The buffer holds raw bytes. Audio is returned as Base64 so the bytes survive a string, and
    /// everything else is decoded as UTF-8.
    /// </summary>
    public override string Read(System.Guid id, bool option) {
        System.IO.MemoryStream buffer = new System.IO.MemoryStream();
        ReadInto(buffer, id, option, false);
        if (!IsAudioType()) {
            return System.Text.Encoding.UTF8.GetString(buffer.ToArray());
        }
        return System.Convert.ToBase64String(buffer.ToArray());
    }
    public bool IsAudioType() {
        return _ServiceType == RALBEREN.EvmeFen.Transfer.WebServiceType.XAudio;
    }
    private static void WriteText(System.IO.Stream output, string text) {
        byte[] bytes = System.Text.Encoding.UTF8.GetBytes(text);
        output.Write(bytes, 0, bytes.Length);
    }
    /// <summary>
    /// Chooses the URL for the service type and reads the reply into output. For a case with audio
    /// enabled it also fetches audio and writes either the merged report or the plain one. output
    /// must support SetLength, because the trend and snapshot retry clears it.
    /// </summary>
    private void ReadInto(System.IO.Stream output, System.Guid id, bool option, bool upperCaseId) {
        System.Net.WebHeaderCollection headers = new System.Net.WebHeaderCollection();
        string url = string.Empty;
        bool includeAudio = false;
        switch (_ServiceType) {
        case RALBEREN.EvmeFen.Transfer.WebServiceType.XCase:
            url = GetCaseUrl(headers, id);
            // Audio doubles the work, so progress is reported over two phases, starting at phase
            // 0.
            if (IncludeXSeriesAudioInCase) {
                includeAudio = true;
                CurrentProgressPhase = 0;
                TotalProgressPhases = 2;
            }
            break;
        case RALBEREN.EvmeFen.Transfer.WebServiceType.XAudio:
            url = GetAudioUrl(headers, id);
            break;
        case RALBEREN.EvmeFen.Transfer.WebServiceType.XTwelveLead:
            url = GetTwelveLeadUrl(headers, id);
            break;
        case RALBEREN.EvmeFen.Transfer.WebServiceType.XTrend:
            url = GetTrendUrl(headers, id, upperCaseId);
            break;
        case RALBEREN.EvmeFen.Transfer.WebServiceType.XSnapshot:
            url = GetSnapshotUrl(headers, id, upperCaseId);
            break;
        }
        // Progress is set to 1 before any request is sent; the audio path later reports 50 and the
        // end reports 100.
        SetProgress(1);
        if (IsAudioType()) {
            byte[] audioBytes = ReadWebServiceBytes(url, headers);
            output.Write(audioBytes, 0, audioBytes.Length);
        } else {
            string report = ReadWebServiceString(url, headers);
            if (includeAudio) {
                CurrentProgressPhase = 1;
                byte[] audio = null;
                try {
                    // The headers already filled for the case request are reused for this request
                    // instead of a new collection.
                    url = GetAudioUrl(headers, id);
                    audio = ReadWebServiceBytes(url, headers);
                } catch (System.Exception ex) {
                    Log(StringLookup.gc(-2137526222), new object[]{ex.ToString()});
                    if (!string.IsNullOrEmpty(report)) {
                        Log(StringLookup.gc(-2137524234));
                    }
                }
                SetProgress(50);
                // The merge is attempted only when audio came back and ArrayHelper.HasContent accepts the
                // array. Otherwise the plain report is written.
                if (audio != null && ArrayHelper.HasContent<byte>(audio)) {
                    try {
                        // Merging into a separate MemoryStream means a failed injection leaves
                        // output untouched, so the plain report can still be written cleanly in
                        // the catch.
                        using (System.IO.MemoryStream merged = new System.IO.MemoryStream()) {
                            RALBEREN.EvmeFen.SDK.XSeriesAudioInjector.InjectAudioIntoJsonFullDisclosureReport(report, System.Convert.ToBase64String(audio), merged);
                            byte[] mergedBytes = merged.ToArray();
                            output.Write(mergedBytes, 0, mergedBytes.Length);
                        }
                    } catch (System.Exception ex) {
                        Log(StringLookup.gc(-2137526222), new object[]{ex.ToString()});
                        if (!string.IsNullOrEmpty(report)) {
                            Log(StringLookup.gc(-2137524234));
                            WriteText(output, report);
                        }
                    }
                } else if (!string.IsNullOrEmpty(report)) {
                    WriteText(output, report);
                }
            } else if (!string.IsNullOrEmpty(report)) {
                WriteText(output, report);
            }
            // A trend or snapshot reply of 60 characters or fewer, on the first try, leads to a
            // second request with the id in upper case. The short one already written is discarded
            // before that reply is written. The retry returns early, so SetProgress(100) is called
            // once, by the nested call.
            if (!upperCaseId) {
                RALBEREN.EvmeFen.Transfer.WebServiceType serviceType = _ServiceType;
                // For example, a 45-character trend reply clears output and calls ReadInto with
                // upperCaseId true. That nested call cannot retry again, because this branch needs
                // upperCaseId to be false.
                if ((serviceType == RALBEREN.EvmeFen.Transfer.WebServiceType.XTrend || serviceType == RALBEREN.EvmeFen.Transfer.WebServiceType.XSnapshot) && !string.IsNullOrEmpty(report) && report.Length <= 60) {
                    output.SetLength(0L);
                    ReadInto(output, id, option, true);
                    return;
                }
            }
        }
        // Reached on every path except the retry return, so 100 is reported exactly once per
        // top-level read.
        SetProgress(100);
    }
    public override void CancelRead() {
    }
    public override bool IncludeXSeriesAudioInCase {
        get {
            return _includeAudioInCase;
        }
        set {
            _includeAudioInCase = value;
        }
    }
}
