/*
 * Wraps a BinaryDescriptor with the number of the list it came from and an index offset, and
 * exposes read-only views of the descriptor's fields. The properties read through to the wrapped
 * object on every access, so later changes to it, such as Count or StartByte, show up here.
 */
namespace Domain
{
    public class BinaryListDescriptor
    {
        private int mIndexOffset;
        private int mListNumber;
        private BinaryDescriptor mBinaryDescriptor;

        public BinaryListDescriptor( int listNumber, int indexOffset, BinaryDescriptor desc )
        {
            mIndexOffset = indexOffset;
            mListNumber = listNumber;
            mBinaryDescriptor = desc;
        }

        public int StartByte { get { return mBinaryDescriptor.StartByte; } }
        public int ByteCount { get { return mBinaryDescriptor.ByteCount; } }
        /// <summary>
        /// Returns the descriptor's DisplayTitle, count comment included, rather than its plain
        /// Title.
        /// </summary>
        public string Title { get { return mBinaryDescriptor.DisplayTitle; } }
        public string HexData { get { return mBinaryDescriptor.HexData; } }
        public string TextData { get { return mBinaryDescriptor.TextData; } }
        public string RawTitle { get { return mBinaryDescriptor.RawTitle; } }
        public string DisplayTitle { get { return mBinaryDescriptor.DisplayTitle; } }
        public int Count { get { return mBinaryDescriptor.Count; } }
        public bool DetailView { get { return mBinaryDescriptor.DetailView; } }
        public bool Truncated { get { return mBinaryDescriptor.Truncated; } }
        public int Occurrance { get { return mBinaryDescriptor.Occurrance; } }
        public int IndexOffset { get { return mIndexOffset; } }
        public int ListNumber { get { return mListNumber; } }
        public BinaryDescriptor BinaryDescriptor { get { return mBinaryDescriptor; } }
    }
}
