/*
 * Presents one month of cleaning history: a title, a month heading, total area, total duration and
 * the period's cleaned-area list. The period can be passed in directly, looked up by ID among
 * CleanedAreasHandler's periods, or assigned after XAML creates the empty instance. Setting it
 * updates Title, which is announced through this class's own PropertyChanged event. The other
 * properties read Period on every access, so Period must be set before they are read.
 */
using TelsaRio.Common.CleanedAreas;
using TelsaRio.Common.CleaningSessions;
using TelsaRio.Common.Common;
using TelsaRio.Common.ViewModels.Base;
using System.Linq;
using System.Collections.Generic;
using Bratazo.Common.Api.CleanedArea;
using System.ComponentModel;

namespace TelsaRio.Common.ViewModels
{
    public class PeriodViewModel : RobotBaseViewModel
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private string _title;
        private CleanedAreasHandler.Period _period;
        public string Title { get
            {
                return _title;
            }
            private set
            {
                _title = value;
                NotifyPropertyChanged("Title");
            }
        }
        /// <summary>
        /// The month number is padded to two digits to build the key; for example, month 3 reads
        /// "MonthNominative_03".
        /// </summary>
        public string Text => string.Format(Language.Get("MonthHistory_Text"), Language.Get("MonthNominative_" + Period.Month.ToString().PadLeft(2, '0')));
        public string AreaText => Period.CleanedAreas.Sum(ca => ca.CleanedArea).LocalizedAreaAndUnitText();
        /// <summary>
        /// Only entries with a session and a known duration are counted toward the total.
        /// </summary>
        public string DurationText => Period.CleanedAreas.Where(ca => ca.CleaningSession != null && ca.CleaningSession.CleaningDuration.HasValue).Sum(ca => ca.CleaningSession.CleaningDuration.Value).LocalizedCleaningDurationText();
        public CleanedAreasHandler.Period Period
        {
            // Only the setter is public, so the period is assigned from outside while readers use
            // the derived properties.
            private get { return _period; }
            set
            {
                _period = value;
                // The value must be non-null because Title is taken from its NameAndYear.
                Title = Period.NameAndYear;
            }
        }
        public List<CleanedAreaResponse.Item> CleanedAreas => Period.CleanedAreas;

        public PeriodViewModel()
        {
            // Default empty constructor uded when instantiated from XAML
        }

        public PeriodViewModel(CleanedAreasHandler.Period period)
        {
            Period = period;
        }

        public PeriodViewModel(string periodId)
        {
            // Uses the first period whose Id matches.
            Period = CleanedAreasHandler.Instance.Periods.FirstOrDefault(p => p.Id == periodId);
        }

        public void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
