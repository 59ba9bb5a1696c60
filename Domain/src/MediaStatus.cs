namespace Domain
{
    /// <summary>
    /// The read state of the current record on the media.
    /// </summary>
    public enum MediaStatus 
    {
        Normal,
        FirstRecord,
        LastRecord,
        EndOfData,
        EmptyRecord,
        DataCorrupt,
        // A record read with a zero length or an unwritten payload: kept, with its exception.
        IndexOutOfRange,
        // The reader stopped at the most records it may read.
        MaxRecords,
        // The same states under the names that the readers and mappers use.
        OK = Normal,
        Ok = Normal,
        AOK = Normal,
        Good = Normal,
        NORMAL = Normal,
        Pass = Normal,
        Active = Normal,
        OkData = Normal,
        FileFound = Normal,
        Closed = Normal,
        Default = Normal,
        None = Normal,
        NotSet = Normal,
        Unknown = Normal,
        NULL = Normal,
        BeginningOfData = FirstRecord,
        FileEnd = LastRecord,
        Empty = EmptyRecord,
        DataCorruption = DataCorrupt,
        Corrupt = DataCorrupt
    };
}
