/*
 * Wrapper that nests a RobotCapabilities object under a single Capabilities property.
 */
namespace Bratazo.Common.Api
{
	public class RobotCapabilitiesEx
	{
		public RobotCapabilities Capabilities { set; get; }
	}
}
