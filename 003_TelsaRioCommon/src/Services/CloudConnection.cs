/*
 * Posts JSON bodies to the selected cloud host and wraps each reply in a CloudResponse that
 * carries the HTTP response, a ResponseCode and a GMessage. Endpoint methods build their URLs from
 * BaseUrl, whose host comes from shared data and falls back to the Hosts entry described by
 * DefaultCloud. Every call goes through SendToCloud into SendToCloudInner, which turns web
 * failures into response codes and messages; SendToCloud then records the message in
 * LatestMessage. Some endpoint methods post-process the result, either setting a conflict code or
 * storing robot passwords in shared data.
 */
using System;
using System.Net;
using System.Net.Http;
using Newtonsoft.Json;
using TelsaRio.Common.Common;
using TelsaRio.Common.Common.Model;
using System.Threading.Tasks;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using TelsaRio.Common.Functionallity;
using System.Globalization;

namespace TelsaRio.Common.Services
{
    public abstract class CloudResponse
    {
        public HttpWebResponse httpResponse { get; set; }
        public Functionallity.ResponseCode ResponceCode { get; set; }
        public GMessage Message { get; set; }

        /// <summary>
        /// Gives callers a failure code: OK becomes Error, and any other code, such as
        /// NoConnection, is kept.
        /// </summary>
        public ResponseCode NotOkResponseCode()
        {
            return ResponceCode == ResponseCode.OK ? ResponseCode.Error : ResponceCode;
        }

        /// <summary>
        /// Applies the same mapping as NotOkResponseCode in place, so a specific failure code set
        /// earlier survives.
        /// </summary>
        public void SetNotOK()
        {
            ResponceCode = ResponceCode == ResponseCode.OK ? ResponseCode.Error : ResponceCode;
        }
    }

    public class CloudResponse<T> : CloudResponse
    {
        /// <summary>
        /// Lets a response be used as a status code; a null response, a missing httpResponse or any
        /// exception while reading the status all yield NotFound.
        /// </summary>
        public static implicit operator HttpStatusCode(CloudResponse<T> t)
        {
            try
            {
                return t?.httpResponse?.StatusCode ?? HttpStatusCode.NotFound;
            }
            catch
            {
                return HttpStatusCode.NotFound;
            }
        }
        public T dataAccount { get; set; }
    }

    public class CookieResponse
    {
        public string Cookie { get; set; }
    }

    public class CloudConnection
    {
        /// <summary>
        /// BaseUrlHost, CurrentHost and IsChineseCloudDefault look entries up with Single, so each
        /// looked-up Host, Description or Code must match exactly one entry or Single throws.
        /// </summary>
        public static List<(string Host, string Description, uint Code)> Hosts = new List<(string Host, string Description, uint Code)>
        {
            ("mobile-dev.cloud.example", "Development", 0x20001),
            ("mobile.cloud.example", "Production", 0x20002),
            ("mobile-test.cloud.example", "Pre-Production", 0x20003),
            ("bratazo-live-kc.example", "(Korea central) Seoul", 0x20004),
            ("bratazo-live-we.example", "(West Europe) Netherlands", 0x20005),
            ("bratazo-live-ea.example", "(East Asia) Hong Kong", 0x20006),
            ("bratazo-live-eus2.example", "East USA", 0x20007),
            ("mobile.cloud-cn.example", "China", 0x20008),
        };

        /// <summary>
        /// Must equal a Description in Hosts; BaseUrlHost falls back to the host of that entry.
        /// </summary>
        public static string DefaultCloud = "China";

        /// <summary>
        /// BaseUrlHost returns a host taken from Hosts, so this lookup finds an entry as long as no
        /// two entries share a Host.
        /// </summary>
        public static (string Host, string Description, uint Code) CurrentHost => Hosts.Single(h => h.Host == BaseUrlHost);

