/*
 * Session actions are numbered from 1, so a default of 0 matches neither Update nor Delete.
 */
namespace Bratazo.Common.CleaningSessions
{
	public enum CleaningSessionAction
	{
		Update = 1,
		Delete = 2
	}
}
