/*
 * Wraps one shared HttpClient to call a cloud REST API and keeps the account, push notification,
 * robot, firmware, map and cleaning data in step with locally stored data. Four private verb
 * helpers (post, put, get, delete) send each request and check its status. A failure status is
 * turned into ResponseException or GlobalMessageException, and timeouts and web errors become
 * NoResponseException. A name-resolution failure sets a flag that the next success clears.
 * ReadAsync then turns the body into a typed object. Public operations build request bodies from
 * Account and SharedDataManager data, and either let errors reach the caller or log and swallow
 * them. Async void methods are the ones callers cannot await.
 */
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using TelsaRio.Common.Services;
using TelsaRio.Common.Functionallity;
using System.Collections.Generic;
using Bratazo.Common;
using Bratazo.Common.Api;
using System.Globalization;
using TelsaRio.Common.InteractiveMaps;
using TelsaRio.Common.CleaningSessions;
using Bratazo.Common.CleaningSessions;
using System.Linq;
using static TelsaRio.Common.Common.Language;
using System.Net;
using Bratazo.Common.Api.CleanedArea;
using Bratazo.Common.PushNotifications;
using Bratazo.Common.InteractiveMaps;

namespace TelsaRio.Common.Common.Model
{
	/// <summary>
	/// A singleton class containing all cloud related data and methods
	/// </summary>
	public static class Cloud
	{
		/// <summary>
		/// Saved when the type is first used so the process-wide DNS refresh timeout can be put
		/// back after a request succeeds following a name-resolution failure.
		/// </summary>
		private static readonly int OriginalDnsRefreshTimeout = ServicePointManager.DnsRefreshTimeout;
		/// <summary>
		/// Set by any verb helper that sees NameResolutionFailure, and cleared, with the timeout
		/// restored, by the next successful request from any helper.
		/// </summary>
		private static bool flagDnsFailure;

		/// <summary>
		/// Raised with a null sender after every successful response from any of the four verb
		/// helpers, not only POST.
		/// </summary>
		public static event EventHandler<EventArgs> OnPostAsyncSuccess;
		/// <summary>
		/// Shared by every request. setClientBaseAdress replaces it, which also discards any
		/// default Authorization header set earlier.
		/// </summary>
		public static HttpClient Client;

        /// <summary>
        /// Holds the current credentials. IsLoggedIn and most request bodies read Email and
        /// Password from it.
        /// </summary>
        public static readonly CloudAccount Account = new CloudAccount();

		static Cloud()
		{
			setClientBaseAdress(new Uri(CloudConnection.BaseUrl + "/"));
			// Runs once, on first use of any Cloud member, so the maps handler starts as a side
			// effect of touching this class.
			InteractiveMapsHandler.Start();
		}

		/// <summary>
		/// An HttpClient that has sent a request keeps its base address, so a new client is made.
		/// </summary>
		public static void setClientBaseAdress(Uri uri)
		{
			// A fresh client starts with no default headers. Only the Accept header is set here,
			// and Authorization returns only once a put, get or delete sets it again.
			Client = new HttpClient();
			Client.BaseAddress = uri;
			Client.DefaultRequestHeaders.Accept.Clear();
			Client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
			// A request that runs past 15 seconds surfaces from HttpClient as
			// TaskCanceledException, which the verb helpers wrap in NoResponseException.
			Client.Timeout = TimeSpan.FromSeconds(15);
		}

		/// <summary>
		/// Means no HTTP response was received at all. Every creator shown passes the caught
		/// timeout or WebException as Reason, and ToString reports that cause.
		/// </summary>
		public class NoResponseException : Exception
		{
			public Exception Reason { get; private set; }

			public NoResponseException(Exception reason)
			{
				this.Reason = reason;
			}

			public override string ToString()
			{
				return string.Format("[NoResponseException: Reason.Type={0}, Reason.Message={1}]", Reason.GetType().Name, Reason.Message);
			}
		}

		/// <summary>
		/// Means the server answered with a non-success status. The constructor is protected, so
		/// instances come only from Throw or from the subclass.
		/// </summary>
		public class ResponseException : Exception
		{
			public HttpStatusCode StatusCode { get; private set; }

			public string ReasonPhrase { get; private set; }

			protected ResponseException()
			{
			}

			/// <summary>
			/// Always throws and never returns. The reason phrase is matched against GMessage
			/// member names, so "WrongEmailOrPassword" gives GlobalMessageException carrying that
			/// value, while "Not Found" gives a plain ResponseException. Enum.TryParse also accepts
			/// numeric strings.
			/// </summary>
			public static void Throw(HttpStatusCode statusCode, string reasonPhrase)
			{
				GMessage gmsg;

				if (Enum.TryParse<GMessage>(reasonPhrase, out gmsg))
				{
					throw new GlobalMessageException(gmsg)
					{
						StatusCode = statusCode,
						ReasonPhrase = reasonPhrase
					};
				}
				else
				{
					throw new ResponseException()
					{
						StatusCode = statusCode,
						ReasonPhrase = reasonPhrase
					};
				}
			}

