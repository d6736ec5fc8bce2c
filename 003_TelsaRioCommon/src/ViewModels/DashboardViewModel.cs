/*
 * Backs the dashboard for the current robot: its title, status text, next scheduled cleaning,
 * latest cleaning session and the area cleaned in the current period. The CleaningSchedule
 * subscription is made in the constructor. Cleaned-area, cleaning-session and
 * foreground/background subscriptions are added in OnActivated and removed in OnPaused, so those
 * two calls must stay paired. Setting CleaningSession triggers the view model's own
 * PropertyChanged handler, which rebuilds CleaningSessionText.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Bratazo.Common.CleaningSessions;
using TelsaRio.Common.CleanedAreas;
using TelsaRio.Common.Common;
using TelsaRio.Common.CleaningSessions;
using TelsaRio.Common.Common.Model;
using TelsaRio.Common.Functionallity;
using TelsaRio.Common.ViewModels.Base;
using BratazoCloud.Common.Models.Robot;

namespace TelsaRio.Common.ViewModels
{
    public class DashboardViewModel : RobotBaseViewModel
    {
        private bool _hasHistory;
        private string _nextCleaning;
        private CleaningSession _cleaningSession;
        private string _cleaningSessionInfo;
        private string _currentPeriodInfo;

        public string Title => RobotName;

        public bool HasHistory
        {
            get
            {
                return _hasHistory;
            }
            private set
            {
                _hasHistory = value;
                NotifyPropertyChanged(nameof(HasHistory));
            }
        }

        public override string RobotStatus
        {
            get
            {
                var robotScope = RobotManager.Instance.Scope;
                // In the error state the text is chosen in order: the first queued message's error
                // ID, then the current session's message, then the scope's dashboard status key.
                // Outside the error state the base status is used.
                if (robotScope.Data.RobotStatus == global::TelsaRio.Common.Common.RobotStatus.Error)
                {
                    if (robotScope.Data.MessageList != null && robotScope.Data.MessageList.Messages.Any())
                    {
                        var errorId = robotScope.Data.MessageList.Messages[0].InternalErrorID;
                        // IDs 10030 to 10041 inclusive share the text of 10026; for example, error
                        // 10035 looks up "Error_10026".
                        if (errorId >= 10030 && errorId <= 10041)
                        {
                            errorId = 10026;
                        }
                        return Language.Get($"Error_{errorId}");
                    }
                    if (CleaningSession != null)
                    {
                        return CleaningSession.MessageText();
                    }
                    return Language.Get(robotScope.DashboardStatusTextKey);
                }
                return base.RobotStatus;
            }
        }
        public string NextScheduledCleaningText
        {
            get
            {
                return _nextCleaning;
            }
            private set
            {
                _nextCleaning = value;
                NotifyPropertyChanged(nameof(NextScheduledCleaningText));
            }
        }
        public CleaningSession CleaningSession
        {
            get
            {
                return _cleaningSession;
            }
            private set
            {
                _cleaningSession = value;
                NotifyPropertyChanged(nameof(CleaningSession));
            }
        }
        public string CleaningSessionText
        {
            get
            {
                return _cleaningSessionInfo;
            }
            private set
            {
                _cleaningSessionInfo = value;
                NotifyPropertyChanged(nameof(CleaningSessionText));
            }
        }
        public string CurrentPeriodAreaText
        {
            get
            {
                return _currentPeriodInfo;
            }
            private set
            {
                _currentPeriodInfo = value;
                NotifyPropertyChanged(nameof(CurrentPeriodAreaText));
            }
        }
        /// <summary>
        /// Null while no session is set.
        /// </summary>
        public CachedImage CleaningSessionImage => CleaningSession == null ? null : CleaningSessionsHandler.Instance.GetImage(CleaningSession.Id);

        public DashboardViewModel()
        {
            CurrentPeriodAreaText = ""; // This is to ensure that the XAML "contextual text" does not go cray with the text missing

            // The text is filled from the current schedule first; the subscription below only
            // reports later changes.
            UpdateNextScheduledCleaningText(CleaningSchedule.Instance.GetNextScheduledCleaning());

            // Derived properties are refreshed when their sources change: Title mirrors RobotName,
            // and a new CleaningSession regenerates its info text.
            PropertyChanged +=
                (sender, e) =>
                {
                    if (e.PropertyName == "RobotName")
                    {
                        NotifyPropertyChanged(nameof(Title));
                    }
                    else if (e.PropertyName == "CleaningSession")
                    {
                        CleaningSessionText = LocalizedCleaningSessionInfoText();
                    }
                };

            // This subscription is made once per object rather than per activation, so the
            // schedule text stays current while the view is paused.
            CleaningSchedule.Instance.PropertyChanged += CleaningSchedule_PropertyChanged;
        }

        private void UpdateNextScheduledCleaningText(CleaningSchedule.CleaningDay newValue)
        {
            // A null day means nothing is scheduled. Otherwise the day and time shown come from
            // the robot scope, not from newValue.
            NextScheduledCleaningText = newValue == null
                ? Language.Get("GetScheduleText_Nothing")
                : string.Format(
                    Language.Get("NextCleaning_Text"),
                    RobotManager.Instance.Scope.NextCleaningDay,
                    RobotManager.Instance.Scope.NextCleaningTime);
        }

        public override void OnActivated()
        {
            base.OnActivated();

            // RobotStatus is re-evaluated whenever the scope's message list changes, because the
            // error text reads the first message.
            bindings.Add(new PropertySubscriber<RobotScope, MessageList>(RobotManager.Instance.Scope, (e) => e.Data.MessageList)
                .OnUpdate(value => NotifyPropertyChanged(nameof(RobotStatus))));

            CleanedAreasHandler.Instance.PropertyChanged += CleanedAreasHandler_PropertyChanged;

            StartSubscription();

            AppEvents.Instance.OnWillEnterForeground += AppWillEnterForeground;
            AppEvents.Instance.OnDidEnterBackground += AppDidEnterBackground;

            // The text is computed immediately because the handler event below fires only on later
            // changes.
            SetCurrentPeriodAreaText();
        }
        private void SetCurrentPeriodAreaText()
        {
            // Sums cleaned area over every entry in the current period; for example, entries of 12
            // and 30.5 give 42.5 shown with the localized unit.
            CurrentPeriodAreaText = string.Format(
                Language.Get("TotalArea_Text"),
                CleanedAreasHandler.Instance.CurrentPeriod.Name,
                CleanedAreasHandler.Instance.CurrentPeriod.CleanedAreas.Sum(ca => ca.CleanedArea).LocalizedAreaText(),
                CleaningSessionsHandler.LocalizedAreaUnitText);
        }

        private void CleanedAreasHandler_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a CleanedAreas change refreshes the session, the period text and HasHistory,
            // which is true once at least one period exists.
            if (e.PropertyName == "CleanedAreas")
            {
                UpdateCleaningSession();
                SetCurrentPeriodAreaText();
                HasHistory = CleanedAreasHandler.Instance.Periods.Any();
            }
        }

        /// <summary>
        /// Reverses the OnActivated subscriptions; base.OnPaused runs last, mirroring
        /// base.OnActivated running first.
        /// </summary>
        public override void OnPaused()
        {
            CleanedAreasHandler.Instance.PropertyChanged -= CleanedAreasHandler_PropertyChanged;

            StopSubscription();

            AppEvents.Instance.OnWillEnterForeground -= AppWillEnterForeground;
            AppEvents.Instance.OnDidEnterBackground -= AppDidEnterBackground;

            base.OnPaused();
        }

        private void CleaningSchedule_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "NextScheduledCleaning")
            {
                UpdateNextScheduledCleaningText(CleaningSchedule.Instance.NextScheduledCleaning);
            }
        }

        /// <summary>
        /// Errors are logged locally and to the cloud instead of propagating out of the app
        /// lifecycle event.
        /// </summary>
        private void AppWillEnterForeground(object sender, EventArgs e)
        {
            try
            {
                StartSubscription();
            }
            catch (Exception ex)
            {
                ConsoleEx.WriteLine(ex, "");
                ConsoleEx.LogInCloud(ex);
            }
        }
        /// <summary>
        /// Same handling as on foreground: errors are logged locally and to the cloud, not thrown.
        /// </summary>
        private void AppDidEnterBackground(object sender, EventArgs e)
        {
            try
            {
                StopSubscription();
            }
            catch (Exception ex)
            {
                ConsoleEx.WriteLine(ex, "");
                ConsoleEx.LogInCloud(ex);
            }
        }

        private void StartSubscription()
        {
            // Each call wraps HandleUpdate in a new delegate. In .NET, delegates with the same
            // target and method compare equal, so the separate instance in StopSubscription can
            // match this one by equality.
            CleaningSessionsHandler.Instance.Subscribe(new CleaningSessionsHandler.UpdateCallback(HandleUpdate));
        }
        private void StopSubscription()
        {
            CleaningSessionsHandler.Instance.Unsubscribe(new CleaningSessionsHandler.UpdateCallback(HandleUpdate));
        }

        /// <summary>
        /// The update's contents are ignored; the session is always re-read from the handler.
        /// </summary>
        private void HandleUpdate(CleaningSessionsHandler.Update update)
        {
            UpdateCleaningSession();
        }

        private void UpdateCleaningSession()
        {
            // Assigning this property raises a notification, which the constructor's handler turns
            // into new CleaningSessionText.
            CleaningSession = CleaningSessionsHandler.Instance.CleaningSession;
        }

        private string LocalizedCleaningSessionInfoText()
        {
            // With no session, the info text is empty.
            if (CleaningSession == null)
            {
                ConsoleEx.WriteLine("");
                return "";
            }

            string text = "";

            // A completed session shows its date with start and end times; a running one shows
            // only its start. Both then get a second line with the area and unit.
            if (CleaningSession.IsCompleted())
            {
                text = // The last cleaning was XXX m2 between 2017-01-18 08.18 and 15.18...
                    string.Format(
                        Language.Get("LastCleaning_Text"),
                        CleaningSession.LocalizedDateText2(),
                        CleaningSession.LocalizedStartTimeText(),
                        CleaningSession.LocalizedEndTimeText());
            }
            else
            {
                text =
                    string.Format(
                        Language.Get("CleaningSessionStart_Text"),
                        CleaningSession.LocalizedStartTimeText());
            }
            text += "\n" + string.Format(
                        Language.Get("CleaningSessionArea_Text"),
                        CleaningSession.LocalizedAreaText(),
                        CleaningSessionsHandler.LocalizedAreaUnitText);
            ConsoleEx.WriteLine(text);
            return text;
        }

        public override void RobotChanged()
        {
            // The previous robot's session is cleared first, which also empties its text, before
            // subscribing for the new robot.
            CleaningSession = null;
            StartSubscription();
            base.RobotChanged();
            NotifyPropertyChanged(nameof(Title));
            NotifyPropertyChanged(nameof(NextScheduledCleaningText));
            NotifyPropertyChanged(nameof(CleaningSession));
            NotifyPropertyChanged(nameof(CleaningSessionImage));
            NotifyPropertyChanged(nameof(CleaningSessionText));
            NotifyPropertyChanged(nameof(CurrentPeriodAreaText));
        }

        /// <summary>
        /// Cleaning-session updates are resubscribed when connectivity returns, before the base
        /// handling runs.
        /// </summary>
        protected override void BackOnline()
        {
            StartSubscription();
            base.BackOnline();
        }
    }
}
