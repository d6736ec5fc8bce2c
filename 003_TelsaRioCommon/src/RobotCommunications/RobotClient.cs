/*
 * Opens a TLS connection to a robot over TCP, accepts it only if the certificate matches a stored
 * thumbprint, runs a hello and password handshake, then reads messages in a loop and pings to keep
 * the link alive. Create keeps a single client in a static field and terminates the previous one
 * first. When the robot reports a different protocol version listed in OB.ProtocolVersions, Create
 * builds a new client with that version. The constructor starts Initialize and Run: Run awaits the
 * receive and keep-alive tasks that Initialize returns, then disposes. Requests are matched to
 * replies through a queue of callbacks keyed by expected minor codes; senders fill it and the
 * receive loop drains it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using TelsaRio.Common.Common;
using TelsaRio.Common.Common.Model;
using TelsaRio.Common.Functionallity;
using TelsaRio.Common.Services;

namespace TelsaRio.Common.RobotCommunications
{
    public class RobotClient : IDisposable
    {
        /// <summary>
        /// Static across all instances: the client Create last built, terminated before Create
        /// builds the next one.
        /// </summary>
        private static RobotClient currentClient = null;
        #region Public enums
        /// <summary>
        /// Result of initialization, stored in ResponseCode by Create and by Run.
        /// </summary>
        public enum Response
        {
            Ok,
            WrongLocalRobotPassword, 
            NoCertificateData,
            IncompatibleProtocolVersions,
            UnknownError,
            AuthenticationError,
            Phase2,
        }
        #endregion
        #region Public properties

        /// <summary>
        /// Per robot ID, the base64 raw data of the last certificate that robot presented. It is
        /// written during validation before the thumbprint comparison, so a mismatching certificate
        /// is recorded too.
        /// </summary>
        public static Dictionary<string, string> RemoteCertificatesRawData64 = new Dictionary<string, string>();

        public Response ResponseCode { get; private set; }

        public IPAddress ipadress => adress;

        
        #endregion

        #region Private const

        /// <summary>
        /// Milliseconds. The TLS handshake may take up to 20 s. ReadTimeout applies to stream and
        /// socket reads and also bounds how long SendWithCallbackTuple waits for a reply.
        /// SendTimeout applies to writes.
        /// </summary>
        const int AuthenticationTimeout = 20000;
        const int ReadTimeout = 10000;
        const int SendTimeout = 5000;
        #endregion
        #region Private variables
        /// <summary>
        /// Completed by Dispose; passed to ReadOBAsync and raced against the ping delay so that
        /// both loops end.
        /// </summary>
        private readonly TaskCompletionSource<object> stop = new TaskCompletionSource<object>();

        private TcpClient tcpClient;
        private SslStream client;
        private readonly Task runningTask;
        /// <summary>
        /// Holds the response plus the receive task and the keep-alive task; either task is null
        /// when it was not started.
        /// </summary>
        private readonly Task<Tuple<Response, Task, Task>> initializeTask;

        private readonly bool setupMode;
        private readonly IPAddress adress;
        private readonly string robotID;
        /// <summary>
        /// Static, so writes from every RobotClient are serialized one at a time and concurrent
        /// Send calls cannot interleave their bytes on a stream.
        /// </summary>
        private static readonly SemaphoreSlim sendLock = new SemaphoreSlim(1);
        /// <summary>
        /// Version used to encode outgoing messages and decode incoming ones.
        /// </summary>
        public readonly uint currentProtcolVersion;
        /// <summary>
        /// Version the robot reported in its hello reply; it stays 0 if hello gets no reply.
        /// </summary>
        private uint helloResponseProtocolVersion;
        public event EventHandler<BratazoBinary> OnReceivedOB;
        /// <summary>
        /// A pending request: Response completes with the first reply whose minor is in
        /// ExpectedMinors, or with null when receiving ends.
        /// </summary>
        private class BufferedCallback
        {
            public OBMinor[] ExpectedMinors { get; set; }
            public TaskCompletionSource<BratazoBinary> Response = new TaskCompletionSource<BratazoBinary>();
        }

        /// <summary>
        /// Guarded by listLock; searched in insertion order, so the earliest pending request that
        /// lists a minor gets that reply.
        /// </summary>
        private List<BufferedCallback> callbackQueue = new List<BufferedCallback>();
        private object listLock = new object();
        #endregion


        #region Factories


        /// <summary>
        /// Disposing closes the stream, which ends the loops; awaiting Completed then waits until
        /// Run has finished.
        /// </summary>
        public async Task Terminate()
        {
            Dispose();
            await Completed();
        }

        public async Task Completed()
        {
            await runningTask;
        }
        /// <summary>
        /// Each step has its own try, so a failing SslStream dispose still closes the socket and
        /// completes stop. It can run more than once, because TrySetResult ignores a second
        /// completion.
        /// </summary>
        public void Dispose()
        {
            try
            {
                client?.Dispose();
            }
            catch (Exception e)
            {
                ConsoleEx.WriteLine("Failed to Dispose RobotClient");
                ConsoleEx.LogInCloud(e, "RobotClient.client.Dispose");
            }
            try
            {
                tcpClient?.Close();
            }
            catch (Exception e)
            {
                ConsoleEx.WriteLine("Failed to close tcpClient");
                ConsoleEx.LogInCloud(e, "tcpClient?.Close()");
            }
            stop.TrySetResult(null);
        }

        public static async Task<RobotClient> Create(string robotId, IPAddress adress, bool setupMode)
        {
            // The first attempt always uses the first entry of OB.ProtocolVersions.
            return await Create(robotId, adress, setupMode, OB.ProtocolVersions[0]);
        }

        private static async Task<RobotClient> Create(string robotId, IPAddress adress, bool setupMode, uint protocolVersion)
        {
            // Waits for the previous client's Run to finish before connecting again.
            if (currentClient != null)
                await currentClient.Terminate();

            currentClient = new RobotClient(robotId, adress, setupMode, protocolVersion);

            currentClient.ResponseCode = (await currentClient.initializeTask).Item1;

            // Example: the client tries ProtocolVersions[0] and the robot answers with version v.
            // If v is in the array, a new Create with v terminates this client and reconnects.
            // Otherwise the scope is flagged as incompatible and this client is returned with
            // IncompatibleProtocolVersions.
            if (currentClient.ResponseCode == Response.IncompatibleProtocolVersions && currentClient.helloResponseProtocolVersion != protocolVersion)
            {
                if (Array.IndexOf(OB.ProtocolVersions, currentClient.helloResponseProtocolVersion) > -1)
                {
                    return await Create(robotId, adress, setupMode, currentClient.helloResponseProtocolVersion);
                }
                else
                {
                    RobotManager.Instance.Scope.IsProtocolIncompatible = true;
                }
            }
            return currentClient;
        }

        private RobotClient(string robotId, IPAddress adress, bool setupMode, uint currentProtcolVersion)
        {
            this.currentProtcolVersion = currentProtcolVersion;
            this.setupMode = setupMode;
            robotID = robotId;
            this.adress = adress;
            // Subscribed before Initialize starts, so replies during the handshake reach the
            // callback queue.
            OnReceivedOB += HandleOnReceivedOB;
            tcpClient = new TcpClient();
            tcpClient.SendTimeout = SendTimeout;
            tcpClient.ReceiveTimeout = ReadTimeout;
            // initializeTask must be assigned before Run starts, because Run awaits that field.
            initializeTask = Initialize();
            runningTask = Run();
        }

        private async Task<Tuple<Response, Task, Task>> Initialize()
        {
            // Records the stage reached, so the general catch can log where an unknown failure
            // happened.
            var initializestep = "";
            try
            {
                initializestep = "TryGetOrDownloadThumbprint";
                var remoteCertificateThumbprint = await SharedDataManager.Instance.TryGetOrDownloadThumbprint(robotID);

                if (remoteCertificateThumbprint == null)
                {
                    // With no known thumbprint no connection is attempted, since the certificate
                    // could not be checked.
                    return new Tuple<Response, Task, Task>(Response.NoCertificateData, null, null);
                }

                initializestep = "tcpClient.ConnectAsync";
                await tcpClient.ConnectAsync(adress, OB.ServerTcpListenPort);
                initializestep = "SslStream";
                // With leaveInnerStreamOpen set to false, disposing the SslStream also closes the
                // network stream.
                client = new SslStream(tcpClient.GetStream(), false, HandleRemoteCertificateValidationCallback, null);
                client.ReadTimeout = ReadTimeout;
                client.WriteTimeout = SendTimeout;
                initializestep = "AuthenticateAsClientAsync";
                // Acceptance is decided by HandleRemoteCertificateValidationCallback, which
                // compares thumbprints and does not consult sslPolicyErrors.
                var authenticationTask = client.AuthenticateAsClientAsync("robotidmaybeaddthis");

                var delayTask = Task.Delay(AuthenticationTimeout);
                var completed = await Task.WhenAny(authenticationTask, delayTask);

                // On timeout the thrown exception reaches the general catch and ends as
                // UnknownError with step AuthenticateAsClientAsync.
                if (completed != authenticationTask)
                {
                    throw new Exception("Authentication timed out");
                }
                // Awaiting the finished task rethrows a handshake failure, such as a rejected
                // certificate, into the AuthenticationException catch.
                await completed;
                initializestep = "StartRecieving";
                // Started before the startup exchange because SendWithCallback replies arrive only
                // through this loop.
                var recievingTask = StartRecieving();
                initializestep = "RunStartUpCommunication";
                var result = await RunStartUpCommunication();
                if (result == Response.Ok)
                {
                    initializestep = "KeepConnection";
                    var keepConnection = KeepConnection();
                    return new Tuple<Response, Task, Task>(result, recievingTask, keepConnection);
                }
                else
                {
                    // Without keep-alive, Run still waits on the receive task until the connection
                    // closes or the client is disposed.
                    return new Tuple<Response, Task, Task>(result, recievingTask, null);
                }
            }
            catch (AuthenticationException e)
            {
                ConsoleEx.WriteLine(e);
                ConsoleEx.LogInCloud(e, new List<string>() { "authentication-exception", "by-design", "AuthenticationError" });
                Dispose();
                return new Tuple<Response, Task, Task>(Response.AuthenticationError, null, null);
            }
            catch (IOException e) when (e.Message.Contains("authentication"))
            {
                ConsoleEx.WriteLine(e);
                ConsoleEx.LogInCloud(e, new List<string>() { "IOException-authentication", "by-design", "AuthenticationError" });
                Dispose();
                return new Tuple<Response, Task, Task>(Response.AuthenticationError, null, null);
            }
            catch (Exception e)
            {
                ConsoleEx.WriteLine(e);
                ConsoleEx.LogInCloud(e, new List<string>() { "client-init", "unknown-reason", initializestep });
                Dispose();
                return new Tuple<Response, Task, Task>(Response.UnknownError, null, null);
            }
        }

        /// <summary>
        /// On the error paths both tasks are null, so Run disposes immediately.
        /// </summary>
        private async Task Run()
        {
            var (response, receivingTask, checkConnection) = await initializeTask;

            ResponseCode = response;
            if (receivingTask != null) 
                await receivingTask;
            if (checkConnection != null)
                await checkConnection;

            Dispose();
        }

        private async Task KeepConnection()
        {
            try
            {
                // Pings every OB.PingInterval; the loop ends when a ping gets no PONG or when stop
                // completes.
                while (await IsConnected())
                {
                    if (await Task.WhenAny(Task.Delay(OB.PingInterval), stop.Task) == stop.Task)
                        break;
                }
            }
            catch (Exception e)
            {
                ConsoleEx.WriteLine(e);
            }
            finally
            {
                // Disposing here also ends the receive loop, because its stream is closed.
                Dispose();
            }
        }

        private async Task StartRecieving()
        {
            ConsoleEx.WriteLine("Start Receive");
            try
            {
                while (true)
                {
                    // Returns null when the robot disconnects, which ends the loop normally.
                    var response = await OB.Network.ReadOBAsync(client, stop, currentProtcolVersion);
                    if (response == null)
                    {
                        ConsoleEx.WriteLine("Client Disconnected");
                        break;
                    }

                    OnReceivedOB.Invoke(this, response);
                }
            }
            catch (Exception e)
            {
                ConsoleEx.WriteLine(e);
            }
            finally
            {
                // Completes every pending callback with null, so waiting senders return now
                // instead of waiting out ReadTimeout.
                lock (listLock)
                {
                    foreach (var buffered in callbackQueue)
                    {
                        buffered.Response.TrySetResult(null);
                    }
                    callbackQueue.Clear();
                }
                ConsoleEx.WriteLine("End Receive");
            }
        }

        private static string CreateLocalRobotPassword()
        {
            var bytes = new byte[4];
            using (var rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(bytes);
            }
            // Four random bytes become a uint, taken modulo 10^8 and zero-padded to 8 digits. For
            // example, 1234 becomes "00001234" and 4294967295 becomes "94967295".
            return (BitConverter.ToUInt32(bytes, 0) % 100000000).ToString("D8");
        }

        private async Task<Response> RunStartUpCommunication()
        {
            try
            {
                helloResponseProtocolVersion = 0;
                string deviceName = PlatformSpecific.Instance.DeviceName;
                // Hello must come first; a version mismatch stops the exchange before any password
                // is sent.
                BratazoBinary helloResponse = await SendWithCallback(OB.Hello(deviceName, currentProtcolVersion), OBMinor.HELLO);

                if (helloResponse == null)
                {
                    ConsoleEx.WriteLine("if(helloResponse == null) ");
                    return Response.UnknownError;
                }
                OB.Hello(helloResponse, out string robotClientVersion, out helloResponseProtocolVersion);
                ConsoleEx.WriteLine($"Hello response devicename: {robotClientVersion}, protocolVersion: {helloResponseProtocolVersion}");
                if (helloResponseProtocolVersion != currentProtcolVersion)
                {
                    return Response.IncompatibleProtocolVersions;
                }

                if (setupMode)
                {
                    string localRobotPassword = CreateLocalRobotPassword();
                    ConsoleEx.WriteLine("Local robot password generated");
                    // The new password is stored locally before the robot replies and is kept even
                    // when no reply arrives.
                    SharedDataManager.Instance.SetLocalRobotPassword(robotID, localRobotPassword);

                    var sendPasswordBratazoBinaryResponse = await SendWithCallback(OB.SetLocalRobotPasswordRequest(localRobotPassword), OBMinor.SET_LOCAL_ROBOT_PASSWORD_RESPONSE);

                    // Only the presence of a reply is checked, not its content.
                    if (sendPasswordBratazoBinaryResponse != null)
                    {
                        var setTimeZoneResponse = await SendWithCallback(OB.SetTimeZone(PlatformSpecific.Instance.TimeZone), OBMinor.SET_TIME_ZONE_RESPONSE);

                        // The time zone step succeeds only when a reply arrives and its
                        // header.user1 equals OB.Sts.OK.
                        if (setTimeZoneResponse == null || setTimeZoneResponse.header.user1 != OB.Sts.OK)
                        {
                            ConsoleEx.WriteLine("Failed to set time zone");
                            return Response.UnknownError;
                        }

                        return Response.Ok;
                    }
                    else
                    {
                        return Response.UnknownError;
                    }
                }
                else
                {
                    // With no stored password, an empty string is sent.
                    var localRobotPassword = SharedDataManager.Instance.GetLocalRobotPassword(robotID) ?? "";
                    var isLocalRobotPasswordOkBratazoBinaryResponse = await SendWithCallback(OB.LocalRobotPassword(localRobotPassword), OBMinor.LOCAL_ROBOT_PASSWORD_RESPONSE);

                    if (isLocalRobotPasswordOkBratazoBinaryResponse != null)
                    {
                        if (OB.IsLocalRobotPasswordOK(isLocalRobotPasswordOkBratazoBinaryResponse))
                        {
                            ConsoleEx.WriteLine("Return Ok");
                            // The robot's IP address is remembered only after the robot accepts
                            // the password.
                            SharedDataManager.Instance.Data.SetLastKnownIPAddress(robotID, adress.ToString());
                            return Response.Ok;
                        }
                        else
                        {
                            ConsoleEx.WriteLine("Robot did not accept local robot password");
                            return Response.WrongLocalRobotPassword;
                        }
                    }
                    else
                    {
                        ConsoleEx.WriteLine("No response local robot password");
                        return Response.UnknownError;
                    }
                }
            }
            catch (Exception e)
            {
                ConsoleEx.WriteLine(e);
                return Response.UnknownError;
            }
        }

        private void HandleOnReceivedOB(object sender, BratazoBinary ob)
        {
            ConsoleEx.WriteLine($"Robot Client Received Ob major: {ob.header.major}, minor: {ob.header.minor}");
            // Messages that no pending request expects are ignored here.
            var callback = GetCallback(ob.header.minor);
            callback?.Response.SetResult(ob);
        }

        /// <summary>
        /// Removes the match inside the lock, so one reply completes exactly one request. For
        /// example, with two pings waiting, the first PONG goes to the earlier ping.
        /// </summary>
        private BufferedCallback GetCallback(OBMinor minor)
        {
            lock (listLock)
            {
                for (int i = 0; i < callbackQueue.Count; i++)
                {
                    var buffered = callbackQueue[i];
                    if (Array.IndexOf(buffered.ExpectedMinors, minor) != -1)
                    {
                        callbackQueue.RemoveAt(i);
                        return buffered;
                    }
                }
            }
            return null;
        }
        #endregion
        
        #region Send Public

        

        public async Task<bool> Send(BratazoBinary ob)
        {
            try
            {
                await SendThrows(ob);
                return true;
            }
            catch (Exception e)
            {
                ConsoleEx.WriteLine($"Failed to send ob {e}");
                // Any send failure disposes the whole client, which ends both loops.
                Dispose();
                return false;
            }
        }

        public async Task SendThrows(BratazoBinary ob)
        {
            ConsoleEx.WriteLine($"Send OB: {ob.header.minor}");
            // Encoded before taking the lock, so only the write and flush are serialized.
            byte[] bytes = ob.GetBytesToSend(currentProtcolVersion);
            await sendLock.WaitAsync();
            try
            {
                await client.WriteAsync(bytes, 0, bytes.Length);
                await client.FlushAsync();
            }
            finally
            {
                // Released even when the write throws, so other senders are not blocked.
                sendLock.Release();
            }
        }

        public async Task<Tuple<BratazoBinary, bool>> SendWithCallbackTuple(BratazoBinary ob, params OBMinor[] expectedMinorResponses)
        {
            var bufferedCallback = new BufferedCallback
            {
                ExpectedMinors = expectedMinorResponses
            };
            lock (listLock)
            {
                // Registered before sending, so a reply that arrives quickly still finds its
                // callback.
                callbackQueue.Add(bufferedCallback);
            }

            if (!await Send(ob))
            {
                // Item2 false means the send failed. Item2 true with a null reply means no reply
                // came within ReadTimeout or receiving ended.
                return new Tuple<BratazoBinary, bool>(null, false);
            }

            if (await Task.WhenAny(bufferedCallback.Response.Task, Task.Delay(ReadTimeout)) == bufferedCallback.Response.Task)
            {
                return new Tuple<BratazoBinary, bool>(await bufferedCallback.Response.Task, true);
            }
            else
            {
                // On timeout the entry stays queued until a matching reply or the end of receiving
                // removes it.
                return new Tuple<BratazoBinary, bool>(null, true);
            }
        }

        #region SendWithCallback
        /// <summary>
        /// Returns only the reply, or null; exceptions are logged, not thrown.
        /// </summary>
        public async Task<BratazoBinary> SendWithCallback(BratazoBinary ob, params OBMinor[] expectedMinorResponses)
        {
            try
            {
                var response = await SendWithCallbackTuple(ob, expectedMinorResponses);
                if (response != null)
                {
                    return response.Item1;
                }
            }
            catch (Exception e)
            {
                ConsoleEx.LogInCloud(e, "RobotClient:SendWithCallback");
            }
            return null;
        }
        #endregion
        #endregion

        #region Certificates
        private bool HandleRemoteCertificateValidationCallback(object sender, X509Certificate certificate, X509Chain chain,
            SslPolicyErrors sslPolicyErrors)
        {
            var valid = CheckIfCertificateIsValid(certificate);
            ConsoleEx.WriteLine($"HandleRemoteCertificateValidationCallback return: {valid}");
            // The result is recorded in shared data; returning false makes
            // AuthenticateAsClientAsync fail with an AuthenticationException.
            SharedDataManager.Instance.Data.SetThumbprintValid(robotID, valid);
            return valid;
        }


        /// <summary>
        /// Every exception, including a missing thumbprint or a mismatch, is logged and turned into
        /// false.
        /// </summary>
        private bool CheckIfCertificateIsValid(X509Certificate certificate)
        {
            try
            {
                var robotThumbprint = SharedDataManager.Instance.GetThumbprint(robotID);
                if (string.IsNullOrWhiteSpace(robotThumbprint))
                {
                    throw new Exception("No thumbprint for robot id: " + robotID);
                }

                // Converted to X509Certificate2 to read its RawData and Thumbprint.
                if (!(certificate is X509Certificate2 certificate2))
                {
                    certificate2 = new X509Certificate2(certificate.GetRawCertData());
                }

                var certificateRawData64 = Convert.ToBase64String(certificate2.RawData);
                
                // Removing the entry first lets Dictionary.Add replace it without throwing on a
                // duplicate key.
                if (RemoteCertificatesRawData64.ContainsKey(robotID))
                {
                    RemoteCertificatesRawData64.Remove(robotID);
                }
                RemoteCertificatesRawData64.Add(robotID, certificateRawData64);

                ConsoleEx.WriteLine("Compare " + certificate2.Thumbprint + " with " + robotThumbprint);
                // An ordinal string comparison: the stored thumbprint must match the uppercase hex
                // that X509Certificate2.Thumbprint returns.
                if (certificate2.Thumbprint != robotThumbprint)
                {
                    throw new Exception("Compare " + certificate2.Thumbprint + " with " + robotThumbprint +
                                        ". RobotID=" + robotID);
                }

                return true;
            }
            catch (Exception e)
            {
                ConsoleEx.WriteLine(e);
                ConsoleEx.LogInCloud(e, new List<string>() { "check-certificate", "by-design" });
                return false;
            }
        }
        #endregion

        #region IsConnected
        private async Task<bool> IsConnected()
        {
            try
            {
                // A PONG within ReadTimeout counts as connected; a timeout or the end of receiving
                // counts as disconnected.
                var response = await SendWithCallback(OB.Ping(), OBMinor.PONG);
                return response != null;
            }
            catch (Exception e)
            {
                ConsoleEx.WriteLine(e);
                return false;
            }
        }
        #endregion
    }
}