			public override string ToString()
			{
				return string.Format("[ResponseException: StatusCode={0}, ReasonPhrase={1}]", StatusCode, ReasonPhrase);
			}
		}

		/// <summary>
		/// Login and ResetPassword also throw this directly, and in that case StatusCode and
		/// ReasonPhrase keep their defaults of 0 and null.
		/// </summary>
		public class GlobalMessageException : ResponseException
		{
			public GMessage GMessage { get; private set; }

			public GlobalMessageException(GMessage gmessage) : base()
			{
				this.GMessage = gmessage;
			}

			public override string ToString()
			{
				return string.Format("[GlobalMessageException: GMessage={0}]", GMessage);
			}
		}

        /// <summary>
        /// Throws UniqueException with the given message when the condition is false.
        /// </summary>
        private static void Ensure(bool condition, string uniqueMessage)
        {
            if (!condition)
                throw new UniqueException(uniqueMessage);
        }

		/// <summary>
		/// Serializes the body with ToJSON and posts it. This helper sets no Authorization header,
		/// so the request carries whatever default header the shared client holds at that moment.
		/// The outer catch logs every failure, including the translated ones, and rethrows it
		/// unchanged.
		/// </summary>
		private static async Task<HttpResponseMessage> PostAsync<T>(string requestUri, T requestObject)
		{
			try
			{
				try
				{
					ConsoleEx.WriteLine(requestUri ?? "");

					var response = await Client.PostAsync(requestUri, ToJSON(requestObject));

	                // Throw always throws, so the DNS reset, the event and the return below run
	                // only for success codes.
	                if (!response.IsSuccessStatusCode)
	                {
	                    ResponseException.Throw(response.StatusCode, response.ReasonPhrase);
	                }

	                // The first success after a DNS failure restores the saved refresh timeout and
	                // clears the flag, so a later failure starts the cycle again.
	                if (flagDnsFailure)
					{
						flagDnsFailure = false;

						ServicePointManager.DnsRefreshTimeout = OriginalDnsRefreshTimeout;
					}

					OnPostAsyncSuccess?.Invoke(null, EventArgs.Empty);

					return response;
				}
				catch (TaskCanceledException e)
				{
					throw new NoResponseException(e);
				}
				catch(WebException e)
				{
					// Sets the DNS refresh timeout to zero so the next request resolves the host
					// again instead of reusing a cached lookup.
					if (e.Status == System.Net.WebExceptionStatus.NameResolutionFailure)
					{
						ServicePointManager.DnsRefreshTimeout = 0;
						flagDnsFailure = true;
					}

					throw new NoResponseException(e);
				}
			}
			catch (Exception e)
			{
				ConsoleEx.WriteLine(e, requestUri);
				throw;
			}
		}

		private static async Task<HttpResponseMessage> PutAsync<T>(string requestUri, T requestObject)
		{
			try
			{
				try
				{
					var byteArray = System.Text.Encoding.UTF8.GetBytes(SharedDataManager.Instance.Data.Email + ":" + SharedDataManager.Instance.Data.AccountPassword);

					Client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("basic", Convert.ToBase64String(byteArray)); 
					
					ConsoleEx.WriteLine(requestUri ?? "");

					var response = await Client.PutAsync(requestUri, ToJSON(requestObject));

	                if (!response.IsSuccessStatusCode)
	                {
	                    ResponseException.Throw(response.StatusCode, response.ReasonPhrase);
	                }

	                if (flagDnsFailure)
					{
						flagDnsFailure = false;

						ServicePointManager.DnsRefreshTimeout = OriginalDnsRefreshTimeout;
					}

					OnPostAsyncSuccess?.Invoke(null, EventArgs.Empty);
					
					return response;
				}
				catch (TaskCanceledException e)
				{
					throw new NoResponseException(e);
				}
				catch(WebException e)
				{
					if (e.Status == System.Net.WebExceptionStatus.NameResolutionFailure)
					{
						ServicePointManager.DnsRefreshTimeout = 0;
						flagDnsFailure = true;
					}

					throw new NoResponseException(e);
				}
			}
			catch (Exception e)
			{
				ConsoleEx.WriteLine(e, requestUri);
				throw;
			}
		}

