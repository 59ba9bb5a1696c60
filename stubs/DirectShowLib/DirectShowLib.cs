// Plain stand-in for the DirectShowLib wrapper of Windows DirectShow, which no registry serves:
// only the types and members that the webcam recorder (018 Messenger/WebcamSdk) names. There is no
// DirectShow here: the device enumerator finds no capture devices, and creating a filter graph
// fails as it does on a machine where the classes are not registered, so the recorder reports that
// it cannot start.
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace DirectShowLib
{
    public static class FilterCategory
    {
        public static readonly Guid VideoInputDevice = new Guid("860bb310-5d01-11d0-bd3b-00a0c911ce86");
        public static readonly Guid AudioInputDevice = new Guid("33d9a762-90c8-11d0-bd43-00a0c911ce86");
    }

    public static class PinCategory
    {
        public static readonly Guid Capture = new Guid("fb6c4281-0353-11d1-905f-0000c0cc16ba");
        public static readonly Guid Preview = new Guid("fb6c4282-0353-11d1-905f-0000c0cc16ba");
    }

    public static class MediaType
    {
        public static readonly Guid Video = new Guid("73646976-0000-0010-8000-00aa00389b71");
        public static readonly Guid Audio = new Guid("73647561-0000-0010-8000-00aa00389b71");
    }

    public static class MediaSubType
    {
        public static readonly Guid Asf = new Guid("3db80f90-9412-11d1-aded-0000f8754b99");
    }

    public enum OABool
    {
        False = 0,
        True = -1
    }

    [Flags]
    public enum WindowStyle
    {
        Child = 0x40000000,
        ClipChildren = 0x02000000
    }

    [Flags]
    public enum VideoControlFlags
    {
        None = 0,
        FlipHorizontal = 0x0001,
        FlipVertical = 0x0002
    }

    /// <summary>
    /// A capture device as the system device enumerator lists it.
    /// </summary>
    public class DsDevice
    {
        public string Name { get; }
        public IMoniker Mon { get; }

        public DsDevice(IMoniker moniker, string name)
        {
            Mon = moniker;
            Name = name;
        }

        /// <summary>
        /// No DirectShow capture devices exist here, so every category is empty.
        /// </summary>
        public static DsDevice[] GetDevicesOfCat(Guid filterCategory)
        {
            return new DsDevice[0];
        }
    }

    public static class DsError
    {
        public static void ThrowExceptionForHR(int hr)
        {
            if (hr < 0)
                Marshal.ThrowExceptionForHR(hr);
        }
    }

    public static class DsUtils
    {
        public static void FreeAMMediaType(AMMediaType mediaType)
        {
            if (mediaType != null && mediaType.formatPtr != IntPtr.Zero)
            {
                Marshal.FreeCoTaskMem(mediaType.formatPtr);
                mediaType.formatPtr = IntPtr.Zero;
            }
        }
    }

    public static class DsFindPin
    {
        /// <summary>
        /// With no filters there are no pins.
        /// </summary>
        public static IPin ByCategory(IBaseFilter filter, Guid pinCategory, int index)
        {
            return null;
        }
    }

    /// <summary>
    /// Registers a graph in the running object table; nothing registers here.
    /// </summary>
    public class DsROTEntry : IDisposable
    {
        public void Dispose()
        {
        }
    }

    [StructLayout(LayoutKind.Sequential)]
    public class AMMediaType
    {
        public Guid majorType;
        public Guid subType;
        public IntPtr formatPtr;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 2)]
    public struct BitmapInfoHeader
    {
        public int Size;
        public int Width;
        public int Height;
        public short Planes;
        public short BitCount;
        public int Compression;
        public int ImageSize;
        public int XPelsPerMeter;
        public int YPelsPerMeter;
        public int ClrUsed;
        public int ClrImportant;
    }

    [StructLayout(LayoutKind.Sequential)]
    public class VideoInfoHeader
    {
        public long AvgTimePerFrame;
        public BitmapInfoHeader BmiHeader;
    }

    public interface IPin
    {
    }

    public interface IBaseFilter
    {
    }

    public interface IFileSinkFilter
    {
    }

    public interface IGraphBuilder
    {
        int AddFilter(IBaseFilter filter, string name);
    }

    public interface IMediaControl
    {
        int Run();
        int Stop();
    }

    public interface IVideoWindow
    {
        int put_Owner(IntPtr owner);
        int put_WindowStyle(WindowStyle windowStyle);
        int put_Visible(OABool visible);
        int SetWindowPosition(int left, int top, int width, int height);
    }

    public interface ICaptureGraphBuilder2
    {
        int SetFiltergraph(IGraphBuilder graphBuilder);
        int SetOutputFileName(Guid type, string fileName, out IBaseFilter filter, out IFileSinkFilter sink);
        int FindInterface(Guid category, Guid type, IBaseFilter filter, Guid interfaceId, out object found);
        int RenderStream(Guid category, Guid type, object source, IBaseFilter compressor, IBaseFilter renderer);
    }

    public interface IAMStreamConfig
    {
        int SetFormat(AMMediaType mediaType);
        int GetNumberOfCapabilities(out int count, out int size);
        int GetStreamCaps(int index, out AMMediaType mediaType, IntPtr streamConfigCaps);
    }

    public interface IAMVideoControl
    {
        int GetCaps(IPin pin, out VideoControlFlags flags);
        int SetMode(IPin pin, VideoControlFlags mode);
        int GetMode(IPin pin, out VideoControlFlags mode);
    }

    /// <summary>
    /// The filter graph manager. DirectShow is not registered here, so it cannot be created.
    /// </summary>
    public class FilterGraph
    {
        public FilterGraph()
        {
            throw new COMException("Class not registered: DirectShow filter graph", unchecked((int)0x80040154));
        }
    }

    /// <summary>
    /// The capture graph builder. DirectShow is not registered here, so it cannot be created.
    /// </summary>
    public class CaptureGraphBuilder2
    {
        public CaptureGraphBuilder2()
        {
            throw new COMException("Class not registered: DirectShow capture graph builder", unchecked((int)0x80040154));
        }
    }
}
