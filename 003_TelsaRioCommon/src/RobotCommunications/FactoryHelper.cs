/*
 * Converts a seven-day robot schedule to and from a flat integer map. Day index i uses the keys
 * (i+1)*10 for the enabled flag, +1 for the hour and +2 for the minute. For example, day 0 uses
 * keys 10, 11 and 12, and day 6 uses keys 70, 71 and 72, giving 21 entries.
 */
using Newtonsoft.Json;
using BratazoCloud.Common.Models.Robot;
using System.Collections.Generic;

namespace TelsaRio.Common.RobotCommunications
{
    public static class FactoryHelper
    {
        public static Dictionary<int, int> ScheduleToMap(RobotScheduleObject schedule)
        {
            Dictionary<int, int> map = new Dictionary<int, int>();

            for (int i = 0; i < 7; i++)
            {
                int dayOfWeek = (i + 1) * 10;
                // Enabled is stored as 1 or 0; the keys never repeat across days, so Add cannot
                // collide here.
                map.Add(dayOfWeek, schedule[i].Enabled ? 1 : 0);
                map.Add(dayOfWeek + 1, schedule[i].Hour);
                map.Add(dayOfWeek + 2, schedule[i].Minute);
            }
            return map;
        }
        public static RobotScheduleObject MapToSchedule(Dictionary<int, int> map)
        {
            RobotScheduleObject schedule = new RobotScheduleObject();

            for (int i = 0; i < 7; i++)
            {
                int dayOfWeek = (i + 1) * 10;
                // Only the exact value 1 counts as enabled, so 2 reads as false; a missing key
                // makes the Dictionary indexer throw KeyNotFoundException.
                schedule[i].Enabled = map[dayOfWeek] == 1;
                schedule[i].Hour = (byte)map[dayOfWeek + 1];
                schedule[i].Minute = (byte)map[dayOfWeek + 2];
            }
            return schedule;
        }
    }
}
