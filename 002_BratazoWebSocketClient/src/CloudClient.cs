/*
 * Keeps one WebSocket connection to a server, sends JSON request and event messages over it, and
 * dispatches the messages that come back. The constructor starts connecting at once. Run waits for
 * that connection, raises OnConnected, then reads frames until the socket closes or the shared
 * cancellation source is cancelled. Request sends a message, then waits up to six seconds for the
 * next incoming Response, which the receive loop hands over through the shared _response
 * completion source. Incoming Event messages are converted and raised as .NET events. Any failure
 * in Send, Request or Event cancels the shared source, which ends the receive loop.
 */
using System;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Bratazo.Common.CleaningSessions;
using Bratazo.Common.WebSockets;
using BratazoCloud.Common.Models.Robot;
using Message = Bratazo.Common.WebSockets.Message;

namespace Bratazo.WebSocketClient
{
    public class CloudClient : IDisposable
    {

        // Called when the robot recieves AppUpdate Event
        public event EventHandler<AppUpdateResponse> OnAppUpdateEvent;

        // Called when a track the robotdrives and cleans is updated.
        public event EventHandler<MapsSessionUpdateModel> OnCleaningSessionUpdate;

        /// <summary>
        /// Runs on the receive loop, so a slow handler delays reading later messages. Unknown
        /// commands are ignored. Exceptions from Cast or from a handler are caught and logged by
        /// HandleRecievedMessage.
        /// </summary>
        private void HandleEvent(string command, object body)
        {
            switch (command)
            {
                case "AppUpdateEvent":
                            OnAppUpdateEvent?.Invoke(this, Cast<AppUpdateResponse>(body));
                            break;
                case "Maps_SessionUpdate":
                            OnCleaningSessionUpdate?.Invoke(this, Cast<MapsSessionUpdateModel>(body));
                            break;
            }
        }



        /// <summary>
        /// Follows the log-and-rethrow pattern: newlines in the exception message become spaces so
        /// the log stays on one line. By the time this catch runs, Request has already cancelled
        /// the connection.
        /// </summary>
        public virtual async Task<AppUpdateResponse> AppUpdateAsync(AppUpdateRequest request)
        {
            System.Console.WriteLine("CloudClient.AppUpdateAsync()");
            try
            {
                return await Request<AppUpdateResponse>("AppUpdate", request);
            }
            catch (Exception ex)
            {
                System.Console.WriteLine("CloudClient.AppUpdateAsync() --> " + ex.GetType().Name + " <-- "
                                                                             + ex.Message.Replace("\n", " "));
                throw;
            }
        }


        /// <summary>
        /// Same request, log and rethrow pattern as AppUpdateAsync, with a different command and
        /// result type.
        /// </summary>
        public virtual async Task<MapStartSubscriptionReturnModel> Maps_StartSubscription(MapStartSubscriptionRequestModel request)
        {
            System.Console.WriteLine("CloudClient.Maps_StartSubscription() ******************************************************************");
            try
            {
                return await Request<MapStartSubscriptionReturnModel>("Maps_StartSubscription", request);
            }
            catch (Exception ex)
            {
                System.Console.WriteLine("CloudClient.Maps_StartSubscription() --> " + ex.GetType().Name + " <-- "
                                                                                     + ex.Message.Replace("\n", " "));
                throw;
            }
        }

        /// <summary>
        /// Sent as an event, so no response is awaited and the six-second response timeout does not
        /// apply; failures are logged inside Event.
        /// </summary>
        public async Task Maps_StopSubscription()
        {
            System.Console.WriteLine("CloudClient.Maps_StopSubscription() ::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::");
            await Event("Maps_StopSubscription", null);
        }





        /// <summary>
        /// Sends no body and converts the response body to a string through Cast.
        /// </summary>
        public async Task<string> ServerID()
        {
            try
            {
                return await Request<string>("ServerID", null);
            }
            catch (Exception ex)
            {
                System.Console.WriteLine("CloudClient.ServerID() --> " + ex.GetType().Name + " <-- "
                                                                  + ex.Message.Replace("\n", " "));
                throw;
            }
        }

        /// <summary>
        /// The integer goes out as the request body, and the response body is converted back to int
        /// through Cast.
        /// </summary>
        public async Task<int> Hello(int value)
        {
            System.Console.WriteLine($"CloudClient.Hello({value})");
            try
            {
                return await Request<int>("Hello", value);
            }
            catch (Exception ex)
            {
                System.Console.WriteLine($"CloudClient.Hello({value}) --> " + ex.GetType().Name + " <-- "
                                                                  + ex.Message.Replace("\n", " "));
                throw;
            }
        }


        public event EventHandler<EventArgs> OnConnected;

        /// <summary>
        /// Shared by the receive loop, every send and the connect timeout; cancelling cts stops all
        /// of them.
        /// </summary>
        private CancellationToken ct => cts.Token;
        private readonly ClientWebSocket client = new ClientWebSocket();
        private readonly CancellationTokenSource cts = new CancellationTokenSource();

