/*
 * PlatformSpecific holds the platform's IPlatformSpecific implementation, which must be assigned
 * before use, and Language looks up localized strings through its LanguageDelegate.
 * ExceptionToUserMessage maps an exception to a localized title and body, logging unexpected ones
 * locally and to the cloud through ConsoleEx.
 */
using TelsaRio.Common.Common.Model;
using TelsaRio.Common.Functionallity;
using System;
using System.Net.Http;
using System.Net.WebSockets;

namespace TelsaRio.Common.Common
{
    public static class PlatformSpecific {

        public static IPlatformSpecific Instance {
            get;
            set;
        }
    }

    public static class Language
    {
        public static string Get(string key)
        {
			try
			{
				return PlatformSpecific.Instance.LanguageDelegate.Get(key);
			}
			catch
			{
				// Any failure, including an unassigned Instance, yields the key wrapped as "e-" +
				// key + "-e", so a missing text shows on screen instead of throwing.
				return "e-" + key + "-e";
			}
        }

		public static string Get(string key, string value)
		{
			try
			{
				return PlatformSpecific.Instance.LanguageDelegate.Get(key, value);
			}
			catch
			{
				return "e-" + key + "-e";
			}
		}

		/// <summary>
		/// The checks run in order and the first matching type wins, so an exception matched by an
		/// earlier branch never reaches a later one.
		/// </summary>
		public static void ExceptionToUserMessage(Exception e, out string title, out string body)
        {
            if (e is LocalizedBaseException)
            {
                title = (e as LocalizedBaseException).GetTitle();
                body = (e as LocalizedBaseException).GetBody();
				return;
            }
            if (e is Cloud.GlobalMessageException)
            {
				if ((e as Cloud.GlobalMessageException).GMessage == GMessage.None)
				{
					title = Get("ResponseException_Title");
					body = Get("ResponseException_Body");
				}
				else
				{
					// The key is built from the enum member's name, so a member X looks up
					// "GMessage_X_Title" and "GMessage_X_Body".
					title = Get($"GMessage_{(e as Cloud.GlobalMessageException).GMessage}_Title");
					body = Get($"GMessage_{(e as Cloud.GlobalMessageException).GMessage}_Body");
				}
				return;
			}
            if (e is Cloud.NoResponseException || e is HttpRequestException)
            {
                title = Get("NoConnection_Title");
                body = Get("NoConnection_Body");
				return;
            }
            // Same title as the branch above but a different body text; the last test compares the
            // message text exactly.
            if(e is WebSocketException || e is ObjectDisposedException || e.Message == "Did not recieve a response")
            {
				title = Get("NoConnection_Title");
				body = Get("NoInternetBody");
				return;
            }
			if (e is Cloud.ResponseException)
            {
                var status = (e as Cloud.ResponseException).StatusCode;
                // A 404 gets the generic response text but is logged as an unknown error both
                // locally and in the cloud.
                if(status == System.Net.HttpStatusCode.NotFound){
                    ConsoleEx.Log(e, "Unknown error, StatusCode = Not found (404)");
					ConsoleEx.LogInCloud(e, new System.Collections.Generic.List<string>(){ "Unknown error", "Cloud.ResponseException, StatusCode = Not found (404)" });
					title = Get("ResponseException_Title");
					body = Get("ResponseException_Body");
                }
                else if(status == System.Net.HttpStatusCode.Unauthorized){
					title = Get("GMessage_WrongEmailOrPassword_Title");
					body = Get("GMessage_WrongEmailOrPassword_Body");
                }
                else
                {
                    // Logs the status name and number, e.g. "InternalServerError (500)", and the
                    // cloud entry adds the reason phrase.
                    ConsoleEx.Log(e, $"Unknown error StatusCode == {status.ToString()} ({(int)status})");
                    ConsoleEx.LogInCloud(e, new System.Collections.Generic.List<string> { "Unknown error", $"Cloud.ResponseException, StatusCode = {status.ToString()} ({(int)status}) {(e as Cloud.ResponseException).ReasonPhrase}" });
					title = Get("ResponseException_Title");
					body = Get("ResponseException_Body");
				}
				return;
			}
			if (e is UniqueException)
			{
                ConsoleEx.Log(e, $"Unknown error {(e as UniqueException).ErrorCode}");
				ConsoleEx.LogInCloud(e, new System.Collections.Generic.List<string>() { "Unknown error", $"Error code: {(e as UniqueException).ErrorCode}" });
				title = Get("UnknownError_Title");
                // The body gets an extra line with the localized ErrorCode label and the code
                // prefixed "U:", e.g. code 7 ends with ": U:7".
                body = Get("UnknownError_Body") + "\n" + Get("ErrorCode") + ": U:" + (e as UniqueException).ErrorCode;
				return;
			}

			// Anything unmatched is logged locally and sent only to RayGun, not through
			// LogAppCenter.
			ConsoleEx.Log(e, "Unknown error");
            PlatformSpecific.Instance.RayGunClientSendInBackground(e, "Unknown error");
			title = Get("UnknownError_Title");
			body = Get("UnknownError_Body");
		}
    }
}
