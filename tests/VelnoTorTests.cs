/*
 * Exercises MidatraService end to end against FakeService, which listens where
 * ServerType.Localhost points the client. Each test first registers a canned reply per HTTP method
 * and path, then calls the client. It then checks two things: the request the server recorded
 * (JSON body, Authorization header, other headers) and the object the client parsed from the
 * reply. xUnit builds a fresh class instance per test, so every test gets its own server and
 * client, and Dispose stops the listener afterwards. Token state lives in the client, so in the
 * sign-in tests the order of calls decides which token or refresh token each later request
 * carries.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using VelnoTor;
using VelnoTor.Authentication;
using VelnoTor.Config;
using VelnoTor.Devices;
using VelnoTor.Epcr;
using VelnoTor.Forms;
using VelnoTor.Lifenet;
using VelnoTor.Messages;
using VelnoTor.Settings;
using VelnoTor.Shared;
using VelnoTor.Zentevik;
using VelnoTor.Zoom;
using Xunit;

namespace Tests
{
    /// <summary>
    /// MidatraService against a service stood up by the test on this machine: ServerType.Localhost
    /// points the client at http://localhost:63803, where the test listens.
    /// </summary>
    public class VelnoTorTests : IDisposable
    {
        /// <summary>
        /// Must match the address the Localhost server type resolves to. The fixed port works
        /// because xUnit runs the tests of one class one after another.
        /// </summary>
        private const string Prefix = "http://localhost:63803/";
        private readonly FakeService _server = new FakeService(Prefix);
        /// <summary>
        /// Starts with no tokens. Each test signs in, loads a refresh token, or calls without any
        /// authorization.
        /// </summary>
        private readonly MidatraService _service = new MidatraService(ServerType.Localhost, "VelnoTorTests");

        /// <summary>
        /// Stops the listener. UnreachableServerGivesNullOrFalse calls it early so that every
        /// request fails to connect.
        /// </summary>
        public void Dispose() => _server.Dispose();

        #region Jobs

        [Fact]
        public async Task SignInAndTokens()
        {
            // Same user with a different expiry, so the two tokens differ as strings and the
            // asserts can tell which one the client holds.
            var token1 = Jwt("nurse1", DateTime.UtcNow.AddHours(1));
            var token2 = Jwt("nurse1", DateTime.UtcNow.AddHours(2));
            // A sign-in reply with a token and a refresh token, which Authenticate stores.
            _server.Json("POST", "/api/v3/authenticate", new { token = token1, refreshToken = "r1", loginType = 1, mfaType = 0, deviceId = 7 });
            _server.Json("POST", "/api/v1/refresh-token", new { token = token2, refreshToken = "r2" });
            // Only AuthenticateWithToken reads this reply. Its device id 9 differs from the
            // sign-in's 7, so the test can see which reply AuthenticateResponse came from.
            _server.Json("POST", "/api/v1/user-details", new { loginType = 1, deviceId = 9, caseRoles = new[] { "Nurse" } });
            _server.Json("POST", "/api/v1/revoke-refresh-token", new { });
            var refreshed = 0;
            // Counts OnTokensRefreshed calls; the one refresh below must raise it exactly once.
            _service.OnTokensRefreshed = () => refreshed++;

            // The third argument travels as deviceFingerprint. This body uses camelCase names,
            // unlike later requests, and goes out with no Authorization header.
            Assert.True(await _service.Authenticate("nurse1", "secret", "Windows|PC|00"));
            var signIn = _server.Single("/api/v3/authenticate");
            Assert.Equal("nurse1", (string)signIn.Json["username"]);
            Assert.Equal("secret", (string)signIn.Json["password"]);
            Assert.Equal("Windows|PC|00", (string)signIn.Json["deviceFingerprint"]);
            Assert.Null(signIn.Authorization);
            Assert.Equal(token1, _service.GetAccessToken);
            Assert.Equal("r1", _service.GetRefreshToken);
            Assert.Equal(7, _service.AuthenticateResponse.DeviceId);

            // A valid token for the same user skips the network; another user signs in again.
            Assert.True(await _service.Authenticate("nurse1", "secret"));
            // Still one sign-in request: token1 names nurse1 and expires in an hour, so the client
            // reuses it.
            Assert.Single(_server.Requests("/api/v3/authenticate"));
            // The reply again holds token1, which names nurse1, but the client now treats nurse2
            // as the signed-in user, as the refresh below shows.
            Assert.True(await _service.Authenticate("nurse2", "secret"));
            Assert.Equal(2, _server.Requests("/api/v3/authenticate").Count);

            // The refresh sends the current username and the refresh token r1 from the last
            // sign-in reply. It then stores token2 and r2 from its own reply.
            Assert.True(await _service.RefreshToken());
            var refresh = _server.Single("/api/v1/refresh-token");
            Assert.Equal("nurse2", (string)refresh.Json["Username"]);
            Assert.Equal("r1", (string)refresh.Json["RefreshToken"]);
            Assert.Equal(token2, _service.GetAccessToken);
            Assert.Equal("r2", _service.GetRefreshToken);
            // Raised once, by the one refresh so far.
            Assert.Equal(1, refreshed);

            // Takes tokens from the caller instead of signing in, then calls user-details with the
            // given access token as a Bearer header. That reply replaces AuthenticateResponse.
            Assert.True(await _service.AuthenticateWithToken("nurse3", "tokA", "rA", 1));
            Assert.Equal("Bearer tokA", _server.Single("/api/v1/user-details").Authorization);
            Assert.Equal(9, _service.AuthenticateResponse.DeviceId);
            Assert.Equal(new[] { "Nurse" }, _service.AuthenticateResponse.CaseRoles);

            // Sends the revoke request with the current user and refresh token, then clears both
            // tokens and the sign-in reply locally.
            _service.UnAuthenticate();
            var revoke = _server.Single("/api/v1/revoke-refresh-token");
            Assert.Equal("nurse3", (string)revoke.Json["Username"]);
            Assert.Equal("rA", (string)revoke.Json["RefreshToken"]);
            Assert.Null(_service.GetAccessToken);
            Assert.Null(_service.GetRefreshToken);
            Assert.Null(_service.AuthenticateResponse);

            // A saved refresh token seeds a fresh client once, and is then what a refresh sends.
            var restarted = new MidatraService(ServerType.Localhost);
            // The first saved token seeds the fresh client. The second call is ignored because a
            // refresh token is already loaded, so nurse5 and other never appear.
            restarted.LoadSavedRefreshTokenFromClient("saved", "nurse4");
            restarted.LoadSavedRefreshTokenFromClient("other", "nurse5");
            Assert.Equal("saved", restarted.GetRefreshToken);
            Assert.True(await restarted.RefreshToken());
            // Last, not Single, because the earlier refresh by _service also hit this path.
            var seeded = _server.Requests("/api/v1/refresh-token").Last();
            Assert.Equal("nurse4", (string)seeded.Json["Username"]);
            Assert.Equal("saved", (string)seeded.Json["RefreshToken"]);

            // The email is query-encoded, with a space becoming '+' and '@' becoming %40, and is
            // appended with clientApp to the base address.
            Assert.Equal("http://localhost:63803/api/v1/sso/start?email=a+b%40x&clientApp=PC", _service.BuildSsoStartUrl("a b@x", "PC"));
        }

        [Fact]
        public async Task MultiFactorSignIn()
        {
            // The credentials are accepted but no token comes back. mfaType names SMS as a string,
            // and the reply carries the phone number and trust duration that the client exposes.
            _server.Json("POST", "/api/v3/authenticate", new { loginType = 1, mfaType = "SMS", phoneNumber = "+15550100", mfaDoNotAskDurationInSeconds = 600 });
            _server.Json("POST", "/api/v1/sms/resend-code", new { isSuccessful = true });
            _server.Json("POST", "/api/v1/sms/validate-code", new { isCodeValid = true, token = "sms-token", refreshToken = "sms-refresh" });
            _server.Json("POST", "/api/v1/totp/validate-code", new { isCodeValid = true, token = "child-token", refreshToken = "child-refresh" });
            _server.Json("POST", "/api/v1/totp/initiate-enrollment", new { totpSecret = "SECRET", accountName = "nurse1", base64EncodedQrCodePngImage = "iVBOR" });
            _server.Json("POST", "/api/v1/totp/complete-enrollment", new { isSuccessful = true });

            // Credentials accepted with a code still pending: true, but no token yet.
            Assert.True(await _service.Authenticate("nurse1", "secret"));
            Assert.Equal(MfaType.SMS, _service.AuthenticateResponse.MfaType);
            Assert.Equal("+15550100", _service.AuthenticateResponse.PhoneNumber);
            Assert.Equal(600, _service.AuthenticateResponse.MfaDoNotAskDurationInSeconds);
            Assert.Null(_service.GetAccessToken);

            // The username travels in the body under a PascalCase name.
            Assert.True((await _service.ResendSmsCode(new ResendSmsCodeRequest { Username = "nurse1" })).IsSuccessful);
            Assert.Equal("nurse1", (string)_server.Single("/api/v1/sms/resend-code").Json["Username"]);

            // The first argument is the login type. With type 1, a valid code makes the client
            // store the token and refresh token from the reply.
            var sms = await _service.ValidateSmsCode(1, new ValidateSmsCodeRequest { Username = "nurse1", SmsCode = "123456", DeviceFingerprint = "fp", MfaTrustDurationInSeconds = 600 });
            Assert.True(sms.IsCodeValid);
            var smsRequest = _server.Single("/api/v1/sms/validate-code").Json;
            Assert.Equal("123456", (string)smsRequest["SmsCode"]);
            Assert.Equal(600, (int)smsRequest["MfaTrustDurationInSeconds"]);
            // The tokens from the SMS validation reply are now the client's.
            Assert.Equal("sms-token", _service.GetAccessToken);
            Assert.Equal("sms-refresh", _service.GetRefreshToken);

            // A child login (type 3) is told the code is valid but keeps the parent's tokens.
            var totp = await _service.ValidateTotpCode(3, new ValidateTotpCodeRequest { Username = "child", TotpCode = "654321" });
            Assert.True(totp.IsCodeValid);
            Assert.Equal("654321", (string)_server.Single("/api/v1/totp/validate-code").Json["TotpCode"]);
            // Still the SMS token: the TOTP reply's child-token was not stored for login type 3.
            Assert.Equal("sms-token", _service.GetAccessToken);

            var enrollment = await _service.InitiateTotpEnrollment(new InitiateTotpEnrollmentRequest { Username = "nurse1" });
            Assert.Equal("SECRET", enrollment.TotpSecret);
            Assert.Equal("nurse1", enrollment.AccountName);
            Assert.Equal("iVBOR", enrollment.Base64EncodedQrCodePngImage);
            // Enrollment goes out with the token stored by the SMS validation as its Bearer
            // header.
            Assert.Equal("Bearer sms-token", _server.Single("/api/v1/totp/initiate-enrollment").Authorization);

            var completed = await _service.CompleteTotpEnrollment(new CompleteTotpEnrollmentRequest { Username = "nurse1", TotpCode = "111111", TotpSecret = "SECRET" });
            Assert.True(completed.IsSuccessful);
            var complete = _server.Single("/api/v1/totp/complete-enrollment").Json;
            Assert.Equal("SECRET", (string)complete["TotpSecret"]);
            // DeviceFingerprint was never set, so it is left out of the body instead of being
            // written as null.
            Assert.Null(complete["DeviceFingerprint"]);
        }

        [Fact]
        public async Task ConfigAndSettings()
        {
            // A nested config reply: one button with an image, colour and case template, and one
            // Function button holding a quick-message button and a call button. Enum-like values
            // such as type, destination type and callType arrive as strings.
            _server.Json("POST", "/api/configs/v1/get-config", new
            {
                configSource = "Facility",
                isNewerConfigAvailable = true,
                config = new
                {
                    id = 2,
                    version = 4,
                    actionButtons = new object[]
                    {
                        new { text = "Stroke", enabled = true, imageId = 5, backgroundColor = 0xFF000080u, caseTemplate = new { guid = "ab12", revision = 3 }, arguments = "a=1" },
                        new
                        {
                            text = "Forms", enabled = true, type = "Function",
                            actionButtons = new object[]
                            {
                                new
                                {
                                    text = "Triage", enabled = true,
                                    quickMessage = new
                                    {
                                        subject = "Triage", priority = 2, requestAcknowledge = true,
                                        destinations = new[] { new { type = "Facility", id = 11 } },
                                        screens = new[] { new { type = "Form", formTemplate = new { name = "Triage form", guid = "{CD34}", revision = 1 } } }
                                    }
                                },
                                new { text = "Call", enabled = true, type = "Call", videoCall = new { callType = "Audio", destinations = new[] { new { type = "SmsDestination", smsEmailValue = "+15550100" } } } }
                            }
                        }
                    }
                }
            });
            // Arbitrary bytes served as image 5; the test checks that they reach the file
            // unchanged.
            var image = new byte[] { 0x89, 0x50, 0x4E, 0x47, 1, 2, 3 };
            _server.Bytes("GET", "/api/file/v1/config-images/5", image);
            _server.Json("POST", "/api/settings/v1/set-settings", new { });
            _server.Json("POST", "/api/settings/v1/get-settings", new { settings = new[] { new { name = "idle-sign-out-time", value = "30" } } });
            // A successful status whose body still lists a per-setting error.
            _server.Json("POST", "/api/settings/v1/delete-settings", new { errors = new[] { new { code = "Undefined", message = "unknown setting" } } });
            _server.Json("GET", "/api/settings/v2/sdk-credentials", new
            {
                pubNub = new { sdkPublishKey = "pub", sdkSubscribeKey = "sub", sdkSecret = "sec", isNewKeySet = true, isV1Fcm = true },
                mapBox = new { accessToken = "map" },
                zoom = new { sdkKey = "zk", sdkSecret = "zs" }
            });

            // Asks for version 3 of config 2. The reply carries version 4 and flags that a newer
            // config exists.
            var response = await _service.GetConfig(new GetConfigRequest { DeviceId = 7, ConfigId = 2, Version = 3 });
            var request = _server.Single("/api/configs/v1/get-config").Json;
            Assert.Equal(7, (int)request["DeviceId"]);
            Assert.Equal(3, (int)request["Version"]);
            Assert.Equal("Facility", response.ConfigSource);
            Assert.True(response.IsNewerConfigAvailable);
            var buttons = response.Config.ActionButtons;
            Assert.Equal(4, response.Config.Version);
            // 0xFF000080 is 4,278,190,208, above int.MaxValue, so BackgroundColor must hold an
            // unsigned value for this to round-trip.
            Assert.Equal(0xFF000080u, buttons[0].BackgroundColor);
            Assert.Equal("ab12", buttons[0].CaseTemplate.Guid);
            Assert.Equal(3, buttons[0].CaseTemplate.Revision);
            // The string Function is read into the ActionType enum. The nested buttons come back
            // with their quick message and call.
            Assert.Equal(ActionType.Function, buttons[1].Type);
            var quickMessage = buttons[1].ActionButtons[0].QuickMessage;
            Assert.Equal(QuickMessageDestinationType.Facility, quickMessage.Destinations[0].Type);
            Assert.Equal(QuickMessageScreenType.Form, quickMessage.Screens[0].Type);
            Assert.Equal("{CD34}", quickMessage.Screens[0].FormTemplate.Guid);
            var videoCall = buttons[1].ActionButtons[1].VideoCall;
            Assert.Equal(CallType.Audio, videoCall.CallType);
            Assert.Equal(VideoCallDestinationType.SmsDestination, videoCall.Destinations[0].Type);
            Assert.Equal("+15550100", videoCall.Destinations[0].SmsEmailValue);

            // A unique temp directory per run, removed recursively in the finally block even if an
            // assertion fails.
            var directory = Path.Combine(Path.GetTempPath(), "VelnoTorTests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(directory);
            try
            {
                var imagePath = Path.Combine(directory, "5.png");
                // GetConfigImage writes the downloaded bytes to the given path and returns true.
                Assert.True(await _service.GetConfigImage(5, imagePath));
                Assert.Equal(image, File.ReadAllBytes(imagePath));
                var missingPath = Path.Combine(directory, "6.png");
                // No reply is registered for image 6, so the call returns false and creates no
                // file at that path.
                Assert.False(await _service.GetConfigImage(6, missingPath));
                Assert.False(File.Exists(missingPath));
            }
            finally
            {
                Directory.Delete(directory, true);
            }

            // Setting names go out under PascalCase keys inside a Settings array.
            await _service.SetSettings(new SetSettingsRequest { DeviceId = 7, Settings = new List<Setting> { new Setting { Name = "idle-sign-out-time", Value = "30" } } });
            var set = _server.Single("/api/settings/v1/set-settings").Json;
            Assert.Equal("idle-sign-out-time", (string)set["Settings"][0]["Name"]);
            // Null values are left out of request bodies.
            Assert.Null(set["FacilityId"]);

            var settings = await _service.GetSettings(new GetSettingsRequest { DeviceId = 7, FacilityId = 11, IncludeSource = true });
            Assert.True((bool)_server.Single("/api/settings/v1/get-settings").Json["IncludeSource"]);
            Assert.Equal("30", settings.Settings.Single(s => s.Name == "idle-sign-out-time").Value);

            // DeleteSettings hands the reply's error list back to the caller instead of failing
            // the call.
            var deleted = await _service.DeleteSettings(new DeleteSettingsRequest { DeviceId = 7, Names = new List<string> { "idle-sign-out-time" } });
            Assert.Equal("idle-sign-out-time", (string)_server.Single("/api/settings/v1/delete-settings").Json["Names"][0]);
            Assert.Equal("unknown setting", deleted.Errors[0].Message);

            // A GET with no body. The reply's three sections map onto the PubNub, MapBox and Zoom
            // credentials.
            var credentials = await _service.GetSdkCredentials();
            Assert.Equal("pub", credentials.PubNub.SdkPublishKey);
            Assert.True(credentials.PubNub.IsNewKeySet);
            Assert.Equal("map", credentials.MapBox.AccessToken);
            Assert.Equal("zk", credentials.Zoom.SdkKey);
        }

        [Fact]
        public async Task Devices()
        {
            // The compact reply names facilities and organizations once; what is still missing is
            // filled from the other devices, or from the id itself.
            _server.Json("POST", "/api/devices/v1/get-devices", new
            {
                devices = new object[]
                {
                    new { id = 1, name = "A", displayName = "Unit A", facilityId = 5, facilityName = "North", organizationId = 1, type = 4, roles = new[] { "Medic" } },
                    new { id = 2, name = "B", facilityId = 5, organizationId = 1, type = 4 },
                    new { id = 3, name = "C", facilityId = 7, organizationId = 2, type = 7, latitude = 47.5, arrivedRadiusInFeet = 300 }
                },
                organizationNames = new Dictionary<string, string> { { "1", "Org One" } }
            });
            _server.Json("PUT", "/api/devices/v1/update-device-info", new { success = true });

            // All four flags go out in the body. MinimizeJson and RemoveRedundantNames ask for the
            // compact reply registered above.
            var response = await _service.GetDevices(new GetDevicesRequest { DeviceIds = new List<int> { 1 }, IncludeOwnOrganizationDevices = true, MinimizeJson = true, RemoveRedundantNames = true });
            var request = _server.Single("/api/devices/v1/get-devices").Json;
            Assert.Equal(1, (int)request["DeviceIds"][0]);
            Assert.True((bool)request["MinimizeJson"]);
            var devices = response.Devices;
            // Fill-in traced: device 2 has no display name and falls back to its name B. Its
            // facility 5 takes North from device 1. Device 3's facility 7 is named nowhere, so its
            // name is the id text 7. Organization 1 is named in organizationNames; organization 2
            // is not, so it becomes 2.
            Assert.Equal("B", devices[1].DisplayName);
            Assert.Equal("North", devices[1].FacilityName);
            Assert.Equal("7", devices[2].FacilityName);
            Assert.Equal("Org One", devices[0].OrganizationName);
            Assert.Equal("2", devices[2].OrganizationName);
            // Optional location fields present only on device 3 are still read.
            Assert.Equal(47.5, devices[2].Latitude);
            Assert.Equal(300, devices[2].ArrivedRadiusInFeet);
            Assert.Equal(new[] { "Medic" }, devices[0].Roles);

            // A PUT, with the app version and device type in the body.
            var updated = await _service.UpdateDeviceInfo(new UpdateDeviceInfoRequest { AppVersion = "1.2.3.4", DeviceType = 4 });
            Assert.True(updated.Success);
            var update = _server.Single("/api/devices/v1/update-device-info").Json;
            Assert.Equal("1.2.3.4", (string)update["AppVersion"]);
            Assert.Equal(4, (int)update["DeviceType"]);
        }

        [Fact]
        public async Task Messages()
        {
            // The send reply assigns message id 500 and a receiving group, echoes the recipient's
            // LocalRefNum 77, and gives file ids 3 and 8.
            _server.Json("POST", "/api/messages/v1/send-messages", new[]
            {
                new { id = 500, receivingGroupId = "g1", to = new[] { new { deviceId = 2, localRefNum = 77 } }, attachments = new[] { new { fileId = 3L, rowId = 2 }, new { fileId = 8L, rowId = 2 } } }
            });
            _server.Json("POST", "/api/attachments/v1/upload", new[] { new { id = 500, attachments = new[] { new { fileId = 3L, rowId = 2 } } } });
            var file = Encoding.UTF8.GetBytes("attachment bytes");
            _server.Bytes("POST", "/api/attachments/v1/download", file);
            // Status replies are per message: one carries a body, the other an error code and
            // message instead.
            _server.Json("POST", "/api/messages/v1/get-message-statuses", new object[]
            {
                new { id = 500, body = new { rowId = 1, isReceived = true, receivedTime = "2026-01-02T03:04:05Z" } },
                new { id = 501, error = new { code = "MessageNotFound", message = "no such message" } }
            });
            _server.Json("PUT", "/api/messages/v1/update-message-statuses", new[] { new { id = 500, body = new { rowId = 1, isOpened = true, openedTime = "2026-01-02T03:05:00Z" } } });
            _server.Json("POST", "/api/messages/v1/unopened-messages", new[]
            {
                new { id = 600, rowId = 1, rowCount = 2, subject = "Hi", body = "Text", priority = 2, requiresAcknowledge = true, date = "2026-01-02T03:04:05Z", from = new { deviceId = 9, displayName = "Unit 9" }, attachments = new[] { new { fileId = 4L, fileName = "ecg.pdf", rowId = 2 } } }
            });
            _server.Json("POST", "/api/messages/v1/stop-unopened-message-reminders", new { success = true });

            // The request body is the list itself, one object per message, with PascalCase keys.
            var sent = await _service.SendMessages(new List<MessageInfo>
            {
                new MessageInfo { RequestId = "req", Subject = "Hi", Body = "Text", Priority = 2, To = new List<MessageUser> { new MessageUser { DeviceId = 2, LocalRefNum = 77 } }, Attachments = new List<MessageAttachment> { new MessageAttachment { FileName = "ecg.pdf" } } }
            });
            var send = _server.Single("/api/messages/v1/send-messages").Json;
            Assert.Equal("req", (string)send[0]["RequestId"]);
            Assert.Equal(77, (int)send[0]["To"][0]["LocalRefNum"]);
            Assert.Equal("ecg.pdf", (string)send[0]["Attachments"][0]["FileName"]);
            Assert.Equal(500, sent[0].Id);
            Assert.Equal("g1", sent[0].ReceivingGroupId);
            Assert.Equal(77, sent[0].To[0].LocalRefNum);
            // The file ids come from the reply, not from the request, which had none.
            Assert.Equal(new long?[] { 3, 8 }, sent[0].Attachments.Select(a => a.FileId));

            var uploadData = new byte[] { 1, 2, 3, 250 };
            // The file ids go in an UploadIds header joined by commas, so 3 and 8 become 3,8. The
            // raw bytes form the body.
            var uploaded = await _service.UploadAttachment(new FileAttachment { FileIds = new List<long> { 3, 8 }, BinaryData = uploadData });
            var upload = _server.Single("/api/attachments/v1/upload");
            Assert.Equal("3,8", upload.Headers["UploadIds"]);
            Assert.Equal(uploadData, upload.Body);
            Assert.Equal(3, uploaded[0].Attachments[0].FileId);

            // The download is a POST with JSON naming the attachment, and the reply's raw bytes
            // are returned as they are.
            var downloaded = await _service.DownloadAttachment(new DownloadAttachmentRequest { Id = 600, Attachment = new MessageAttachment { FileId = 4 } });
            Assert.Equal(file, downloaded);
            Assert.Equal(4, (long)_server.Single("/api/attachments/v1/download").Json["Attachment"]["FileId"]);

            var statuses = await _service.GetMessageStatuses(new List<MessageStatus> { new MessageStatus { Id = 500, RequestId = "s1" }, new MessageStatus { Id = 501 } });
            Assert.Equal(500, (int)_server.Single("/api/messages/v1/get-message-statuses").Json[0]["Id"]);
            Assert.True(statuses[0].Body.IsReceived);
            // The parsed time is compared in UTC, so the check holds whatever the local time zone.
            Assert.Equal(new DateTime(2026, 1, 2, 3, 4, 5, DateTimeKind.Utc), statuses[0].Body.ReceivedTime.Value.ToUniversalTime());
            // The error code string maps to ErrorCode, and GetLogMessage formats it as 'Error
            // <code>: <message>'.
            Assert.Equal(ErrorCode.MessageNotFound, statuses[1].Error.Code);
            Assert.Equal("Error MessageNotFound: no such message", statuses[1].Error.GetLogMessage());

            // A PUT carrying the opened flag per message; the reply's status body is returned.
            var updated = await _service.UpdateMessageStatuses(new List<MessageStatus> { new MessageStatus { Id = 500, Body = new MessageStatusInfo { RowId = 1, IsOpened = true } } });
            Assert.True((bool)_server.Single("/api/messages/v1/update-message-statuses").Json[0]["Body"]["IsOpened"]);
            Assert.True(updated[0].Body.IsOpened);

            var unopened = await _service.GetUnopenedMessages(new UnopenedMessagesRequest { StartDate = new DateTime(2026, 1, 2, 3, 4, 5, 500, DateTimeKind.Utc) });
            // The body holds one property, so splitting on quotes gives brace, key, colon and
            // value, and index 3 is the StartDate text. The 500 ms become a single fractional
            // digit .5, followed by Z.
            Assert.Equal("2026-01-02T03:04:05.5Z", _server.Single("/api/messages/v1/unopened-messages").Text.Split('"')[3]);
            Assert.Equal(600, unopened[0].Id);
            // The sender comes back as a nested From object with a device id and a display name.
            Assert.Equal(9, unopened[0].From.DeviceId);
            Assert.Equal("Unit 9", unopened[0].From.DisplayName);
            Assert.Equal(2, unopened[0].RowCount);
            Assert.Equal("ecg.pdf", unopened[0].Attachments[0].FileName);

            // The group id and linked device ids go out as given; Success is read from the reply.
            var stopped = await _service.StopUnopenedMessageReminders(new StopUnopenedMessageRemindersRequest { MessageGroupId = "g1", LinkedAlertDeviceIds = new List<int> { 4, 5 } });
            var stop = _server.Single("/api/messages/v1/stop-unopened-message-reminders").Json;
            Assert.Equal("g1", (string)stop["MessageGroupId"]);
            Assert.Equal(5, (int)stop["LinkedAlertDeviceIds"][1]);
            Assert.True(stopped.Success);
        }

        [Fact]
        public async Task ClinicalData()
        {
            // Canned replies for the telemetry, ePCR and form template endpoints, plus an empty
            // health reply.
            _server.Json("POST", "/api/telemetry/lifenet/v1/get-patient-record-infos", new[] { new { recordId = "rec-1", patientId = "P1", createdTime = "2026-01-02T03:04:05Z" } });
            _server.Json("POST", "/api/telemetry/lifenet/v1/get-patient-record", new { recordId = "rec-1", vitalsMessageText = "HR 80", reports = new[] { new { type = "12-Lead", time = "2026-01-02T03:04:05Z", format = "PDF", content = "JVBERg==" } } });
            _server.Json("POST", "/api/telemetry/zentevik/v1/get-12-lead-infos", new { twelveLeadInfos = new[] { new { incidentId = "i1", eventId = "e1", label = "12-lead 1", capturedTime = "2026-01-02T03:04:05Z" } } });
            _server.Json("POST", "/api/telemetry/zentevik/v1/get-12-lead", new { incidentId = "i1", eventId = "e1", twelveLeadFormat = "PDF", base64Encoded12Lead = "JVBERg==", vitalsMessageText = "SpO2 98", capturedTime = "2026-01-02T03:04:05Z" });
            _server.Json("POST", "/api/epcr/v1/get-field-infos", new[] { new { unitNumber = "12", modifiedTime = "2026-01-02T03:04:05Z", nemsis = new { reportDbId = 42, unitCallSign = "M12", attachments = new[] { new { id = 3, fileName = "a.pdf" } } } } });
            _server.Json("POST", "/api/epcr/v1/get-fields", new { fields = new[] { new { name = "ePatient.17", value = "2001-03-04" } } });
            // The ePCR attachment is served as raw bytes, not JSON.
            _server.Bytes("POST", "/api/epcr/v1/get-attachment", new byte[] { 9, 8, 7 });
            _server.Json("POST", "/api/forms/v1/get-template", new { name = "Triage form", xml = "<Form Guid=\"cd34\" Revision=\"1\" />" });
            _server.Json("GET", "/api/telemetry/lifenet/v1/_health", new { });

            var infos = await _service.GetPatientRecordInfos(new GetPatientRecordInfosRequest { LifenetAccountId = "acc", MaxRecordAgeInSeconds = 3600, MaxRecordCount = 10 });
            Assert.Equal("acc", (string)_server.Single("/api/telemetry/lifenet/v1/get-patient-record-infos").Json["LifenetAccountId"]);
            Assert.Equal("P1", infos[0].PatientId);

            // The record id from the info list is sent back to fetch that record. Report content
            // stays base64 text and is not decoded.
            var record = await _service.GetPatientRecord(new GetPatientRecordRequest { RecordId = infos[0].RecordId, IncludeReports = true, IncludeVitalsMessageText = true });
            Assert.Equal("rec-1", (string)_server.Single("/api/telemetry/lifenet/v1/get-patient-record").Json["RecordId"]);
            Assert.Equal("HR 80", record.VitalsMessageText);
            Assert.Equal("JVBERg==", record.Reports[0].Content);

            // The Corsium credentials travel inside the request body; the reply still comes from
            // _server.
            var leadInfos = await _service.Get12LeadInfos(new Get12LeadInfosRequest { CorsiumOrganizationName = "org", MaxItemCount = 5, CorsiumCredentials = new CorsiumCredentials { BaseUrl = "http://127.0.0.1:1", Username = "u", Password = "p" } });
            Assert.Equal("u", (string)_server.Single("/api/telemetry/zentevik/v1/get-12-lead-infos").Json["CorsiumCredentials"]["Username"]);
            var leadInfo = leadInfos.TwelveLeadInfos[0];
            // The incident and event ids from the info list select one 12-lead.
            var lead = await _service.Get12Lead(new Get12LeadRequest { IncidentId = leadInfo.IncidentId, EventId = leadInfo.EventId, IncludeVitalsMessageText = true });
            Assert.Equal("e1", (string)_server.Single("/api/telemetry/zentevik/v1/get-12-lead").Json["EventId"]);
            Assert.Equal("PDF", lead.TwelveLeadFormat);
            Assert.Equal("SpO2 98", lead.VitalsMessageText);

            // Filters are nested under Nemsis in both the request and the reply.
            var epcrInfos = await _service.GetEpcrFieldInfos(new GetEpcrFieldInfosRequest { Nemsis = new EpcrNemsisFilter { AgencyId = "ag", AgencyStateId = "WA" } });
            Assert.Equal("WA", (string)_server.Single("/api/epcr/v1/get-field-infos").Json["Nemsis"]["AgencyStateId"]);
            Assert.Equal(42, epcrInfos[0].Nemsis.ReportDbId);
            Assert.Equal("a.pdf", epcrInfos[0].Nemsis.Attachments[0].FileName);
            var fields = await _service.GetEpcrFields(new GetEpcrFieldsRequest { Nemsis = new GetEpcrFieldsNemsisRequest { ReportDbId = 42 } });
            Assert.Equal(42, (int)_server.Single("/api/epcr/v1/get-fields").Json["Nemsis"]["ReportDbId"]);
            Assert.Equal("2001-03-04", fields.Fields.Single(f => f.Name == "ePatient.17").Value);
            // Returns the reply bytes as they are; the attachment id goes out in the JSON body.
            Assert.Equal(new byte[] { 9, 8, 7 }, await _service.GetEpcrAttachment(new GetEpcrAttachmentRequest { AttachmentId = 3 }));
            Assert.Equal(3, (int)_server.Single("/api/epcr/v1/get-attachment").Json["AttachmentId"]);

            var template = await _service.GetFormTemplate(new GetFormTemplateRequest { Guid = "cd34", Revision = 1 });
            Assert.Equal(1, (int)_server.Single("/api/forms/v1/get-template").Json["Revision"]);
            Assert.Equal("Triage form", template.Name);
            Assert.StartsWith("<Form", template.Xml);

            // GetHealth is a GET that yields true on a successful reply; an empty JSON body is
            // enough.
            Assert.True(await _service.GetHealth());
        }

        [Fact]
        public async Task Meetings()
        {
            _server.Json("GET", "/api/v1/zoom/user-tokens", new { zoomUsername = "zu", userToken = "ut", zakToken = "zak" });
            _server.Json("POST", "/api/v1/zoom/create-meeting", new { id = 1001L, password = "p1" });
            _server.Json("POST", "/api/v2/zoom/create-meeting", new { id = 1002L, password = "p2", poolUserId = "pool" });
            _server.Json("POST", "/api/v3/zoom/create-meeting", new { id = 1003L, password = "p3", poolUserId = "pool", poolUserToken = "pt", poolUserZakToken = "pz" });
            // 98765432101 is above int.MaxValue, so the v4 meeting id must be read into a 64-bit
            // value.
            _server.Json("POST", "/api/zoom/v4/create-meeting", new { id = 98765432101L, password = "p4" });
            _server.Json("POST", "/api/v1/zoom/end-meeting", new { success = true });
            _server.Json("POST", "/api/v1/zoom/join-meeting", new { success = false });
            _server.Json("POST", "/api/v1/zoom/add-to-meeting", new { success = true });
            _server.Json("GET", "/api/v1/zoom/has-active-hosted-conference", new { hasActiveConference = true });
            // One callee given by device id and one by phone number; the create calls below send
            // this list.
            var callees = new List<ZoomCallee> { new ZoomCallee { DeviceId = 2 }, new ZoomCallee { Sms = "+15550100" } };

            var tokens = await _service.GetZoomAccessTokens();
            Assert.Equal("zak", tokens.ZakToken);

            Assert.Equal(1001, (await _service.CreateZoomMeeting(callees)).Id);
            // The v1 body is the callee list itself, a bare JSON array.
            Assert.Equal(2, (int)_server.Single("/api/v1/zoom/create-meeting").Json[0]["DeviceId"]);
            Assert.Equal("pool", (await _service.CreateZoomMeetingWithPooledUsers(callees)).PoolUserId);
            var pooled = await _service.CreateZoomMeetingWithPooledUsersV2(callees);
            // CreateZoomMeetingWithPooledUsersV2 posts to the v3 path, whose reply adds the pool
            // user's tokens.
            Assert.Equal("+15550100", (string)_server.Single("/api/v3/zoom/create-meeting").Json[1]["Sms"]);
            Assert.Equal("pz", pooled.PoolUserZakToken);
            // The v4 call wraps the callees in a request object together with the password and
            // audio-only flags.
            var meeting = await _service.CreateZoomMeetingV4(new CreateZoomMeetingRequest { Callees = callees, IsPasswordProtected = true, IsAudioOnly = true });
            var create = _server.Single("/api/zoom/v4/create-meeting").Json;
            Assert.True((bool)create["IsAudioOnly"]);
            Assert.Equal(2, (int)create["Callees"][0]["DeviceId"]);
            Assert.Equal(98765432101L, meeting.Id);
            Assert.Equal("p4", meeting.Password);

            // EndZoomMeeting takes an unsigned id. The cast keeps the value, and the body still
            // carries it as MeetingId.
            Assert.True(await _service.EndZoomMeeting((ulong)meeting.Id));
            Assert.Equal(98765432101L, (long)_server.Single("/api/v1/zoom/end-meeting").Json["MeetingId"]);
            // A reply without success is false.
            Assert.False(await _service.JoinZoomMeeting(meeting.Id));
            Assert.Equal(98765432101L, (long)_server.Single("/api/v1/zoom/join-meeting").Json["MeetingId"]);
            // A callee can also be a SIP address, sent as SipAddress.
            Assert.True(await _service.AddToZoomMeeting(meeting.Id, new List<ZoomCallee> { new ZoomCallee { SipAddress = "sip:room@example" } }));
            Assert.Equal("sip:room@example", (string)_server.Single("/api/v1/zoom/add-to-meeting").Json["Callees"][0]["SipAddress"]);
            // Reads hasActiveConference from a GET reply.
            Assert.True((await _service.HasActiveHostedConference()).HasActiveConference);
        }

        #endregion

        #region Error paths

        [Fact]
        public async Task ServerErrorsGiveNullAndOnlyUnavailableIsACommunicationError()
        {
            var communicationErrors = 0;
            _service.OnCommunicationError = () => communicationErrors++;
            // Each failure status is paired with one call below, so each call fails in its own
            // way.
            _server.Status("POST", "/api/configs/v1/get-config", HttpStatusCode.InternalServerError);
            _server.Status("POST", "/api/settings/v1/get-settings", HttpStatusCode.ServiceUnavailable);
            _server.Status("POST", "/api/attachments/v1/download", HttpStatusCode.NotFound);
            _server.Status("GET", "/api/telemetry/lifenet/v1/_health", HttpStatusCode.InternalServerError);
            _server.Status("POST", "/api/v1/zoom/end-meeting", HttpStatusCode.InternalServerError);
            _server.Status("POST", "/api/v1/sms/validate-code", HttpStatusCode.InternalServerError);
            _server.Status("POST", "/api/v1/totp/validate-code", HttpStatusCode.InternalServerError);

            // A 500 yields null without raising OnCommunicationError.
            Assert.Null(await _service.GetConfig(new GetConfigRequest { DeviceId = 7 }));
            Assert.Equal(0, communicationErrors);
            // 503 is the status that counts as a communication error, and it raises the callback
            // once.
            Assert.Null(await _service.GetSettings(new GetSettingsRequest { DeviceId = 7 }));
            Assert.Equal(1, communicationErrors);
            // A 404, a failed health check and a failed end-meeting give null or false instead of
            // throwing.
            Assert.Null(await _service.DownloadAttachment(new DownloadAttachmentRequest { Id = 1 }));
            Assert.False(await _service.GetHealth());
            Assert.False(await _service.EndZoomMeeting(1));
            // The code checks still return an object, with IsCodeValid false, so it can be read
            // without a null check.
            Assert.False((await _service.ValidateSmsCode(1, new ValidateSmsCodeRequest())).IsCodeValid);
            Assert.False((await _service.ValidateTotpCode(1, new ValidateTotpCodeRequest())).IsCodeValid);
        }

        [Fact]
        public async Task UnreachableServerGivesNullOrFalse()
        {
            // Nothing listens any more, so every request fails to connect.
            _server.Dispose();
            var communicationErrors = 0;
            _service.OnCommunicationError = () => communicationErrors++;

            Assert.False(await _service.Authenticate("nurse1", "secret"));
            // A failed connection still leaves an AuthenticateResponse holding one UnExpectedError
            // entry.
            Assert.Equal(ErrorCode.UnExpectedError, _service.AuthenticateResponse.Errors[0].Code);
            Assert.Null(await _service.GetConfig(new GetConfigRequest { DeviceId = 7 }));
            // After the sign-in and GetConfig attempts the callback has run once.
            Assert.Equal(1, communicationErrors);
            Assert.Null(await _service.DownloadAttachment(new DownloadAttachmentRequest { Id = 1 }));
            Assert.False(await _service.GetHealth());
            Assert.False(await _service.JoinZoomMeeting(1));
        }

        [Fact]
        public async Task RejectedSignIn()
        {
            // A 400 whose body lists errors; the client reads them into AuthenticateResponse.
            _server.Json("POST", "/api/v3/authenticate", new { errors = new[] { new { code = "InvalidCredentials", message = "Wrong password" } } }, HttpStatusCode.BadRequest);

            Assert.False(await _service.Authenticate("nurse1", "wrong"));
            Assert.Equal(ErrorCode.InvalidCredentials, _service.AuthenticateResponse.Errors[0].Code);
            Assert.Equal("Wrong password", _service.AuthenticateResponse.Errors[0].Message);
            // No token is stored after a rejected sign-in.
            Assert.Null(_service.GetAccessToken);

            // A blank username is refused before any request.
            Assert.False(await _service.Authenticate(" ", "secret"));
            Assert.Equal(ErrorCode.InvalidLogin, _service.AuthenticateResponse.Errors[0].Code);
            // Still the one request from the rejected sign-in.
            Assert.Single(_server.Requests("/api/v3/authenticate"));
        }

        [Fact]
        public async Task A401IsRetriedOnceAfterARefresh()
        {
            var token1 = Jwt("nurse1", DateTime.UtcNow.AddHours(1));
            _server.Json("POST", "/api/v3/authenticate", new { token = token1, refreshToken = "r1", loginType = 1 });
            _server.Json("POST", "/api/v1/refresh-token", new { token = "token2", refreshToken = "r2" });
            // The handler accepts only the refreshed token, so the first attempt with token1 gets
            // a 401 and the retry succeeds.
            _server.Handle("POST", "/api/configs/v1/get-config", request => request.Authorization == "Bearer token2"
                ? FakeService.Reply.Of(new { configSource = "Device" })
                : new FakeService.Reply { Status = HttpStatusCode.Unauthorized });
            _server.Handle("GET", "/api/file/v1/config-images/5", request => request.Authorization == "Bearer token2"
                ? new FakeService.Reply { Body = new byte[] { 1 } }
                : new FakeService.Reply { Status = HttpStatusCode.Unauthorized });
            Assert.True(await _service.Authenticate("nurse1", "secret"));

            // GetConfig sees the 401, refreshes with r1, and repeats the call with token2; the
            // caller just gets the reply.
            var response = await _service.GetConfig(new GetConfigRequest { DeviceId = 7 });

            Assert.Equal("Device", response.ConfigSource);
            // The exact order the server recorded: sign-in, failed call, refresh, repeated call,
            // with nothing else in between.
            Assert.Equal(new[] { "/api/v3/authenticate", "/api/configs/v1/get-config", "/api/v1/refresh-token", "/api/configs/v1/get-config" }, _server.All.Select(r => r.Path));
            Assert.Equal("Bearer " + token1, _server.Requests("/api/configs/v1/get-config")[0].Authorization);
            Assert.Equal("r1", (string)_server.Single("/api/v1/refresh-token").Json["RefreshToken"]);
            Assert.Equal("r2", _service.GetRefreshToken);

            // The next call goes out with the refreshed token at once.
            var path = Path.Combine(Path.GetTempPath(), "VelnoTorTests-" + Guid.NewGuid().ToString("N") + ".png");
            try
            {
                // One image request only: token2 is already stored, so there is no 401 round trip.
                Assert.True(await _service.GetConfigImage(5, path));
                Assert.Single(_server.Requests("/api/file/v1/config-images/5"));
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public async Task A401EndsTheCallWhenTheRefreshFails()
        {
            var invalidRefreshTokens = 0;
            _service.OnRefreshTokenInvalidError = () => invalidRefreshTokens++;
            // Both the call and any refresh are refused with 401.
            _server.Status("POST", "/api/configs/v1/get-config", HttpStatusCode.Unauthorized);
            _server.Status("POST", "/api/v1/refresh-token", HttpStatusCode.Unauthorized);

            // Without a refresh token there is nothing to retry with.
            Assert.Null(await _service.GetConfig(new GetConfigRequest { DeviceId = 7 }));
            // One call and no refresh request while the client holds no refresh token.
            Assert.Single(_server.Requests("/api/configs/v1/get-config"));
            Assert.Empty(_server.Requests("/api/v1/refresh-token"));

            // A rejected refresh token is reported, and the call is not sent again.
            _service.LoadSavedRefreshTokenFromClient("stale", "nurse1");
            Assert.Null(await _service.GetConfig(new GetConfigRequest { DeviceId = 7 }));
            // One more call, one refresh attempt that fails, and no repeat; the
            // invalid-refresh-token callback runs once.
            Assert.Equal(2, _server.Requests("/api/configs/v1/get-config").Count);
            Assert.Single(_server.Requests("/api/v1/refresh-token"));
            Assert.Equal(1, invalidRefreshTokens);
        }

        #endregion

        /// <summary>
        /// An unsigned JWT whose payload names the user and the expiry, as the service's tokens do.
        /// </summary>
        private static string Jwt(string username, DateTime expiresUtc)
        {
            // Base64url without padding, as JWT segments use: '=' is trimmed, and '+' and '/' are
            // replaced by '-' and '_'.
            string Encode(object value) => Convert.ToBase64String(Encoding.UTF8.GetBytes(JObject.FromObject(value).ToString(Newtonsoft.Json.Formatting.None)))
                .TrimEnd('=').Replace('+', '-').Replace('/', '_');
            // UtcNow has Kind Utc, so the offset is zero and exp is plain Unix seconds.
            var exp = new DateTimeOffset(expiresUtc).ToUnixTimeSeconds();
            // The header says alg none and the signature segment is empty, hence the trailing dot.
            // The payload holds unique_name and exp.
            return Encode(new { alg = "none", typ = "JWT" }) + "." + Encode(new { unique_name = username, exp }) + ".";
        }
    }
}
