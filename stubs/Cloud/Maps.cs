// Stand-in of the maker's cloud: the robots' persistent maps (stubs/Robot/Maps.cs) as the app
// reads and saves them, under the owner's basic authorization. GET api/v1/robots/ID/interactivemaps
// lists the robot's maps; GET .../interactivemaps/MAPID answers one with its image: a PNG of what
// the robot's ended cleans covered, drawn as a session's map (stubs/Cloud/Sessions.cs), with its
// size, its WorldToImage and the charger's pose; PUT .../interactivemaps/MAPID stores the map the
// app sends (its zones as they come), and the robot reports the change. A GET that comes while a
// PUT of the robot's is under way waits until the PUT's map is stored.
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Bratazo.Common.InteractiveMaps;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json.Linq;
using StandIn.Robot;

namespace StandIn.Cloud
{
    public static class Maps
    {
        /// <summary>The map image's width in pixels; its height keeps the room's proportions.</summary>
        private const int PngWidth = 1024;

        /// <summary>Per robot: a PUT holds it from its arrival until its map is stored.</summary>
        private static readonly ConcurrentDictionary<string, SemaphoreSlim> saving = new ConcurrentDictionary<string, SemaphoreSlim>();

        public static void Map(WebApplication app, Accounts accounts)
        {
            app.MapGet("/api/v1/robots/{id}/interactivemaps", async (HttpContext context, string id) =>
            {
                var robot = Owned(context, accounts, id);
                if (robot == null)
                {
                    Program.Fail(context, 401, "WrongEmailOrPassword");
                    return;
                }
                await Saved(id);
                await Program.Json(context, robot.Maps());
            });

            app.MapGet("/api/v1/robots/{id}/interactivemaps/{mapId}", async (HttpContext context, string id, string mapId) =>
            {
                var robot = Owned(context, accounts, id);
                await Saved(id);
                var map = robot?.Maps(mapId).SingleOrDefault();
                if (map == null)
                {
                    Program.Fail(context, robot == null ? 401 : 404, robot == null ? "WrongEmailOrPassword" : "None");
                    return;
                }
                await Program.Json(context, Detailed(robot, map));
            });

            app.MapPut("/api/v1/robots/{id}/interactivemaps/{mapId}", async (HttpContext context, string id, string mapId) =>
            {
                var robot = Owned(context, accounts, id);
                var gate = saving.GetOrAdd(id, _ => new SemaphoreSlim(1, 1));
                await gate.WaitAsync();
                try
                {
                    var map = (await Program.Body(context)).ToObject<InteractiveMap>();
                    if (robot == null || !robot.StoreMap(mapId, map))
                    {
                        Program.Fail(context, robot == null ? 401 : 404, robot == null ? "WrongEmailOrPassword" : "None");
                    }
                }
                finally
                {
                    gate.Release();
                }
            });
        }

        /// <summary>Waits until no PUT of the robot's is under way.</summary>
        private static async Task Saved(string id)
        {
            var gate = saving.GetOrAdd(id, _ => new SemaphoreSlim(1, 1));
            await gate.WaitAsync();
            gate.Release();
        }

        /// <summary>The robot when the basic authorization's account owns it, else null.</summary>
        private static RobotState Owned(HttpContext context, Accounts accounts, string id)
        {
            var credentials = Encoding.UTF8.GetString(Convert.FromBase64String(context.Request.Headers.Authorization.ToString().Substring(6))).Split(':', 2);
            return Program.Owned(accounts, credentials[0], credentials[1], id);
        }

        /// <summary>The map with its image of the cells the robot's ended cleans covered.</summary>
        private static InteractiveMapDetailed Detailed(RobotState robot, InteractiveMap map)
        {
            var detailed = JObject.FromObject(map).ToObject<InteractiveMapDetailed>();
            lock (robot.Cleanings)
            {
                detailed.PngImage = Sessions.Png(robot.Cleanings.Where(c => c.Completion != null).SelectMany(c => c.Covered.Keys).ToHashSet(), PngWidth, true);
            }
            detailed.ImageInfo = new PersistentMapImageInfo
            {
                WorldToImage = Sessions.WorldToImage,
                PngWidth = PngWidth,
                PngHeight = (int)Math.Round(PngWidth * Sessions.MapDepth / Sessions.MapWidth),
                IsChargerPoseReliable = true,
                ChargerPose = Cleaning.Charger,
                SequenceNumber = map.SequenceNumber,
            };
            return detailed;
        }
    }
}
