/*
 * Declares three callback signatures, two taking a 32-bit user ID and one a boolean flag.
 */
namespace DALVOBEX
{
    using System;
    using System.Timers;
    using System.Runtime.InteropServices;

    public delegate
    void    onWatingRoomUserJoin(UInt32 userID);

    public delegate
    void    onWatingRoomUserLeft(UInt32 userID);

    /// <summary>
    /// The flag is marshaled as a one-byte value, not the default four-byte boolean.
    /// </summary>
    public delegate
    void    onRecordPriviligeChanged( [MarshalAsAttribute(UnmanagedType.U1)] bool bCanRec );
}
