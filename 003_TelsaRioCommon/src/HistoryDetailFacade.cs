/*
 * Answers history-detail queries for one period identified by its id string, reading
 * CleanedAreasHandler.Instance.Periods. Area and duration totals sum that period's CleanedAreas
 * and format them through localized-text helpers.
 */
using Bratazo.Common.Api.CleanedArea;
using TelsaRio.Common.CleaningSessions;
using TelsaRio.Common.CleanedAreas;
using System.Collections.Generic;
using System.Linq;
using Bratazo.Common.CleaningSessions;
using TelsaRio.Common.Common;

namespace TelsaRio.Common
{
    public static class HistoryDetailFacade
    {
        /// <summary>
        /// Builds a new Period from the id rather than looking up an entry in Periods.
        /// </summary>
        public static string GetTitel(string periodId)
        {
            CleanedAreasHandler.Period period = new CleanedAreasHandler.Period(periodId);
            return period.NameAndYear;
        }

        public static List<CleanedAreasHandler.Period> Periods => CleanedAreasHandler.Instance.Periods;

        public static string GetHeadlineText(string periodId)
        {
            // Uses the second comma-separated part of periodId, padded to two digits: a second
            // part of 3 gives the key MonthNominative_03.
            return string.Format(Language.Get("MonthHistory_Text"),
                Language.Get("MonthNominative_" + periodId.Split(',')[1].PadLeft(2, '0')));
        }

        public static List<CleanedAreaResponse.Item> GetCleaningForPeriod(string periodId)
        {
            return CleanedAreasHandler.Instance.Periods.FirstOrDefault(p => p.Id == periodId).CleanedAreas;
        }

        public static string GetAreaTextForPeriod(string periodId)
        {
            return CleanedAreasHandler.Instance.Periods.FirstOrDefault(p => p.Id == periodId).CleanedAreas
                .Sum(ca => ca.CleanedArea).LocalizedAreaAndUnitText();
        }

        public static string GetDurationTextForPeriod(string periodId)
        {
            // Entries with no session or a null CleaningDuration are skipped before summing.
            return CleanedAreasHandler.Instance.Periods.FirstOrDefault(p => p.Id == periodId).CleanedAreas
                .Where(ca => ca.CleaningSession != null)
                .Where(ca => ca.CleaningSession.CleaningDuration != null)
                .Sum(ca => ca.CleaningSession.CleaningDuration.Value).LocalizedCleaningDurationText();
        }
    }
}
