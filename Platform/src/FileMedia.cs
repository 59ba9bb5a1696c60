/*
 * Walks a flat file of length-prefixed records through FileIo, each record starting with a 4-byte
 * size that counts its own four bytes. StartOfData checks the file's first byte and must run
 * before reading; NextRecord skips a record by its size, and the two ReadRecord forms copy one
 * record while the position moves on to the next. ReadHeader peeks without moving, and named
 * bookmarks save and restore absolute stream positions.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;

using Domain;

namespace Platform
{
    public class FileMedia : MediaInterface
    {
        public const byte TdrIdentifyingByte = (byte)0xC0;

        private FileIo mFileIo;
        private Dictionary<string, long> mBookmarks = new Dictionary<string,long>();

        public FileMedia(FileIo fileIo)
        {
            mFileIo = fileIo;
        }

        public void StartOfData()
        {
            // Throws unless the first byte's upper four bits match TdrIdentifyingByte; an empty or
            // one-byte file fails because the unread buffer stays zero. On success the position is
            // left at offset 2, just after the two bytes read.
            byte[] temp = new byte[2];

            mFileIo.Seek(0,true);
            mFileIo.Read(temp, 0, 2);
            if((temp[0] & 0xF0) != TdrIdentifyingByte)
            {
                throw new ApplicationException("File is not a TDR file");
            }
        }
        public void EndOfData()
        {
            mFileIo.Seek(mFileIo.GetLength(), true);
        }
        public long GetPosition()
        {
            return mFileIo.GetPosition();
        }
        public void SetPosition(long position)
        {
            mFileIo.Seek(position,true);
        }

        public MediaStatus NextRecord()
        {
            MediaStatus returnStatus = MediaStatus.OK;

            long position = mFileIo.GetPosition();

            byte[] record = new byte[4];
            int count = mFileIo.Read(record, 0,4);
            if (count == 4)
            {
                uint size = ConversionUtil.GetUint(record, 0);
                // Skips by the size field, which includes its own four bytes: a record at 100 with
                // size 24 moves the position from 104 to 124, which must equal 100 + 24 or the
                // record is reported corrupt.
                mFileIo.Seek(size-4, false);
                if (mFileIo.GetPosition() != position + size)
                {
                    returnStatus = MediaStatus.DataCorruption;
                }
            }
            else
            {
                returnStatus = MediaStatus.EndOfData;
            }

            return returnStatus;
        }

        public MediaStatus PreviousRecord()
        {
            throw new NotImplementedException("PreviousRecord");
        }

        public void SetBookmark(string name)
        {
            // A repeated name overwrites the earlier position.
            if (mBookmarks.Keys.Contains(name))
            {
                mBookmarks[name] = mFileIo.GetPosition();
            }
            else
            {
                mBookmarks.Add(name,mFileIo.GetPosition());
            }
        }

        public bool GotoBookmark(string name)
        {
            bool returnStatus = false;
            if (mBookmarks.Keys.Contains(name))
            {
                mFileIo.Seek(mBookmarks[name], true);
                returnStatus = true;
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
            // A full read is undone by seeking back headerSize bytes, leaving the position
            // unchanged; a short read returns false with the position moved on by the bytes read.
            int count = mFileIo.Read(buffer, offset, headerSize);
            if (count == headerSize)
            {
                returnStatus = true;
                mFileIo.Seek(-headerSize,false);
            }
            return returnStatus;
        }
        public int ReadRecord(byte[] buffer, int offset)
        {
            uint length = 0;

            int count = mFileIo.Read(buffer, offset, 4);

            if (count == 4)
            {
                length = ConversionUtil.GetUint(buffer, offset);
                // Accepts only sizes from 4 up to the space left after offset: with a 100-byte
                // buffer and offset 10, a size of 90 is read and 91 returns 0, with the 4 size
                // bytes already consumed.
                if (length >= 4 && length <= (long)buffer.Length - offset)
                {
                    count = mFileIo.Read(buffer, offset+4, (int)length - 4);
                    // Returns the body bytes actually read plus the 4-byte prefix, or 0 when
                    // nothing followed the prefix.
                    length = (count > 0 ? (uint)count + 4 : 0);
                }
                else
                {
                    length = 0;
                }
            }

            return (int)length;
        }
        public MediaRecord ReadRecord()
        {
            uint length = 0;
            int count = 0;
            long ioPosition = 0;
            byte[] temp = new byte[4];
            byte[] record = null;
            MediaRecord mediaRecord = new MediaRecord();
            MediaStatus retStatus = MediaStatus.OK;

            // Errors are stored on the returned MediaRecord instead of being thrown; DataBuffer
            // stays null when the last read returned nothing, and DataBufferOffset holds where the
            // size prefix began.
            try
            {

                ioPosition = mFileIo.GetPosition();
                count = mFileIo.Read(temp, 0, 4);

                if (count == 4)
                {
                    length = ConversionUtil.GetUint(temp, 0);

                    record = new byte[length];
                    Buffer.BlockCopy(temp, 0, record, 0, 4);
                    count = mFileIo.Read(record, 4, (int)length - 4);
                }
                else
                {
                    retStatus = MediaStatus.EndOfData;
                }
            }
            catch (Exception e)
            {
                mediaRecord.AddException(e);
            }
            finally
            {
                mediaRecord.DataBuffer = (count > 0 ? record : null);
                mediaRecord.Status = retStatus;
                mediaRecord.DataBufferOffset = ioPosition;
            }
            return mediaRecord;
        }

    }
}
