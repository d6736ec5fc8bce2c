/*
 * Holds one robot's data for the views and turns it into display state: availability, status text
 * keys, battery and dashboard visuals, cleaning command labels, schedule text and firmware upgrade
 * progress. The constructor hooks into RobotData, the shared data singleton and the cleaning
 * schedule, and raises their change events again through this object's PropertyChanged. Events
 * from RobotData get a "Data." prefix on the property name, while the others pass through
 * unchanged. Most getters check IsConnected and then IsAvailable first, so a missing robot id or a
 * lost connection gives a neutral value. Two getters also update fields as they are read:
 * DashboardStatusTextKey drives the not-available timer, and UpgradeProgress stores the last
 * progress value.
 */
using Newtonsoft.Json;
using Bratazo.Common;
using BratazoCloud.Common.Models.Robot;
using TelsaRio.Common.Common;
using TelsaRio.Common.Common.Model;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;

namespace TelsaRio.Common.Functionallity
{
    //Datastore containing info needed for use in our views
    public class RobotScope : INotifyPropertyChanged
    {
        /// <summary>
        /// The label refresh comes 1 s after the end of the window in which "SearchingForRobot" is
        /// shown (18 s), so it no longer returns the searching text.
        /// </summary>
        private const int SearchingLabelRefreshMilliseconds = 19000;
        /// <summary>
        /// Upper bound for showing "SearchingForRobot", compared with &lt;= in
        /// GetNotAvailableString, so a read at exactly 18 s still shows the searching text; it must
        /// stay below the refresh delay above or the refresh would read the same text again.
        /// </summary>
        private const double SearchingStateDurationSeconds = 18;

        /// <summary>
        /// Set once in the constructor and never replaced, so the PropertyChanged handler attached
        /// there stays on the same instance for the scope's lifetime.
        /// </summary>
        private readonly RobotData data;
        public RobotData Data => this.data;
        public readonly CleaningSchedule CleaningSchedule = new CleaningSchedule();
        /// <summary>
        /// Keeps the subscription objects created in the constructor referenced for as long as this
        /// scope lives.
        /// </summary>
        readonly List<IDisposable> bindings = new List<IDisposable>();
        private bool isProtocolIncompatible = false;
        private bool unAuthorized = false;
        /// <summary>
        /// True while the last DashboardStatusTextKey read found the robot connected but not
        /// available; it tells GetNotAvailableString whether a new not-available period has
        /// started.
        /// </summary>
        private bool latestStatusWasNotAvailable = false;
        /// <summary>
        /// Fallback for UpgradeProgress when no fresh progress can be read; it is reset to 0
        /// whenever the robot enters or leaves FWUpgrade.
        /// </summary>
        private double upgradeProgressLatest = 0;
        /// <summary>
        /// Start of the current not-available period, set on the first not-available read;
        /// DateTime.MinValue until that happens.
        /// </summary>
        public DateTime firstNotAvailableTimeStamp = DateTime.MinValue;

