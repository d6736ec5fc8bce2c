/*
 * Holds lookup data and data shapes for a second API: a table from cloud base URLs to API roots,
 * request and token reply types, and a token that tracks its own expiry.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;

namespace TelsaRio.Common.Services.Delta
{
    public class ConnectionStuff
    {



        public ConnectionStuff()
        {

        }

        public static Dictionary<string, string> MagicStuff = new Dictionary<string, string>(){
            {"https://mobile-dev.cloud.example", "https://api-dev.delta.example/"},
            {"https://mobile.cloud.example", "https://api.delta.example/"},
            {"https://mobile-test.cloud.example", "https://api-test.delta.example/"}
        };
    }

    public class LoginRequest : IRequestData
    {
        public string Password { get; set; }
        public string Username { get; set; }
    }

    public class ClientIdRequest : IRequestData
    {
        public string ClientSecret { get; set; }
    }

    public class RefreshTokenRequest : IRequestData
    {
        public string RefreshToken { get; set; }
        public string ClientId { get; set; }
        public string ClientSecret { get; set; }
    }

    public class TokenResponse : IResponseData
    {
        /// <summary>
        /// Filled from the JSON field AccessToken.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("AccessToken")]
        public string TokenBase64 { get; set; }
        public int ExpiresIn { get; set; }
        public string RefreshToken { get; set; }
    }

    /// <summary>
    /// Stores an absolute UTC expiry time, and ExpiresIn converts it to and from the seconds
    /// remaining.
    /// </summary>
    public class ExpiringToken
    {
        public string TokenBase64 { get; set; }
        public DateTime ExpirationTime { get; set; }
        public int ExpiresIn
        {
            get
            {
                // Remaining whole seconds, truncated toward zero and negative after expiry; 0.9 s
                // left gives 0.
                return (int)(ExpirationTime - DateTime.UtcNow).TotalSeconds;
            }
            set
            {
                ExpirationTime = DateTime.UtcNow.AddSeconds(value);
            }
        }

        /// <summary>
        /// Counts as expired once less than one whole second remains, because the truncation turns
        /// 0.9 s into 0.
        /// </summary>
        public bool IsExpired { get { return ExpiresIn <= 0; } }
    }
}
