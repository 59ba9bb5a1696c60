/*
 * Byte-level storage contract used by the media layers; the overloads taking a position act
 * absolutely, the others at the current position.
 */
namespace Platform
{
    public interface IoInterface
    {
        void Initialize();
        int Read(byte[] buffer, int bufferOffset, int count);
        int Read(byte[] buffer, int bufferOffset, long ioPosition, int count);
        void Write(byte[] buffer, int bufferOffset, int count);
        void Write(byte[] buffer, int bufferOffset, ref long ioPosition, int count);
        long GetPosition();
        long GetLength();
        void Seek(long ioPosition, bool fromStart);
        void Flush();
    }
}
