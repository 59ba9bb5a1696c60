/*
 * Chooses how one partition of a file is read and builds that reader over a new FileIo wrapping
 * the given stream. A circular partition wins first, then a DisclosureLog partition in a
 * single-case file becomes a PartialPartition whose link pointers are shifted; every other
 * partition gets PartitionMedia. Each reader seeks to its start of data while being constructed,
 * so creating one moves the shared stream's position.
 */
using System;

using Domain;

namespace Platform
{
    public class MediaInterfaceFactory
    {
        public static MediaInterface GetMediaInterface(System.IO.FileStream filestream,
                                                       string fileName,
                                                       TdpFileDescriptor fileDescriptor,
                                                       PartitionDescriptor partitionDescriptor,
                                                       uint firstRecord)
        {
            MediaInterface mediaInterface = null;
            // Check for circular partitions
            if (partitionDescriptor.IsCircular)
            {
                mediaInterface = new CircularPartition(new FileIo(filestream), fileName, fileDescriptor.Version, partitionDescriptor);
            }
            // Test for partial partition
            else if (fileDescriptor.HasSingleCase && (partitionDescriptor.PartitionName == "DisclosureLog"))
            {
                mediaInterface = new PartialPartition(new FileIo(filestream), fileName, fileDescriptor.Version, partitionDescriptor, true, firstRecord);
            }
            else
            {
                mediaInterface = new PartitionMedia(new FileIo(filestream), fileName, fileDescriptor.Version, partitionDescriptor);
            }
            return mediaInterface;
        }
    }

    /// <summary>
    /// Reads a partition whose link pointers are measured from mPartitionOffset instead of from the
    /// partition start, translating them before every seek.
    /// </summary>
    public class PartialPartition : PartitionMedia
    {
        protected long mPartitionOffset;

        public PartialPartition (FileIo fileIo,
            string fileName,
            ushort fileVersion,
            PartitionDescriptor partitionDescriptor,
            bool isPartial,
            uint firstRecord)
        {
            setCommonMembers (fileIo, fileName, fileVersion, partitionDescriptor);
            mPartitionOffset = partitionDescriptor.FirstRecordOrOffset;
            // The parameterless base constructor is used, so the base StartOfData never runs;
            // mFirstRecord, set from the descriptor by setCommonMembers, is replaced with the
            // firstRecord argument before this class's StartOfData positions the stream.
            mFirstRecord = firstRecord;
            StartOfData ();
        }

        public override void StartOfData ()
        {
            mEndOfData = false;
            mFileIo.Seek (mPartitionStart + mFirstRecord, true);

            // Starts at the given first record and steps backward until PreviousRecord stops
            // returning OK; a failed step after a full link read restores the position, so the
            // stream normally ends on the earliest reachable record.
            for (MediaStatus status = PreviousRecord (); status == MediaStatus.OK; status = PreviousRecord ())
            {
            }
        }
        protected override long nextRecordPtr(PreambleLink preambleLink)
        {
            // With partition start 1000, offset 5000 and forward pointer 5200, the next record is
            // at 1000 + 5200 - 5000 = 1200.
            return mPartitionStart + preambleLink.ForwardPointer - mPartitionOffset;
        }
        protected override long prevRecordPtr(PreambleLink preambleLink)
        {
            return mPartitionStart + preambleLink.BackwardPointer - mPartitionOffset;
        }

        protected override MediaStatus MoveToPreviousRecord (byte[] link)
        {
            PreambleLink preamble = new PreambleLink (link);
            bool fwdPtr1Written = preamble.ForwardPtr1Written;

            // A backward pointer below mPartitionOffset reaches before the stored data, which ends
            // the backward walk as BeginningOfData.
            MediaStatus returnStatus = (!fwdPtr1Written
                                        ? MediaStatus.DataCorruption
                                        : (preamble.BackwardPointer == UInt32.MaxValue
                                           ? MediaStatus.EndOfData
                                           : ((preamble.BackwardPointer < mPartitionOffset)
                                              ? MediaStatus.BeginningOfData
                                              : MediaStatus.OK)));

            if (returnStatus == MediaStatus.OK)
            {
                mFileIo.Seek (prevRecordPtr (preamble), true);
            }

            return returnStatus;
        }
    }
}
