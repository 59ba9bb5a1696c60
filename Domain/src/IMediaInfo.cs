/*
 * Source, partition and offset of stored media, plus a way to collect exceptions.
 */
using System;

namespace Domain
{
    public interface IMediaInfo
    {
        String Source { get; set; }
        PartitionDescriptor Partition { get; set; }
        long MediaLinkOffset { get; set; }
        void AddException(Exception ex);
    }
}
