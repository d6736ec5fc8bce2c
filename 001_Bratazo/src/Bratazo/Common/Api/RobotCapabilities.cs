/*
 * Holds robot capability entries as untyped objects. ToString looks only at whether each entry is
 * present: non-null prints True and null prints False.
 */
namespace Bratazo.Common.Api
{
	public class RobotCapabilities
	{
		public object PowerLevels { set; get; }
		public object EcoMode { get; set; }
		public object InteractiveMaps { set; get; }
		public object InteractiveMap { set; get; }
		public object DisabledAvoidZones { set; get; }
		public object CustomPlay { set; get; }
		public object PowerZones { set; get; }
		public object MultipleScheduledCleaningsPerDay { set; get; }
		public object FreezeMapOnDemand { set; get; }

		public override string ToString()
		{
			// Reports only four of the nine properties. With EcoMode set and the rest null it
			// gives "PowerLevels: False, EcoMode: True, InteractiveMap: False, DisabledAvoidZones:
			// False".
			return $"PowerLevels: {PowerLevels != null}, EcoMode: {EcoMode != null}, InteractiveMap: {InteractiveMap != null}, DisabledAvoidZones: {DisabledAvoidZones != null}";
		}
	}
}
