/*
 * Marked obsolete; wraps one GuiMap, fetched by UUID from the current InteractiveMapsHandler, and
 * edits its zone list.
 */
using TelsaRio.Common.InteractiveMaps;
using System;

namespace TelsaRio.InteractiveMaps
{
    [Obsolete]
    public class InteractiveMapManager
    {
        public GuiMap guimap;

        /// <summary>
        /// Any exception from the lookup is discarded, leaving guimap null.
        /// </summary>
        public InteractiveMapManager(string mapUUID)
        {
            try
            {
                guimap = InteractiveMapsHandler.CurrentInstance().GuiMapWithID(mapUUID);
            }
            catch (Exception)
            {
            }
        }

        public static void Save()
        {
        }
        public static void Load()
        {
        }
        /// <summary>
        /// Writes console traces and appends the zone to guimap.GuiZones; the zone type changes
        /// only the trace output.
        /// </summary>
        public void AddGuiZone(GuiZone guiZone)
        {
            Console.WriteLine("AddGuiZone");
            if (guiZone.guiType == GuiType.GuardianZone)
            {
                Console.WriteLine("Sort");
            }
            guimap.GuiZones.Add(guiZone);
        }
        public void DeleteZone(string zoneId)
        {
            guimap.RemoveZoneWithId(zoneId);
        }
    }
}