        public static bool IsChineseCloudDefault => DefaultCloud == Hosts.Single(host => host.Code == 0x20008).Description;


        /// <summary>
        /// Sends with ReturnType object, so the reply body is closed unread, and converts the
        /// result to its status code, which is NotFound when no HTTP response arrived.
        /// </summary>
        public static async Task<HttpStatusCode> SendToCloudSimple<SendType>(SendType sendObj, string requestUri)
        {
            return await SendToCloud<object>(sendObj, requestUri);
        }

        /// <summary>
        /// Failures do not escape as exceptions: each one is caught and recorded in the returned
        /// object. On success ResponceCode keeps its default value and Message is not set.
        /// </summary>
        private static async Task<CloudResponse<ReturnType>> SendToCloudInner<ReturnType>(object sendObj, string requestUri)
        {
            ConsoleEx.WriteLine("SendToCloudInner<ReturnType>(object sendObj, string requestUri)");

            var responseObj = new CloudResponse<ReturnType>();

            try
            {
                var httpWebRequest = (HttpWebRequest)WebRequest.Create(requestUri);
                httpWebRequest.ContentType = "text/json";
                httpWebRequest.Method = "POST";
                // 3000 + 13000 gives a timeout of 16000 ms.
                httpWebRequest.Timeout = 3000 + 13000;

                using (var streamWriter = new StreamWriter(await httpWebRequest.GetRequestStreamAsync()))
                {
                    // Dates are written as ISO 8601 in UTC with the invariant culture, so the body
                    // does not depend on the device's locale.
                    string json = JsonConvert.SerializeObject(sendObj, new JsonSerializerSettings {DateFormatHandling = DateFormatHandling.IsoDateFormat, DateParseHandling = DateParseHandling.None, DateTimeZoneHandling = DateTimeZoneHandling.Utc, Converters = { new Newtonsoft.Json.Converters.IsoDateTimeConverter() { Culture = CultureInfo.InvariantCulture } } });

                    ConsoleEx.WriteLine($"Request body: {json.Length} characters");

                    await streamWriter.WriteAsync(json);

                    await streamWriter.FlushAsync();

                    streamWriter.Close();

                    // GetResponseAsync throws WebException for error statuses such as 4xx and 5xx,
                    // so the code after this line handles a success status.
                    responseObj.httpResponse = (HttpWebResponse)await httpWebRequest.GetResponseAsync();
                    // With ReturnType object the body is closed unread; every other type is
                    // deserialized from the JSON text.
                    if (typeof(ReturnType) != typeof(object))
                    {
                        using (var reader = new StreamReader(responseObj.httpResponse.GetResponseStream()))
                        {
                            string res = await reader.ReadToEndAsync();

                            // The body is deserialized before the emptiness check, which only
                            // chooses which log line is written.
                            responseObj.dataAccount = JsonConvert.DeserializeObject<ReturnType>(res);

                            if (string.IsNullOrWhiteSpace(res))
                            {
                                Console.Out.WriteLine("Response contained empty body...");
                            }
                            else
                            {
                                Console.Out.WriteLine("Response Body: " + res.Length + " characters");
                            }

                        }
                    }
                    else
                    {
                        responseObj.httpResponse.GetResponseStream().Close();
                    }
                }
            }
            catch (WebException ex)
            {
                try
                {
                    ConsoleEx.WriteLine("We SendToCloud: " + ex.ToString());

                    // A missing response means no answer came back, so the code is set to
                    // NoConnection before SetNotOK, which keeps it.
                    WebResponse errResp = ex.Response;
                    HttpWebResponse httpResponse = errResp as HttpWebResponse;
                    if (errResp == null)
                    {
                        responseObj.ResponceCode = Functionallity.ResponseCode.NoConnection;
                    }
                    responseObj.SetNotOK();
                    responseObj.httpResponse = httpResponse;
                    if (httpResponse != null)
                    {
                        ConsoleEx.WriteLine($"Error code: {httpResponse.StatusCode}");
                        ConsoleEx.WriteLine("description: " + httpResponse.StatusDescription);
                        // The status description is parsed as a GMessage name; Enum.TryParse is
                        // case-sensitive here and also accepts numeric text. Only
                        // WrongEmailOrPassword changes ResponceCode, while other names only set
                        // Message.
                        if (Enum.TryParse(httpResponse.StatusDescription, out GMessage msg))
                        {
                            responseObj.Message = msg;
                            if (msg == GMessage.WrongEmailOrPassword)
                            {
                                responseObj.ResponceCode = Functionallity.ResponseCode.WrongEmailOrPassword;
                            }
                        }
                        else
                        {
                            ConsoleEx.LogInCloud(ex, new List<string> { "Unknown error", $"httpResponse.StatusDescription: {httpResponse.StatusDescription} does not map to GMessage. Will fail to provide user with correct info."});
                            responseObj.Message = GMessage.None;
                        }
                        // Only the status description of the error response is used; its stream is
                        // closed without reading the body.
                        httpResponse.GetResponseStream().Close();

                    }
                    else
                    {
                        // Reached when the error response exists but is not an HTTP response, as
                        // well as when it is missing.
                        responseObj.ResponceCode = Functionallity.ResponseCode.NoConnection;
                        responseObj.Message = GMessage.ProbablyNoInternet;
                    }

                }
                catch (Exception)
                {
                    // If handling the error throws, the response is still marked as failed and
                    // returned.
                    responseObj.SetNotOK();
                }
            }
            catch (Exception ex)
            {
                ConsoleEx.WriteLine(ex.ToString());
                responseObj.SetNotOK();
            }
            return responseObj;
        }