		/// <summary>
		/// Follows the same pattern as PutAsync: it sets the Basic header, sends a GET, translates
		/// errors and does the DNS bookkeeping.
		/// </summary>
		private static async Task<HttpResponseMessage> GetAsync(string requestUri)
		{
			try
			{
				try
				{
					var byteArray = Encoding.UTF8.GetBytes(SharedDataManager.Instance.Data.Email + ":" + SharedDataManager.Instance.Data.AccountPassword);
					
					Client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("basic", Convert.ToBase64String(byteArray));
					
					ConsoleEx.WriteLine(requestUri ?? "");

					var response = await Client.GetAsync(requestUri);
					
	                if (!response.IsSuccessStatusCode)
	                {
	                    ResponseException.Throw(response.StatusCode, response.ReasonPhrase);
	                }

	                if (flagDnsFailure)
					{
						flagDnsFailure = false;

						ServicePointManager.DnsRefreshTimeout = OriginalDnsRefreshTimeout;
					}

					OnPostAsyncSuccess?.Invoke(null, EventArgs.Empty);

					return response;
				}
				catch (TaskCanceledException e)
				{
					throw new NoResponseException(e);
				}
				catch(WebException e)
				{
					if (e.Status == System.Net.WebExceptionStatus.NameResolutionFailure)
					{
						ServicePointManager.DnsRefreshTimeout = 0;
						flagDnsFailure = true;
					}

					throw new NoResponseException(e);
				}
			}
			catch (Exception e)
			{
				ConsoleEx.WriteLine(e, requestUri);
				throw;
			}
		}

		/// <summary>
		/// Follows the same pattern as GetAsync, but sends DELETE.
		/// </summary>
		private static async Task<HttpResponseMessage> DeleteAsync(string requestUri)
		{
			try
			{
				try
				{
					var byteArray = Encoding.UTF8.GetBytes(SharedDataManager.Instance.Data.Email + ":" + SharedDataManager.Instance.Data.AccountPassword);

					Client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("basic", Convert.ToBase64String(byteArray));

					ConsoleEx.WriteLine(requestUri ?? "");

					var response = await Client.DeleteAsync(requestUri);

	                if (!response.IsSuccessStatusCode)
	                {
	                    ResponseException.Throw(response.StatusCode, response.ReasonPhrase);
	                }

	                if (flagDnsFailure)
					{
						flagDnsFailure = false;
						
						ServicePointManager.DnsRefreshTimeout = OriginalDnsRefreshTimeout;
					}

					OnPostAsyncSuccess?.Invoke(null, EventArgs.Empty);

					return response;
				}
				catch (TaskCanceledException e)
				{
					throw new NoResponseException(e);
				}
				catch(WebException e)
				{
					if (e.Status == System.Net.WebExceptionStatus.NameResolutionFailure)
					{
						ServicePointManager.DnsRefreshTimeout = 0;
						flagDnsFailure = true;
					}

					throw new NoResponseException(e);
				}
			}
			catch (Exception e)
			{
				ConsoleEx.WriteLine(e, requestUri);
				throw;
			}
		}

		/// <summary>
		/// Reads a response to an object.
		/// </summary>
		private static async Task<T> ReadAsync<T>(HttpResponseMessage response)
		{
			// Reads the whole body as a string and deserializes it. A JSON null body yields
			// default(T), which is why several callers check the result for null. Failures are
			// logged and rethrown.
			try
			{
				try
				{
					return JsonConvert.DeserializeObject<T>(await response.Content.ReadAsStringAsync());
				}
				catch (WebException e)
				{
					throw new NoResponseException(e);
				}
			}
			catch (Exception e)
			{
				ConsoleEx.WriteLine(e, "");
				throw e;
			}
		}

		/// <summary>
		/// Transform an object to json string
		/// </summary>
		public static StringContent ToJSON<T>(T obj)
		{
			// Dates are written in ISO format as UTC with invariant culture, so the output does
			// not depend on the device locale. The content is sent as UTF-8 with the
			// application/json media type.
			return new StringContent(JsonConvert.SerializeObject(obj, new JsonSerializerSettings
			{
				//Specify culture so settings work
				DateFormatHandling = DateFormatHandling.IsoDateFormat,
				DateParseHandling = DateParseHandling.None,
				DateTimeZoneHandling = DateTimeZoneHandling.Utc,
				Converters = { new Newtonsoft.Json.Converters.IsoDateTimeConverter { Culture = CultureInfo.InvariantCulture } },
			}), Encoding.UTF8, "application/json");
		}

		/// <summary>
		/// Registers only when Account has an email and a notification token exists. iOS devices
		/// send "apns" and every other platform sends "gcm". Errors are logged and swallowed.
		/// </summary>
		public static async void RegisterPushToken()
		{
			ConsoleEx.WriteLine();
			try
			{
				var handle = SharedDataManager.Instance.Data.NotificationToken;
				if (IsLoggedIn && !String.IsNullOrEmpty(handle))
				{
					var platform = PlatformSpecific.Instance.Platform == Bratazo.Common.Api.DevicePlatform.iOS ? "apns" : "gcm";
					await RegisterForPush(handle, platform);
				}
			}
			catch (Exception e)
			{
				ConsoleEx.WriteLine(e);
			}
		}

