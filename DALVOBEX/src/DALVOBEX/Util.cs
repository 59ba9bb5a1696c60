using System;

namespace DALVOBEX
{
/// <summary>
/// This struct defines the information of the share item(screen or application) .
/// </summary>
public struct ShareInfo
{
    public ShareType eShareType; ///<The type of shared content.</param>
    public HWNDDotNet hwndSharedApp; ///<The handle of the shared application.</param>
    /// <summary>
    /// Being a string field, this is null in a default-constructed ShareInfo, so readers must
    /// handle null as well as either meaning.
    /// </summary>
    public string monitorID; ///<The ID of the monitor in the multi-monitor case, or the profile session ID in the profile recording case.</param>
}

/// <summary>
/// This struct defines the information about the viewable share source.
/// </summary>
public struct ViewableShareSource
{
    /// <summary>
    /// Unsigned 32-bit, the same type the callbacks pass, so IDs compare directly.
    /// </summary>
    public UInt32 userid; ///<The user ID of the share source.</param>
    /// <summary>
    /// Separate flags, so a source can be in both views or neither.
    /// </summary>
    public bool isShowingInFirstView; ///<Indicates whether or not the share source is currently shown in the first view setting.</param>
    public bool isShowingInSecondView; ///<Indicates whether or not the share source is currently shown in the split-screen view setting.</param>
    public bool isCanBeRemoteControl; ///<Indicates whether or not the share source can be controlled.</param>
}
}