        /// <summary>
        /// LatestMessage is overwritten on every call, so a successful call resets it to the
        /// default GMessage, because Message is set only on errors.
        /// </summary>
        public static async Task<CloudResponse<ReturnType>> SendToCloud<ReturnType>(object sendObj, string requestUri)
        {
            ConsoleEx.WriteLine($"SendToCloud: uri: {requestUri}, ReturnType: {typeof(ReturnType)}");
            var answer = await SendToCloudInner<ReturnType>(sendObj, requestUri);
            LatestMessage = answer.Message;
            return answer;
        }

        public static GMessage LatestMessage { get; private set; }

        /// <summary>
        /// Reads the stored host. If it is empty or not in Hosts, the host of the DefaultCloud
        /// entry replaces it and is written back to shared data.
        /// </summary>
        public static string BaseUrlHost
        {
            get
            {
                var sdata = SharedDataManager.Instance.Data;
                var host = sdata.BaseUrlHost;
                if (string.IsNullOrEmpty(host) || !Hosts.Any(v => v.Host == host))
                {
                    host = Hosts.Single(v => v.Description == DefaultCloud).Host;
                    sdata.BaseUrlHost = host;
                }
                return host;
            }
            // Hosts not in the table are ignored. Only a real change is stored and then passed to
            // Cloud.setClientBaseAdress as BaseUrl with a trailing slash.
            set
            {
                if (Hosts.Any(v => v.Host == value))
                {
                    if (SharedDataManager.Instance.Data.BaseUrlHost != value)
                    {
                        SharedDataManager.Instance.Data.BaseUrlHost = value;
                        Cloud.setClientBaseAdress(new Uri(BaseUrl + "/"));
                    }
                }
            }
        }

        public static string BaseUrl => "https://" + BaseUrlHost;

        public static string ManualUrl => BaseUrl + "/home/manual";