	    private static async Task RegisterForPush(string token, string platform)
	    {
	        ConsoleEx.WriteLine(token);

	        // Sends the token together with language, region, app id and the stored credentials in
	        // the body.
	        await PostAsync("/api/v1/PushNotifications/Register", new
	        {
	            token,
	            platform,
	            language = PlatformSpecific.Instance.Language,
	            locale = PlatformSpecific.Instance.Region,
	            appId = SharedDataManager.Instance.Data.AppleAppId,
	            email = SharedDataManager.Instance.Data.Email,
	            password = SharedDataManager.Instance.Data.AccountPassword
	        });
	        // Runs only if the post did not throw, so a failed registration leaves the previous
	        // cloud token value in place.
	        SharedDataManager.Instance.Data.NotificationTokenCloud = token;
	    }

	    public static async void UnregisterPushToken()
		{
			ConsoleEx.WriteLine();
			try
			{
				var token = SharedDataManager.Instance.Data.NotificationToken;

				if (String.IsNullOrEmpty(token))
				{
					return;
				}

				ConsoleEx.WriteLine(token);

				// The token goes into the query string and the body is an empty JSON object.
				// Errors are logged and swallowed.
				await PostAsync("/api/v1/PushNotifications/Unregister?handle=" + token, new { });
			}
			catch (Exception e)
			{
				ConsoleEx.WriteLine(e);
			}
		}

		public static async Task TestPushNotification(string message)
		{
			// Unlike the other push calls, this one lets errors reach the caller.
			await PostAsync("/api/v1/PushNotifications/Test", new
			{
				email = SharedDataManager.Instance.Data.Email,
				password = SharedDataManager.Instance.Data.AccountPassword,
				message = message
			});
		}

		/// <summary>
		/// Fetches the server's categories and merges them with local edits that have not yet been
		/// sent. For example, local {1: accept, 2: reject} marked LocalChanges, against remote {1:
		/// reject, 2: reject}, copies accept onto remote item 1 and saves the response with
		/// LocalChanges true, then posts it. If the remote values already match, the response is
		/// saved with the flag false and nothing is posted.
		/// </summary>
		public static async void GetPushNotificationCategories()
		{
			ConsoleEx.WriteLine();
			try
			{
				var handle = SharedDataManager.Instance.Data.NotificationToken;

				if (String.IsNullOrEmpty(handle))
				{
					return;
				}

				ConsoleEx.WriteLine(handle);

				var response = await ReadAsync<GetPushNotificationCategoriesResponse>(
					await PostAsync("/api/v1/PushNotifications/GetCategories?handle=" + handle + "&language=" + PlatformSpecific.Instance.Language, new { }));

				if (response != null)
				{
					var localCategories = SharedDataManager.Instance.Data.PushNotificationCategories;

					if (localCategories != null && localCategories.LocalChanges)
					{
						bool remoteChanged = false;

						foreach (var localCategory in localCategories.PushNotification.Items)
						{
							// SingleOrDefault throws if the server returns the same Id twice. The
							// outer catch logs that and leaves the stored data unchanged.
							var remoteCategory = response.Items.SingleOrDefault(c => c.Id == localCategory.Id);

							if (remoteCategory != null && remoteCategory.Accept != localCategory.Accept)
							{
								remoteChanged = true;
								remoteCategory.Accept = localCategory.Accept;
							}
						}

						// The stored list becomes the server's list, so a local category the
						// server did not return is dropped.
						SharedDataManager.Instance.Data.PushNotificationCategories = new PersistPushNotificationCategories()
						{
							PushNotification = response,
							LocalChanges = remoteChanged
						};

						if (remoteChanged)
						{
	                        //Local categories changed - send to cloud
							await SetPushNotificationCategories(null);
						}
					}
					else
					{
						SharedDataManager.Instance.Data.PushNotificationCategories = new PersistPushNotificationCategories()
						{
							PushNotification = response,
							LocalChanges = false
						};
					}
				}
			}
			catch (Exception e)
			{
				ConsoleEx.WriteLine(e);
			}
		}

		public static async void AsyncSetPushNotificationCategories(PersistPushNotificationCategories categories = null)
		{
			await SetPushNotificationCategories(categories);
		}

		/// <summary>
		/// Called with categories, it marks them as changed and saves them before any network call.
		/// If there is no token or the post fails, the flag stays set and the next
		/// GetPushNotificationCategories sends them again. Called with null, it sends the stored
		/// copy.
		/// </summary>
		public static async Task SetPushNotificationCategories(PersistPushNotificationCategories categories = null)
		{
			ConsoleEx.WriteLine();
			try
			{
				if (categories != null)
				{
					categories.LocalChanges = true;
					SharedDataManager.Instance.Data.PushNotificationCategories = categories;
				}
				else
				{
					categories = SharedDataManager.Instance.Data.PushNotificationCategories;
				}

				var handle = SharedDataManager.Instance.Data.NotificationToken;

				if (String.IsNullOrEmpty(handle))
				{
					return;
				}

				ConsoleEx.WriteLine(handle);

				var url = "/api/v1/PushNotifications/SetCategories?handle=" + handle;
				var items = new List<SetPushNotificationCategoriesRequest.Item>();
				// Each category is sent as just its Id and Accept pair.
				categories.PushNotification.Items.ForEach(i => items.Add(new SetPushNotificationCategoriesRequest.Item() { Id = i.Id, Accept = i.Accept }));
				await PostAsync(url, new SetPushNotificationCategoriesRequest() { Items = items });

				// The flag is cleared only after the post succeeded.
				if (categories.LocalChanges)
				{
					categories.LocalChanges = false;
					SharedDataManager.Instance.Data.PushNotificationCategories = categories;
				}
			}
			catch (Exception e)
			{
				ConsoleEx.WriteLine(e);
			}
		}

