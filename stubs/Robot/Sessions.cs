// Stand-in of the robot (a device that cannot be had here): its cleans. From its start to its end a
// clean drives lanes across the robot's room, starting at its charger, and what the brush passes
// over is the area cleaned, kept as small square cells with the revision that first covered each,
// so that the cloud stand-in can report the session and draw its map from it. A clean ends when
// the robot docks (sent home, or home by itself once the room is covered), stops at a pitstop for
// its battery, or is stopped.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Bratazo.Common.CleaningSessions;
using BratazoCloud.Common.Models.Robot;
using TelsaRio.Common.Common;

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
        private const float Radius = BrushWidth / 2, LaneLength = RoomWidth - BrushWidth;
        private const float PathLength = Lanes * LaneLength + (Lanes - 1) * BrushWidth;

        public static Pose Charger => new Pose(new[] { 0.05f, Radius, 0f });

        private DateTime drivenAt;
        private bool moving;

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
        public bool RoomCovered => Driven >= PathLength;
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
                    cleaning = new Cleaning { Number = robot.Cleanings.Count + 1, StartTime = now, drivenAt = now };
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
                RobotPose = At(0);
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

        /// <summary>Where the robot is, and which way it heads, that far along its lanes: back and forth, a brush width apart.</summary>
        private static Pose At(float distance)
        {
            for (var lane = 0; ; lane++)
            {
                var forth = lane % 2 == 0;
                var y = Radius + lane * BrushWidth;
                if (distance <= LaneLength || lane == Lanes - 1)
                {
                    distance = Math.Min(distance, LaneLength);
                    return new Pose(new[] { forth ? Radius + distance : RoomWidth - Radius - distance, y, forth ? 0f : (float)Math.PI });
                }
                distance -= LaneLength;
                if (distance <= BrushWidth)
                {
                    return new Pose(new[] { forth ? RoomWidth - Radius : Radius, y + distance, (float)Math.PI / 2 });
                }
                distance -= BrushWidth;
            }
        }
    }
}
