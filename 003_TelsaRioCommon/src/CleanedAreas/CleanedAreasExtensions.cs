/*
 * Relates a cleaned-area record to a cleaning session and turns the record's time and area into
 * localized display text. Matching compares a prefixed session id plus the session's start year
 * and month. The displayed time prefers the attached session's relevant time over the record's own
 * timestamp, and area text joins the number, formatted as a float, with the handler's metric or
 * imperial unit label.
 */
using System;
using Bratazo.Common.Api.CleanedArea;
using Bratazo.Common.CleaningSessions;
using TelsaRio.Common.CleaningSessions;
using TelsaRio.Common.Common;

namespace TelsaRio.Common.CleanedAreas
{
    public static class CleanedAreasExtensions
    {
        /// <summary>
        /// All three must hold: "si_" plus SessionId equals the session Id, and the start year and
        /// month agree; for example, SessionId 42 matches only Id "si_42". StartTime.Value is read
        /// only after the id matches.
        /// </summary>
        public static bool Matches(this CleanedAreaResponse.Item ca, CleaningSession cs)
        {
            if ($"si_{ca.SessionId}" == cs.Id)
            {
                if (ca.Year == cs.StartTime.Value.Year)
                {
                    if (ca.Month == cs.StartTime.Value.Month)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public static DateTime StartTime(this CleanedAreaResponse.Item ca)
        {
            if (ca.CleaningSession != null)
            {
                return ca.CleaningSession.RelevantTime();
            }

            return ca.TimeStamp;
        }

        public static string LocalizedDateAndTimeText(this CleanedAreaResponse.Item ca)
        {
            // Fills the HistoryDate pattern with the day, the genitive month name keyed by the
            // two-digit month (March gives MonthGenitive_03) and the platform-formatted time.
            return string.Format(
                Language.Get("HistoryDate"),
                ca.StartTime().Day,
                Language.Get("MonthGenitive_" + ca.StartTime().Month.ToString().PadLeft(2, '0')),
                PlatformSpecific.Instance.TimeToString(ca.StartTime())
            );
        }

        public static string LocalizedAreaAndUnitText(this CleanedAreaResponse.Item ca) => ca.CleanedArea.LocalizedAreaAndUnitText();

        public static string LocalizedPromptAreaAndUnitText(this CleanedAreaResponse.Item ca) => ca.CleanedArea.LocalizedPromptAreaAndUnitText();

        public static string LocalizedAreaAndUnitText(this double area)
        {
            return $"{LocalizedAreaText(area)} {CleaningSessionsHandler.LocalizedAreaUnitText}";
        }

        public static string LocalizedPromptAreaAndUnitText(this double area)
        {
            return string.Format(Language.Get("CleaningSession_Area"), LocalizedAreaText(area), CleaningSessionsHandler.LocalizedAreaUnitText);
        }

        public static string LocalizedAreaText(this double area) => ((float)area).LocalizedAreaText();
    }
}
