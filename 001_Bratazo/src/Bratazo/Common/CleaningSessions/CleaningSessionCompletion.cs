using System;

namespace Bratazo.Common.CleaningSessions
{
	public enum CleaningSessionCompletion
	{
		/// <summary>
		/// Session cleaning finished successfully, <see cref="CleaningSession.Action" />, <see cref="CleaningSessionData.LastUpdate" /> <see cref="CleaningSessionData.CleaningDuration" />, <see cref="CleaningSessionData.AreaCovered" />, and <see cref="CleaningSessionData.RobotPose" /> with <see cref="CleaningSessionData.IsRobotPoseReliable" /> are populated.
		/// </summary>
		CleaningFinishedSuccessful = 1,
		/// <summary>
		/// Robot is still running
		/// </summary>
		Unknown = 2,
		/// <summary>
		/// Forced termination - session cleaning ended with unknown result, see <see cref="CleaningSession.Action" />, <see cref="CleaningSessionData.LastUpdate" /> and <see cref="CleaningSessionData.EventTime" /> populated.
		/// </summary>
		EndedUnknownResult = 3,
		/// <summary>
		/// Forced termination - see <see cref="CleaningSession.Action" />, <see cref="CleaningSessionData.LastUpdate" />, and <see cref="CleaningSessionData.EventTime" />. <see cref="CleaningSessionData.RobotPose" /> with <see cref="CleaningSessionData.IsRobotPoseReliable" /> is optionally populated.
		/// </summary>
		EndedNotFindingCharger = 4,
		/// <summary>
		/// Values 5 to 7 have no documented field population.
		/// </summary>
		RvcMainCrash = 5,
		RobotPowerDown = 6,
		RobotPowerUp = 7,
		
		/// <summary>
		/// Forced termination - session ended with some Error, see <see cref="CleaningSession.Action" />, <see cref="CleaningSessionData.LastUpdate" />, <see cref="CleaningSessionData.EventTime" /> and <see cref="Error" />.
		/// </summary>
		Error = 8,
		/// <summary>
		/// Values 9 to 13 have no documented field population. Numbers must stay fixed because they
		/// are serialized as integers.
		/// </summary>
		CleaningFinishedSuccessfulInCharger = 9,
		CleaningFinishedSuccessfulInStartPose = 10,
		AbortedByUser = 11,
		EndedWhileCleaning_BatteryCriticalLow = 12,
		EndedWhilePaused_BatteryCriticalLow = 13
	}
}
