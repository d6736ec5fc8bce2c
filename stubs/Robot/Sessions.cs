// Stand-in of the robot (a device that cannot be had here): its cleans. From its start to its end a
// clean drives lanes across the robot's room, starting at its charger, or across each zone of a map
// that it was sent to clean, in their order, and what the brush passes over is the area cleaned,
// kept as small square cells with the revision that first covered each, so that the cloud stand-in
// can report the session and draw its map from it. A clean ends when the robot docks (sent home, or
// home by itself once the room or its zones are covered), stops at a pitstop for its battery, or is
// stopped.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Bratazo.Common.CleaningSessions;
using Bratazo.Common.InteractiveMaps;
using BratazoCloud.Common.Models.Robot;
using TelsaRio.Common.Common;
using ZoneCleaningStatus = TelsaRio.Common.CleaningSessions.CleaningSessionsHandler.ZoneCleaningStatus;

namespace StandIn.Robot
{
    public partial class RobotState
    {
        /// <summary>Its cleans, oldest first; lock the list to read them.</summary>
        public List<Cleaning> Cleanings { get; } = new List<Cleaning>();

        /// <summary>A clean started, went on or ended.</summary>
        public event Action<RobotState, Cleaning> CleaningChanged;

        internal void OnCleaningChanged(Cleaning cleaning) => CleaningChanged?.Invoke(this, cleaning);
    }

    /// <summary>One clean, from its start to its end.</summary>
    public class Cleaning
    {
        /// <summary>The room is Lanes brush widths deep; the charger stands against its left wall.</summary>
        public const int Lanes = 6;
        /// <summary>In metres, and metres a second.</summary>
        public const float BrushWidth = 0.3f, RoomWidth = 3.0f, RoomDepth = Lanes * BrushWidth, Speed = 0.4f, Cell = 0.05f;
        private const float Radius = BrushWidth / 2;

        public static Pose Charger => new Pose(new[] { 0.05f, Radius, 0f });

        private static readonly Region Room = new Region(0, 0, RoomWidth, RoomDepth);

        private DateTime drivenAt;
        private bool moving;
        /// <summary>What it drives across, in order: the room, or each zone's bounding box in the room.</summary>
        private readonly List<Region> regions;

        /// <summary>A clean of those zones of that map, in their order; of the whole room when zones is null.</summary>
        public Cleaning(string mapId, List<Zone> zones)
        {
            MapId = mapId;
            Zones = zones;
            regions = zones == null ? new List<Region> { Room } : zones.Select(Region.Around).ToList();
        }

        public int Number { get; private set; }
        public DateTime StartTime { get; private set; }
        /// <summary>When it last changed; once it ended, when it ended.</summary>
        public DateTime EventTime { get; private set; }
        public TimeSpan CleaningTime { get; private set; }
        /// <summary>Null while it goes on.</summary>
        public CleaningSessionCompletion? Completion { get; private set; }
        public Pose RobotPose { get; private set; }
        /// <summary>Counts its changes: each stretch driven and its end.</summary>
        public int Revision { get; private set; }
        /// <summary>The cells covered (counted from the room's corner), each with the revision that first covered it.</summary>
        public Dictionary<(int X, int Y), int> Covered { get; } = new Dictionary<(int X, int Y), int>();
        /// <summary>How far along its lanes it has driven, in metres.</summary>
        public float Driven { get; private set; }
        /// <summary>Null for a clean of the whole room.</summary>
        public string MapId { get; }
        /// <summary>The zones it cleans, in order; null for the whole room.</summary>
        public List<Zone> Zones { get; }
        /// <summary>The room, or all its zones, covered.</summary>
        public bool RoomCovered => Driven >= PathLength;
        private float PathLength => regions.Sum(a => a.PathLength);
        public float Area => Covered.Count * Cell * Cell;

        /// <summary>Follows the robots' statuses and drives their cleans on, a second at a time.</summary>
        public static void Start(IEnumerable<RobotState> robots)
        {
            foreach (var robot in robots)
            {
                robot.Changed += OnChanged;
                _ = Drive(robot);
            }
        }

        private static bool IsCleaning(RobotStatus status) => status == RobotStatus.Cleaning || status == RobotStatus.SpotCleaning;

        /// <summary>Paused, or on its way to the charger: the clean goes on without cleaning.</summary>
        private static bool GoesOn(RobotStatus status) => IsCleaning(status) || status == RobotStatus.PausedCleaning || status == RobotStatus.PausedSpotCleaning
            || status == RobotStatus.Return || status == RobotStatus.PausedReturn || status == RobotStatus.ReturnForPitstop || status == RobotStatus.PausedReturnForPitstop;

        private static void OnChanged(RobotState robot, AppUpdateResponse update)
        {
            if (update.RobotStatus == null)
            {
                return;
            }
            var status = (RobotStatus)update.RobotStatus.Value;
            var now = DateTime.UtcNow;
            Cleaning cleaning;
            lock (robot.Cleanings)
            {
                cleaning = robot.Cleanings.LastOrDefault(c => c.Completion == null);
                if (cleaning == null)
                {
                    if (!IsCleaning(status))
                    {
                        return;
                    }
                    var zones = robot.TakeZonesToClean();
                    cleaning = new Cleaning(zones.MapId, zones.Zones) { Number = robot.Cleanings.Count + 1, StartTime = now, drivenAt = now };
                    robot.Cleanings.Add(cleaning);
                    cleaning.DriveOn(0);
                }
                cleaning.Advance(now);
                cleaning.moving = IsCleaning(status);
                if (!GoesOn(status))
                {
                    cleaning.End(status);
                }
            }
            robot.OnCleaningChanged(cleaning);
        }