        public RobotScope(RobotData data)
        {
            this.data = data;
            this.data.PropertyChanged += Data_PropertyChanged;
            // Shared data events are passed on with their own sender and property names, so views
            // bound to names such as RobotID get notified through this scope.
            SharedDataManager.Instance.Data.PropertyChanged += (sender, e) =>
            {
                this.PropertyChanged?.Invoke(sender, e);
            };

            this.CleaningSchedule.PropertyChanged += (sender, e) =>
            {
                this.PropertyChanged?.Invoke(sender, e);
            };

            // A change of robot id clears the robot data and both schedules, so values from the
            // previous robot are not shown for the new one.
            bindings.Add(new PropertySubscriber<SharedData, string>(SharedDataManager.Instance.Data, e => e.RobotID).OnUpdate(robotId =>
            {
                this.Data.ResetToDefaults();
                this.CleaningSchedule.RobotSchedule = null;
                this.CleaningSchedule.RobotSchedule2 = null;
            }));

            // The selector yields a bool, so this fires both on entering and on leaving FWUpgrade,
            // and a new upgrade does not start from the old fallback value.
            bindings.Add(new PropertySubscriber<RobotData, bool>(Data, e => e.RobotStatus == RobotStatus.FWUpgrade).OnUpdate(newValue =>
            {
                //If robot status changes, reset upgrade progress.
                this.upgradeProgressLatest = 0;
            }));

            // A change to either the email or the password changes the joined string and clears
            // the flag; this writes the field directly, so no UnAuthorized change event is raised
            // here.
            bindings.Add(NotifyHelper.Subscribe(SharedDataManager.Instance.Data).ToProperty(context => context.Email + context.AccountPassword).OnUpdate(newValue =>
            {
                this.unAuthorized = false;
            }));

            // The robot manager singleton can mark this scope unauthorized at any time, and that
            // raises the UnAuthorized change event.
            RobotManager.Instance.OnUnAuthorized += (sender, e) =>
            {
                SetUnAuthorized();
            };
        }

        public BatteryGuiStatus BatteryGuiStatus
        {
            // Needs a robot id, availability and a set battery status, or it returns None. While
            // charging or at a pitstop, a low, critically low or dead battery gives
            // BlinkingZeroBars, Medium gives AnimatedOneToFive, and any other value gives
            // FiveBars. In any other robot status, the low values give ZeroBars and Medium gives
            // None. For other battery values, only Sleeping gives FiveBars; every remaining status
            // falls through to None.
            get
            {
                if (IsConnected == false)
                {
                    return BatteryGuiStatus.None;
                }
                if (this.IsAvailable == false)
                {
                    return BatteryGuiStatus.None;
                }
                if (this.Data.IsBatteryStatusSet == false)
                {
                    return BatteryGuiStatus.None;
                }

                if (this.Data.RobotStatus == RobotStatus.Charging || this.Data.RobotStatus == RobotStatus.Pitstop)
                {
                    switch (this.Data.BatteryStatus)
                    {
                        case BatteryStatus.CriticalLow:
                        case BatteryStatus.Low:
                        case BatteryStatus.Dead:
                            return BatteryGuiStatus.BlinkingZeroBars;
                        case BatteryStatus.Medium:
                            return BatteryGuiStatus.AnimatedOneToFive;
                        default:
                            return BatteryGuiStatus.FiveBars;
                    }
                }
                else
                {
                    switch (this.Data.BatteryStatus)
                    {
                        case BatteryStatus.CriticalLow:
                        case BatteryStatus.Low:
                        case BatteryStatus.Dead:
                            return BatteryGuiStatus.ZeroBars;
                        case BatteryStatus.Medium:
                            return BatteryGuiStatus.None;
                    }

                    if (this.Data.RobotStatus == RobotStatus.Sleeping)
                    {
                        return BatteryGuiStatus.FiveBars;
                    }
                }
                return BatteryGuiStatus.None;
            }
        }

