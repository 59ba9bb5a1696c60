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
        DataCorrupt
    };
}
