// Stand-in of the maker's cloud: the robots' cleans (stubs/Robot/Sessions.cs) as the app reads them.
// Each clean is a cleaning session (a clean of chosen zones names the map, the zones and how far it
// got with each): Maps_StartSubscription answers them, newest first, and Maps_SessionUpdate pushes
// each change to a subscribed app. An ended clean is a cleaned area:
// api/v1/robots/CleanedAreas pages them newest first by Next, and AppUpdateEvent
// CleanedAreasAvaiable tells the robot's apps of a new one. GET image/map/png/NAME draws the area
// that a session had cleaned when it was named so, as a PNG as wide as the app asks.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using BigGustave;
using Bratazo.Common.Api.CleanedArea;
using Bratazo.Common.CleaningSessions;
using Bratazo.Common.Math2d;
using Bratazo.Common.WebSockets;
using BratazoCloud.Common.Models.Robot;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using StandIn.Robot;

namespace StandIn.Cloud
{
    public static class Sessions
    {
        /// <summary>The map shows the room with this margin around it, in metres.</summary>
        internal const float Margin = 0.2f, MapWidth = Cleaning.RoomWidth + 2 * Margin, MapDepth = Cleaning.RoomDepth + 2 * Margin;

        /// <summary>From the room (metres) to the map image, whose sides run from 0 to 1.</summary>
        internal static Matrix2d WorldToImage => new Matrix2d(1 / MapWidth, 0, 0, 0, 1 / MapDepth, 0, Margin / MapWidth, Margin / MapDepth, 1);

        public static void Map(WebApplication app, Accounts accounts)
        {
            app.MapPost("/api/v1/robots/CleanedAreas", async context =>
            {
                var body = await Program.Body(context);
                var robot = Program.Owned(accounts, Program.S(body, "Email"), Program.S(body, "AccountPassword"), Program.S(body, "RobotID"));
                if (robot == null)
                {
                    Program.Fail(context, 401, "WrongEmailOrPassword");
                    return;
                }
                var next = Program.S(body, "Next");
                var items = CleanedAreas(robot);
                await Program.Json(context, new CleanedAreaResponse(items.SkipWhile(i => next != null && i.Id != next).Skip(next == null ? 0 : 1).Take((int)body.GetValue("Limit", StringComparison.OrdinalIgnoreCase)).ToList()));
            });

            app.MapGet("/image/map/png/{name}", async (HttpContext context, string name) =>
            {
                // NAME is ROBOTID_NUMBER_REVISION, as MapImageUrl gives it.
                var parts = name.Split('_');
                var robot = accounts.Robot(string.Join("_", parts.Take(parts.Length - 2)));
                int method = int.TryParse(context.Request.Query["method"], out var m) ? m : 0;
                int width = (int)(float.TryParse(context.Request.Query["width"], NumberStyles.Float, CultureInfo.InvariantCulture, out var w) ? w : 0);
                HashSet<(int X, int Y)> covered = null;
                if (robot != null && parts.Length >= 3 && int.TryParse(parts[parts.Length - 2], out var number) && int.TryParse(parts[parts.Length - 1], out var revision))
                {
                    lock (robot.Cleanings)
                    {
                        var cleaning = robot.Cleanings.FirstOrDefault(c => c.Number == number);
                        covered = cleaning?.Covered.Where(c => c.Value <= revision).Select(c => c.Key).ToHashSet();
                    }
                }
                if (covered == null || (method != 1 && method != 2) || width <= 0)
                {
                    context.Response.StatusCode = covered == null ? 404 : 400;
                    return;
                }
                context.Response.ContentType = "image/png";
                await context.Response.Body.WriteAsync(Png(covered, width, method == 2));
            });
        }

        /// <summary>The clean as the app reads a cleaning session. Lock the robot's cleans around it.</summary>
        public static CleaningSession Session(RobotState robot, Cleaning cleaning)
        {
            return new CleaningSession("si_" + cleaning.Number, CleaningSessionAction.Update, cleaning.EventTime)
            {
                MapImageUrl = robot.Id + "_" + cleaning.Number + "_" + cleaning.Revision,
                StartTime = cleaning.StartTime,
                EventTime = cleaning.EventTime,
                CleaningDuration = cleaning.CleaningTime.Ticks,
                AreaCovered = cleaning.Area,
                RobotPose = cleaning.RobotPose,
                ChargerPose = Cleaning.Charger,
                IsTimeReliable = true,
                IsRobotPoseReliable = true,
                IsChargerPoseReliable = true,
                MessageType = CleaningSessionMessageType.Normal,
                Completion = cleaning.Completion,
                PitstopCount = 0,
                WorldToImage = WorldToImage,
                PersistentMapId = cleaning.MapId,
                Zones = cleaning.Zones?.Select(z => new CleaningSessionZone { Id = z.Id, Name = z.Name, Type = (int)z.ZoneType, Vertices = z.Vertices }).ToList(),
                ZoneStatus = cleaning.Zones?.Select((z, i) => new CleaningSessionZoneStatus { Id = z.Id, Status = (int)cleaning.ZoneStatus(i) }).ToList(),
            };
        }

