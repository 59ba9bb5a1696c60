using System;
using System.Runtime.InteropServices;

namespace DALVOBEX
{
    /// <summary>
    /// Callback event that notifies you that a new user is added into the meeting chat.
    /// </summary>
    /// <param name="chatMsg">Not used anymore.</param>
    public delegate void onChatMsgNotifcation(IChatMsgInfoDotNetWrap chatMsg);

    /// <summary>
    /// Callback event that notifies you that the user ID of the participant that is sharing has changed.
    /// </summary>
    /// <param name="userId">The user ID of the participant that is sharing.</param>
    public delegate void onSharingSourceUserIDNotification(UInt32 userId);

    /// <summary>
    /// Callback event that notifies you that receiving of a content-sharing stream by the receiver has begun.
    /// </summary>
    public delegate void onSharingContentStartRecving();

    /// <summary>
    /// Callback event that notifies you that the host has enabled the waiting-room feature, and that a new participant has arrived in the waiting room.
    /// </summary>
    /// <param name="userID">User ID.</param>
    public delegate void onWatingRoomUserJoin(UInt32 userID);

    /// <summary>
    /// Callback event that notifies you that the host has enabled the waiting-room feature, and a participant has left the waiting room.
    /// </summary>
    /// <param name="userID">User ID.</param>
    public delegate void onWatingRoomUserLeft(UInt32 userID);

    /// <summary>
    /// Callback event that notifies you that a user’s name has changed.
    /// </summary>
    /// <param name="userId">User ID whose name has changed.</param>
    /// <param name="userName">The name that has changed.</param>
    public delegate void onUserNameChanged(UInt32 userId, string userName);

    /// <summary>
    /// Callback event that notifies you that the local-recording privilege has changed.
    /// </summary>
    /// <param name="bCanRec">Indicates if the local recording is permitted.</param>
    public delegate void onRecordPriviligeChanged([MarshalAs(UnmanagedType.U1)] bool bCanRec);
}
