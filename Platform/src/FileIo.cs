/*
 * Adapts a FileStream to IoInterface by forwarding each call to the one stream passed in, so every
 * method shares and moves that stream's single position.
 */
using System.IO;

namespace Platform
{
    public class FileIo : IoInterface
    {
        protected FileStream mFileStream;

        public FileIo(FileStream fileStream)
        {
            mFileStream = fileStream;
        }
		public long Length
		{
			get { return mFileStream.Length; }
		}
		public long Position
		{
			get 
			{
				return mFileStream.Position;
			}
			set 
			{
				mFileStream.Position = value;
			}
		}

        public void Close()
        {
			mFileStream.Close();
        }
		/// <summary>
		/// Reports new only when the stream holds no bytes at all.
		/// </summary>
		public bool IsNew()
		{
			return (mFileStream.Length == 0);
		}
		public void Initialize()
		{
		}
		public int Read(byte[] buffer, int bufferOffset, int count)
		{
			return mFileStream.Read(buffer, bufferOffset, count);
		}
        /// <summary>
        /// Absolute read: sets the position first, leaving it just past the bytes read.
        /// </summary>
        public int Read(byte[] buffer, int bufferOffset, long ioPosition, int count)
        {
            mFileStream.Position = ioPosition;
            return mFileStream.Read(buffer, bufferOffset, count);
        }
        public void Write(byte[] buffer, int offset, int count)
		{
			mFileStream.Write(buffer, offset, count);
		}
        /// <summary>
        /// Writes at position and returns through it the offset just past the written bytes, ready
        /// for the next call.
        /// </summary>
        public void Write(byte[] buffer, int offset, ref long position, int count)
        {
            mFileStream.Position = position;
            Write(buffer, offset, count);
            position = mFileStream.Position;
        }

        public long GetPosition()
		{
			return mFileStream.Position;
		}
		public long GetLength()
		{
			return mFileStream.Length;
		}
		/// <summary>
		/// fromStart makes ioPosition absolute; otherwise it is relative to the current position,
		/// so a negative value rewinds.
		/// </summary>
		public void Seek(long ioPosition, bool fromStart)
		{
			if (fromStart)
			{
				mFileStream.Position = ioPosition;
			}
			else
			{
				mFileStream.Seek(ioPosition, SeekOrigin.Current);
			}
		}
		public void Flush()
		{
			mFileStream.Flush();
		}
    }
}
