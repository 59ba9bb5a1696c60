namespace Domain
{
    /// <summary>
    /// The record ids of the records that hold traces (see RecordTypes.IsTraceRecord).
    /// </summary>
    public enum TdrTraceByteTypes : byte
    {
        EventTrace = RecordId.DefibEvent,
        PrinterTrace = RecordId.PrinterTrace
    }
}
