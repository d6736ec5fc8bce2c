/*
 * Keeps a singleton cache of cleaned-area records and groups them into monthly periods for
 * display. The private constructor subscribes to foreground events, robot-id changes and
 * cloud-connection changes, and each leads to UpdateCleanedAreas. That method passes the shared
 * CleanedAreas list to ModelCloud.CleanedAreas and then raises PropertyChanged. A robot-id change
 * first swaps in an empty list. Periods and CurrentPeriod are rebuilt on every read, and a
 * Period's "year,month" Id links it back through GetPeriod.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Bratazo.Common.Api.CleanedArea;
using ModelCloud = TelsaRio.Common.Common.Model.Cloud;
using System.ComponentModel;
using System.Diagnostics;
using TelsaRio.Common.Common;
using TelsaRio.Common.Functionallity;

namespace TelsaRio.Common.CleanedAreas
{
    public class CleanedAreasHandler : INotifyPropertyChanged
    {
        private static CleanedAreasHandler instance;
        public static CleanedAreasHandler Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new CleanedAreasHandler();
                }
                return instance;
            }
        }

        /// <summary>
        /// FetchAllCleanedAreas replaces this list with a new instance, so a reference taken
        /// earlier keeps pointing at the old list.
        /// </summary>
        public List<CleanedAreaResponse.Item> CleanedAreas = new List<CleanedAreaResponse.Item>();

        public List<Period> Periods
        {
            get
            {
                // Items with CleanedArea of 0 or less are dropped before grouping, and GroupBy
                // keeps the order of first appearance. For example, month 3 items with areas 5 and
                // 0 plus a month 4 item with area 2 give two periods holding one item each.
                return CleanedAreas.Where(ca => ca.CleanedArea > 0) // Do not show periods containing empty dates
                       .GroupBy(ca => (ca.Year, ca.Month))
                       .Select(b => new Period { Year = b.Key.Year, Month = b.Key.Month, CleanedAreas = b.ToList() })
                       .ToList();
            }
        }

        /// <summary>
        /// If no period exist for current date, create and return a new dummy period.
        /// </summary>
        public Period CurrentPeriod
        {
            get
            {
                var curTime = DateTime.Now;
                // Matches on local time; when nothing matches, the placeholder built below is not
                // stored, so each read returns a fresh empty Period.
                var currentPeriod = Periods.FirstOrDefault(p => p.Year == curTime.Year && p.Month == curTime.Month);
                if (currentPeriod != null)
                {
                    return currentPeriod;
                }
                // If current period is not found, create a new period for current time.
                return new Period
                {
                    Year = curTime.Year,
                    Month = curTime.Month,
                    CleanedAreas = new List<CleanedAreaResponse.Item>()
                };
            }
        }

        #region Subscribing to property changes
        /// <summary>
        /// Holds the PropertySubscriber handles created in the constructor so they stay referenced
        /// for the singleton's lifetime.
        /// </summary>
        protected readonly List<IDisposable> bindings = new List<IDisposable>();
        #endregion

        private CleanedAreasHandler()
        {
            AppEvents.Instance.OnWillEnterForeground += HandleOnWillEnterForeground;

            bindings.Add(
                new PropertySubscriber<RobotScope, string>(RobotManager.Instance.Scope,
                                                           (e) => e.RobotId)
                .OnUpdate((value) =>
                {
                    // A new robot id starts from an empty list so the next fetch does not mix in
                    // records held for the previous id.
                    FetchAllCleanedAreas();
                })
            );

            bindings.Add(
                new PropertySubscriber<RobotManager, bool>(RobotManager.Instance,
                                                           (e) => e.IsCloudClientConnected)
                .OnUpdate((value) =>
                {
                    // Only a true value triggers a refresh; a change to false is ignored.
                    if (value)
                    {
                        UpdateCleanedAreas();
                    }
                })
            );
        }

        public void CleanedAreasAvaiable()
        {
            UpdateCleanedAreas();
        }

        private void HandleOnWillEnterForeground(object sender, EventArgs e)
        {
            UpdateCleanedAreas();
        }

        /// <summary>
        /// Get cleaning periods.
        /// </summary>
        /// <param name="id">Period ID. </param>
        /// <returns>cleaning period.</returns>
        public Period GetPeriod(string id)
        {
            // An id not found among the non-empty periods still yields a Period with that year and
            // month but no items. An id without a comma makes splitted[1] throw
            // IndexOutOfRangeException, and a non-numeric part makes Int32.Parse throw.
            var period = Periods.FirstOrDefault(p => p.Id == id);
            if (period != null)
            {
                return period;
            }
            return new Period(id);
        }

        private void FetchAllCleanedAreas()
        {
            // Assigns a new list rather than clearing the old one.
            CleanedAreas = new List<CleanedAreaResponse.Item>();
            UpdateCleanedAreas();
        }

        bool updatingCleanedAreas;
        bool doUpdate;

        private async void UpdateCleanedAreas()
        {
            // Re-entry guard: while a refresh runs, later calls only set doUpdate, so the running
            // loop makes one more pass. Three calls during one fetch still cause just one extra
            // pass.
            if (updatingCleanedAreas == true)
            {
                doUpdate = true;
                return;
            }
            updatingCleanedAreas = true;

            try
            {
                // Set before the loop to force the first pass; each pass clears it before
                // awaiting, so any request arriving during the await triggers another pass.
                doUpdate = true;

                while (doUpdate == true)
                {
                    doUpdate = false;
                    await ModelCloud.CleanedAreas(CleanedAreas);
                }

                // Raised once after all passes finish, under the name CleanedAreas; Periods and
                // CurrentPeriod read the new data from then on.
                PropertyChanged(this, new PropertyChangedEventArgs(nameof(CleanedAreas)));
            }
            catch (Exception e)
            {
                // On failure the message is only logged and no change event is raised.
                Debug.WriteLine($"-> Exception while updating cleaned areas: {e.Message}");
            }
            finally
            {
                // Reset in finally so a later call can start a new refresh even after an
                // exception.
                updatingCleanedAreas = false;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Info about cleaning periods.
        /// </summary>
        public class Period
        {

            /// <summary>
            /// A parameterless Period stands for the current local month.
            /// </summary>
            public Period()
            {
                Year = DateTime.Now.Year;
                Month = DateTime.Now.Month;
            }

            public Period(string id)
            {
                // Inverse of Id: for Year 10 and Month 3, Id is "10,3", which this constructor
                // parses back. The separator field is initialised before this body runs.
                var splitted = id.Split(separator);
                Year = Int32.Parse(splitted[0]);
                Month = Int32.Parse(splitted[1]);
            }
            public string Id
            {
                get
                {
                    return $"{Year}{separator}{Month}";
                }
            }

            // Year and month of the cleanings in the Period.
            public int Year { get; set; }
            public int Month { get; set; }

            public string NameAndYear
            {
                get
                {
                    // Fills the localized "HistoryMonthTotal" format with the month name and the
                    // year.
                    return String.Format(Language.Get("HistoryMonthTotal"), Name, Year);
                }
            }

            public string Name
            {
                get
                {
                    // The month is padded to two digits, so Month 3 looks up "MonthNominative_03"
                    // and Month 12 looks up "MonthNominative_12".
                    return Language.Get($"MonthNominative_{Month.ToString().PadLeft(2, '0')}");
                }
            }

            /// <summary>
            /// Cleaned area and unit as string.
            /// </summary>
            /// <returns>cleaned area</returns>
            public string LocalizedAreaAndUnitText()
            {
                // Sums CleanedArea over the period's items; an empty list gives 0.
                var area = CleanedAreas.Sum(ca => ca.CleanedArea);

                return area.LocalizedAreaAndUnitText();
            }


            public List<CleanedAreaResponse.Item> CleanedAreas = new List<CleanedAreaResponse.Item>();

            private char separator = ',';
        }
    }
}
