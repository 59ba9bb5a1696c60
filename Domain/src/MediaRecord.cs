/*
 * Carries the bytes of one read together with its status, source, partition, offsets and an
 * optional link buffer, and gathers exceptions in a list rather than throwing them. Every
 * constructor chains to the parameterless one, which creates the exception list, so Exceptions
 * starts empty rather than null.
 */
using System.Collections.Generic;
using System.Linq;

namespace Domain
{
    public class MediaRecord
    {
        public MediaStatus Status { get; set; }

        public string Source { get; set; }

        public bool HasStorageGap { get; set; }

        public PartitionDescriptor Partition { get; set; }

        public byte[] MediaLink { get; set; }

        public long MediaLinkOffset { get; set; }

        public byte[] DataBuffer { get; set; }

        public long DataBufferOffset { get; set; }

        public long OffsetAfterRead { get; set; }

        public byte[] GapBuffer { get; set; }

        private List<System.Exception> mExceptionList;

        /// <summary>
        /// Returns the live list, so entries added to it directly also count toward HasExceptions.
        /// </summary>
        public List<System.Exception> Exceptions
        {
            get { return mExceptionList; }
        }

        public MediaRecord()
        {
            mExceptionList = new List<System.Exception>();
        }

        public MediaRecord(string source)
            : this()
        {
            Source = source;
        }

        /// <summary>
        /// Chains through the four-argument constructor first, then adds the link buffer and its
        /// offset.
        /// </summary>
        public MediaRecord(PartitionDescriptor partition, byte[] dataBuffer, MediaStatus status, long dataBufferOffset, byte[] mediaLink, long mediaLinkOffset) : this(partition, dataBuffer, status, dataBufferOffset)
        {
            MediaLink = mediaLink;
            MediaLinkOffset = mediaLinkOffset;
        }

        /// <summary>
        /// Passes a null partition, so Partition stays null for records built this way.
        /// </summary>
        public MediaRecord(byte[] dataBuffer, MediaStatus status, long dataBufferOffset)
            : this(null, dataBuffer, status, dataBufferOffset)
        {
        }

        public MediaRecord(PartitionDescriptor partition, byte[] dataBuffer, MediaStatus status, long dataBufferOffset)
            : this()
        {
            Partition = partition;
            DataBuffer = dataBuffer;
            Status = status;
            DataBufferOffset = dataBufferOffset;
            HasStorageGap = false;
        }

        public bool HasExceptions
        {
            get
            {
                return mExceptionList != null && mExceptionList.Count() > 0;
            }
        }

        public void AddException(System.Exception ex)
        {
            // A null argument is ignored, so HasExceptions stays false after AddException(null) on
            // a fresh record.
            if (ex != null)
            {
                if (mExceptionList == null)
                {
                    mExceptionList = new List<System.Exception>();
                }
                mExceptionList.Add(ex);
            }
        }

        public void AddExceptions(List<System.Exception> exList)
        {
            // A null list is ignored; a non-null one is appended in order, null entries included,
            // since AddRange does not filter them the way AddException does.
            if (exList != null)
            {
                if (mExceptionList == null)
                {
                    mExceptionList = new List<System.Exception>();
                }
                mExceptionList.AddRange(exList);
            }
        }
    }
}