        private static async Task Drive(RobotState robot)
        {
            while (true)
            {
                await Task.Delay(1000);
                Cleaning cleaning;
                lock (robot.Cleanings)
                {
                    cleaning = robot.Cleanings.LastOrDefault(c => c.Completion == null && c.moving && !c.RoomCovered);
                    cleaning?.Advance(DateTime.UtcNow);
                }
                if (cleaning != null)
                {
                    robot.OnCleaningChanged(cleaning);
                    if (cleaning.RoomCovered)
                    {
                        robot.SetStatus(RobotStatus.Return);
                    }
                }
            }
        }

        /// <summary>Counts the time since it last moved on, and drives on for that time if it is cleaning.</summary>
        private void Advance(DateTime now)
        {
            if (moving)
            {
                CleaningTime += now - drivenAt;
                DriveOn((float)(now - drivenAt).TotalSeconds * Speed);
            }
            drivenAt = now;
            EventTime = now;
        }

        /// <summary>Docked (at the charger or at a pitstop) or stopped where it is.</summary>
        private void End(RobotStatus status)
        {
            Completion = status == RobotStatus.Charging ? (RoomCovered ? CleaningSessionCompletion.CleaningFinishedSuccessfulInCharger : CleaningSessionCompletion.AbortedByUser)
                : status == RobotStatus.Pitstop ? CleaningSessionCompletion.EndedWhileCleaning_BatteryCriticalLow
                : status == RobotStatus.Error ? CleaningSessionCompletion.Error
                : CleaningSessionCompletion.AbortedByUser;
            if (status == RobotStatus.Charging || status == RobotStatus.Pitstop)
            {
                RobotPose = Room.At(0);
            }
            Revision++;
        }

        /// <summary>Drives that far along the lanes, the brush covering every cell whose centre it passes over.</summary>
        private void DriveOn(float distance)
        {
            var to = Math.Min(Driven + distance, PathLength);
            Revision++;
            for (var at = Driven; ; at = Math.Min(at + Cell, to))
            {
                var pose = At(at);
                for (var x = (int)((pose.X - Radius) / Cell); x <= (int)((pose.X + Radius) / Cell); x++)
                {
                    for (var y = (int)((pose.Y - Radius) / Cell); y <= (int)((pose.Y + Radius) / Cell); y++)
                    {
                        float dx = (x + 0.5f) * Cell - pose.X, dy = (y + 0.5f) * Cell - pose.Y;
                        if (dx * dx + dy * dy <= Radius * Radius && !Covered.ContainsKey((x, y)))
                        {
                            Covered[(x, y)] = Revision;
                        }
                    }
                }
                if (at >= to)
                {
                    break;
                }
            }
            Driven = to;
            RobotPose = At(to);
        }

        /// <summary>Where the robot is, and which way it heads, that far along the lanes of its regions, one after another.</summary>
        private Pose At(float distance)
        {
            foreach (var region in regions)
            {
                if (distance <= region.PathLength || region == regions.Last())
                {
                    return region.At(distance);
                }
                distance -= region.PathLength;
            }
            return Room.At(0);
        }

        /// <summary>
        /// How far it got with its zone of that number: Finished once its lanes are driven, else
        /// Started while it drives them, Idle before, Abandoned once the clean ended without it.
        /// </summary>
        public ZoneCleaningStatus ZoneStatus(int zone)
        {
            var start = regions.Take(zone).Sum(a => a.PathLength);
            return Driven >= start + regions[zone].PathLength ? ZoneCleaningStatus.Finished
                : Completion != null ? ZoneCleaningStatus.Abandoned
                : Driven > start || (Driven == start && moving) ? ZoneCleaningStatus.Started
                : ZoneCleaningStatus.Idle;
        }

        /// <summary>A rectangle of the room, in metres, that a clean drives lanes across.</summary>
        private class Region
        {
            private readonly float x, y, width, depth;

            public Region(float x, float y, float width, float depth)
            {
                this.x = x;
                this.y = y;
                this.width = width;
                this.depth = depth;
            }

            /// <summary>The bounding box of the zone's vertices, within the room.</summary>
            public static Region Around(Zone zone)
            {
                float left = Math.Clamp(zone.Vertices.Min(v => v.X), 0, RoomWidth), right = Math.Clamp(zone.Vertices.Max(v => v.X), left, RoomWidth);
                float top = Math.Clamp(zone.Vertices.Min(v => v.Y), 0, RoomDepth), bottom = Math.Clamp(zone.Vertices.Max(v => v.Y), top, RoomDepth);
                return new Region(left, top, right - left, bottom - top);
            }

            /// <summary>Lanes a brush width apart, enough to cover its depth.</summary>
            private int Lanes => Math.Max(1, (int)Math.Ceiling(depth / BrushWidth - 0.001f));
            private float LaneLength => Math.Max(0, width - BrushWidth);
            public float PathLength => Lanes * LaneLength + (Lanes - 1) * BrushWidth;

            /// <summary>Where the robot is, and which way it heads, that far along its lanes: back and forth, a brush width apart.</summary>
            public Pose At(float distance)
            {
                for (var lane = 0; ; lane++)
                {
                    var forth = lane % 2 == 0;
                    var laneY = y + Radius + lane * BrushWidth;
                    if (distance <= LaneLength || lane == Lanes - 1)
                    {
                        distance = Math.Min(distance, LaneLength);
                        return new Pose(new[] { forth ? x + Radius + distance : x + width - Radius - distance, laneY, forth ? 0f : (float)Math.PI });
                    }
                    distance -= LaneLength;
                    if (distance <= BrushWidth)
                    {
                        return new Pose(new[] { forth ? x + width - Radius : x + Radius, laneY + distance, (float)Math.PI / 2 });
                    }
                    distance -= BrushWidth;
                }
            }
        }
    }
}
