using System;
using System.Text;
using Newtonsoft.Json.Linq;

namespace VelnoTor.Helpers
{
    /// <summary>
    /// Reads the claims of the service's JWT access tokens. The signature is not checked here:
    /// the service checks it on every request.
    /// </summary>
    public static class TokenHelper
    {
        private static readonly string[] UsernameClaims = { "unique_name", "username", "name", "sub" };

        /// <summary>
        /// True when the token has not expired and one of its name claims is the given username
        /// (ignoring case). A token that cannot be read is not valid.
        /// </summary>
        public static bool IsTokenValid(string token, string username)
        {
            var payload = ReadPayload(token);
            var expirationTime = GetExpirationTime(payload);
            if (expirationTime == null || expirationTime <= DateTime.UtcNow)
            {
                return false;
            }
            foreach (var claim in UsernameClaims)
            {
                if (string.Equals(payload[claim]?.ToString(), username, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The token's "exp" claim in UTC, or null when the token or the claim cannot be read.
        /// </summary>
        public static DateTime? GetExpirationTime(string token)
        {
            return GetExpirationTime(ReadPayload(token));
        }

        private static DateTime? GetExpirationTime(JObject payload)
        {
            var exp = payload?["exp"];
            if (exp == null || (exp.Type != JTokenType.Integer && exp.Type != JTokenType.Float))
            {
                return null;
            }
            return DateTimeOffset.FromUnixTimeSeconds(exp.Value<long>()).UtcDateTime;
        }

        private static JObject ReadPayload(string token)
        {
            var parts = token?.Split('.');
            if (parts == null || parts.Length < 2)
            {
                return null;
            }
            try
            {
                var base64 = parts[1].Replace('-', '+').Replace('_', '/');
                base64 = base64.PadRight(base64.Length + (4 - base64.Length % 4) % 4, '=');
                return JObject.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(base64)));
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
