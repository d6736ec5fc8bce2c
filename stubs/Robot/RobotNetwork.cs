// Stand-in of the robot (a device that cannot be had here) on the home network: each robot has its
// own loopback address, answers discovery on UDP port 3000 and talks the framed binary protocol of
// OB/BratazoBinary over TLS on port 3002 with its own self-signed certificate. The state it reports
// is the RobotState it shares with the cloud stand-in.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using Bratazo.Common.Api;
using BratazoCloud.Common.Models.Robot;
using TelsaRio.Common.Common;
using TelsaRio.Common.Common.Model;
using TelsaRio.Common.RobotCommunications;
using TelsaRio.Common.Services;

namespace StandIn.Robot
{
    public partial class RobotNetwork
    {
        private const uint Version = OB.ProtocolVersion_2019041001;
        private readonly RobotState robot;
        private readonly IPAddress address;
        private readonly X509Certificate2 certificate;

        private RobotNetwork(RobotState robot, IPAddress address)
        {
            this.robot = robot;
            this.address = address;
            using (var key = RSA.Create(2048))
            {
                var request = new CertificateRequest("CN=" + robot.Id, key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                using (var made = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(1)))
                {
                    certificate = X509CertificateLoader.LoadPkcs12(made.Export(X509ContentType.Pfx), null);
                }
            }
            robot.Thumbprint = certificate.Thumbprint;
        }

        /// <summary>
        /// Puts each robot on the network at 127.0.0.2, .3, ... and answers discovery sent to
        /// 127.0.0.1, where the phone's settings send what would be the network's broadcast.
        /// </summary>
        public static void Start(IList<RobotState> robots)
        {
            var networks = robots.Select((r, i) => new RobotNetwork(r, IPAddress.Parse("127.0.0." + (i + 2)))).ToList();
            foreach (var network in networks)
            {
                _ = Discovery(new UdpClient(new IPEndPoint(network.address, OB.ServerUdpListenPort)), new[] { network });
                _ = network.Listen();
                _ = network.Live();
            }
            _ = Discovery(new UdpClient(new IPEndPoint(IPAddress.Loopback, OB.ServerUdpListenPort)), networks);
        }

