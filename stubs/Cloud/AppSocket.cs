// Stand-in of the maker's cloud: the websocket at /api/v1/websocket/AppUser. Each text frame is one
// JSON message {Type, Command, Body}; requests get the next response, and the robot's changes are
// pushed as AppUpdateEvent.
using System;
using System.Collections.Generic;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Bratazo.Common.CleaningSessions;
using Bratazo.Common.WebSockets;
using BratazoCloud.Common.Models.Robot;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using StandIn.Robot;
using TelsaRio.Common.Common;
using TelsaRio.Common.Common.Model;

namespace StandIn.Cloud
{
    public partial class AppSocket
    {
        private readonly WebSocket socket;
        private readonly RobotState robot;
        private readonly SemaphoreSlim sendLock = new SemaphoreSlim(1, 1);

        public AppSocket(WebSocket socket, RobotState robot)
        {
            this.socket = socket;
            this.robot = robot;
        }

        public async Task Run()
        {
            robot.Changed += OnRobotChanged;
            robot.CleaningChanged += OnCleaningChanged;
            try
            {
                var buffer = new byte[4096];
                var message = new List<byte>();
                while (socket.State == WebSocketState.Open)
                {
                    var received = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
                    if (received.MessageType == WebSocketMessageType.Close)
                    {
                        await socket.CloseAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None);
                        return;
                    }
                    message.AddRange(new ArraySegment<byte>(buffer, 0, received.Count));
                    if (received.EndOfMessage)
                    {
                        await Handle(JsonConvert.DeserializeObject<Message>(Encoding.UTF8.GetString(message.ToArray())));
                        message.Clear();
                    }
                }
            }
            catch (WebSocketException)
            {
            }
            finally
            {
                robot.Changed -= OnRobotChanged;
                robot.CleaningChanged -= OnCleaningChanged;
            }
        }

        private async Task Handle(Message message)
        {
            if (message.Type == MessageType.Event && message.Command == "Maps_StopSubscription")
            {
                subscribed = false;
            }
            if (message.Type != MessageType.Request)
            {
                return;
            }
            object body;
            switch (message.Command)
            {
                case "AppUpdate":
                    Apply(robot, Body<AppUpdateRequest>(message) ?? new AppUpdateRequest());
                    body = robot.Snapshot();
                    break;
                case "Maps_StartSubscription":
                    body = StartSubscription(Body<MapStartSubscriptionRequestModel>(message));
                    break;
                case "ServerID":
                    body = "stand-in";
                    break;
                case "Hello":
                    body = Body<int>(message);
                    break;
                default:
                    body = null;
                    break;
            }
            await Send(new Message { Type = MessageType.Response, Command = message.Command, Body = body });
        }

        /// <summary>The commands of an AppUpdate, each applied to the robot.</summary>
        public static void Apply(RobotState robot, AppUpdateRequest request)
        {
            if (request.CleaningCommand != null)
            {
                robot.Command((CleaningCommand)request.CleaningCommand.Value);
            }
            if (request.RobotName != null)
            {
                robot.SetName(request.RobotName);
            }
            if (request.EcoMode != null || request.Mute != null || request.Language != null)
            {
                robot.SetSettings(request.EcoMode, request.Mute, request.Language);
            }
            if (request.Schedule != null)
            {
                robot.SetSchedule(request.Schedule);
            }
            if (request.PowerMode != null)
            {
                robot.SetPowerLevel((PowerLevel)request.PowerMode.Value);
            }
            if (request.ScheduleV2 != null)
            {
                robot.SetScheduleV2(request.ScheduleV2);
            }
            if (request.CustomPlay != null)
            {
                robot.CleanZones(request.CustomPlay.PersistentMapId, request.CustomPlay.ZoneIds);
            }
        }

        private void OnRobotChanged(RobotState changed, AppUpdateResponse update)
        {
            _ = Send(new Message { Type = MessageType.Event, Command = "AppUpdateEvent", Body = update });
        }

        private static T Body<T>(Message message)
        {
            return message.Body == null ? default(T) : ((JToken)message.Body).ToObject<T>();
        }

        private async Task Send(Message message)
        {
            var bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(message));
            await sendLock.WaitAsync();
            try
            {
                if (socket.State == WebSocketState.Open)
                {
                    await socket.SendAsync(new ArraySegment<byte>(bytes), WebSocketMessageType.Text, true, CancellationToken.None);
                }
            }
            catch (WebSocketException)
            {
            }
            finally
            {
                sendLock.Release();
            }
        }
    }
}
