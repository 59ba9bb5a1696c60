/*
 * Declares COM interop types for the Windows Media Format profile API: writer statistics, write
 * flags, a version enum, and the profile manager, language, stream config and stream list
 * interfaces. Every method uses PreserveSig, so it returns the HRESULT as an int instead of
 * throwing, and callers must check it themselves. Method order in each interface is the native
 * vtable order; moving or inserting a method sends calls to the wrong slot.
 */
namespace DirectX.Capture
{
    using System;
    using System.Text;
    using System.Runtime.InteropServices;
    /// <summary>
    /// Pack=2 aligns fields on 2-byte boundaries so the managed layout lines up with the native
    /// one: four 64-bit counters followed by six 32-bit rates.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack=2)]
    public struct WriterStatistics
	{
		public long qwSampleCount;
		public long qwByteCount;
		public long qwDroppedSampleCount;
		public long qwDroppedByteCount;
		public int dwCurrentBitrate;
		public int dwAverageBitrate;
		public int dwExpectedBitrate;
		public int dwCurrentSampleRate;
		public int dwAverageSampleRate;
		public int dwExpectedSampleRate;
	}
    /// <summary>
    /// A [Flags] enum whose values are bits that can be combined, e.g. CleanPoint | DataLoss is 5.
    /// </summary>
    [Flags]
    public enum WriteFlags
    {
        None = 0,
        CleanPoint = 0x00000001,
        DisContinuity = 0x00000002,
        DataLoss = 0x00000004,
    }
    public enum WMVersion : int
    {
        V4_0 = 0x00040000,
        V7_0 = 0x00070000,
        V8_0 = 0x00080000,
        V9_0 = 0x00090000
    }
    /// <summary>
    /// An interface declared InterfaceIsIUnknown does not get its base interface's methods into its
    /// own vtable under .NET interop, so the base methods are declared again with new, in the
    /// base's order, to fill the first slots.
    /// </summary>
    [ComImport,
    InterfaceType(ComInterfaceType.InterfaceIsIUnknown),
    Guid("7A924E51-73C1-494D-8019-23D37ED9B89A")]
	public interface IWMProfileManager2 : IWMProfileManager
	{
        //  Override the base interface method declarations
		[PreserveSig]
		new int CreateEmptyProfile([In] WMVersion dwVersion, out IWMProfile ppProfile);

		[PreserveSig]
		new int LoadProfileByID([In, MarshalAs(UnmanagedType.LPStruct)] Guid guidProfile, out IWMProfile ppProfile);

		[PreserveSig]
		new int LoadProfileByData([In] string pwszProfile, out IWMProfile ppProfile);

		/// <summary>
		/// The StringBuilder needs capacity for at least pdwLength characters, and because
		/// pdwLength is passed by ref the native side can write a length back.
		/// </summary>
		[PreserveSig]
		new int SaveProfile([In] IWMProfile pIWMProfile, [Out] StringBuilder pwszProfile, ref int pdwLength);

		[PreserveSig]
		new int GetSystemProfileCount(out int pcProfiles);

		[PreserveSig]
		new int LoadSystemProfile([In] int dwProfileIndex, out IWMProfile ppProfile);

		[PreserveSig]
		new int GetSystemProfileVersion(out WMVersion pdwVersion);

		[PreserveSig]
		new int SetSystemProfileVersion(WMVersion dwVersion);
	};

    [ComImport,
    InterfaceType(ComInterfaceType.InterfaceIsIUnknown),
    Guid("BA4DCC78-7EE0-4AB8-B27A-DBCE8BC51454")]
    public interface IWMProfileManagerLanguage
    {
        [PreserveSig]
        int GetUserLanguageID(out short wLangID);

        [PreserveSig]
        int SetUserLanguageID(short wLangID);
    }
    [ComImport,
    InterfaceType(ComInterfaceType.InterfaceIsIUnknown),
    Guid("96406BDC-2B2B-11D3-B36B-00C04F6108FF")]
	public interface IWMStreamConfig
	{
		[PreserveSig]
		int GetStreamType(out Guid pguidStreamType);

		[PreserveSig]
		int GetStreamNumber(out short pwStreamNum);

		[PreserveSig]
		int SetStreamNumber(
			[In] short wStreamNum);

		[PreserveSig]
		int GetStreamName(
			[Out] StringBuilder pwszStreamName,
			ref short pcchStreamName);

		[PreserveSig]
		int SetStreamName(
			[In] string pwszStreamName);

		[PreserveSig]
		int GetConnectionName(
			[Out] StringBuilder pwszInputName,
			ref short pcchInputName);

		[PreserveSig]
		int SetConnectionName(
			[In] string pwszInputName);

		[PreserveSig]
		int GetBitrate(
			out int pdwBitrate);

		[PreserveSig]
		int SetBitrate(
			[In] int pdwBitrate);

		[PreserveSig]
		int GetBufferWindow(
			out int pmsBufferWindow);

		[PreserveSig]
		int SetBufferWindow(
			[In] int msBufferWindow);
	}

    [ComImport,
    InterfaceType(ComInterfaceType.InterfaceIsIUnknown),
    Guid("96406BDD-2B2B-11D3-B36B-00C04F6108FF")]
    public interface IWMStreamList
	{
		/// <summary>
		/// pcStreams is passed by ref; going in it should not exceed the array's length, and the
		/// call can write a count back.
		/// </summary>
		[PreserveSig]
		int GetStreams(
			[Out, MarshalAs(UnmanagedType.LPArray)] short[] pwStreamNumArray,
			ref short pcStreams);

		[PreserveSig]
		int AddStream(
			[In] short wStreamNum);

		[PreserveSig]
		int RemoveStream(
			[In] short wStreamNum);
	}
}
