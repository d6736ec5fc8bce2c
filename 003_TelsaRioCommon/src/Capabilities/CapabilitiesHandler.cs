/*
 * Reports which optional robot features are available, based on the capability data in
 * RobotManager.Instance.Scope. A singleton created on first use answers each query in
 * IsCapabilityActive. The IsActive extension forwards to that singleton, so callers can write
 * capability.IsActive(). The Capabilities property runs every Capability value through the same
 * check and returns name and status pairs, so it reflects the scope at the moment it is read.
 */
using TelsaRio.Common.Functionallity;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelsaRio.Common.Capabilities
{
    public enum Capability
    {
        PowerLevels,
        InteractiveMaps,
        AvoidZones,
        CustomPlay,
        PowerZones,
        MultipleScheduledCleaningsPerDay,
        FreezeMapOnDemand
    }

    public class CapabilitiesHandler
    {
        static CapabilitiesHandler instance { get; set; }
        public static CapabilitiesHandler Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new CapabilitiesHandler();
                }

                return instance;
            }
        }

        public List<(String Capability, bool Status)> Capabilities
        {
            get
            {
                var capabilities = new List<(String Capability, bool Status)>();

                // Enum.GetValues orders by underlying value, here 0 to 6, so the list holds seven
                // pairs starting with ("PowerLevels", status).
                var cValues = ((Capability[])Enum.GetValues(typeof(Capability))).ToList();
                cValues.ForEach((capability) =>
                {
                    capabilities.Add((capability.ToString(), capability.IsActive()));
                });

                return capabilities;
            }
        }

        public bool IsCapabilityActive(Capability capability)
        {
            switch (capability)
            {
                case Capability.PowerLevels:
                    // A feature counts as active when its capability entry is present; if Scope or
                    // Capabilities is null, the ?. chain yields null and the result is false.
                    return RobotManager.Instance.Scope?.Data.Capabilities?.PowerLevels != null;
                case Capability.InteractiveMaps:
                    return RobotManager.Instance.Scope?.Data.Capabilities?.InteractiveMap != null;
                case Capability.AvoidZones:
                    // AvoidZones is the reverse check. It needs InteractiveMaps active, which
                    // already implies scope data exists, and is then active only while no
                    // DisabledAvoidZones entry is set.
                    if(Capability.InteractiveMaps.IsActive())
                        return RobotManager.Instance.Scope?.Data.Capabilities?.DisabledAvoidZones == null;
                    return false;
                case Capability.CustomPlay:
                    // CustomPlay also depends on InteractiveMaps, so it is false whenever
                    // InteractiveMap is absent, even if a CustomPlay entry exists.
                    if (Capability.InteractiveMaps.IsActive())
                        return RobotManager.Instance.Scope?.Data.Capabilities?.CustomPlay != null;
                    return false;
                case Capability.PowerZones:
                    return RobotManager.Instance.Scope?.Data.Capabilities?.PowerZones != null;
                case Capability.MultipleScheduledCleaningsPerDay:
                    return RobotManager.Instance.Scope?.Data.Capabilities?.MultipleScheduledCleaningsPerDay != null;
                case Capability.FreezeMapOnDemand:
                    return RobotManager.Instance.Scope?.Data.Capabilities?.FreezeMapOnDemand != null;
            }
            // A value outside the enum, such as a cast integer, falls through to false.
            return false;
        }
    }

    public static class CapabilitiesExtensions
    {
        public static bool IsActive(this Capability capability)
        {
            return CapabilitiesHandler.Instance.IsCapabilityActive(capability);
        }
    }
}
