// Stand-in of the robot (a device that cannot be had here): its persistent map. A robot that has
// the InteractiveMap capability makes the map of its room when its first clean ends, and each
// later ended clean adds to it (a new sequence number); the map shows what its ended cleans
// covered (stubs/Robot/Sessions.cs), with its charger. What the app marks on it (its name, zones,
// rotation and view) is kept as the cloud last stored it. Each change of the map is raised as an
// update with PersistentMaps, as the robot reports it to the cloud.
using System;
using System.Collections.Generic;
using System.Linq;
using Bratazo.Common.InteractiveMaps;
using BratazoCloud.Common.Models.Robot;
using Newtonsoft.Json.Linq;

namespace StandIn.Robot
{
    public partial class RobotState
    {
        /// <summary>How many maps the robot has room for; it makes one, of its one room.</summary>
        public const int MapSlots = 3;

        private InteractiveMap map;

        public bool MakesMaps => Capabilities.InteractiveMap != null;

        /// <summary>Its maps as AppUpdate lists them; null when it makes none.</summary>
        public List<PersistentMap> PersistentMaps()
        {
            lock (gate)
            {
                return !MakesMaps ? null : map == null ? new List<PersistentMap>()
                    : new List<PersistentMap> { new PersistentMap { Id = map.Id, Keep = map.Keep, SequenceNumber = map.SequenceNumber, Timestamp = map.Timestamp, Freeze = map.Freeze } };
            }
        }

        /// <summary>A copy of its map with that id (all of them for null), as last stored.</summary>
        public List<InteractiveMap> Maps(string id = null)
        {
            lock (gate)
            {
                return map == null || (id != null && id != map.Id) ? new List<InteractiveMap>()
                    : new List<InteractiveMap> { JObject.FromObject(map).ToObject<InteractiveMap>() };
            }
        }

        /// <summary>
        /// Keeps what the app marked on the map with that id: all it sent but the map's id,
        /// sequence number and time, which are the robot's. False when it has no such map.
        /// </summary>
        public bool StoreMap(string id, InteractiveMap marked)
        {
            lock (gate)
            {
                if (map == null || map.Id != id)
                {
                    return false;
                }
                marked.Id = map.Id;
                marked.SequenceNumber = map.SequenceNumber;
                marked.Timestamp = map.Timestamp;
                map = marked;
            }
            OnMapChanged();
            return true;
        }

        /// <summary>An ended clean makes the map, or adds to it.</summary>
        private void OnCleaningEnded(Cleaning cleaning)
        {
            lock (gate)
            {
                map = map ?? new InteractiveMap { Id = Guid.NewGuid().ToString(), Timestamp = cleaning.EventTime, Zones = new List<Zone>(), Programs = new List<Program>() };
                map.SequenceNumber++;
            }
            OnMapChanged();
        }

        private void OnMapChanged()
        {
            Changed?.Invoke(this, new AppUpdateResponse { PersistentMaps = PersistentMaps(), NumberOfMapSlots = MapSlots });
        }

        /// <summary>The robots that have the InteractiveMap capability make their maps from their cleans.</summary>
        public static void StartMaps(IEnumerable<RobotState> robots)
        {
            foreach (var robot in robots.Where(r => r.MakesMaps))
            {
                robot.CleaningChanged += (changed, cleaning) =>
                {
                    if (cleaning.Completion != null)
                    {
                        changed.OnCleaningEnded(cleaning);
                    }
                };
            }
        }
    }
}