        /// <summary>
        /// Milliseconds, used with CancelAfter when connecting. PacketChunkSize is the receive
        /// buffer per ReceiveAsync, and PacketMaxSize caps an assembled message at 1,048,576 bytes.
        /// </summary>
        public const int ConnectionTimeout = 15000;
        public const int PacketChunkSize = 1024;
        public const int PacketMaxSize = 1 * 1024 * 1024;

        private readonly TimeSpan KeepAliveInterval = TimeSpan.FromSeconds(15);
        private readonly string url, email, accountPassword, robotId, deviceId, deviceInformation;
        /// <summary>
        /// Awaited by both Run and Send, so nothing is sent before the connect attempt finishes,
        /// and a connect failure surfaces in each.
        /// </summary>
        private readonly Task initTask;

        private readonly SemaphoreSlim _sendLock = new SemaphoreSlim(1, 1);
        private readonly SemaphoreSlim _requestLock = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Completion source for the single outstanding request; the request lock keeps it to one
        /// at a time. A Response that arrives while it is null is dropped.
        /// </summary>
        private TaskCompletionSource<Message> _response;

        /// <summary>
        /// Makes Dispose run its steps once; later calls do nothing.
        /// </summary>
        private bool disposing = false;

        public CloudClient(string url, string email, string accountPassword, string robotId, string deviceId,
                           string deviceInformation)
        {
            this.url = url;
            this.email = email;
            this.accountPassword = accountPassword;
            this.robotId = robotId;
            this.deviceId = deviceId;
            this.deviceInformation = deviceInformation;
            // InitTask contains no await, so it runs synchronously here and the constructor blocks
            // until ConnectAsync succeeds, fails or times out; any exception is stored in
            // initTask.
            initTask = InitTask();
        }

        public virtual void Dispose()
        {
            if (!disposing)
            {
                disposing = true;
                try
                {
                    // Cancelling first stops the receive loop and any in-flight send before the
                    // socket is disposed.
                    cts.Cancel();
                }
                catch { }
                try
                {
                    client.Dispose();
                }
                catch { }
                try
                {
                    // Wakes a Request still waiting for its response; it then fails on the null
                    // message instead of sitting out its timeout.
                    _response?.TrySetResult(null);
                }
                catch { }
            }
        }

        protected virtual async Task InitTask()
        {
            // These are sent as headers on the HTTP upgrade request, so they must be set before
            // ConnectAsync.
            client.Options.SetRequestHeader("Email", email);
            client.Options.SetRequestHeader("AccountPassword", accountPassword);
            client.Options.SetRequestHeader("RobotId", robotId);
            client.Options.SetRequestHeader("DeviceId", deviceId);
            client.Options.SetRequestHeader("DeviceInformation", deviceInformation);
            client.Options.KeepAliveInterval = KeepAliveInterval;
            // Linked source fires on either the client-wide cancel or 15000 ms, so a hanging
            // connect ends with a cancellation exception.
            var cts = CancellationTokenSource.CreateLinkedTokenSource(ct);
            cts.CancelAfter(ConnectionTimeout);
            client.ConnectAsync(new Uri(url), cts.Token).GetAwaiter().GetResult();
        }

        public async Task Run()
        {
            // Rethrows any connect failure, so OnConnected is raised only after a successful
            // connect.
            await initTask;
            OnConnected?.Invoke(this, EventArgs.Empty);
            await StartRecieving();
        }

        protected virtual async Task StartRecieving()
        {
            // One buffer is reused for every fragment, so each fragment is copied out before the
            // next receive overwrites it.
            ArraySegment<Byte> buffer = new ArraySegment<byte>(new Byte[PacketChunkSize]);
            var allBytes = new System.Collections.Generic.List<Byte>();
            while (true)
            {
                ct.ThrowIfCancellationRequested();
                var recieved = await client.ReceiveAsync(buffer, ct);
                // A close frame ends the loop normally, completing Run.
                if (recieved.MessageType == WebSocketMessageType.Close)
                {
                    return;
                }
                // Binary frames end Run with an exception.
                if (recieved.MessageType != WebSocketMessageType.Text)
                {
                    throw new Exception($"recieved.MessageType = {recieved.MessageType}");
                }
                if (recieved.Count <= 0)
                {
                    throw new Exception($"recieved.Count <= 0");
                }
                // Copies only the bytes received. For example, a 2500-byte message could arrive as
                // 1024, 1024 and 452 bytes and be accumulated to 2500 before decoding.
                byte[] data = new byte[recieved.Count];
                Array.Copy(buffer.Array, data, data.Length);
                allBytes.AddRange(data);
                // The limit applies to the accumulated total, so a message over 1 MiB fails even
                // when every fragment is small.
                if (allBytes.Count > PacketMaxSize)
                {
                    throw new Exception("allBytes.Count > PACKET_MAX_SIZE");
                }
                // Decoding waits for the end of the message so that UTF-8 characters split across
                // fragments decode intact. The list is then cleared for the next message.
                if (recieved.EndOfMessage)
                {
                    string message = Encoding.UTF8.GetString(allBytes.ToArray());
                    HandleRecievedMessage(message);
                    allBytes.Clear();
                }
            }
        }

