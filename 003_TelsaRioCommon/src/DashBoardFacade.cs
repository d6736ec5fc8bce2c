/*
 * Turns live robot state and stored cleaning history into the flags and localized strings a
 * dashboard shows. Every method is static and keeps no state: each call reads
 * RobotManager.Instance.Scope, CleanedAreasHandler.Instance and CleaningSessionsHandler.Instance
 * afresh, so results follow whatever those hold at call time. The Show* button predicates each
 * test the nullable RobotStatus against a fixed set of values, so a null status makes every one of
 * them false. Text methods fetch format strings with Language.Get and fill them from those
 * handlers, falling back to an empty string or a fixed key when data is missing.
 */
using Bratazo.Common.Api.CleanedArea;
using TelsaRio.Common.CleaningSessions;
using TelsaRio.Common.Functionallity;
using TelsaRio.Common.CleanedAreas;
using System.Linq;
using Bratazo.Common.CleaningSessions;
using TelsaRio.Common.Common;
using TelsaRio.Common.Capabilities;

namespace TelsaRio.Common
{
    public static class DashBoardFacade
    {
        /// <summary>
        /// Fills TotalArea_Text with the current period's name, the sum of its CleanedArea values
        /// as localized text, and the area unit; an empty CleanedAreas sums to zero.
        /// </summary>
        public static string GetTotalAreaText()
        {
            return string.Format(
                Language.Get("TotalArea_Text"),
                CleanedAreasHandler.Instance.CurrentPeriod.Name,
                CleanedAreasHandler.Instance.CurrentPeriod.CleanedAreas.Sum(ca => ca.CleanedArea).LocalizedAreaText(),
                CleaningSessionsHandler.LocalizedAreaUnitText);
        }

        /// <summary>
        /// Builds a Period with its parameterless constructor only to read its Id;
        /// AnyCleaningsThisPeriod matches entries in Periods against this id.
        /// </summary>
        public static string GetCurrentPeriod()
        {
            return new CleanedAreasHandler.Period().Id;
        }

        /// <summary>
        /// True for the paused, charging, sleeping, error and pitstop states; any other value, null
        /// included, gives false.
        /// </summary>
        public static bool ShowPlay()
        {
            RobotStatus? robotStatus = RobotManager.Instance.Scope.Data.RobotStatus;

            if (robotStatus == RobotStatus.PausedCleaning
                || robotStatus == RobotStatus.PausedReturn
                || robotStatus == RobotStatus.PausedReturnForPitstop
                || robotStatus == RobotStatus.PausedSpotCleaning
                || robotStatus == RobotStatus.Charging
                || robotStatus == RobotStatus.Sleeping
                || robotStatus == RobotStatus.Error
                || robotStatus == RobotStatus.Pitstop)
            {
                return true;
            }

            return false;
        }

        //Custom Play

        public static bool ShowCustomPlay()
        {
            RobotStatus? robotStatus = RobotManager.Instance.Scope.Data.RobotStatus;

            // The status matters only while the CustomPlay capability is active; then Charging or
            // Sleeping gives true and everything else false.
            if (Capability.CustomPlay.IsActive())
            {

                if (robotStatus == RobotStatus.Charging
                    || robotStatus == RobotStatus.Sleeping)
                {
                    return true;
                }

                return false;
            }

            return false;

        }