		public static async Task NewAccount(string email, string password, bool acceptMarketEmail, string language, string locale, bool acceptDataPrivacyV2)
		{
			// The password is hashed before sending and saved already hashed, so later requests
			// that use the stored password send the hash.
			password = password.SimpleHashPassword();
			await PostAsync("api/v2/accounts/NewAccount", new
			{
				email,
				password,
				acceptMarketEmail,
				language,
				locale,
				acceptDataPrivacyV2
			});

			// Local login state and the consent flags are written only after the server accepted
			// the new account.
			SharedDataManager.Instance.Data.Login(email, password);
			SharedDataManager.Instance.Data.AcceptDataPrivacyV2 = acceptDataPrivacyV2;
			SharedDataManager.Instance.Data.AcceptAdvertisingMail = acceptMarketEmail;
		}

		/// <summary>
		/// Do all request to the cloud to gather initial data
		/// </summary>
		public static async Task<BratazoDataAccountCommObject> ConnectToAccount(string email, string password)
		{
			ConsoleEx.WriteLine();
			
			// Expects an already hashed password, as Login supplies. Errors from the request reach
			// the caller.
			var accountData = await ReadAsync<BratazoDataAccountCommObject>(
				await PostAsync("api/v1/accounts/ConnectToAccount", new
				{
					email = email,
					password = password
				}));
			
			try
			{
				// Stores the local password of each returned robot that has one, along with its
				// timestamp. A null RobotList throws here, and that exception is logged and
				// rethrown.
				foreach (var x in accountData.RobotList)
				{
					if (!String.IsNullOrEmpty(x.LocalRobotPassword))
					{
						ConsoleEx.WriteLine("Set local robot password robotid: " + x.RobotID + ", timestamp: " + x.LocalRobotPasswordTimestamp?.ToString(CultureInfo.InvariantCulture));
						SharedDataManager.Instance.SetLocalRobotPassword(x.RobotID, x.LocalRobotPassword, x.LocalRobotPasswordTimestamp);
					}
				}
			}
			catch (Exception e)
			{
				ConsoleEx.WriteLine(e);
				throw;
			}
			
			return accountData;
		}

		public static async Task AddRobotToAccount(AccountWithRobotAndCookie model)
		{
			await PostAsync("api/v1/accounts/AddRobotToExistingAccountWithCookie", model);
		}

		/// <summary>
		/// Check if the user is logged in.
		/// </summary>
		public static bool IsLoggedIn
		{
			// Depends only on Account.Email being non-empty, not on any server check.
			get { return !String.IsNullOrEmpty(Account.Email); }
		}

		/// <summary>
		/// Initialize the cloud model by doing all request to the cloud to gather initial data
		/// </summary>
		public static async Task<BratazoDataAccountCommObject> Login(string email, string password)
		{
            ConsoleEx.WriteLine();
            try
            {
                // The password is hashed here, so callers pass the plain value. Account then
                // stores the hashed form.
                password = password.SimpleHashPassword();
                var response = await ConnectToAccount(email, password);
                Account.Login(email, password, response.AccountData);
                // Started without awaiting, so Login returns before the category sync finishes,
                // and that sync's errors are only logged.
                GetPushNotificationCategories();
                return response;
            }
            catch (ResponseException e) when (e.StatusCode == HttpStatusCode.Unauthorized)
            {
                throw new GlobalMessageException(GMessage.WrongEmailOrPassword);
            }
		}

		/// <summary>
		/// Reset cloud model for logout
		/// </summary>
		public static async Task LogoutAsync()
		{
			try
			{
				// Account is cleared before the shared data, so IsLoggedIn is already false while
				// the shared logout runs.
				Account.Logout();
                await SharedDataManager.LogoutAsync();

			}
			catch (Exception e)
			{
				ConsoleEx.WriteLine(e);
				throw;
			}
		}

		public static async Task<string> Terms(string lang)
		{
			// The language code becomes a path segment, and the body is read as a single JSON
			// string.
			return await ReadAsync<string>(await PostAsync("api/v1/accounts/Terms/" + lang, new { }));
		}

		public static async Task<string> GenerateCookie()
		{
			// Returns only the Cookie field of the response.
			var response = await ReadAsync<GenerateCookieResponse>(await PostAsync("api/v1/security/generatecookie", new { }));
			return response.Cookie;
		}