        private void HandleRecievedMessage(string message)
        {
            System.Console.WriteLine("CloudClient.HandleRecievedMessage(" + message + ")");
            try
            {
                // Parse errors and handler exceptions are logged and swallowed below, so one bad
                // message does not stop the receive loop.
                var data = JsonConvert.DeserializeObject<Message>(message);
                switch (data.Type)
                {
                    case MessageType.Response:
                        // SetResult throws if the source is already completed, for example a
                        // second response to one request; the catch below logs that.
                        _response?.SetResult(data);
                        break;
                    case MessageType.Event:
                        HandleEvent(data.Command, data.Body);
                        break;
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine("CloudClient.HandleRecievedMessage() --> " + ex.GetType().Name + " <-- "
                                                                             + ex.Message.Replace("\n", " "));
            }
        }

        /// <summary>
        /// Converts whatever object Body holds into T through a JSON round trip. For example, a
        /// body holding 42 becomes int 42, and a JSON object becomes the model.
        /// </summary>
        private static T Cast<T>(object body)
        {
            return JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(body));
        }

        private async Task Send(Message message)
        {
            System.Console.WriteLine("CloudClient.Send(" + message.Command + ")");
            // ClientWebSocket allows only one send at a time, so concurrent callers queue here.
            await _sendLock.WaitAsync();
            try
            {
                await initTask;
                var bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(message));
                using (var cts = CancellationTokenSource.CreateLinkedTokenSource(ct))
                {
                    // Each send gets 6000 ms, on top of the client-wide cancellation.
                    cts.CancelAfter(6000);
                    await client.SendAsync(new ArraySegment<byte>(bytes, 0, bytes.Length), WebSocketMessageType.Text, true, cts.Token);
                    // A socket that closed during the send is reported as "Disconnected".
                    if (client.State != WebSocketState.Open)
                    {
                        throw new Exception("Disconnected");
                    }
                    cts.Token.ThrowIfCancellationRequested();
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine("CloudClient.Send(" + message.Command + ") --> " + ex.GetType().Name + " <-- "
                                                                             + ex.Message.Replace("\n", " "));
                // After any send failure the client-wide source is cancelled, the receive loop
                // stops, and the client cannot be used again.
                this.cts.Cancel();
                throw;
            }
            finally
            {
                _sendLock.Release();
            }
        }

        protected virtual async Task<T> Request<T>(string command, object body)
        {
            // Only one request is in flight, so whichever Response arrives next is taken as the
            // answer to this command.
            await _requestLock.WaitAsync();
            try
            {
                System.Console.WriteLine("CloudClient.Request(" + command + ")");
                // Created before sending, so a response that arrives before Send returns is not
                // lost.
                _response = new TaskCompletionSource<Message>();
                await Send(new Message
                {
                    Type = MessageType.Request,
                    Body = body,
                    Command = command
                });
                if (_response != null)
                {
                    System.Console.WriteLine("_response:" + _response.ToString());
                }
                else
                {
                    System.Console.WriteLine("_response is null");
                }
                // The six-second wait starts after the send completes. On timeout the exception
                // below cancels the whole client.
                var delay = Task.Delay(6000);
                var task = await Task.WhenAny(_response.Task, delay);
                if (task != _response.Task)
                {
                    throw new Exception("Did not recieve a response");
                }
                var res = await _response.Task;
                _response = null;
                return Cast<T>(res.Body);
            }
            catch (Exception ex)
            {
                System.Console.WriteLine("CloudClient.Request(" + command + ") --> " + ex.GetType().Name + " <-- "
                                                                             + ex.Message.Replace("\n", " "));
                cts.Cancel();
                throw;
            }
            finally
            {
                _requestLock.Release();
            }
        }

        /// <summary>
        /// Takes the request lock, so an event waits while a request awaits its response. Messages
        /// therefore go out in call order, and no response is expected.
        /// </summary>
        protected virtual async Task Event(string command, object body = null)
        {
            await _requestLock.WaitAsync();
            try
            {
                await Send(new Message
                {
                    Type = MessageType.Event,
                    Body = body,
                    Command = command
                });
            }
            catch (Exception ex)
            {
                System.Console.WriteLine("CloudClient.Event(" + command + ") --> " + ex.GetType().Name + " <-- " + ex.Message.Replace("\n", " "));
                cts.Cancel();
                throw;
            }
            finally
            {
                _requestLock.Release();
            }
        }
    }
}