        private static async Task Discovery(UdpClient socket, IList<RobotNetwork> networks)
        {
            while (true)
            {
                var probe = await socket.ReceiveAsync();
                try
                {
                    var request = OB.Network.GetValidatedOB(new BratazoBinary(probe.Buffer, Version));
                    if (request?.header.minor != OBMinor.GET_ADDRESS_REQUEST)
                    {
                        continue;
                    }
                    OB.GetAdressRequest(request, out uint replyPort);
                    foreach (var network in networks)
                    {
                        var state = network.robot.SetupState;
                        // While it updates its firmware it is busy.
                        state = network.robot.Status == RobotStatus.FWUpgrade ? OB.GAR.BUSY : state;
                        var reply = OB.GetAdressResponse(network.robot.Id, network.robot.Name, state).GetBytesToSend(Version);
                        using (var sender = new UdpClient(new IPEndPoint(network.address, 0)))
                        {
                            await sender.SendAsync(reply, reply.Length, new IPEndPoint(probe.RemoteEndPoint.Address, (int)replyPort));
                        }
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine("robot discovery: " + e.Message);
                }
            }
        }

        private async Task Listen()
        {
            var listener = new TcpListener(address, OB.ServerTcpListenPort);
            listener.Start();
            while (true)
            {
                var client = await listener.AcceptTcpClientAsync();
                _ = new Session(this, client).Run();
            }
        }

        /// <summary>
        /// What goes on by itself: cleaning drains the battery a level every twenty seconds and
        /// sends the robot to recharge when it is low, charging fills it a level every ten seconds,
        /// and a robot on its way home reaches the charger in five.
        /// </summary>
        private async Task Live()
        {
            var since = DateTime.UtcNow;
            var status = robot.Status;
            while (true)
            {
                await Task.Delay(1000);
                if (robot.Status != status)
                {
                    status = robot.Status;
                    since = DateTime.UtcNow;
                }
                var seconds = (int)(DateTime.UtcNow - since).TotalSeconds;
                switch (status)
                {
                    case RobotStatus.Cleaning:
                    case RobotStatus.SpotCleaning:
                        if (seconds > 0 && seconds % 20 == 0)
                        {
                            robot.SetBattery(robot.Battery > BatteryStatus.CriticalLow ? robot.Battery - 1 : robot.Battery);
                            if (robot.Battery <= BatteryStatus.Low)
                            {
                                robot.SetStatus(RobotStatus.ReturnForPitstop);
                            }
                        }
                        break;
                    case RobotStatus.Return:
                    case RobotStatus.ReturnForPitstop:
                        if (seconds >= 5)
                        {
                            robot.SetStatus(status == RobotStatus.Return ? RobotStatus.Charging : RobotStatus.Pitstop);
                        }
                        break;
                    case RobotStatus.Charging:
                    case RobotStatus.Pitstop:
                        if (seconds > 0 && seconds % 10 == 0 && robot.Battery < BatteryStatus.High)
                        {
                            robot.SetBattery(robot.Battery + 1);
                        }
                        break;
                }
            }
        }

        /// <summary>One app connected over TLS.</summary>
        private partial class Session
        {
            private readonly RobotNetwork network;
            private readonly TcpClient client;
            private readonly SemaphoreSlim sendLock = new SemaphoreSlim(1, 1);
            private SslStream stream;
            private bool signedIn;

            public Session(RobotNetwork network, TcpClient client)
            {
                this.network = network;
                this.client = client;
            }

            private RobotState Robot => network.robot;

            public async Task Run()
            {
                Robot.Changed += OnChanged;
                try
                {
                    using (client)
                    using (stream = new SslStream(client.GetStream()))
                    {
                        await stream.AuthenticateAsServerAsync(network.certificate);
                        BratazoBinary frame;
                        while ((frame = await Read()) != null)
                        {
                            await Handle(frame);
                        }
                    }
                }
                catch (Exception e) when (e is IOException || e is System.Security.Authentication.AuthenticationException || e is ObjectDisposedException)
                {
                }
                finally
                {
                    Robot.Changed -= OnChanged;
                }
            }

            private async Task<BratazoBinary> Read()
            {
                var header = await ReadExactly(24);
                if (header == null)
                {
                    return null;
                }
                var parsed = BratazoBinary.GetHeader(header, Version);
                if (parsed.magic != Header.MAGIC || parsed.payloadLength > 100000)
                {
                    return null;
                }
                var payload = await ReadExactly((int)parsed.payloadLength);
                return payload == null ? null : OB.Network.GetValidatedOB(new BratazoBinary(parsed, payload));
            }

            private async Task<byte[]> ReadExactly(int count)
            {
                var data = new byte[count];
                for (int read = 0; read < count;)
                {
                    var n = await stream.ReadAsync(data, read, count - read);
                    if (n == 0)
                    {
                        return null;
                    }
                    read += n;
                }
                return data;
            }

            private async Task Send(BratazoBinary frame)
            {
                var bytes = frame.GetBytesToSend(Version);
                await sendLock.WaitAsync();
                try
                {
                    await stream.WriteAsync(bytes, 0, bytes.Length);
                    await stream.FlushAsync();
                }
                finally
                {
                    sendLock.Release();
                }
            }

            private static BratazoBinary Answer(OBMinor minor, bool ok)
            {
                return OB.HeaderOnlyMessage(new Header { minor = minor, user1 = ok ? OB.Sts.OK : OB.Sts.NOK });
            }

            private async Task Handle(BratazoBinary frame)
            {
                switch (frame.header.minor)
                {
                    case OBMinor.HELLO:
                        await Send(OB.Hello(Robot.Name, Version));
                        return;
                    case OBMinor.LOCAL_ROBOT_PASSWORD:
                        OB.LocalRobotPassword(frame, out string password);
                        signedIn = password == Robot.LocalRobotPassword;
                        await Send(OB.LocalRobotPasswordResponse(signedIn));
                        return;
                    case OBMinor.PING:
                        await Send(OB.Pong());
                        return;
                }
                if (await HandleSetup(frame))
                {
                    return;
                }
                if (!signedIn)
                {
                    return;
                }
                switch (frame.header.minor)
                {
                    case OBMinor.GET_ROBOT_NAME_REQUEST:
                        await Send(OB.RobotNameEvent(Robot.Name));
                        break;
                    case OBMinor.GET_FIRMWARE_VERSION:
                        await Send(OB.StringStringMapMessage(new Header { minor = OBMinor.FIRMWARE_VERSION_RESPONSE }, new Dictionary<string, string>
                        {
                            { "FirmwareVersionDist", Robot.FirmwareVersion },
                            { "CloudHostServer", "0x" + Robot.CloudHost.ToString("X") },
                        }));
                        break;
                    case OBMinor.GET_ROBOT_STATUS_REQUEST:
                        await Send(OB.RobotStatusEvent(Robot.Status));
                        break;
                    case OBMinor.GET_BATTERY_STATUS_REQUEST:
                        await Send(OB.BatteryStatusEvent(Robot.Battery));
                        break;
                    case OBMinor.GET_ROBOT_SETTINGS_REQUEST:
                        await Send(Settings());
                        break;
                    case OBMinor.GET_MESSAGE_LIST_REQUEST:
                        await Send(OB.JsonMessage(new Header { minor = OBMinor.MESSAGE_LIST_EVENT }, new MessageList { Messages = new List<MessageList.Message>() }));
                        break;
                    case OBMinor.GET_CAPABILITIES_REQUEST:
                        await Send(OB.JsonMessage(new Header { minor = OBMinor.GET_CAPABILITIES_RESPONSE }, new RobotCapabilitiesEx { Capabilities = Robot.Capabilities }));
                        break;
                    case OBMinor.GET_POWER_MODE_REQUEST:
                        await Send(OB.HeaderOnlyMessage(new Header { minor = OBMinor.POWER_MODE_EVENT, user1 = (uint)Robot.PowerLevel }));
                        break;
                    case OBMinor.GET_SCHEDULE_REQUEST:
                        await Send(OB.ScheduleEvent(Robot.Schedule));
                        break;
                    case OBMinor.CLEANING_COMMAND_REQUEST:
                        OB.CleaningCommandRequest(frame, out CleaningCommand command);
                        await Send(Answer(OBMinor.CLEANING_COMMAND_RESPONSE, Robot.Command(command)));
                        break;
                    case OBMinor.SET_ROBOT_SETTINGS_REQUEST:
                        var settings = OB.JsonMessage<SettingsMessage>(frame);
                        Robot.SetSettings(settings.EcoMode, settings.Mute, settings.Language);
                        await Send(Answer(OBMinor.SET_ROBOT_SETTINGS_RESPONSE, true));
                        break;
                    case OBMinor.SET_POWER_MODE_REQUEST:
                        Robot.SetPowerLevel(OB.PowerLevel(frame));
                        await Send(Answer(OBMinor.SET_POWER_MODE_RESPONSE, true));
                        break;
                    case OBMinor.ACKNOWLEDGE_MESSAGE_REQUEST:
                        await Send(OB.AcknowledgeMessageResponse(true));
                        break;
                    case OBMinor.SET_ROBOT_NAME_REQUEST:
                        OB.SetRobotNameRequest(frame, out string name, out _);
                        Robot.SetName(name);
                        break;
                    case OBMinor.SET_SCHEDULE_REQUEST:
                        OB.SetScheduleRequest(frame, out RobotScheduleObject schedule);
                        Robot.SetSchedule(schedule);
                        break;
                }
            }

            private BratazoBinary Settings()
            {
                return OB.JsonMessage(new Header { minor = OBMinor.ROBOT_SETTINGS_EVENT }, Robot.Settings());
            }

            /// <summary>The robot tells a signed-in app each change as it happens.</summary>
            private async void OnChanged(RobotState changed, AppUpdateResponse update)
            {
                if (!signedIn)
                {
                    return;
                }
                try
                {
                    if (update.RobotStatus != null)
                    {
                        await Send(OB.RobotStatusEvent(Robot.Status));
                    }
                    if (update.BatteryStatus != null)
                    {
                        await Send(OB.BatteryStatusEvent(Robot.Battery));
                    }
                    if (update.RobotName != null)
                    {
                        await Send(OB.RobotNameEvent(Robot.Name));
                    }
                    if (update.Language != null)
                    {
                        await Send(Settings());
                    }
                    if (update.PowerMode != null)
                    {
                        await Send(OB.HeaderOnlyMessage(new Header { minor = OBMinor.POWER_MODE_EVENT, user1 = (uint)Robot.PowerLevel }));
                    }
                    if (update.Schedule != null)
                    {
                        await Send(OB.ScheduleEvent(Robot.Schedule));
                    }
                }
                catch (Exception e) when (e is IOException || e is ObjectDisposedException)
                {
                }
            }
        }
    }
}
