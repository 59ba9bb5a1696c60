/*
 * Holds the data shapes for sign-in and token refresh. A sign-in reply carries the token pair, the
 * second-factor state, errors, and the signed-in device's organization, facility and roles.
 * RefreshTokenRequest and RefreshTokenResponse exchange an old refresh token for a new token pair.
 */
using System.Collections.Generic;
using VelnoTor.Shared;

namespace VelnoTor.Authentication
{
    /// <summary>
    /// Names the second factor that a sign-in reply calls for.
    /// </summary>
    public enum MfaType
    {
        None,
        SMS,
        TOTP
    }

    /// <summary>
    /// Reply of sign-in (v3/authenticate) and of v1/user-details. LoginType 1 and 2 are standard
    /// logins, 3 is a child login.
    /// </summary>
    public class AuthenticateResponse
    {
        public string Token { get; set; }
        public string RefreshToken { get; set; }
        public int LoginType { get; set; }
        public MfaType MfaType { get; set; }
        public string PhoneNumber { get; set; }
        /// <summary>
        /// The length, in seconds, for which a device may skip the code prompt.
        /// </summary>
        public int MfaDoNotAskDurationInSeconds { get; set; }
        public List<Error> Errors { get; set; }

        /// <summary>
        /// These fields describe the signed-in device and where it belongs.
        /// </summary>
        public int DeviceId { get; set; }
        public string DeviceName { get; set; }
        public int DeviceType { get; set; }
        public int OrganizationId { get; set; }
        public string OrganizationName { get; set; }
        public int FacilityId { get; set; }
        public string FacilityName { get; set; }
        public List<string> CaseRoles { get; set; }
        /// <summary>
        /// Devices listed under this login; each entry carries its own Id, Username and
        /// DisplayName.
        /// </summary>
        public List<ChildDevice> ChildDevices { get; set; }
        public List<string> AllowedFileExtensions { get; set; }
        public bool IsLiveStreamingEnabled { get; set; }
        public string LifenetAccountId { get; set; }
    }

    public class ChildDevice
    {
        public int Id { get; set; }
        public string Username { get; set; }
        public string DisplayName { get; set; }
    }

    /// <summary>
    /// Sent with the user name; the reply brings both a new access token and a new refresh token.
    /// </summary>
    public class RefreshTokenRequest
    {
        public string Username { get; set; }
        public string RefreshToken { get; set; }
    }

    public class RefreshTokenResponse
    {
        public string Token { get; set; }
        public string RefreshToken { get; set; }
    }
}