        /// <summary>
        /// Same Charging or Sleeping test as ShowCustomPlay, without the capability check.
        /// </summary>
        public static bool ShowRobotPicture()
        {

            RobotStatus? robotStatus = RobotManager.Instance.Scope.Data.RobotStatus;

            if (robotStatus == RobotStatus.Charging
                || robotStatus == RobotStatus.Sleeping)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// None of these four states appears in ShowPlay's list, so ShowPlay and ShowPause never
        /// both return true.
        /// </summary>
        public static bool ShowPause()
        {
            RobotStatus? robotStatus = RobotManager.Instance.Scope.Data.RobotStatus;

            if (robotStatus == RobotStatus.Cleaning
                || robotStatus == RobotStatus.Return
                || robotStatus == RobotStatus.SpotCleaning
                || robotStatus == RobotStatus.ReturnForPitstop)
            {
                return true;
            }

            return false;
        }

        public static bool ShowHome()
        {
            RobotStatus? robotStatus = RobotManager.Instance.Scope.Data.RobotStatus;

            if (robotStatus == RobotStatus.Cleaning
                || robotStatus == RobotStatus.PausedCleaning
                || robotStatus == RobotStatus.Sleeping)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Covers pitstop, spot cleaning and paused return states; the unpaused Return and
        /// ReturnForPitstop are not included.
        /// </summary>
        public static bool ShowCancel()
        {
            RobotStatus? robotStatus = RobotManager.Instance.Scope.Data.RobotStatus;

            if (robotStatus == RobotStatus.Pitstop
                || robotStatus == RobotStatus.SpotCleaning
                || robotStatus == RobotStatus.PausedSpotCleaning
                || robotStatus == RobotStatus.PausedReturn
                || robotStatus == RobotStatus.PausedReturnForPitstop)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns the localized text for key unless an Error status or a drained battery while
        /// sleeping overrides it.
        /// </summary>
        public static string GetStatusText(string key)
        {
            RobotStatus? robotStatus = RobotManager.Instance.Scope.Data.RobotStatus;

            if (robotStatus == RobotStatus.Error)
            {
                // In Error, the first message's InternalErrorID picks the text as Error_<id>; with
                // no message list or an empty one, the scope's DashboardStatusTextKey is used
                // instead.
                if (RobotManager.Instance.Scope.Data.MessageList != null &&
                    RobotManager.Instance.Scope.Data.MessageList.Messages.Any())
                {
                    int statusKey = RobotManager.Instance.Scope.Data.MessageList.Messages[0].InternalErrorID;
                    // Example: 10035 lies in 10030..10041 and yields Error_10026, while 10029
                    // stays Error_10029.
                    if (statusKey >= 10030 && statusKey <= 10041)
                    {
                        statusKey = 10026; //All Multi Error reported in Pitstop Errors should be harmonized to single pitstop error 
                    }

                    return Language.Get("Error_" + statusKey);
                }

                return Language.Get(RobotManager.Instance.Scope.DashboardStatusTextKey);
            }

            // Sleeping with the battery at zero bars, blinking or not, shows
            // BatteryStatus_ErrorText filled with the battery status text; other battery states
            // fall through to key.
            if (robotStatus == RobotStatus.Sleeping)
            {
                if (RobotManager.Instance.Scope.BatteryGuiStatus == BatteryGuiStatus.BlinkingZeroBars ||
                    RobotManager.Instance.Scope.BatteryGuiStatus == BatteryGuiStatus.ZeroBars)
                {
                    return string.Format(Language.Get("BatteryStatus_ErrorText"),
                        RobotManager.Instance.Scope.Data.BatteryStatusAsText);
                }
            }

            return Language.Get(key);
        }

        /// <summary>
        /// Any one of the three conditions suffices: Error status, a null or empty dashboard status
        /// key, or an incompatible protocol.
        /// </summary>
        public static bool ErrorMode()
        {
            if (RobotManager.Instance.Scope.Data.RobotStatus == RobotStatus.Error
                || string.IsNullOrEmpty(RobotManager.Instance.Scope.DashboardStatusTextKey)
                || RobotManager.Instance.Scope.IsProtocolIncompatible)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// A null NextCleanText selects the no-schedule text; otherwise day and time come from
        /// NextCleaningDay and NextCleaningTime, not from NextCleanText itself.
        /// </summary>
        public static string NextCleanText()
        {
            if (RobotManager.Instance.Scope.NextCleanText == null)
            {
                return Language.Get("GetScheduleText_Nothing");
            }

            return string.Format(Language.Get("NextCleaning_Text"), RobotManager.Instance.Scope.NextCleaningDay,
                RobotManager.Instance.Scope.NextCleaningTime);
        }

        /// <summary>
        /// Uses the first entry of CleaningSessions; an empty list returns an empty string.
        /// </summary>
        public static string ShowDetailCleaningCompleteTitelText()
        {
            string s = "";

            CleaningSession lastCleaningSession = null;
            if (CleaningSessionsHandler.Instance.CleaningSessions.Count > 0)
                lastCleaningSession = CleaningSessionsHandler.Instance.CleaningSessions[0];

            if (lastCleaningSession != null)
            {
                s = lastCleaningSession.LocalizedDateAndTimeText();
            }

            return s;
        }

        /// <summary>
        /// Same selection as ShowDetailCleaningCompleteTitelText, returning the session's detailed
        /// info text instead of its date and time.
        /// </summary>
        public static string ShowDetailCleaningCompleteBodyText()
        {
            string s = "";

            CleaningSession lastCleaningSession = null;
            if (CleaningSessionsHandler.Instance.CleaningSessions.Count > 0)
                lastCleaningSession = CleaningSessionsHandler.Instance.CleaningSessions[0];

            if (lastCleaningSession != null)
            {
                s = lastCleaningSession.LocalizedDetailedInfoText();
            }

            return s;
        }

        /// <summary>
        /// Prefers the live session; without one it takes the first stored session whose AreaRaw
        /// exceeds 0.1, skipping those at or below it. No session at all returns an empty string.
        /// </summary>
        public static string ShowCleaningText()
        {
            string s = "";

            CleaningSession cleaningSession = CleaningSessionsHandler.Instance.LiveCleaningSession;

            if (cleaningSession == null)
            {
                if (CleaningSessionsHandler.Instance.CleaningSessions.Any(cs => cs.AreaRaw() > 0.1))
                {
                    cleaningSession = CleaningSessionsHandler.Instance.CleaningSessions.First(cs => cs.AreaRaw() > 0.1);
                }
            }

            if (cleaningSession != null)
            {
                // A completed session shows date, start and end time, an unfinished one only its
                // start time; either way an area line follows after a newline.
                if (cleaningSession.IsCompleted())
                {
                    s = string.Format(Language.Get("LastCleaning_Text"), cleaningSession.LocalizedDateText2(),
                        cleaningSession.LocalizedStartTimeText(), cleaningSession.LocalizedEndTimeText());
                }
                else
                {
                    s = string.Format(Language.Get("CleaningSessionStart_Text"),
                        cleaningSession.LocalizedStartTimeText());
                }

                s = s + "\n" + string.Format(Language.Get("CleaningSessionArea_Text"),
                        cleaningSession.LocalizedAreaText(), CleaningSessionsHandler.LocalizedAreaUnitText);
            }

            return s;
        }

        /// <summary>
        /// The null-conditional chain turns a missing period or null CleanedAreas into null &gt; 0,
        /// which is false, so no exception is thrown.
        /// </summary>
        public static bool AnyCleaningsThisPeriod()
        {
            if (CleanedAreasHandler.Instance.Periods.FirstOrDefault(p => p.Id == GetCurrentPeriod())?.CleanedAreas?.Count > 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Checks the handler's whole CleanedAreas list rather than one period; null or empty gives
        /// false.
        /// </summary>
        public static bool AnyCleanings()
        {
            if (CleanedAreasHandler.Instance.CleanedAreas != null && CleanedAreasHandler.Instance.CleanedAreas.Count > 0)
            {
                return true;
            }

            return false;
        }
    }
}
