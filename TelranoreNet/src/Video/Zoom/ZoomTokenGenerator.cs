using System;
using System.Text;
using System.IdentityModel.Tokens.Jwt;
using Microsoft.IdentityModel.Tokens;

/// <summary>
/// The following example and artifacts demonstrate the process for creating your JWT token for use in authenticaion operations.
/// Reference :https://marketplace.zoom.us/docs/guides/auth/jwt
/// </summary>
namespace Telranor.eNet.Video.Zoom
{
    /// <summary>
    /// Creates signed JWT tokens for the Zoom SDK.
    /// </summary>
    public class ZoomTokenGenerator
    {
        private readonly string _appKey;
        private readonly string _appSecret;

        /// <summary>
        /// Construct an instance of <see cref="ZoomTokenGenerator"/>.
        /// </summary>
        /// <param name="appKey">The App Key of your Zoom Video SDK App.</param>
        /// <param name="appSecret">The App Secret of your Zoom Video SDK App.</param>
        public ZoomTokenGenerator(string appKey, string appSecret)
        {
            _appKey = appKey;
            _appSecret = appSecret;
        }

        /// <summary>
        /// Generate JWT session-related APIs with app key and secret.
        /// </summary>
        /// <returns>The JWT token.</returns>
        public string Generate()
        {
            // The secret is read as ASCII, so any non-ASCII character in it turns into '?' and the
            // signing key changes.
            var credentials = new SigningCredentials(new SymmetricSecurityKey(Encoding.ASCII.GetBytes(_appSecret)), SecurityAlgorithms.HmacSha256);
            var header = new JwtHeader(credentials);
            // iat is set five minutes in the past so a service clock running slightly behind does
            // not see the token as issued in the future. For example, now = 1,700,000,300 gives
            // iat = 1,700,000,000 and exp = 1,700,086,400.
            var iat = GetCurrentUnixTimeInSeconds() - (int)TimeSpan.FromMinutes(5).TotalSeconds;
            var exp = iat + (int)TimeSpan.FromDays(1).TotalSeconds;
            // tokenExp always carries the same value as exp.
            var tokenExp = iat + (int)TimeSpan.FromDays(1).TotalSeconds;
            var payload = new JwtPayload
            {
                { "appKey", _appKey },
                { "iat", iat },
                { "exp", exp },
                { "tokenExp", tokenExp }
            };

            var secToken = new JwtSecurityToken(header, payload);
            var tokenHandler = new JwtSecurityTokenHandler();
            return tokenHandler.WriteToken(secToken);
        }

        private int GetCurrentUnixTimeInSeconds()
        {
            // Whole seconds since 1970-01-01 UTC; the cast drops the fractional part.
            return (int)(DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1))).TotalSeconds;
        }
    }
}
