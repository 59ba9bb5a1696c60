/*
 * Declares the client surface of the service. It covers session state and callbacks, sign-in and
 * the token lifecycle, the second-factor steps, config and settings, devices, messages, ePCR,
 * patient records, 12-lead data, health and Zoom meetings. The sign-in result stays readable
 * through AuthenticateResponse. The three Action properties let callers react to communication
 * errors, a rejected refresh token and refreshed tokens. Most calls are asynchronous and return
 * the service reply; RevokeRefreshToken and BuildSsoStartUrl are synchronous.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using VelnoTor.Authentication;
using VelnoTor.Config;
using VelnoTor.Credentials;
using VelnoTor.Devices;
using VelnoTor.Epcr;
using VelnoTor.Forms;
using VelnoTor.Lifenet;
using VelnoTor.Messages;
using VelnoTor.Settings;
using VelnoTor.Zentevik;
using VelnoTor.Zoom;

namespace VelnoTor
{
    /// <summary>
    /// The REST client of the program's own service, as the program uses it (see MidatraService).
    /// </summary>
    public interface IMidatraService
    {
        ServerType ServerType { get; }
        bool LogRequests { get; set; }
        Action OnCommunicationError { get; set; }
        Action OnRefreshTokenInvalidError { get; set; }
        Action OnTokensRefreshed { get; set; }
        AuthenticateResponse AuthenticateResponse { get; }
        /// <summary>
        /// GetAccessToken and GetRefreshToken are properties despite their method-like names.
        /// </summary>
        string GetAccessToken { get; }
        string GetRefreshToken { get; }

        /// <summary>
        /// By default it may skip signing in when a token is already held; pass false to force a
        /// new sign-in. The fingerprint defaults to empty.
        /// </summary>
        Task<bool> Authenticate(string username, string password, string deviceFingerprint = "", bool skipAuthenticationIfTokenExists = true);
        /// <summary>
        /// loginType uses the values described on AuthenticateResponse: 1 and 2 for standard
        /// logins, 3 for a child login.
        /// </summary>
        Task<bool> AuthenticateWithToken(string username, string accessToken, string refreshToken, int loginType);
        void UnAuthenticate();
        Task<bool> RefreshToken();
        bool RevokeRefreshToken();
        string BuildSsoStartUrl(string userEmail, string clientApp);
        /// <summary>
        /// The user name is optional and defaults to empty.
        /// </summary>
        void LoadSavedRefreshTokenFromClient(string refreshToken, string userName = "");

        /// <summary>
        /// Both code checks take the login type separately from the request body.
        /// </summary>
        Task<MfaCodeValidationResult> ValidateSmsCode(int loginType, ValidateSmsCodeRequest validadeRequest);
        Task<ResendSmsCodeResponse> ResendSmsCode(ResendSmsCodeRequest resendRequest);
        Task<MfaCodeValidationResult> ValidateTotpCode(int loginType, ValidateTotpCodeRequest validadeRequest);
        Task<InitiateTotpEnrollmentResponse> InitiateTotpEnrollment(InitiateTotpEnrollmentRequest initRequest);
        Task<CompleteEnrollmentResponse> CompleteTotpEnrollment(CompleteTotpEnrollmentRequest completeRequest);

        Task<GetConfigResponse> GetConfig(GetConfigRequest configRequest);
        /// <summary>
        /// Writes the image to savePath and reports success as a bool instead of returning bytes.
        /// </summary>
        Task<bool> GetConfigImage(int imageId, string savePath);
        Task<SetSettingsResponse> SetSettings(SetSettingsRequest settingsRequest);
        Task<GetSettingsResponse> GetSettings(GetSettingsRequest settingsRequest);
        Task<DeleteSettingsResponse> DeleteSettings(DeleteSettingsRequest settingsRequest);
        Task<SdkCredentials> GetSdkCredentials();

        Task<GetDevicesResponse> GetDevices(GetDevicesRequest devicesRequest);
        Task<UpdateDeviceInfoResponse> UpdateDeviceInfo(UpdateDeviceInfoRequest devicesRequest);

        Task<List<MessageInfo>> SendMessages(List<MessageInfo> messages);
        Task<List<MessageInfo>> UploadAttachment(FileAttachment attachment);
        /// <summary>
        /// DownloadAttachment and GetEpcrAttachment return file bytes directly.
        /// </summary>
        Task<byte[]> DownloadAttachment(DownloadAttachmentRequest downloadAttachmentRequest);
        Task<List<MessageStatus>> GetMessageStatuses(List<MessageStatus> messages);
        Task<List<MessageInfo>> GetUnopenedMessages(UnopenedMessagesRequest unopenedMessagesRequest);
        Task<List<MessageStatus>> UpdateMessageStatuses(List<MessageStatus> messages);
        Task<StopUnopenedMessageReminderResponse> StopUnopenedMessageReminders(StopUnopenedMessageRemindersRequest stopRequest);

        Task<List<EpcrInfo>> GetEpcrFieldInfos(GetEpcrFieldInfosRequest request);
        Task<EpcrFieldsResponse> GetEpcrFields(GetEpcrFieldsRequest request);
        Task<byte[]> GetEpcrAttachment(GetEpcrAttachmentRequest request);
        Task<GetFormTemplateResponse> GetFormTemplate(GetFormTemplateRequest templateRequest);
        Task<List<PatientRecordInfo>> GetPatientRecordInfos(GetPatientRecordInfosRequest infoRequest);
        Task<PatientRecord> GetPatientRecord(GetPatientRecordRequest recordRequest);
        Task<Get12LeadInfosResponse> Get12LeadInfos(Get12LeadInfosRequest request);
        Task<Get12LeadResponse> Get12Lead(Get12LeadRequest request);
        Task<bool> GetHealth();

        Task<ZoomToken> GetZoomAccessTokens();
        /// <summary>
        /// Four ways to create a meeting; only V4 takes a single request object instead of a callee
        /// list.
        /// </summary>
        Task<ZoomMeeting> CreateZoomMeeting(List<ZoomCallee> callees);
        Task<ZoomMeeting> CreateZoomMeetingWithPooledUsers(List<ZoomCallee> callees);
        Task<ZoomMeeting> CreateZoomMeetingWithPooledUsersV2(List<ZoomCallee> callees);
        Task<ZoomMeeting> CreateZoomMeetingV4(CreateZoomMeetingRequest createZoomMeetingRequest);
        /// <summary>
        /// The meeting id here is ulong, while JoinZoomMeeting and AddToZoomMeeting take long, so
        /// callers convert between the two.
        /// </summary>
        Task<bool> EndZoomMeeting(ulong meetingId);
        Task<bool> JoinZoomMeeting(long meetingId);
        Task<bool> AddToZoomMeeting(long meetingId, List<ZoomCallee> callees);
        Task<HasActiveHostedConferenceResponse> HasActiveHostedConference();
    }
}
