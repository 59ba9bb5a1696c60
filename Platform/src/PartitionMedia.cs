/*
 * Navigates the records of one partition of a file, where every record is preceded by a 20-byte
 * preamble link carrying a status, a length and forward and backward pointers relative to the
 * partition start. Each link is decoded with PreambleLink; forward pointers step ahead, backward
 * pointers step back, and the mEndOfData latch stops reads once the end has been seen, with
 * StartOfData and GotoBookmark clearing it. ReadRecord returns the record with its link, offsets,
 * any storage gap and a list of problems instead of throwing. CircularPartition changes how the
 * start is found and how a backward-pointing link is followed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Domain;

namespace Platform
{
    public class PartitionMedia : MediaInterface
    {
        /// <summary>
        /// Size in bytes of the preamble link read before every record.
        /// </summary>
        protected const int LinkSize               = 20;
        /// <summary>
        /// A link status equal to this value in full marks the final link; the constants below name
        /// single bits within the status.
        /// </summary>
        protected const ushort StatusEndOfData     = 0xFFFF;
        protected const ushort StatusBackwardPtrWritten     = 0x0001;
        protected const ushort StatusPayloadWritten         = 0x0002;
        protected const ushort StatusForwardPtr1Written     = 0x0004;
        protected const ushort StatusForwardPtr2Written     = 0x0008;
        protected const ushort StatusPartitionWrapAround    = 0x0010;

        /// <summary>
        /// Bookmarks hold absolute stream positions, so GotoBookmark seeks to them directly without
        /// adding mPartitionStart.
        /// </summary>
        protected Dictionary<string, long> mBookmarks = new Dictionary<string, long>();

        protected FileIo mFileIo;
        protected string mFileName;
        /// <summary>
        /// Absolute file offsets bounding the partition; every link pointer is added to
        /// mPartitionStart.
        /// </summary>
        protected long mPartitionStart;
        protected long mPartitionEnd;
        /// <summary>
        /// Offset of the first record relative to mPartitionStart, taken from the descriptor and
        /// replaced by PartialPartition.
        /// </summary>
        protected long mFirstRecord;
        /// <summary>
        /// Latched once the end is reached; while set, ReadHeader and both ReadRecord forms read
        /// nothing and MoveToNextRecord reports EndOfData.
        /// </summary>
        protected bool mEndOfData;
        protected ushort mFileVersion;
        public PartitionDescriptor PartitionDescriptor { get; set; }

        /// <summary>
        /// Leaves every field unset; a subclass using it must call setCommonMembers and position
        /// the stream itself.
        /// </summary>
        public PartitionMedia()
        {

        }

        public PartitionMedia(FileIo fileIo,
                              string fileName,
                              ushort fileVersion,
                              PartitionDescriptor partitionDescriptor)
        {
            setCommonMembers(fileIo, fileName, fileVersion, partitionDescriptor);
            // Calls the virtual StartOfData, so a subclass override runs here, after
            // setCommonMembers has filled the fields it relies on.
            StartOfData();
        }

        protected void setCommonMembers(FileIo fileIo,
                                        string fileName,
                                        ushort fileVersion,
                                        PartitionDescriptor partitionDescriptor)
        {
            mFileIo = fileIo;
            mFileName = fileName;
            mPartitionStart = partitionDescriptor.PartitionStart;
            mPartitionEnd = partitionDescriptor.PartitionEnd;
            mFirstRecord = partitionDescriptor.FirstRecordOrOffset;
            mFileVersion = fileVersion;

            PartitionDescriptor = partitionDescriptor;
        }

        public virtual void StartOfData()
        {
            mEndOfData = false;
            mFileIo.Seek(mPartitionStart,true);
        }

        public void EndOfData()
        {
            // Leaves the stream at the partition end with mEndOfData latched, so later reads
            // return nothing until StartOfData or GotoBookmark.
            mFileIo.Seek(mPartitionEnd, true);
			mEndOfData = true;
        }

        public long GetPosition()
        {
            return mFileIo.GetPosition();
        }
        public void SetPosition(long position)
        {
            // Takes an offset relative to the partition start, whereas GetPosition returns the
            // absolute stream position; a value from GetPosition needs mPartitionStart subtracted
            // before it is passed here.
            mFileIo.Seek(mPartitionStart + position, true);
        }
        /// <summary>
        /// Turns the link's forward pointer, relative to the partition start, into an absolute file
        /// offset; subclasses override it where pointers use another base.
        /// </summary>
        protected virtual long nextRecordPtr(PreambleLink preambleLink)
        {
            return mPartitionStart + preambleLink.ForwardPointer;
        }
        protected virtual long prevRecordPtr(PreambleLink preambleLink)
        {
            return mPartitionStart + preambleLink.BackwardPointer;
        }

        public MediaStatus NextRecord()
        {
            long ioPosition = mFileIo.GetPosition();

            MediaStatus returnStatus = MediaStatus.OK;

            // Treat a failure to read link data as endOfData
            byte[] link = new byte[LinkSize];
            // A full link is followed; zero bytes means the stream ended cleanly, while a partial
            // link is reported as corruption with the position moved by the bytes read.
            int count = mFileIo.Read(link,0,LinkSize);

            if (count == LinkSize)
            {
                returnStatus = MoveToNextRecord(link);
                if (returnStatus != MediaStatus.OK)
                {
                    // A non-OK result puts the stream back at the start of this link, so the
                    // caller stays on the same record; an exception from MoveToNextRecord
                    // propagates with the stream just past the link.
                    mFileIo.Seek(ioPosition, true);
                }
            }
            else if (count == 0)
            {
                returnStatus = MediaStatus.EndOfData;
            }
            else
            {
                returnStatus = MediaStatus.DataCorruption;
            }

            return returnStatus;
        }

        /// <summary>
        /// Decides from an already-read link where the next record is and seeks there. The end is
        /// reached when mEndOfData is already set, when the status is all ones, or when neither
        /// forward-pointer bit is set and both pointers are all ones. Neither bit set with any
        /// other pointer values, or a written link whose chosen forward pointer is all ones, throws
        /// ApplicationException.
        /// </summary>
        protected MediaStatus MoveToNextRecord(byte[] link)
        {
            MediaStatus returnStatus = MediaStatus.OK;

            PreambleLink preamble = new PreambleLink(link);
            bool fwdPtr1Written = preamble.ForwardPtr1Written;
            bool fwdPtr2Written = preamble.ForwardPtr2Written;

            // CDR001670 Modify check below to detect end of data by status field in link
            if (!mEndOfData && (preamble.Status != StatusEndOfData))
            {
                // CDR001670 Modify value of fwdPtrs checked below since explicit value 0xFFFFFFFF 
                //           shouldn't be written by recorder anymore
                if (!fwdPtr1Written && !fwdPtr2Written)
                {
                    // Data corruption - link shouldn't be completely empty (except for final link)
                    if (preamble.ForwardPointer1 == UInt32.MaxValue &&
                        preamble.ForwardPointer2 == UInt32.MaxValue)
                    {
                        mEndOfData = true;
                        returnStatus = MediaStatus.EndOfData;
                    }
                    else
                    {
                        returnStatus = MediaStatus.DataCorruption;
                        throw new ApplicationException("Data corruption detected. Check the preamble.");
                    }
                }
                else
                {
                    if (preamble.ForwardPointer == UInt32.MaxValue)
                    {
                        // Data corruption found
                        returnStatus = MediaStatus.DataCorruption;
                        throw new ApplicationException("Data corruption detected. Check the preamble.");
                    }

                    // Only this OK path moves the stream; every end-of-data path leaves the
                    // position where the caller left it.
                    mFileIo.Seek(nextRecordPtr(preamble), true);
                    returnStatus = MediaStatus.OK;
                }
            }
            else
            {
                // End of data found - Fwd links shouldn't have changed!
                mEndOfData = true;
                returnStatus = MediaStatus.EndOfData;
            }

            return returnStatus;
        }

        public MediaStatus PreviousRecord()
        {
            // Mirrors NextRecord but follows the backward pointer; on any non-OK result after a
            // full link read the position returns to this link's start.
            long ioPosition = mFileIo.GetPosition();

            MediaStatus returnStatus = MediaStatus.OK;

            byte[] link = new byte[LinkSize];
            int count = mFileIo.Read(link,0,LinkSize);

            if (count == LinkSize)
            {
                returnStatus = MoveToPreviousRecord(link);

                if (returnStatus != MediaStatus.OK)
                {
                    mFileIo.Seek(ioPosition, true);
                }
            }
            else if (count == 0)
            {
                returnStatus = MediaStatus.EndOfData;
            }
            else
            {
                returnStatus = MediaStatus.DataCorruption;
            }

            return returnStatus;
        }

        /// <summary>
        /// A link whose first forward-pointer bit is unset counts as corrupt, an all-ones backward
        /// pointer as the end, and a computed previous offset before the partition start as
        /// BeginningOfData; only OK seeks.
        /// </summary>
        protected virtual MediaStatus MoveToPreviousRecord(byte[] link)
        {
            PreambleLink preamble = new PreambleLink(link);
            bool fwdPtr1Written = preamble.ForwardPtr1Written;

            MediaStatus returnStatus = !fwdPtr1Written
                                                      ? MediaStatus.DataCorruption
                                                      : (preamble.BackwardPointer == uint.MaxValue 
                                                         ? MediaStatus.EndOfData
                                                         : ((prevRecordPtr(preamble) < mPartitionStart)
                                                            ? MediaStatus.BeginningOfData
                                                            : MediaStatus.OK));

            if (returnStatus == MediaStatus.OK)
            {
                mFileIo.Seek(prevRecordPtr(preamble), true);
            }

            return returnStatus;
        }

        /// <summary>
        /// A repeated name overwrites the earlier position.
        /// </summary>
        public void SetBookmark(string name)
        {
            if (mBookmarks.Keys.Contains(name))
            {
                mBookmarks[name] = mFileIo.GetPosition();
            }
            else
            {
                mBookmarks.Add(name, mFileIo.GetPosition());
            }
        }

        public bool GotoBookmark(string name)
        {
            bool returnStatus = false;
            if (mBookmarks.Keys.Contains(name))
            {
                mFileIo.Seek(mBookmarks[name], true);
                returnStatus = true;
                // Clears the end latch so reading can resume from the saved position, even one
                // taken after the end was reached.
                mEndOfData = false;
            }

            return returnStatus;
        }

        public void WriteRecord(byte[] buffer, int offset, int size)
        {
            throw new NotImplementedException("WriteRecord");
        }

        public bool ReadHeader(byte[] buffer, int offset, int headerSize)
        {
            bool returnStatus = false;

            // Reads nothing once mEndOfData is set. When the link's StatusPayloadWritten bit is
            // clear, headerSize bytes after the link are copied; when it is set, the record is
            // skipped through MoveToNextRecord and true is returned with the buffer left unfilled.
            if (!mEndOfData)
            {
                // 1.) Read preamble link
                byte[] link = new byte[LinkSize];
                int count = mFileIo.Read(link, 0, LinkSize);
                PreambleLink preambleLink = new PreambleLink (link);

                if ((preambleLink.Status != PartitionMedia.StatusEndOfData) && (count == LinkSize))
                {
                    // 2.) Read header
                    if ((preambleLink.Status & StatusPayloadWritten) == 0)
                    {
                        count = mFileIo.Read(buffer, offset, headerSize);
                        // On a full header read the stream is rewound by headerSize plus LinkSize,
                        // back to the link start, so a later ReadRecord reads this same record.
                        if (count == headerSize)
                        {
                            returnStatus = true;
                            // 3.) Rewind back to beginning of record
                            mFileIo.Seek(-headerSize - LinkSize, false);
                        }
                    }
                    else
                    {
                        // Detect that this must be a restart record getting skipped because payload update status is not set
                        if (MoveToNextRecord(link) == MediaStatus.OK)
                        {
                            returnStatus = true;
                    }
                }
            }
            }

            return returnStatus;
        }
        public int ReadRecord(byte[] buffer, int offset)
        {
            // Copies one record into buffer after its link, using the size prefix only if it is at
            // least 4 and fits in the space after offset, otherwise returning 0. Whatever that
            // check decides, MoveToNextRecord then follows the forward pointer, so the next call
            // starts on the next link; a record whose StatusPayloadWritten bit is set is skipped
            // with 0 returned, and exceptions from MoveToNextRecord propagate.
            uint length = 0;
            byte[] link = null;

            if (!mEndOfData)
            {
            // 1.) Read preamble link
            link = new byte[LinkSize];
            mFileIo.GetPosition ();
            int count = mFileIo.Read(link, 0, LinkSize);
            PreambleLink preambleLink = new PreambleLink (link);

            if ((preambleLink.Status != PartitionMedia.StatusEndOfData) && (count == LinkSize))
            {
                if ((preambleLink.Status & StatusPayloadWritten) == 0)
                {
					// 3.) Read header if complete flag is set, else move to next record
					count = mFileIo.Read(buffer, offset, 4);
					if (count == 4)
					{
						length = ConversionUtil.GetUint(buffer, offset);

						if (length >= 4 && length <= (long)buffer.Length - offset)
						{
							count = mFileIo.Read(buffer, offset + 4, (int)length - 4);
							// The result counts the 4 prefix bytes: a body read returning 36 bytes
							// yields 40.
							length = (count > 0 ? (uint)count + 4 : 0);
						}
						else
						{
							length = 0;
						}
					}
				}

                // 4.) Point to next record
                MoveToNextRecord(link);
            }
        }

            return (int)length;
        }

        public MediaRecord ReadRecord ()
        {
            // Reads a link and the record after it into a MediaRecord, checks the record against
            // the link, and leaves the stream on the next record when the forward pointer allows.
            // linkOffset is where the link starts and ioPosition where the record data starts;
            // both, with the raw link, are stored in finally, so they are set even after a caught
            // exception.
            uint length = 0;
            int count = 0;
            long ioPosition = 0;
            byte[] record = null;
            long linkOffset = 0;
            byte[] link = null;

            MediaRecord mediaRecord = new MediaRecord(mFileName);
            MediaStatus retStatus = MediaStatus.OK;

            try
            {
                if (!mEndOfData)
                {
                    byte[] temp = new byte[4];

                    // 1.) Read preamble link
                    link = new byte[LinkSize];
                    linkOffset = mFileIo.GetPosition ();
                    count = mFileIo.Read(link, 0, LinkSize);
                    ioPosition = mFileIo.GetPosition ();
                    PreambleLink preambleLink = new PreambleLink (link);

                    if ((preambleLink.Status != PartitionMedia.StatusEndOfData) && (count == LinkSize))
                    {
                        if ((preambleLink.Status & StatusPayloadWritten) == 0)
                        {
                        // 3.) Read header if complete flag is set, else move to next record
                        count = mFileIo.Read(temp, 0, 4);
                        if (count == 4)
                        {
                            length = ConversionUtil.GetUint(temp, 0);

                            // The header length from the first 4 bytes is compared with the link's
                            // Length in this order: a zero link length is corruption and marks the
                            // partition corrupt; a header longer than the link is cut to the link
                            // length; a header under 28 falls back to the link length; a shorter
                            // header is trusted; equal lengths read cleanly. Each mismatch adds a
                            // note but still returns the bytes.
                            if (preambleLink.Length == 0)
                            {
                                retStatus = MediaStatus.DataCorruption;
                                PartitionDescriptor.IsCorrupt = true;
                                mediaRecord.AddException(new ApplicationException(string.Format("The preamble length is 0.  The {0} partition is corrupt. Preamble link status is 0x{1:X8}",
                                                                                                PartitionDescriptor.PartitionName, preambleLink.Status)));
                            }
                            else if (length > preambleLink.Length)
                            {
                                record = new byte[preambleLink.Length];
                                Buffer.BlockCopy(temp, 0, record, 0, 4);
                                count = mFileIo.Read(record, 4, (int)preambleLink.Length - 4);
                                mediaRecord.AddException(new ApplicationException(string.Format("Header length ({0}) is greater than preamble length ({1}). Only {1} bytes read.",
                                                                                                   length, preambleLink.Length)));
                            }
                            else if (length < 28)
                            {
                                record = new byte[preambleLink.Length];
                                Buffer.BlockCopy(temp, 0, record, 0, 4);
                                count = mFileIo.Read(record, 4, (int)preambleLink.Length - 4);
                                mediaRecord.AddException(new ApplicationException(string.Format("Header length ({0}) is less than the minimum possible record length of {1}. Preamble length ({2}) bytes read instead.",
                                                                                                length, 28, preambleLink.Length)));
                            }
                            else if (length > 0 && length < preambleLink.Length)
                            {
                                // Example: link length 100 and header length 60 read 60 bytes; if
                                // the forward pointer lands right after the 100 bytes, the 40 left
                                // over become the storage gap read below.
                                record = new byte[length];
                                Buffer.BlockCopy(temp, 0, record, 0, 4);
                                count = mFileIo.Read(record, 4, (int)length - 4);
                                mediaRecord.AddException  (new ApplicationException (string.Format ("Header length ({0}) is less than preamble length ({1}). Only {0} bytes read.",
                                                                            length, preambleLink.Length)));
                            }
                            else if (length > 0)
                            {
                                record = new byte[length];
                                Buffer.BlockCopy (temp, 0, record, 0, 4);
                                count = mFileIo.Read (record, 4, (int)length - 4);
                            }
                            else	// length == 0
                            {
                                retStatus = MediaStatus.IndexOutOfRange;
                                record = new byte[preambleLink.Length];
                                Buffer.BlockCopy(temp, 0, record, 0, 4);
                                count = mFileIo.Read(record, 4, (int)preambleLink.Length - 4);
                                mediaRecord.AddException(new ApplicationException(string.Format("Header length is 0. Preamble length ({0}) bytes were read.", preambleLink.Length)));
                                }
                            }
                        }
                        else	// !preambleLink.PayloadWritten
                        {
                            // With the StatusPayloadWritten bit set, the whole link length is read
                            // from the data start without splitting off a size prefix, and the
                            // result is flagged IndexOutOfRange.
                            retStatus = MediaStatus.IndexOutOfRange;
                            record = new byte[preambleLink.Length];
                            count = mFileIo.Read(record, 0, (int)preambleLink.Length);
                            mediaRecord.AddException(new ApplicationException(string.Format("The preamble payload written status is false. Preamble length ({0}) bytes were read, but the data may be invalid or stale.",
                                                                                            preambleLink.Length)));
						}

                        // Identify a gap in storage
                        mediaRecord.OffsetAfterRead = mFileIo.GetPosition ();
                        // OffsetAfterRead is where the stream stands after the record bytes; the
                        // checks below compare it with the forward pointer to reach the next
                        // record. An all-ones pointer means there is no next record and is
                        // reported as FileEnd.
                        if (preambleLink.ForwardPointer == uint.MaxValue)
                        {
                            retStatus = MediaStatus.FileEnd;
                        }
                        else if ((mPartitionStart + (long) preambleLink.ForwardPointer) < linkOffset)
                        {
                            // Pointing backward means trouble unless partition ends up circular
                            HandlePointingBack(link, mediaRecord, preambleLink);
                        }
                        else if (nextRecordPtr(preambleLink) >= mPartitionEnd)
                        {
                            mediaRecord.AddException(new Exception(string.Format("Forward pointer (0x{0:X8}) points past the end of the partition (0x{1:X8})",
                                                                                 nextRecordPtr(preambleLink), mPartitionEnd)));
                            retStatus = MediaStatus.DataCorruption;
                        }
						else if (nextRecordPtr(preambleLink) > mFileIo.Length)
						{
							mediaRecord.AddException(new Exception(String.Format("Forward pointer (0x{0:X8}) points past the end of the file (0x{1:X8})",
                                                                                 nextRecordPtr(preambleLink), mFileIo.Length)));
							retStatus = MediaStatus.DataCorruption;
						}
                        else if (mediaRecord.OffsetAfterRead < nextRecordPtr(preambleLink))
                        {
                            // Bytes between the end of this record and the next link are read into
                            // GapBuffer, which also moves the stream onto the next link.
                            mediaRecord.HasStorageGap = true;
                            long gapSize = nextRecordPtr(preambleLink) - mediaRecord.OffsetAfterRead;
                            mediaRecord.GapBuffer = new byte[gapSize];

                            count = mFileIo.Read(mediaRecord.GapBuffer, 0, (int)gapSize);
                        }
                        else if (mediaRecord.OffsetAfterRead > nextRecordPtr(preambleLink))
                        {
                            mediaRecord.AddException(new Exception(String.Format("End of record (0x{0:X8}) is written past the start of the next record (0x{1:X8})",
                                                                                 mediaRecord.OffsetAfterRead, nextRecordPtr(preambleLink))));
                            // A record running past the next link's start is noted and the stream
                            // is put back at that next record.
                            mFileIo.Position = mPartitionStart + preambleLink.ForwardPointer;
                        }

                        // Checked after the pointer tests, so a record overrunning the partition
                        // end reports DataCorruption whatever they decided.
                        if (mediaRecord.OffsetAfterRead > mPartitionEnd)
                        {
                            mediaRecord.AddException(new Exception(string.Format("End of record (0x{0:X8}) is written past the end of the partition (0x{1:X8})",
                                                                                 mediaRecord.OffsetAfterRead, mPartitionEnd)));
                            retStatus = MediaStatus.DataCorruption;
                        }
                    }
                    else
                    {
                        // A short link or an all-ones status lands here; only the status separates
                        // EndOfData from corruption, and mEndOfData is not latched.
                        retStatus = (preambleLink.Status == StatusEndOfData ? MediaStatus.EndOfData : MediaStatus.DataCorruption);
                    }
                }
                else
                {
                    retStatus = MediaStatus.EndOfData;
                }
            }
            catch (Exception e)
            {
                // Exceptions from reading or from HandlePointingBack are stored on the record
                // instead of propagating.
                mediaRecord.AddException(e);
            }
            finally
            {
                mediaRecord.Partition = PartitionDescriptor;
                // DataBuffer is null when the last read returned no bytes.
                mediaRecord.DataBuffer = (count > 0 ? record : null);
                mediaRecord.Status = retStatus;
                mediaRecord.DataBufferOffset = ioPosition;
                mediaRecord.MediaLink = link;
                mediaRecord.MediaLinkOffset = linkOffset;
            }
            return mediaRecord;
        }

        /// <summary>
        /// Handles a forward pointer that points backward. In a non-circular partition
        /// this is reported as an error on the record.
        /// </summary>
        protected virtual void HandlePointingBack(byte[] link, MediaRecord mediaRecord, PreambleLink preambleLink)
        {
            // The stream is left where the record ended.
            mediaRecord.AddException(new ApplicationException(string.Format("The forward pointer ({0:X8}) is pointing backward in a non-circular partition", preambleLink.ForwardPointer)));
        }

    }

    /// <summary>
    /// Partition read as a ring: its start of data comes from the file version or a footer value,
    /// and a forward pointer that points backward is followed instead of reported.
    /// </summary>
    public class CircularPartition : PartitionMedia
    {
        public CircularPartition(FileIo fileIo,
                                 string fileName,
                                 ushort fileVersion,
                                 PartitionDescriptor partitionDescriptor)
            : base(fileIo, fileName, fileVersion, partitionDescriptor)
        {

        }

        public override void StartOfData()
        {
            mEndOfData = false;

            // Old recorders only. Initialize by setting the position to the end offset and read the last 4 bytes
            // of the partition preamble in the footer. That should be the offset of the first record where
            // recording begins after a fresh wipe
            if (mFileVersion > 0)
            {
                // Files with a nonzero version take the first record's offset from the descriptor,
                // relative to the partition start.
                mFileIo.Seek(mPartitionStart + mFirstRecord, true);
            }
            else
            {
                // Version 0: the last 4 bytes before mPartitionEnd hold the first record's offset
                // relative to the partition start, so a stored 0x200 with start 0x1000 seeks to
                // 0x1200; an all-ones value or a short read latches mEndOfData so nothing is read.
                mFileIo.Seek(mPartitionEnd,true);
                mFileIo.Seek(-4,false);

                byte[] buffer = new byte[4];

                int count = mFileIo.Read(buffer, 0, 4);
                if (count == 4)
                {
                    uint newPostion = ConversionUtil.GetUint(buffer, 0);
                    if (newPostion != UInt32.MaxValue)
                    {
                        mFileIo.Seek(mPartitionStart + newPostion, true);
                    }
                    else
                    {
                        mEndOfData = true;
                    }
                }
                else
                {
                    mEndOfData = true;
                }
            }
        }

        /// <summary>
        /// MoveToNextRecord seeks to the pointed-to record so reading wraps around the partition;
        /// its status is ignored and any exception it throws is caught by ReadRecord.
        /// </summary>
        protected override void HandlePointingBack(byte[] link, MediaRecord mediaRecord, PreambleLink preambleLink)
        {
            // Cleanly handle the boundary pointing issue for a circular partition.
            MoveToNextRecord(link);
        }

    }
}