		public static async Task<string> GetCertificate(string robotID)
		{
			// This check should be done in the backend
			if (String.IsNullOrWhiteSpace(robotID))
			{
				throw new UniqueException("Invalid robotID");
			}
			// Replies whose RobotID differs from the one requested, or whose thumbprint is blank,
			// are rejected below rather than returned.
			var response = await ReadAsync<CertificateData>(await PostAsync("/api/v1/security/GetCertificate", new { robotId = robotID }));

			// This check should be done in the backend
			if (response.RobotID != robotID || String.IsNullOrWhiteSpace(response.SHA1Thumbprint))
			{
				throw new UniqueException("Invalid response from cloud");
			}

			return response.SHA1Thumbprint;
		}

		public static async Task<AccountDataResponse> ReadAccountInfo(string email, string password)
		{
			try
			{
				// The password is sent exactly as given, with no hashing here. Errors are logged
				// and rethrown.
				return await ReadAsync<AccountDataResponse>(
					await PostAsync("api/v1/accounts/AccountData", new
					{
						email = email,
						password = password
					}));
			}
			catch (Exception e)
			{
				ConsoleEx.WriteLine(e);
				throw;
			}
		}

		public static async Task SetAcceptDataPrivacyV2(string email, string password, bool acceptPrivacyNoticeV2)
		{
			ConsoleEx.WriteLine();
			try
			{
				// The local flag is set before the post, so it keeps the new value even if the
				// request fails.
				SharedDataManager.Instance.Data.AcceptDataPrivacyV2 = acceptPrivacyNoticeV2;
				await PostAsync("api/v1/accounts/AccountData", new
				{
					email = email,
					password = password,
					acceptDataPrivacyV2 = acceptPrivacyNoticeV2
				});

				ConsoleEx.WriteLine($"done {acceptPrivacyNoticeV2}");
			}
			catch (Exception e)
			{
				ConsoleEx.WriteLine(e);
				throw e;
			}
		}

		public static async Task SetAcceptAdvertisingMail(string email, string password, bool acceptAdvertisingMail)
		{
			try
			{
				// In contrast to the privacy call, the local flag changes only after the server
				// accepted the new value.
				await PostAsync("api/v1/accounts/AccountData", new
				{
					email = email,
					password = password,
					acceptMarketEmail = acceptAdvertisingMail
				});

				SharedDataManager.Instance.Data.AcceptAdvertisingMail = acceptAdvertisingMail;
			}
			catch (Exception e)
			{
				ConsoleEx.WriteLine(e);
				throw e;
			}
		}

		public static async Task CheckDeveloperAsync()
		{
			try
			{
				var response = await PostAsync("/api/v1/accounts/IsDeveloper", new
				{
					email = Account.Email,
					password = Account.Password,
				});

				// Only ever sets IsDeveloper to true. A false reply or any error leaves the stored
				// value as it was.
				if (await ReadAsync<bool>(response))
				{
					SharedDataManager.Instance.Data.IsDeveloper = true;
				}
			}
			catch (Exception e)
			{
				ConsoleEx.WriteLine(e);
			}
		}

		/// <summary>
		/// Generate a token for the robot to ask to join the account
		/// </summary>
		public static async Task<string> GenerateUser2Token()
		{
			ConsoleEx.WriteLine();
			try
			{
				// Returns the token the server generates for the robot currently stored in
				// SharedDataManager.RobotID.
				var response = await ReadAsync<GenerateUser2TokenResponse>(
					await PostAsync("api/v1/robots/GenerateUser2Token",
						new GenerateUser2TokenRequest()
						{
							Email = Account.Email,
							AccountPassword = Account.Password,
							RobotId = SharedDataManager.Instance.Data.RobotID,
						}));

				return response.Token;
			}
			catch (Exception e)
			{
				ConsoleEx.WriteLine(e);
				throw e;
			}
		}

		/// <summary>
		/// Add a robot to the account
		/// </summary>
		public static async Task<string> AddExistingRobotToAccount(string token)
		{
			ConsoleEx.WriteLine(token);
			try
			{
				// Returns the id of the robot the server attached to the account for this token.
				var response = await ReadAsync<AddExistingRobotToAccountResponse>(await PostAsync("/api/v1/robots/AddExistingRobotToAccount",
					new AddExistingRobotToAccountRequest()
					{
						Token = token,
						Email = Account.Email,
						AccountPassword = Account.Password,
					}));

				return response.RobotID;
			}
			catch (Exception e)
			{
				ConsoleEx.WriteLine(e);
				throw e;
			}
		}

		public static async Task RemoveRobotFromAccount(string robotID)
		{
			ConsoleEx.WriteLine();
			try
			{
				// Errors are logged and rethrown.
				await PostAsync("/api/v1/robots/RemoveRobotFromAccount",
				 new RemoveRobotFromAccountRequest() { RobotID = robotID, Email = Account.Email, AccountPassword = Account.Password });
			}
			catch (Exception e)
			{
				ConsoleEx.WriteLine(e);
				throw e;
			}
		}

