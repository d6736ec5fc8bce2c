// Stand-in of the robot (a device that cannot be had here): the weekly schedule of a robot with
// maps (ScheduleV2), which the cloud keeps for it and hands to its apps as the app last set it, and
// the custom clean of chosen zones of one of its maps (AppUpdate CustomPlay).
using System.Collections.Generic;
using System.Linq;
using Bratazo.Common.InteractiveMaps;
using BratazoCloud.Common.Models.Robot;
using TelsaRio.Common.Common;

namespace StandIn.Robot
{
    public partial class RobotState
    {
        /// <summary>Null until an app sets one.</summary>
        public ScheduleV2 ScheduleV2 { get; private set; }

        public void SetScheduleV2(ScheduleV2 schedule)
        {
            lock (gate)
            {
                ScheduleV2 = schedule;
            }
            Changed?.Invoke(this, new AppUpdateResponse { ScheduleV2 = schedule });
        }

        /// <summary>The zones the next clean is to clean, once CleanZones has named them.</summary>
        private (string MapId, List<Zone> Zones) zonesToClean;

        /// <summary>
        /// Starts a clean of the zones of its map with those ids, in that order (status Cleaning).
        /// False while a clean goes on, or when it has no such map or none of those zones.
        /// </summary>
        public bool CleanZones(string mapId, List<string> zoneIds)
        {
            var map = Maps(mapId).SingleOrDefault();
            var zones = map == null ? new List<Zone>() : zoneIds.Select(id => map.Zones.FirstOrDefault(z => z.Id == id)).Where(z => z != null).ToList();
            lock (Cleanings)
            {
                if (zones.Count == 0 || Cleanings.Any(c => c.Completion == null))
                {
                    return false;
                }
                zonesToClean = (mapId, zones);
            }
            return Command(CleaningCommand.Play);
        }

        /// <summary>The zones CleanZones named, for the clean that starts now; after it, the whole room again.</summary>
        internal (string MapId, List<Zone> Zones) TakeZonesToClean()
        {
            var zones = zonesToClean;
            zonesToClean = (null, null);
            return zones;
        }
    }
}
