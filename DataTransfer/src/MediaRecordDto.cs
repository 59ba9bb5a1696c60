/*
 * Holds the media-level details of one read: source, partition, media link and its offset, gap
 * buffer, the offset after the read and a storage-gap flag, together with the exceptions raised
 * while reading. The constructor that takes a domain MediaRecord copies each of these values. It
 * takes over the record's exception list as the same list object, so exceptions added here also
 * appear in the domain record's list. Because that list may be null, the add methods create it on
 * demand and HasExceptions checks for null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Domain;

namespace DataTransfer
{
    /* Media Information such as seek position, open position, read size, etc. */
    public class MediaRecordDto : IMediaInfo
    {
        private List<Exception> mExceptionList;

        public string Source
        {
            get;
            set;
        }

        public PartitionDescriptor Partition
        {
            get;
            set;
        }

        public byte[] MediaLink
        {
            get;
            set;
        }

        public long MediaLinkOffset
        {
            get;
            set;
        }
        public byte[] GapBuffer
        {
            get;
            set;
        }

        public long OffsetAfterRead
        {
            get;
            set;
        }

        public bool HasStorageGap
        {
            get;
            set;
        }

        public List<Exception> Exceptions
        {
            get
            {
                return mExceptionList;
            }
        }

        public MediaRecordDto()
        {
            // The default constructor starts with a partition descriptor and an empty exception
            // list, so a fresh instance never has a null list.
            Partition = new PartitionDescriptor(null, false);
            mExceptionList = new List<Exception>();
        }

        public MediaRecordDto(MediaRecord mediaRecord)
            : this()
        {
            Source = mediaRecord.Source;
            Partition = mediaRecord.Partition;
            MediaLink = mediaRecord.MediaLink;
            MediaLinkOffset = mediaRecord.MediaLinkOffset;
            GapBuffer = mediaRecord.GapBuffer;
            HasStorageGap = mediaRecord.HasStorageGap;
            OffsetAfterRead = mediaRecord.OffsetAfterRead;
            // This assignment shares the reference and does not copy it. If mediaRecord.Exceptions
            // is null, the field becomes null again.
            mExceptionList = mediaRecord.Exceptions;
        }

        public bool HasExceptions
        {
            get
            {
                // The null check covers a list taken over from a MediaRecord that had none.
                return mExceptionList != null && mExceptionList.Count() > 0;
            }
        }

        public void AddException(Exception ex)
        {
            // Null exceptions are dropped silently instead of being stored.
            if (ex != null)
            {
                if (mExceptionList == null)
                {
                    mExceptionList = new List<Exception>();
                }
                mExceptionList.Add(ex);
            }
        }

        public void AddExceptions(List<Exception> exList)
        {
            if (exList != null)
            {
                if (mExceptionList == null)
                {
                    mExceptionList = new List<Exception>();
                }
                // Entries are appended as they are, so the same exception can be recorded more
                // than once.
                mExceptionList.AddRange(exList);
            }
        }
    }
}
