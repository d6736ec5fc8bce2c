/*
 * Runs a connectivity diagnostic and returns its whole transcript. Run builds a fresh instance
 * holding the caller's callback, and _Run writes timestamps, the cloud base address and platform
 * info tags. It then makes nine passes that rotate through an HTTP request to Google, a cloud
 * app-update call and a WebSocket session. The last two run only while logged in with a robot
 * connected. Every line goes through Write, which forwards it live and also appends it to a shared
 * buffer, so the returned string matches what the callback received.
 */
using BratazoCloud.Common.Models.Robot;
using Bratazo.WebSocketClient.Client;
using TelsaRio.Common.Common;
using TelsaRio.Common.Common.Model;
using TelsaRio.Common.Functionallity;
using TelsaRio.Common.Services;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace TelsaRio.Common
{
    public class TaiwanTest
    {
        /// <summary>
        /// Collects every written line for the return value; each Run creates a new instance, so
        /// transcripts never mix.
        /// </summary>
        StringBuilder output = new StringBuilder();
        private Action<string> OnString;
        public static async Task<string> Run(Action<string> onString)
        {
            return await new TaiwanTest() { OnString = onString }._Run();
        }

        // Prints and caches the output 
        private void Write(string str)
        {
            // The callback is invoked without a null check, so Run must be given a non-null
            // action.
            OnString(str);
            output.AppendLine(str);
        }
        private async Task<string> _Run()
        {
            Write("START: utc: " + DateTime.UtcNow.ToString(CultureInfo.InvariantCulture)        // Not that this is user side, unreliable could be faked or misconfigured
                                     + " local: " + DateTime.Now.ToString(CultureInfo.InvariantCulture));

            Write($"Cloud: {Cloud.Client.BaseAddress}");

            var tags = new List<string>();
            PlatformSpecific.Instance.AddInfoTags(tags);
            tags.ForEach(tag =>
            {
                Write(tag);
            });

            // i % 3 cycles 0, 1, 2, so nine passes run each test three times in a fixed order; for
            // example, i = 4 selects case 1, the app update.
            for (int i = 0; i < 9; i++)
            {
                switch (i % 3)
                {
                    case 0:
                        Write($"------------------------- TestGoogle -------------------------");
                        await TestGoogle();
                        break;
                    case 1:
                        // Login and robot state are checked again on each pass, so a pass is
                        // skipped if either condition is not met at that moment.
                        if (Cloud.IsLoggedIn && SharedDataManager.IsRobotConnected())
                        {
                            Write($"------------------------- TestAppUpdate ({Cloud.Account.Email}, {RobotManager.Instance.Scope.RobotId}) -------------------------");
                            await TestAppUpdate(Cloud.Account.Email, Cloud.Account.Password, RobotManager.Instance.Scope.RobotId);
                        }
                        break;
                    case 2:
                        if (Cloud.IsLoggedIn && SharedDataManager.IsRobotConnected())
                        {
                            Write($"------------------------- TestWebSocket ({Cloud.Account.Email}, {RobotManager.Instance.Scope.RobotId}) -------------------------");
                            await TestWebSocket(Cloud.Account.Email, Cloud.Account.Password, RobotManager.Instance.Scope.RobotId);
                        }
                        break;
                    default:
                        break;
                }
                // A one-second pause separates consecutive tests.
                await Task.Delay(1000);
            }

            // Developer log entries are appended after the tests so the transcript also carries
            // recent app logging.
            ConsoleEx.DeveloperLog.ForEach(s =>
            {
                Write(s);
            });

            Write("END: utc: " + DateTime.UtcNow.ToString(CultureInfo.InvariantCulture)
                                     + " local: " + DateTime.Now.ToString(CultureInfo.InvariantCulture));

            return output.ToString();
        }

        /// <summary>
        /// Times a plain GET to Google. Any HTTP status counts as a response. Exceptions are caught
        /// and reported with the elapsed time, so a failure ends only this test and not the run.
        /// </summary>
        private async Task TestGoogle()
        {
            Stopwatch stopWatch = new Stopwatch();
            stopWatch.Start();
            try
            {
                using (var client = new HttpClient() { BaseAddress = new Uri("https://www.google.com/") })
                using (var res = await client.GetAsync("/"))
                {
                    stopWatch.Stop();
                    Write($"Google Status Code: {res.StatusCode}, elapsed: {stopWatch.Elapsed.TotalSeconds}");
                }
            }
            catch (Exception e)
            {
                stopWatch.Stop();
                Write($"Google Error: {e.ToString()}, elapsed: {stopWatch.Elapsed.TotalSeconds}");
            }
        }

        /// <summary>
        /// Times one app-update request made through Cloud and reports the Connected flag from its
        /// response.
        /// </summary>
        private async Task TestAppUpdate(string email, string password, string robotId)
        {
            Stopwatch stopWatch = new Stopwatch();
            stopWatch.Start();
            try
            {
                var req = new RobotCommApp { Email = email, AccountPassword = password, RobotID = robotId };
                var res = await Cloud.AppUpdate(req);
                stopWatch.Stop();
                Write($"App Update Connected: {res.Connected}, elapsed: {stopWatch.Elapsed.TotalSeconds}");
            }
            catch (Exception e)
            {
                stopWatch.Stop();
                Write($"App Update Error: {e.ToString()}, elapsed: {stopWatch.Elapsed.TotalSeconds}");
            }
        }

        /// <summary>
        /// Opens a cloud WebSocket client and waits up to 60 seconds for it to connect. It then
        /// sends ten app-update requests one second apart, timing each one separately.
        /// </summary>
        private async Task TestWebSocket(string email, string password, string robotId)
        {
            Stopwatch stopWatch = new Stopwatch();
            stopWatch.Start();
            try
            {
                using (var cloudClient = new RobotCloudClient(
                     $"wss://{CloudConnection.BaseUrlHost}/api/v1/websocket/AppUser",
                     email, password, robotId))
                {
                    var inited = new TaskCompletionSource<object>();
                    cloudClient.OnConnected += (x, y) => { inited.SetResult(null); };

                    // Run is started without being awaited, so the connection proceeds while the
                    // code below waits for one of three outcomes.
                    var task = cloudClient.Run();

                    // WhenAny finishes on the first of three tasks: the connected signal, the
                    // client's Run ending, or a 60-second delay. Awaiting the winner rethrows if
                    // Run faulted, which sends control to the catch block. Any winner other than
                    // the connected signal, including Run ending normally, is reported as a
                    // timeout.
                    var awaited = await Task.WhenAny(new Task[] { inited.Task, task, Task.Delay(60000) });    // wait for OnConnected
                    await awaited;
                    if (awaited != inited.Task)
                    {
                        Write($"Connection timed out, not connected, elapsed: {stopWatch.Elapsed.TotalSeconds}");
                        return;
                    }
                    Write($"WS Connected elapsed: {stopWatch.Elapsed.TotalSeconds}");

                    for (int i = 0; i < 10; i++)
                    {
                        // Restarting the stopwatch makes each elapsed figure cover a single
                        // request.
                        stopWatch.Restart();
                        var appUpdate = await cloudClient.AppUpdateAsync(new AppUpdateRequest());
                        Write($"WS App Update elapsed: {stopWatch.Elapsed.TotalSeconds}" +
                            $", Robot Connected: {appUpdate.Connected}");
                        await Task.Delay(1000);
                    }

                    Write($"Done WS tests");
                }
            }
            catch (Exception e)
            {
                // The stopwatch is not stopped here, so the reported time runs from the last start
                // or restart.
                Write($"Websocket Error: {e.ToString()}, elapsed: {stopWatch.Elapsed.TotalSeconds}");
            }
        }
    }
}