        public async Task<CloudResponse<BratazoDataAccountCommObject>> NewAccountWithCookie(AccountWithRobotAndCookie newAccount)
        {
            string requestUri = BaseUrl + "/api/v1/accounts/NewAccountWithCookie";
            var res = await SendToCloud<BratazoDataAccountCommObject>(newAccount, requestUri);
            // SendToCloudInner has already marked a 409 Conflict as a failure; here the code is
            // narrowed to EmailAlreadyExists.
            if (res.httpResponse != null && res.httpResponse.StatusCode == HttpStatusCode.Conflict)
            {
                res.ResponceCode = Functionallity.ResponseCode.EmailAlreadyExists;
            }
            return res;
        }

        public async Task<CloudResponse<BratazoDataAccountCommObject>> ConnectToAccount(BratazoDataAccountCommObject accountObj)
        {
            string requestUri = BaseUrl + "/api/v1/accounts/ConnectToAccount";
            var res = await SendToCloud<BratazoDataAccountCommObject>(accountObj, requestUri);

            // When the call failed, dataAccount or its RobotList can be null; the exception from
            // the loop is swallowed so the response is still returned. Only robots with a
            // non-empty password update shared data.
            try
            {
                foreach (var rob in res.dataAccount.RobotList)
                {
                    if (!string.IsNullOrEmpty(rob.LocalRobotPassword))
                    {
                        ConsoleEx.WriteLine($"Set local robot password robotid: {rob.RobotID}, timestamp: {rob.LocalRobotPasswordTimestamp}");
                        SharedDataManager.Instance.SetLocalRobotPassword(rob.RobotID, rob.LocalRobotPassword, rob.LocalRobotPasswordTimestamp);
                    }
                }
            }
            catch { }
            return res;
        }

        public Task<CloudResponse<RobotCommVacuum>> ConnectToRobot(RobotCommVacuum robotCommObj)
        {
            string requestUri = BaseUrl + "/api/v1/robots/RobotUpdate";
            // Returns the task from SendToCloud directly, and the reply is deserialized as
            // RobotCommVacuum.
            return SendToCloud<RobotCommVacuum>(robotCommObj, requestUri);
        }

        public async Task<CloudResponse<BratazoDataAccountCommObject>> AddRobotToExistingAccountWithCookie(AccountWithRobotAndCookie obj)
        {
            string requestUri = BaseUrl + "/api/v1/accounts/AddRobotToExistingAccountWithCookie";
            return await SendToCloud<BratazoDataAccountCommObject>(obj, requestUri);
        }

        /// <summary>
        /// Returns only the status code; no reply body is read.
        /// </summary>
        public async Task<HttpStatusCode> RHeartbeat(string randomRobotId)
        {
            string requestUri = BaseUrl + "/api/v1/robots/RHeartbeat";
            return await SendToCloudSimple(new { RandomRobotID = randomRobotId }, requestUri);
        }
        public async Task<CloudResponse<GenerateRandomRobotIDResponse>> GenerateRandomRobotID(string robotId, string robotPassword)
        {
            string requestUri = BaseUrl + "/api/v1/robots/GenerateRandomRobotID";

            var obj = new
            {
                RobotID = robotId,
                RobotPassword = robotPassword
            };

            return await SendToCloud<GenerateRandomRobotIDResponse>(obj, requestUri);
        }
        public async Task<CloudResponse<CookieResponse>> GenerateCookie()
        {
            string requestUri = BaseUrl + "/api/v1/security/GenerateCookie";
            // The request body is an empty JSON object, {}.
            return await SendToCloud<CookieResponse>(new { }, requestUri);
        }
        public async Task<CloudResponse<string>> Terms(string lang)
        {
            // The language code becomes the last path segment, and the reply is deserialized as a
            // JSON string.
            string requestUri = BaseUrl + "/api/v1/accounts/Terms/" + lang;
            return await SendToCloud<string>(new { }, requestUri);
        }
    }


    public class ResetPasswordRequest
    {
        public String Email { get; set; }
    }

    /// <summary>
    /// Reply body of GenerateRandomRobotID.
    /// </summary>
    public class GenerateRandomRobotIDResponse
    {
        public string RandomRobotID { get; set; }
    }

}
