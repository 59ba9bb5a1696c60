/*
 * Record-level navigation contract over a media source: positioning at start or end, stepping
 * records, bookmarks, and reading headers or whole records; implemented by FileMedia and the
 * partition classes.
 */
using Domain;

namespace Platform
{
    /// <summary>
    /// Interface to the Media Layer
    /// </summary>
    public interface MediaInterface
    {
        void StartOfData();
        void EndOfData();
        long GetPosition();
        void SetPosition(long position);
        MediaStatus NextRecord();
        MediaStatus PreviousRecord();
        void SetBookmark(string name);
        bool GotoBookmark(string name);
        void WriteRecord(byte[] buffer, int offset, int size);
        bool ReadHeader(byte[] buffer, int offset, int headerSize);
        int ReadRecord(byte[] buffer, int offset);
        MediaRecord ReadRecord();
    }
}