        public bool IsProtocolIncompatible
        {
            get { return isProtocolIncompatible; }
            set
            {
                // The event is raised only when the value really changes, so setting the same
                // value again is silent.
                if (value != isProtocolIncompatible)
                {
                    this.isProtocolIncompatible = value;
                    this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsProtocolIncompatible)));
                }
            }
        }

        public string IsProtocolIncompatibleText
        {
            get
            {
                return Language.Get("IncompatibleProtocolVersions_Warning");
            }
        }

        public bool UnAuthorized
        {
            get
            {
                return unAuthorized;
            }
            // Unlike IsProtocolIncompatible, this setter raises the event on every assignment,
            // even when the value does not change.
            private set
            {
                this.unAuthorized = value;
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(UnAuthorized)));
            }
        }

        public void SetUnAuthorized()
        {
            this.UnAuthorized = true;
        }

        /// <summary>
        /// Re-raises RobotData changes with the name prefixed, for example a change to
        /// "RobotStatus" arrives as "Data.RobotStatus". A null or empty name, which by convention
        /// means all properties changed, is raised as plain "Data".
        /// </summary>
        private void Data_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(e.PropertyName))
            {
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Data)));
            }
            else
            {
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Data) + "." + e.PropertyName));
            }
        }

        /// <summary>
        /// A null or empty id is how every check in this class tells that no robot is connected.
        /// </summary>
        public string RobotId
        {
            get { return SharedDataManager.Instance.Data.RobotID; }
        }

        public string RobotName
        {
            get { return SharedDataManager.Instance.GetRobotName(RobotId); }
            set
            {
                // The name is stored under the current robot id, so after the id changes this
                // reads and writes a different robot's name.
                SharedDataManager.Instance.SetRobotName(RobotId, value);
            }
        }

        public CleaningCommand? CleaningCommand
        {
            // Returns a command only when the robot accepts commands, WifiConnected is false, and
            // the cloud data has a non-zero command value. In every other case it returns null,
            // and 0 is treated as having no command. The stored integer is cast straight to the
            // enum.
            get
            {
                if (this.IsAvailableForCommands == false)
                {
                    return null;
                }
                if (this.data.WifiConnected)
                {
                    return null;
                }
                if (this.data.LatestDataFromCloud?.CleaningCommand == null)
                {
                    return null;
                }
                if (this.data.LatestDataFromCloud.CleaningCommand == 0)
                {
                    return null;
                }

                return (CleaningCommand)this.data.LatestDataFromCloud.CleaningCommand.Value;
            }
        }

        public string CleaningCommandTextKey
        {
            // Returns the localization key for the command button, or null to hide the label. Play
            // maps to a pause or resume key based on the current status, and Play in any status
            // not listed falls through to the generic key. Stop always gives "RobotStatus_Stop".
            // Spot while spot cleaning, and Home while charging or returning, give null because
            // the robot is already doing that. Anything else gives the generic key, for example
            // Home while Sleeping gives "CleaningCommand_Home".
            get
            {
                if (this.CleaningCommand == null)
                {
                    return null;
                }

                // Checked before the Play branch, so Home while the return is paused also shows
                // the resume key.
                if (this.CleaningCommand == Common.CleaningCommand.Home && this.Data.RobotStatus == RobotStatus.PausedReturn)
                {
                    return "ResumeReturn";
                }

                if (this.CleaningCommand == Common.CleaningCommand.Play)
                {
                    if (this.Data.RobotStatus == RobotStatus.Cleaning || this.Data.RobotStatus == RobotStatus.SpotCleaning)
                    {
                        return "CleaningCommand_Pause";
                    }
                    else if (this.Data.RobotStatus == RobotStatus.PausedCleaning)
                    {
                        return "ResumeCleaning";
                    }
                    else if (this.Data.RobotStatus == RobotStatus.PausedReturn)
                    {
                        return "ResumeReturn";
                    }
                    else if (this.Data.RobotStatus == RobotStatus.PausedReturnForPitstop)
                    {
                        return "ResumeReturnForPitstop";
                    }
                    else if (this.Data.RobotStatus == RobotStatus.PausedSpotCleaning)
                    {
                        return "ResumeSpotCleaning";
                    }
                }
                else if (this.CleaningCommand == Common.CleaningCommand.Stop)
                {
                    return "RobotStatus_Stop";
                }
                else if (CleaningCommand == Common.CleaningCommand.Spot && this.Data.RobotStatus == RobotStatus.SpotCleaning)
                {
                    return null;
                }
                else if (CleaningCommand == Common.CleaningCommand.Home && this.Data.RobotStatus == RobotStatus.Charging)
                {
                    return null;
                }
                else if (CleaningCommand == Common.CleaningCommand.Home && this.Data.RobotStatus == RobotStatus.Return)
                {
                    return null;
                }

                // The enum value is formatted with its name, so the key matches the member name,
                // for example "CleaningCommand_Spot".
                return $"CleaningCommand_{CleaningCommand.Value}";
            }
        }

        public bool IsConnected
        {
            get { return !string.IsNullOrEmpty(RobotId); }
        }

        public bool IsAvailable
        {
            // Order matters: a robot id and a non-null status are both required. WifiConnected
            // true is enough on its own; otherwise the cloud's Connected flag decides, and missing
            // cloud data or a missing flag counts as not available.
            get
            {
                if (!IsConnected)
                {
                    return false;
                }

                if (this.data.RobotStatus == null)
                {
                    return false;
                }

                if (data.WifiConnected)
                {
                    return true;
                }

                if (data.LatestDataFromCloud != null)
                {
                    if (data.LatestDataFromCloud.Connected.HasValue)
                    {
                        return data.LatestDataFromCloud.Connected.Value;
                    }

                    return false;
                }

                return false;
            }
        }

        /// <summary>
        /// Returns a text for diagnostics, not a localization key; empty when available. It repeats
        /// the IsAvailable checks except the null-status check, so a null status with the cloud
        /// reporting Connected true ends at "Unknown reason".
        /// </summary>
        public string IsNotAvailableReason()
        {
            if (IsAvailable)
            {
                return string.Empty;
            }

            if (!IsConnected)
            {
                return $"No RobotId";
            }

            if (data.LatestDataFromCloud == null)
            {
                return $"data.LatestDataFromCloud == null";
            }

            if (!data.LatestDataFromCloud.Connected.HasValue)
            {
                return $"data.LatestDataFromCloud.Connected.HasValue == false";
            }

            if (data.LatestDataFromCloud.Connected == false)
            {
                return $"data.LatestDataFromCloud.Connected == false";
            }

            return $"Unknown reason";
        }

        public bool IsAvailableForCommands
        {
            get
            {
                if (!IsAvailable)
                {
                    return false;
                }

                // An available robot that is upgrading firmware is still shown, but it takes no
                // commands; every command-related getter goes through this check.
                return data.RobotStatus != RobotStatus.FWUpgrade;
            }
        }

        public bool IsIdle
        {
            get
            {
                if (!IsAvailable)
                {
                    return false;
                }

                return this.data.RobotStatus == RobotStatus.Sleeping || this.data.RobotStatus == RobotStatus.Charging;
            }
        }

        public bool IsCleaning
        {
            get
            {
                if (!IsAvailable)
                {
                    return false;
                }

                // Counts pitstop states, and returning for a pitstop, as part of cleaning, while a
                // plain Return does not count.
                return this.data.RobotStatus == RobotStatus.Cleaning ||
                    this.data.RobotStatus == RobotStatus.PausedCleaning ||
                    this.data.RobotStatus == RobotStatus.SpotCleaning ||
                    this.data.RobotStatus == RobotStatus.PausedSpotCleaning ||
                    this.data.RobotStatus == RobotStatus.ReturnForPitstop ||
                    this.data.RobotStatus == RobotStatus.PausedReturnForPitstop ||
                    this.data.RobotStatus == RobotStatus.Pitstop;
            }
        }

        public bool IsPaused
        {
            get
            {
                if (!IsAvailable)
                {
                    return false;
                }

                // PausedReturn is left out, so a paused plain return does not count as paused
                // here.
                return this.data.RobotStatus == RobotStatus.PausedCleaning ||
                    this.data.RobotStatus == RobotStatus.PausedSpotCleaning ||
                    this.data.RobotStatus == RobotStatus.PausedReturnForPitstop;
            }
        }

        public DashboardAnimation DashboardAnimation
        {
            get
            {
                // When available, the status decides the animation: the active states listed in
                // ShowPause show the cleaning animation and every other state shows the charging
                // animation.
                if (IsAvailable)
                {
                    if (this.ShowPause)
                    {
                        return DashboardAnimation.Cleaning;
                    }

                    return DashboardAnimation.Charging;
                }

                return DashboardAnimation.None;
            }
        }

        public string DashboardStatusTextKey
        {
            // Reading this getter changes state. A missing robot id clears the not-available flag.
            // A connected but unavailable robot starts or continues the searching timer. An
            // available robot clears the flag, so the next outage starts a new 18 s window.
            get
            {
                if (!this.IsConnected)
                {
                    latestStatusWasNotAvailable = false;
                    return "NoRobotConnected";
                }
                if (!this.IsAvailable)
                {
                    return GetNotAvailableString();
                }
                this.latestStatusWasNotAvailable = false;
                // RobotStatus is known to be non-null here because IsAvailable checked it; a
                // defined value gives for example "RobotStatus_Sleeping", and an integer outside
                // the enum gives "Unknown status" followed by that number.
                if (Enum.IsDefined(typeof(RobotStatus), this.Data.RobotStatus))
                {
                    return $"RobotStatus_{this.Data.RobotStatus}";
                }
                else
                {
                    return $"Unknown status {this.Data.RobotStatus}";
                }
            }
        }

        /// <summary>
        /// Worked timeline: the first not-available read at t=0 records the time and starts a
        /// delayed refresh. Reads up to t=18 s return "SearchingForRobot". The refresh at t=19 s
        /// makes views read again and get "RobotNotAvailable", or an empty string when no cloud
        /// data has arrived.
        /// </summary>
        string GetNotAvailableString()
        {
            if (this.latestStatusWasNotAvailable == false)
            {
                this.firstNotAvailableTimeStamp = DateTime.Now;
                //Create task to change label
                UpdateNotAvailable();
            }
            this.latestStatusWasNotAvailable = true;
            if (DateTime.Now - firstNotAvailableTimeStamp <= TimeSpan.FromSeconds(SearchingStateDurationSeconds))
            {
                return "SearchingForRobot";
            }

            if (this.Data.LatestDataFromCloud == null)
            {
                return "";
            }

            return "RobotNotAvailable";
        }

        /// <summary>
        /// Its caller does not await it, so GetNotAvailableString returns at once. The change event
        /// comes about 19 s later, even if the robot has become available by then, which only makes
        /// views read the key again.
        /// </summary>
        private async void UpdateNotAvailable()
        {
            await Task.Delay(SearchingLabelRefreshMilliseconds);
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(DashboardStatusTextKey)));
        }

        public DashboardRobotImage DashboardRobotImage
        {
            get
            {
                // Inactive covers an unavailable robot and a firmware upgrade as well as Sleeping;
                // every other available status is shown as active.
                if (this.IsAvailableForCommands == false)
                {
                    return DashboardRobotImage.Inactive;
                }

                if (this.Data.RobotStatus == RobotStatus.Sleeping)
                {
                    return DashboardRobotImage.Inactive;
                }

                return DashboardRobotImage.Active;
            }
        }

        public bool ShouldAnimateError
        {
            get
            {
                if (!IsAvailable)
                {
                    return false;
                }

                return this.Data.RobotStatus == RobotStatus.Error;
            }
        }

        public bool ShowPause
        {
            get
            {
                // Checks no availability, so it reads the stored status even when the robot is
                // unreachable; DashboardAnimation checks availability before using it.
                switch (this.Data.RobotStatus)
                {
                    case RobotStatus.Cleaning:
                    case RobotStatus.SpotCleaning:
                    case RobotStatus.Return:
                    case RobotStatus.ReturnForPitstop:
                        return true;
                    default:
                        return false;
                }
            }
        }

        public string FirmwareVersionText
        {
            get
            {
                if (string.IsNullOrEmpty(this.Data.FirmwareVersion))
                {
                    return Language.Get("Unavailable");
                }

                return this.Data.FirmwareVersion;
            }
        }

        public string NextCleanText
        {
            get
            {
                // Reads the next scheduled cleaning through CleaningSchedule.Instance rather than
                // through the scope's own CleaningSchedule field.
                var cleaningDay = CleaningSchedule.Instance.GetNextScheduledCleaning();
                if (cleaningDay == null)
                {
                    return null;
                }
                string result = "";
                if (cleaningDay.DaysFromNow == 0)
                {
                    result += Language.Get("GetScheduleText_Today");
                }
                else if (cleaningDay.DaysFromNow == 1)
                {
                    result += Language.Get("GetScheduleText_Tomorrow");
                }
                else
                {
                    result += GetDayString(cleaningDay.DayOfWeek);
                }

                // The hour is not padded and the minute is padded to two digits, for example hour
                // 7, minute 5 gives "Tomorrow 7:05" when DaysFromNow is 1.
                result += $" {cleaningDay.Hour}:{cleaningDay.Minute.ToString("D2")}";

                return result;
            }
        }

        public string NextCleaningDay
        {
            get
            {
                var cleaningDay = CleaningSchedule.Instance.GetNextScheduledCleaning();
                if (cleaningDay == null)
                {
                    return null;
                }
                switch (cleaningDay.DaysFromNow)
                {
                    case 0:
                        return Language.Get("GetScheduleText_Today");
                    case 1:
                        return Language.Get("GetScheduleText_Tomorrow");
                    default:
                        return GetDayString(cleaningDay.DayOfWeek);
                }
            }
        }
        public string NextCleaningTime
        {
            get
            {
                var cleaningDay = CleaningSchedule.Instance.GetNextScheduledCleaning();
                if (cleaningDay == null)
                {
                    return null;
                }
                // Only the time of day is used: today's midnight plus the scheduled hour and
                // minute, formatted the platform's way, whatever day the cleaning falls on.
                var now = DateTime.Today;
                now = now.AddHours(cleaningDay.Hour);
                return PlatformSpecific.Instance.TimeToString(now.AddMinutes(cleaningDay.Minute));
            }
        }


        /// <summary>
        /// Builds the full text only to test it for null, so this is true exactly when a next
        /// scheduled cleaning exists.
        /// </summary>
        public bool ShouldShowNextCleanText
        {
            get
            {
                return NextCleanText != null;
            }
        }

        private string GetDayString(int dayOfWeek)
        {
            // Shifts the day number by one for the key, for example dayOfWeek 0 gives "Weekday_1".
            return Language.Get("Weekday_" + (dayOfWeek + 1).ToString());
        }

        /// <summary>
        /// Double between 0 and 1
        /// </summary>
        public double UpgradeProgress
        {
            get
            {
                // When no fresh value can be read, the last returned value is used, so the bar
                // does not jump back to 0 between cloud updates; the result is clamped to 0..1 and
                // stored as the new fallback.
                double returnValue = GetUpgradeProgress() ?? upgradeProgressLatest;
                returnValue = Math.Max(Math.Min(returnValue, 1), 0);

                this.upgradeProgressLatest = returnValue;

                return returnValue;
            }
        }

        /// <summary>
        /// Fresh progress comes only from cloud data while the robot is upgrading and reachable
        /// with WifiConnected false. The first field fills the first half of the range and the
        /// second field fills the second half.
        /// </summary>
        private double? GetUpgradeProgress()
        {
            if (this.Data.RobotStatus != RobotStatus.FWUpgrade)
            {
                return null;
            }
            if (!IsAvailable)
            {
                return null;
            }

            if (this.Data.WifiConnected)
            {
                return null;
            }

            var progress = this.Data.LatestDataFromCloud?.UpdateProgress;
            var newProgress = this.Data.LatestDataFromCloud?.UpgradeProgress;

            // A positive percentage wins over the other field, for example 40 gives 0.4, then 0.2,
            // then 0.7 overall.
            if (newProgress != null && newProgress > 0)
            {
                double newProgressResult = (double)newProgress;
                newProgressResult = newProgressResult * 1 / 100; //Progress is given in percent
                newProgressResult = newProgressResult * 0.5;
                newProgressResult = 0.5 + newProgressResult; //Upgrade is first half (0-49%), transfer is second half 50-100%
                return newProgressResult;
            }
            else if (progress != null)
            {
                // This value is halved without a percent conversion, for example 0.6 gives 0.3, so
                // it stays in the first half of the range.
                return (double)progress * 0.5;
            }

            return null;
        }

        /// <summary>
        /// Contains "x%" where x is an rounded number. 
        /// </summary>
        public string UpgradeProgressString
        {
            get
            {
                return TotalToString(this.UpgradeProgress);
            }
        }

        private static string TotalToString(double total)
        {
            // Clamped again so values from any caller stay within 0% to 100%. Math.Round rounds
            // halves to even, so 0.125 gives 12.5, which becomes "12%".
            total = Math.Min(Math.Max(total, 0), 1);
            total *= 100;
            int result = (int)Math.Round(total);
            return $"{result}%";
        }

        public int[] AcknowledgedMessages
        {
            get
            {
                if (!IsAvailable)
                {
                    return null;
                }
                if (this.data.WifiConnected)
                {
                    return null;
                }
                // Copies the cloud list into a new array. The result is null when the robot is
                // unavailable, when WifiConnected is true, or when the cloud data or its list is
                // missing.
                return this.data.LatestDataFromCloud?.AcknowledgeMessages?.ToArray();
            }
        }

        public bool IsRobotSettingsAvailable
        {
            get
            {
                // Settings count only when the robot takes commands and its settings object has
                // been loaded.
                if (!this.IsAvailableForCommands)
                {
                    return false;
                }
                if (this.Data.Settings == null)
                {
                    return false;
                }

                return true;
            }
        }
        public DashboardRobotImageColor DashboardRobotImageColor
        {
            get
            {
                // Chooses the dashboard image color from the product number returned for the robot
                // id; any number not listed, including no number at all, gives MahoganySatin.
                switch (AdvancedInformation.GetPNC(RobotId))
                {
                    case "900257877":
                        return DashboardRobotImageColor.ShaleGreyStatin;
                    case "900277252":
                        return DashboardRobotImageColor.ShaleGreyStatin;
                    case "900277253":
                        return DashboardRobotImageColor.MahoganySatin;
                    case "900277254":
                        return DashboardRobotImageColor.BrightSilverSatin;
                    case "900277267":
                        return DashboardRobotImageColor.SoftSantSatin;
                    case "900277268":
                        return DashboardRobotImageColor.IndigoBlueSatin;
                    case "900277283":
                        return DashboardRobotImageColor.ShaleGreyStatin;
                    case "900277255":
                        return DashboardRobotImageColor.ShaleGreyStatin;
                    case "900277269":
                        return DashboardRobotImageColor.SoftSantSatin;
                    case "900277258":
                        return DashboardRobotImageColor.ShaleGreyStatin;
                    case "900277271":
                        return DashboardRobotImageColor.SoftSantSatin;
                    case "900277261":
                        return DashboardRobotImageColor.ShaleGreyStatin;
                    case "900277273":
                        return DashboardRobotImageColor.SoftSantSatin;
                    case "900277264":
                        return DashboardRobotImageColor.ShaleGreyStatin;
                    case "900277292":
                        return DashboardRobotImageColor.SoftSantSatin;
                    case "900277293":
                        return DashboardRobotImageColor.SoftSantSatin;
                    default:
                        return DashboardRobotImageColor.MahoganySatin;
                }
            }
        }



        /// <summary>
        /// Raised for this scope's own properties and, through the constructor's handlers, for
        /// RobotData, shared data and cleaning schedule changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
