/*
 * Zone kinds with implicit values, where Clean is 0 and therefore the default.
 */
namespace Bratazo.Common.InteractiveMaps
{
	public enum ZoneType
	{
		Clean,
		Avoid
	}
}
