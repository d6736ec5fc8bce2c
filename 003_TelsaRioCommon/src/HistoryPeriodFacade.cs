/*
 * Totals for the history overview across every cleaned area the handler holds, not per period;
 * Periods is passed through unchanged.
 */
using Bratazo.Common.Api.CleanedArea;
using TelsaRio.Common.CleaningSessions;
using TelsaRio.Common.CleanedAreas;
using System.Collections.Generic;
using System.Linq;

namespace TelsaRio.Common
{
    public static class HistoryPeriodFacade
    {
        public static List<CleanedAreasHandler.Period> Periods => CleanedAreasHandler.Instance.Periods;

        public static string GetTotalCleaningArea =>
            CleanedAreasHandler.Instance.CleanedAreas.Sum(ca => ca.CleanedArea).LocalizedAreaAndUnitText();
        /// <summary>
        /// Only entries whose session and CleaningDuration are both present add to the total time.
        /// </summary>
        public static string GetTotalCleaningTime =>
            CleanedAreasHandler.Instance.CleanedAreas
                .Where(ca => ca.CleaningSession != null)
                .Where(ca => ca.CleaningSession.CleaningDuration != null)
                .Sum(ca => ca.CleaningSession.CleaningDuration.Value).LocalizedCleaningDurationText();
    }
}