        /// <summary>
        /// Extra firmwarefunctionallity for v1.84 software. To be depricated for the general firmware v2.
        /// </summary>
		public static string GetSpecialFirmwareUpgradeText()
		{
			try
			{
				// Reads the first two dot-separated parts of the scope firmware version. "34.16.2"
				// gives 34*100+16 = 3416, which returns the reminder text, while "34.17" gives
				// 3417 and returns "". A version with no dot, non-numeric parts or a null value
				// also ends in "".
				var scopeVersion = RobotManager.Instance.Scope.FirmwareVersionText;
				var scopeMajor = scopeVersion.Split('.')[0];
				var scopeMinor = scopeVersion.Split('.')[1];

				if (int.TryParse(scopeMajor, out var major) && int.TryParse(scopeMinor, out var minor) && ((major * 100) + minor) <= 3416)
				{
					return Language.Get("NewSoftware_Reminder");
				}
			}
			catch (Exception)
			{
			}
			return "";
		}

        /// <summary>
        /// Depricated, general firmware functionallity to be used for both v1.84 softwares and v2.#
        /// </summary>
		public static async Task<bool> IsFirmwareUpdateAvailable()
		{
			var response = await IsFirmwareUpdateAvailable2();
			// Returns true when the response names either a compatible or a non-compatible
			// firmware.
			return response.IsAvailable();
		}

		public static bool IsAvailable(this IsFirmwareUpdateAvailable2Response response)
		{
			// An extension method on the response type, also used outside
			// IsFirmwareUpdateAvailable.
			return response.CompatibleFirmware != null || response.NonCompatibleFirmware != null;
		}

		public static async Task<IsFirmwareUpdateAvailable2Response> IsFirmwareUpdateAvailable2()
		{
			// Sends the stored robot id and the credentials together with the app's language,
			// platform and version.
			return await ReadAsync<IsFirmwareUpdateAvailable2Response>(
				await PostAsync("/api/v2/robots/IsFirmwareUpdateAvailable",
				 new IsFirmwareUpdateAvailable2Request()
				 {
					 RobotID = SharedDataManager.Instance.Data.RobotID,
					 Email = Account.Email,
					 AccountPassword = Account.Password,
					 Language = PlatformSpecific.Instance.Language,
					 Platform = PlatformSpecific.Instance.Platform,
					 AppVersion = PlatformSpecific.Instance.AppVersion
				 }));
		}

		public static async Task UpdateFirmware()
		{
			// Only requests the update. Errors reach the caller.
			await PostAsync("/api/v1/robots/UpdateFirmware", new { robotId = SharedDataManager.Instance.Data.RobotID, email = Account.Email, accountPassword = Account.Password });
		}

		public static async void GetInteractiveMaps(string robotID)
		{
			try
			{
				// Authenticated GET. A null list is ignored, and errors are only logged, so
				// callers learn nothing on failure.
				var maps = await ReadAsync<List<InteractiveMap>>(await GetAsync("/api/v1/robots/" + robotID + "/interactivemaps"));
				if (maps != null)
				{
					InteractiveMapsHandler.Instance(robotID).SetMaps(maps);
				}
			}
			catch (Exception e)
			{
				ConsoleEx.Log(e);
			}
		}

		public static async Task<InteractiveMapDetailed> GetInteractiveMap(string robotID, string mapId)
		{
			ConsoleEx.WriteLine();

			// Errors reach the caller. The log line below reads the result's id fields.
			var result = await ReadAsync<InteractiveMapDetailed>(await GetAsync("/api/v1/robots/" + robotID + "/interactivemaps/" + mapId));

			ConsoleEx.Log("Getting map " + result.DisplayName() + " (" + result.Id + ":" + result.InteractiveId + ") from cloud...");

			return result;

		}

		public static async void UpdateInteractiveMap(string robotID, InteractiveMap map)
		{
			ConsoleEx.Log("Saving map " + map.DisplayName() + " (" + map.Id + ":" + map.InteractiveId + ")...");

			try
			{
				// On failure the map is handed to InteractiveMapsHandler.AddLocalChange so the
				// edit is not lost, and the error is only logged.
				await PutAsync("/api/v1/robots/" + robotID + "/interactivemaps/" + map.Id, map);
			}
			catch (Exception e)
			{
				ConsoleEx.Log(e);
				InteractiveMapsHandler.AddLocalChange(robotID, map);
				ConsoleEx.Log("Can not save map " + map.DisplayName() + " (" + map.Id + ":" + map.InteractiveId + ") to cloud");
			}
		}

		public static async void DeleteInteractiveMap(string robotID, InteractiveMap map)
		{
			ConsoleEx.WriteLine();
			try
			{
				// Unlike an update, a failed delete records no local change. The user sees a popup
				// built from the exception instead.
				await DeleteAsync("/api/v1/robots/" + robotID + "/interactivemaps/" + map.Id);
			}
			catch (Exception e)
			{
				string title, message;
				Language.ExceptionToUserMessage(e, out title, out message);
				PlatformSpecific.Instance.Popup(title, message);
			}
        }

