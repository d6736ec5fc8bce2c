/*
 * Summarises all cleaning history read live from CleanedAreasHandler: the period list, the total
 * area cleaned and the total cleaning duration. Each value is recomputed on every read.
 */
using TelsaRio.Common.CleanedAreas;
using TelsaRio.Common.CleaningSessions;
using TelsaRio.Common.Common;
using TelsaRio.Common.ViewModels.Base;
using System.Collections.Generic;
using System.Linq;

namespace TelsaRio.Common.ViewModels
{
    public class HistoryViewModel : RobotBaseViewModel
    {
        public List<CleanedAreasHandler.Period> Periods => CleanedAreasHandler.Instance.Periods;
        public string Title => Language.Get("Activity_Title");
        public string Text => Language.Get("History_Text");
        public string AreaText => CleanedAreasHandler.Instance.CleanedAreas.Sum(ca => ca.CleanedArea).LocalizedAreaAndUnitText();
        /// <summary>
        /// Entries without a session or without a known duration are skipped, so the total covers
        /// only timed sessions.
        /// </summary>
        public string DurationText => CleanedAreasHandler.Instance.CleanedAreas.Where(ca => ca.CleaningSession != null && ca.CleaningSession.CleaningDuration.HasValue).Sum(ca => ca.CleaningSession.CleaningDuration.Value).LocalizedCleaningDurationText();
    }
}
