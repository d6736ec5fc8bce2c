/*
 * Talks to the cloud REST API over one shared HttpClient and keeps the user's bearer tokens in
 * static fields. Login first obtains a client token with the app's client id and secret, then
 * posts the user's credentials with it and stores the returned access and refresh tokens.
 * Authenticated calls go through GetAuthenticationHeader, which logs in again from the stored
 * account when no refresh token is held and refreshes the access token when it is missing or
 * expired. GetAsync and PostAsync set the shared Authorization header, turn timeouts and web
 * errors into NoResponseException, and log and rethrow every failure.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Newtonsoft.Json;
using TelsaRio.Common.Common;
using TelsaRio.Common.Common.Model;
using TelsaRio.Common.Functionallity;
using TelsaRio.Common.Services.Delta;
using static TelsaRio.Common.Common.Model.Cloud;

namespace TelsaRio.Common.Services.DeltaCloud
{
    public static class DeltaCloud
    {
        public static HttpClient Client = new HttpClient();

        /// <summary>
        /// Checked in order: the Chinese cloud default wins over the LANNEREL app flag, otherwise
        /// the third id is used. The same id is sent when fetching the client token and when
        /// refreshing.
        /// </summary>
        static string ClientId
        {
            get
            {
                if(CloudConnection.IsChineseCloudDefault)
                {
                    return "BratazoChina";
                }

                if(App.IsLANNEREL)
                {
                    return "BratazoLANNEREL";
                }
                
                return "BratazoSoldenix";
            }
        }

        static string ClientSecret => "<client-secret>";
        
        /// <summary>
        /// Both tokens live in static fields shared by every caller; a null refresh token makes the
        /// next authenticated call log in again.
        /// </summary>
        static ExpiringToken AuthenticationAccessToken;
        
        static string AuthenticationRefreshToken;

        /// <summary>
        /// Runs once before the class is first used. The 15 s timeout surfaces as
        /// TaskCanceledException, which GetAsync and PostAsync turn into NoResponseException.
        /// </summary>
        static DeltaCloud()
        {
            Client.BaseAddress = new Uri(CloudConnection.BaseUrl + "/");
            Client.DefaultRequestHeaders.Accept.Clear();
            Client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            // Add timeout for 15 seconds
            Client.Timeout = TimeSpan.FromSeconds(15);
        }

        public static async Task Login(string anEmailAddress, string aPassword)
        {
            // Cleared up front so a failed login never leaves the previous user's tokens in place.
            InvalidateAccessToken();
            InvalidateRefreshToken();
            var clientHeader = await GetClientAuthenticationHeader();
            if(clientHeader == null)
            {
                // If we dont have an authentication header, we cannot do anything
                throw new Exception("Flopp");
            }

            var loginRequest = new LoginRequest
                        {
                            Username = anEmailAddress,
                            Password = aPassword
                        };

            // The login post carries the client token as its bearer header. A body that
            // deserializes to null leaves both tokens cleared, so the next authenticated call
            // tries to log in again.
            var logInResponse = await ReadAsync<TokenResponse>(await PostAsync(RequestUri("api/Users/Login"), loginRequest, clientHeader));
            if(logInResponse != null)
            {
                AuthenticationAccessToken = new ExpiringToken
                {
                    TokenBase64 = logInResponse.TokenBase64
                };
                AuthenticationAccessToken.ExpiresIn = logInResponse.ExpiresIn;
                AuthenticationRefreshToken = logInResponse.RefreshToken;
                ConsoleEx.WriteLine("TOKEN saved");
            }
        }

        public static void Logout()
        {
            InvalidateAccessToken();
            InvalidateRefreshToken();
        }

        /// <summary>
        /// Returns void, so callers cannot await it; every failure, including the exception
        /// GetAsync throws when no header could be obtained, is caught and logged here.
        /// </summary>
        public static async void GetAppliances()
        {
            try
            {
                var requestUri = RequestUri("api/Domains/Appliances");
                var header = await GetAuthenticationHeader();
                var result = await ReadAsync<ApplianceList>(await GetAsync(requestUri, header));
                ConsoleEx.WriteLine($"Appliance count: { result.Count }");
            }
            catch(Exception e)
            {
                ConsoleEx.Log(e, "");
            }
        }

        /// <summary>
        /// The path is appended directly to the value ConnectionStuff.MagicStuff holds under the
        /// current BaseUrl, with no separator added, so for api/Users/Login the result is that
        /// value followed by api/Users/Login.
        /// </summary>
        static string RequestUri(string url)
        {
            return ConnectionStuff.MagicStuff[CloudConnection.BaseUrl] + url;
        }

        /// <summary>
        /// Posts the client secret to api/Clients/ plus the client id without a user header and
        /// wraps the returned token as a Bearer header; null when the body deserializes to null.
        /// </summary>
        private static async Task<AuthenticationHeaderValue> GetClientAuthenticationHeader()
        {
            var clientIdRequest = new ClientIdRequest
            {
                ClientSecret = ClientSecret
            };

            var response = await ReadAsync<TokenResponse>(await PostAsync(RequestUri("api/Clients/" + ClientId), clientIdRequest));
            if(response != null)
            {
                return new AuthenticationHeaderValue("Bearer", response.TokenBase64);
            }
            
            return null;
        }

        /// <summary>
        /// Order matters: the login check runs first so a refresh token exists before an expired
        /// access token is refreshed. If neither step yields an access token, the refresh token is
        /// dropped and null is returned, which makes GetAsync throw.
        /// </summary>
        private static async Task<AuthenticationHeaderValue> GetAuthenticationHeader()
        {
            if (String.IsNullOrWhiteSpace(AuthenticationRefreshToken))
            {   
                //TRY TO RE-LOGIN
                await Login(SharedDataManager.Instance.Data.Email, SharedDataManager.Instance.Data.AccountPassword);
            }
            var accessToken = AuthenticationAccessToken;
            if (accessToken == null || accessToken.IsExpired)
            {
                accessToken = await RefreshAccessToken();
            }

            if (accessToken == null)
            {
                ConsoleEx.WriteLine("TOKEN is invalid and could not be refreshed. Abort!");

                // Refresh token is no longer valid -> logout and forget it
                InvalidateRefreshToken();
                return null;
            }

            return new AuthenticationHeaderValue("Bearer", accessToken.TokenBase64);
        }

        /// <summary>
        /// The access token is cleared first, so a failing call leaves none. The refresh token is
        /// replaced by the returned one, or set to null when the body deserializes to null; an
        /// exception from the post leaves the old refresh token in place.
        /// </summary>
        static async Task<ExpiringToken> RefreshAccessToken()
        {
            InvalidateAccessToken();
            ExpiringToken accessToken = null;
            var refreshToken = AuthenticationRefreshToken;
            if (!string.IsNullOrWhiteSpace(refreshToken))
            {
                var refreshRequest = new RefreshTokenRequest
                {
                    ClientId = ClientId,
                    ClientSecret = ClientSecret,
                    RefreshToken = refreshToken
                };
                var response = await ReadAsync<TokenResponse>(await PostAsync(RequestUri("api/Users/RefreshToken"), refreshRequest));
                if (response != null)
                {
                    ConsoleEx.WriteLine("TOKEN was successfully refreshed");
                    accessToken = new ExpiringToken
                    {
                        TokenBase64 = response.TokenBase64
                    };
                    accessToken.ExpiresIn = response.ExpiresIn;
                    refreshToken = response.RefreshToken;
                }
                else
                {
                    refreshToken = null;
                }
            }

            AuthenticationAccessToken = accessToken;
            AuthenticationRefreshToken = refreshToken;

            return accessToken;
        }

        static void InvalidateAccessToken()
        {
            AuthenticationAccessToken = null;
        }

        static void InvalidateRefreshToken()
        {
            AuthenticationRefreshToken = null;
        }

        /// <summary>
        /// A null header throws before any request is made. A non-success status code is passed to
        /// ResponseException.Throw before the response would be returned.
        /// </summary>
        private static async Task<HttpResponseMessage> GetAsync(string requestUri, AuthenticationHeaderValue header)
        {
            if(header == null)
            {
                // If we dont have an authentication header, we cannot do anything
                throw new Exception("Flopp");
            }

            try
            {
                try
                {
                    // Default headers are assigned to every request this client makes
                    Client.DefaultRequestHeaders.Authorization = header;
                    ConsoleEx.WriteLine(requestUri ?? "");

                    HttpResponseMessage response = await Client.GetAsync(requestUri);
                    if (!response.IsSuccessStatusCode)
                    {
                        ResponseException.Throw(response.StatusCode, response.ReasonPhrase);
                    }
                    return response;
                }
                catch (TaskCanceledException t)
                {
                    throw new NoResponseException(t);
                }
                catch (System.Net.WebException e)
                {
                    //try to reset the IP as it might be from a prev connection that's gone now.
                    if (e.Status == System.Net.WebExceptionStatus.NameResolutionFailure)
                    {
                        // A DnsRefreshTimeout of 0 turns off ServicePointManager's DNS caching, so
                        // later requests resolve the host name again.
                        System.Net.ServicePointManager.DnsRefreshTimeout = 0;
                    }
                    throw new NoResponseException(e);
                }
            }
            catch (Exception ex)
            {
                ConsoleEx.WriteLine(ex, requestUri);
                // The bare throw keeps the original stack trace, including for the
                // NoResponseException wrappers created above.
                throw;
            }
        }

        /// <summary>
        /// Reads the whole body as a string and deserializes it with Json.NET; a body of JSON null
        /// gives null, which callers treat as no token. Any failure is logged and rethrown.
        /// </summary>
        private static async Task<T> ReadAsync<T>(HttpResponseMessage response)
        {
            try
            {
                try
                {
                    string result = await response.Content.ReadAsStringAsync();
                    return JsonConvert.DeserializeObject<T>(result);
                }
                catch (System.Net.WebException e)
                {
                    throw new NoResponseException(e);
                }
            }
            catch (Exception e)
            {
                //big catch-all. If it's a timeout - WebException doesn't get thrown or maybe it is nested
                //not sure. This is a bit simpler and the server is robust. So if we get back something - awesome. else assume error.
                ConsoleEx.WriteLine(e, "");
                throw e;
            }
        }

        /// <summary>
        /// The body is requestObject passed through ToJSON. The Authorization header is only
        /// replaced when a header is given, so a call without one sends whatever an earlier call
        /// left on the shared client.
        /// </summary>
        private static async Task<HttpResponseMessage> PostAsync<T>(string requestUri, T requestObject, AuthenticationHeaderValue header = null)
        {
            try
            {
                try
                {
                    ConsoleEx.WriteLine(requestUri ?? "");
                    // Default headers are assigned to every request this client makes
                    if(header != null)
                    {
                        Client.DefaultRequestHeaders.Authorization = header;
                    }

                    HttpResponseMessage response = await Client.PostAsync(requestUri, ToJSON(requestObject));
                    if (!response.IsSuccessStatusCode)
                    {
                        ResponseException.Throw(response.StatusCode, response.ReasonPhrase);
                    }
                    return response;
                }
                catch (TaskCanceledException t)
                {
                    throw new NoResponseException(t);
                }
                catch (System.Net.WebException e)
                {
                    //try to reset the IP as it might be from a prev connection that's gone now.
                    if (e.Status == System.Net.WebExceptionStatus.NameResolutionFailure)
                    {
                        System.Net.ServicePointManager.DnsRefreshTimeout = 0;
                    }
                    throw new NoResponseException(e);
                }
            }
            catch (Exception ex)
            {
                ConsoleEx.WriteLine(ex, requestUri);
                throw;
            }
        }
    }
}