		public static async Task<RobotCommApp> AppUpdate(RobotCommApp robotData)
		{
			// Stores the local robot password the server returns for that robot before returning
			// the response.
			var response = await ReadAsync<RobotCommApp>(await PostAsync("/api/v1/robots/AppUpdate", robotData));
			SharedDataManager.Instance.SetLocalRobotPassword(response.RobotID, response.LocalRobotPassword, response.LocalRobotPasswordTimestamp);
			return response;
		}

		public static async Task ChangePassword(string currentPassword, string newPassword)
		{
			// Both passwords are hashed. Account.Password changes only after the server accepted
			// the change.
			newPassword = newPassword.SimpleHashPassword();
			currentPassword = currentPassword.SimpleHashPassword();
			await PostAsync("/api/v1/accounts/ChangePassword", new { email = Account.Email, password = currentPassword, newPassword = newPassword });
			Account.Password = newPassword;
		}

		public static async Task ResetPassword(string email)
		{
			try
			{
				// HTTP 403 is mapped to the no-account-for-this-email message. Other errors reach
				// the caller unchanged.
				await PostAsync("/api/v1/accounts/ResetPassword", new ResetPasswordRequest() { Email = email });
			}
			catch (ResponseException e) when (e.StatusCode == HttpStatusCode.Forbidden)
			{
				throw new GlobalMessageException(GMessage.NoCloudAccountByThatEmail);
			}
		}

		/// <summary>
		/// Fetches cleaned areas newer than those already in the list and puts them at the front.
		/// Index 0 is treated as the newest item. An empty list pages through everything, 50 items
		/// per page. A non-empty list asks for 5 per page and stops at the first page that contains
		/// the known newest Id.
		/// </summary>
		public static async Task CleanedAreas(List<CleanedAreaResponse.Item> cleanedAreas)
		{
			ConsoleEx.WriteLine();

			var limit = 50;
			string lastId = null;

			if (cleanedAreas.Any())
			{
				limit = 5;
				lastId = cleanedAreas[0].Id;
			}

			string next = null;
			var newCleanedAreas = new List<CleanedAreaResponse.Item>();
			while (true)
			{
				var request = new CleanedAreaRequest()
				{
					Email = Account.Email,
					AccountPassword = Account.Password,
					RobotID = SharedDataManager.Instance.Data.RobotID,
					Limit = limit,
					Next = next
				};

				var response = await ReadAsync<CleanedAreaResponse>(await PostAsync("api/v1/robots/CleanedAreas", request));

				if (response == null)
				{
					break;
				}

				if (lastId != null)
				{
					if (response.Items.Any(item => item.Id == lastId))
					{
						// For example, cached [C, B, A] and a page [E, D, C, B, A] give a cut
						// index of 2, so E and D are added and the list becomes [E, D, C, B, A].
						var cutIndex = response.Items.FindIndex(item => item.Id == lastId);
						newCleanedAreas.AddRange(response.Items.GetRange(0, cutIndex));
						break;
					}
				}

				// If the known Id never appears, paging continues until Next is null and every
				// fetched item is added.
				if (response.Next == null)
				{
					newCleanedAreas.AddRange(response.Items);
					break;
				}

				newCleanedAreas.AddRange(response.Items);
				next = response.Next;
			}

			ConsoleEx.WriteLine(newCleanedAreas.Count.ToString());

			// Each new item's cleaning session is cached in CleaningSessionsHandler before the
			// items are inserted.
			newCleanedAreas.ForEach(nca => CleaningSessionsHandler.Instance.CacheZonesCleanings(nca.CleaningSession));

			cleanedAreas.InsertRange(0, newCleanedAreas);
		}

		public static async Task<List<CleaningSession>> CleaningSessions()
		{
			var request = new
			{
				email = Account.Email,
				password = Account.Password,
				robotId = SharedDataManager.Instance.Data.RobotID
			};

			// Returns the server's list as is. Errors reach the caller.
			return await ReadAsync<List<CleaningSession>>(await PostAsync("api/v1/robots/CleaningSessions", request));
		}

		public static async Task<AvailableLanguage[]> AvailableLanguages()
		{
			// The robot id comes from RobotManager's scope rather than SharedDataManager. Each
			// string is wrapped in an AvailableLanguage, and a JSON null body makes Select throw.
			return (await ReadAsync<string[]>(
				await PostAsync("/api/v1/robots/AvailableLanguages", new { email = SharedDataManager.Instance.Data.Email, password = SharedDataManager.Instance.Data.AccountPassword, robotId = RobotManager.Instance.Scope.RobotId })))
				.Select(arg => new AvailableLanguage(arg)).ToArray(); ;
		}
	}
}
