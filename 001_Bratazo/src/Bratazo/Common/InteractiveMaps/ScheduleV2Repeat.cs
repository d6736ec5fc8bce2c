/*
 * Repeat modes are numbered implicitly from 0, so EveryWeek is the default value.
 */
namespace Bratazo.Common.InteractiveMaps
{
	public enum ScheduleV2Repeat
	{
		EveryWeek,
		EveryOddWeek,
		EveryEvenWeek,
		Once
	}
}