        /// <summary>The robot's sessions, newest first, as a subscription asks for them.</summary>
        public static MapStartSubscriptionReturnModel Subscription(RobotState robot, MapStartSubscriptionRequestModel request)
        {
            lock (robot.Cleanings)
            {
                return new MapStartSubscriptionReturnModel
                {
                    MaxActivityCount = robot.Cleanings.Count,
                    Sessions = Enumerable.Reverse(robot.Cleanings)
                        .Where(c => (request?.StartingAt == null || c.StartTime >= request.StartingAt) && (request?.LastUpdate == null || c.EventTime > request.LastUpdate))
                        .Take(request?.Count ?? int.MaxValue)
                        .Select(c => Session(robot, c)).ToList(),
                    Timestamp = DateTime.UtcNow,
                };
            }
        }

        /// <summary>The ended cleans, newest first, each with the robot's lifetime total up to it.</summary>
        private static List<CleanedAreaResponse.Item> CleanedAreas(RobotState robot)
        {
            var items = new List<CleanedAreaResponse.Item>();
            lock (robot.Cleanings)
            {
                double total = 0;
                foreach (var cleaning in robot.Cleanings.Where(c => c.Completion != null))
                {
                    total += cleaning.Area;
                    items.Insert(0, new CleanedAreaResponse.Item
                    {
                        Id = "ca_" + cleaning.Number,
                        SessionId = cleaning.Number,
                        TimeStamp = cleaning.StartTime,
                        CleanedArea = cleaning.Area,
                        TotalLifetimeCleanedArea = total,
                        CleaningSession = Session(robot, cleaning),
                    });
                }
            }
            return items;
        }

        /// <summary>The map: the covered cells in blue, on white (method 2) or on nothing.</summary>
        internal static byte[] Png(HashSet<(int X, int Y)> covered, int width, bool white)
        {
            var height = (int)Math.Round(width * MapDepth / MapWidth);
            var pixels = new byte[width * height * 4];
            for (var py = 0; py < height; py++)
            {
                for (var px = 0; px < width; px++)
                {
                    var x = (int)Math.Floor(((px + 0.5) / width * MapWidth - Margin) / Cleaning.Cell);
                    var y = (int)Math.Floor(((py + 0.5) / height * MapDepth - Margin) / Cleaning.Cell);
                    var i = (py * width + px) * 4;
                    if (covered.Contains((x, y)))
                    {
                        // FromBgra32Pixels writes the bytes in the order given, as red, green, blue, alpha.
                        (pixels[i], pixels[i + 1], pixels[i + 2], pixels[i + 3]) = ((byte)0x4F, (byte)0xA3, (byte)0xE0, (byte)0xFF);
                    }
                    else if (white)
                    {
                        (pixels[i], pixels[i + 1], pixels[i + 2], pixels[i + 3]) = ((byte)0xFF, (byte)0xFF, (byte)0xFF, (byte)0xFF);
                    }
                }
            }
            return PngBuilder.FromBgra32Pixels(pixels, width, height, true).Save();
        }
    }

    public partial class AppSocket
    {
        private bool subscribed;

        private MapStartSubscriptionReturnModel StartSubscription(MapStartSubscriptionRequestModel request)
        {
            subscribed = true;
            return Sessions.Subscription(robot, request);
        }

        private void OnCleaningChanged(RobotState changed, Cleaning cleaning)
        {
            _ = Report(cleaning);
        }

        /// <summary>A subscribed app hears of the session; every app of the robot hears of a new cleaned area.</summary>
        private async Task Report(Cleaning cleaning)
        {
            CleaningSession session;
            lock (robot.Cleanings)
            {
                session = Sessions.Session(robot, cleaning);
            }
            if (subscribed)
            {
                await Send(new Message { Type = MessageType.Event, Command = "Maps_SessionUpdate", Body = new MapsSessionUpdateModel { Timestamp = DateTime.UtcNow, Sessions = new List<CleaningSession> { session } } });
            }
            if (session.Completion != null)
            {
                await Send(new Message { Type = MessageType.Event, Command = "AppUpdateEvent", Body = new AppUpdateResponse { CleanedAreasAvaiable = true } });
            }
        }
    }
}
