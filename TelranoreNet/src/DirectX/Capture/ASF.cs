/*
 * Declares COM interop types for configuring an ASF writer filter and Windows Media profiles. Each
 * interface is IUnknown-based and identified by its Guid attribute, so a COM object is reached by
 * casting to it. Every method has PreserveSig, so it returns the native HRESULT as an int instead
 * of throwing, and callers must check that value. COM interop maps methods to native slots in
 * declaration order, so members must not be reordered. Derived interfaces redeclare their
 * inherited methods with new, ahead of their own methods.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace DirectX.Capture
{
    /// <summary>
    /// Each member has an explicit value, so reordering the members does not change the numbers.
    /// </summary>
    public enum AttrDataType
    {
        DWORD = 0,
        STRING = 1,
        BINARY = 2,
        BOOL = 3,
        QWORD = 4,
        WORD = 5,
        GUID = 6
    }

    [ComImport, Guid("45086030-F7E4-486a-B504-826BB5792A3B"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IConfigAsfWriter
    {
        [PreserveSig]
        int ConfigureFilterUsingProfileId([In] int dwProfileId);

        [PreserveSig]
        int GetCurrentProfileId(out int pdwProfileId);

        /// <summary>
        /// LPStruct on a Guid passes a pointer to the GUID rather than the value itself.
        /// </summary>
        [PreserveSig]
        int ConfigureFilterUsingProfileGuid([In, MarshalAs(UnmanagedType.LPStruct)] Guid guidProfile);

        [PreserveSig]
        int GetCurrentProfileGuid(out Guid pProfileGuid);

        [PreserveSig]
        int ConfigureFilterUsingProfile([In] IWMProfile pProfile);

        [PreserveSig]
        int GetCurrentProfile(out IWMProfile ppProfile);

        /// <summary>
        /// UnmanagedType.Bool marshals the flag as a 4-byte BOOL.
        /// </summary>
        [PreserveSig]
        int SetIndexMode([In, MarshalAs(UnmanagedType.Bool)] bool bIndexFile);

        [PreserveSig]
        int GetIndexMode([Out, MarshalAs(UnmanagedType.Bool)] out bool pbIndexFile);
    }

    
    //Profile
   

    [ComImport, Guid("96406BDB-2B2B-11D3-B36B-00C04F6108FF"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IWMProfile
    {
        [PreserveSig]
        int GetVersion(out WMVersion pdwVersion);

        /// <summary>
        /// The StringBuilder's capacity must cover pcchName; the length is passed by ref so native
        /// code can update it.
        /// </summary>
        [PreserveSig]
        int GetName([Out] StringBuilder pwszName, ref int pcchName);

        [PreserveSig]
        int SetName([In] string pwszName);

        [PreserveSig]
        int GetDescription([Out] StringBuilder pwszDescription, ref int pcchDescription);

        [PreserveSig]
        int SetDescription([In] string pwszDescription);

        [PreserveSig]
        int GetStreamCount(out int pcStreams);

        [PreserveSig]
        int GetStream([In] int dwStreamIndex, out IWMStreamConfig ppConfig);

        /// <summary>
        /// Stream numbers are 16-bit shorts, while stream indexes are ints.
        /// </summary>
        [PreserveSig]
        int GetStreamByNumber([In] short wStreamNum, out IWMStreamConfig ppConfig);

        [PreserveSig]
        int RemoveStream([In] IWMStreamConfig pConfig);

        [PreserveSig]
        int RemoveStreamByNumber([In] short wStreamNum);

        [PreserveSig]
        int AddStream([In] IWMStreamConfig pConfig);

        [PreserveSig]
        int ReconfigStream([In] IWMStreamConfig pConfig);

        [PreserveSig]
        int CreateNewStream([In, MarshalAs(UnmanagedType.LPStruct)] Guid guidStreamType, out IWMStreamConfig ppConfig);

        [PreserveSig]
        int GetMutualExclusionCount(out int pcME);

        [PreserveSig]
        int GetMutualExclusion([In] int dwMEIndex, out IWMMutualExclusion ppME);

        [PreserveSig]
        int RemoveMutualExclusion([In] IWMMutualExclusion pME);

        [PreserveSig]
        int AddMutualExclusion([In] IWMMutualExclusion pME);

        [PreserveSig]
        int CreateNewMutualExclusion(out IWMMutualExclusion ppME);
    };

    [ComImport, Guid("07E72D33-D94E-4BE7-8843-60AE5FF7E5F5"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IWMProfile2 : IWMProfile
    {
        /// <summary>
        /// Inherited members are repeated first so that the derived interface keeps the base slot
        /// layout.
        /// </summary>
        [PreserveSig]
        new int GetVersion(out WMVersion pdwVersion);

        [PreserveSig]
        new int GetName([Out] StringBuilder pwszName, ref int pcchName);

        [PreserveSig]
        new int SetName([In] string pwszName);

        [PreserveSig]
        new int GetDescription([Out] StringBuilder pwszDescription, ref int pcchDescription);

        [PreserveSig]
        new int SetDescription([In] string pwszDescription);

        [PreserveSig]
        new int GetStreamCount(out int pcStreams);

        [PreserveSig]
        new int GetStream([In] int dwStreamIndex, out IWMStreamConfig ppConfig);

        [PreserveSig]
        new int GetStreamByNumber([In] short wStreamNum, out IWMStreamConfig ppConfig);

        [PreserveSig]
        new int RemoveStream([In] IWMStreamConfig pConfig);

        [PreserveSig]
        new int RemoveStreamByNumber([In] short wStreamNum);

        [PreserveSig]
        new int AddStream([In] IWMStreamConfig pConfig);

        [PreserveSig]
        new int ReconfigStream([In] IWMStreamConfig pConfig);

        [PreserveSig]
        new int CreateNewStream([In, MarshalAs(UnmanagedType.LPStruct)] Guid guidStreamType, out IWMStreamConfig ppConfig);

        [PreserveSig]
        new int GetMutualExclusionCount(out int pcME);

        [PreserveSig]
        new int GetMutualExclusion([In] int dwMEIndex, out IWMMutualExclusion ppME);

        [PreserveSig]
        new int RemoveMutualExclusion([In] IWMMutualExclusion pME);

        [PreserveSig]
        new int AddMutualExclusion([In] IWMMutualExclusion pME);

        [PreserveSig]
        new int CreateNewMutualExclusion(out IWMMutualExclusion ppME);

        /// <summary>
        /// GetProfileID is the only new member, and it is placed after all the redeclared base
        /// slots.
        /// </summary>
        [PreserveSig]
        int GetProfileID(out Guid pguidID);
    }

    [ComImport, Guid("D16679F2-6CA0-472D-8D31-2F5D55AEE155"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IWMProfileManager
    {
        [PreserveSig]
        int CreateEmptyProfile([In] WMVersion dwVersion, out IWMProfile ppProfile);

        [PreserveSig]
        int LoadProfileByID([In, MarshalAs(UnmanagedType.LPStruct)] Guid guidProfile, out IWMProfile ppProfile);

        /// <summary>
        /// Loads a profile from its serialized text; SaveProfile writes that text into a
        /// StringBuilder sized by the ref length.
        /// </summary>
        [PreserveSig]
        int LoadProfileByData([In] string pwszProfile, out IWMProfile ppProfile);

        [PreserveSig]
        int SaveProfile([In] IWMProfile pIWMProfile, [Out] StringBuilder pwszProfile, ref int pdwLength);

        [PreserveSig]
        int GetSystemProfileCount(out int pcProfiles);

        [PreserveSig]
        int LoadSystemProfile([In] int dwProfileIndex, out IWMProfile ppProfile);
    };

    //MutualExclusion
    
    [ComImport, Guid("96406BDE-2B2B-11D3-B36B-00C04F6108FF"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IWMMutualExclusion : IWMStreamList
    {
        /// <summary>
        /// Native code fills the caller's short array, and pcStreams passes the count by ref.
        /// </summary>
        [PreserveSig]
        new int GetStreams([Out, MarshalAs(UnmanagedType.LPArray)] short[] pwStreamNumArray, ref short pcStreams);

        [PreserveSig]
        new int AddStream([In] short wStreamNum);

        [PreserveSig]
        new int RemoveStream([In] short wStreamNum);

        /// <summary>
        /// Reads and writes the GUID type of the exclusion; these come after the three redeclared
        /// stream-list members.
        /// </summary>
        [PreserveSig]
        int GetType(out Guid pguidType);

        [PreserveSig]
        int SetType([In, MarshalAs(UnmanagedType.LPStruct)] Guid guidType);
    };
}
