/*
 * Holds the app's current view of one robot's state and raises a change event for each property it
 * updates. Each setter stores the value and notifies only when the value differs from the stored
 * one. Assigning a cloud response copies its non-null fields through those setters, so each
 * changed field raises its own event, followed by one event for the response itself. Capabilities
 * are also written back to `SharedDataManager`. `ResetToDefaults` clears the backing fields
 * without per-field events and finishes with a single all-properties event.
 */
using Newtonsoft.Json;
using Bratazo.Common.Api;
using BratazoCloud.Common.Models.Robot;
using TelsaRio.Common.Common;
using TelsaRio.Common.Common.Model;
using System.ComponentModel;

namespace TelsaRio.Common.Functionallity
{
    public class RobotData : INotifyPropertyChanged
    {
        /// <summary>
        /// Starts as an empty instance rather than null, so readers of `Capabilities` get an object
        /// before any cloud data arrives.
        /// </summary>
        private RobotCapabilities capabilities = new RobotCapabilities();

        private RobotStatus? robotStatus;
        public RobotStatus? RobotStatus
        {
            get
            {
                return robotStatus;
            }
            set
            {
                // Every notifying setter follows this same pattern: assigning the value already
                // stored raises no event.
                if (robotStatus != value)
                {
                    robotStatus = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(RobotStatus)));
                }
            }
        }

        private string? firmwareVersion;
        public string? FirmwareVersion
        {
            get
            {
                return firmwareVersion;
            }
            set
            {
                if (firmwareVersion != value)
                {
                    firmwareVersion = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(FirmwareVersion)));
                }
            }
        }

        private bool wifiConnected;
        public bool WifiConnected
        {
            get
            {
                return wifiConnected;
            }
            set
            {
                if (wifiConnected != value)
                {
                    wifiConnected = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(WifiConnected)));
                }
            }
        }

        private BatteryStatus? batteryStatus;
        public BatteryStatus BatteryStatus
        {
            get
            {
                // Unset reads as `Normal`. Use `IsBatteryStatusSet` to tell a real `Normal` from
                // no data.
                return batteryStatus ?? BatteryStatus.Normal;
            }
            set
            {
                // The comparison is against the nullable field. So the first assignment of
                // `Normal` raises an event even though the getter already returned `Normal`.
                if (value != batteryStatus)
                {
                    batteryStatus = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(BatteryStatus)));
                }
            }
        }

        public bool IsBatteryStatusSet
        {
            get
            {
                return batteryStatus != null;
            }
        }

        public string BatteryStatusAsText
        {
            get
            {
                if (IsBatteryStatusSet)
                {
                    // The key is built from the enum name; a `Normal` status looks up
                    // "BatteryStatus_Value_Normal".
                    return Language.Get($"BatteryStatus_Value_{BatteryStatus}");
                }
                return Language.Get("unknown");
            }
        }

        private AppUpdateResponse? latestDataFromCloud;
        public AppUpdateResponse? LatestDataFromCloud
        {
            get
            {
                return latestDataFromCloud;
            }
            set
            {
                // This setter has no equality check, so assigning the same response again
                // re-applies all of its fields.
                latestDataFromCloud = value;
                UpdateFromLatestDataFromCloud();
            }
        }
        /// <summary>
        /// Fields that are null in the response leave the current values unchanged. The final
        /// `LatestDataFromCloud` event is raised even when there is no response.
        /// </summary>
        public void UpdateFromLatestDataFromCloud()
        {
            if (latestDataFromCloud != null)
            {
                if (latestDataFromCloud.BatteryStatus != null)
                {
                    BatteryStatus = (BatteryStatus)latestDataFromCloud.BatteryStatus;
                }
                if(latestDataFromCloud.FirmwareVersion != null)
                {
                    FirmwareVersion = latestDataFromCloud.FirmwareVersion;
                }
                if(latestDataFromCloud.RobotName != null)
                {
                    // The name is stored on the robot manager's scope, not on this object.
                    RobotManager.Instance.Scope.RobotName = latestDataFromCloud.RobotName;
                }
                if(latestDataFromCloud.RobotStatus != null)
                {
                    RobotStatus = (RobotStatus)latestDataFromCloud.RobotStatus.Value;
                }
                // Unlike the other fields, this one is copied even when null, so a response
                // without messages clears the list.
                MessageList = latestDataFromCloud.MessageList;

                // Settings are replaced only when both `Mute` and `Language` are present. A
                // missing `EcoMode` defaults to true.
                if (latestDataFromCloud.Mute != null && latestDataFromCloud.Language != null)
                {
                    Settings = new RobotSettings()
                    {
                        EcoMode = latestDataFromCloud.EcoMode ?? true,
                        Mute = latestDataFromCloud.Mute.Value,
                        Language = latestDataFromCloud.Language,
                    };
                }
                if (latestDataFromCloud.PowerMode != null)
                {
                    PowerLevel = (PowerLevel)latestDataFromCloud.PowerMode;
                }
                if(latestDataFromCloud.RobotCapabilities != null)
                {
                    Capabilities = latestDataFromCloud.RobotCapabilities.Capabilities;                
                }
            }
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(LatestDataFromCloud)));
        }


        private MessageList? messageList;
        public MessageList? MessageList
        {
            get
            {
                return messageList;
            }
            set
            {
                if (value != messageList)
                {
                    messageList = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(MessageList)));
                }
            }
        }

        private RobotSettings? settings;
        public RobotSettings? Settings
        {
            get
            {
                return settings;
            }
            set
            {
                if (value != settings)
                {
                    settings = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Settings)));
                }
            }
        }

        private PowerLevel? powerLevel;
        public PowerLevel PowerLevel
        {
            get
            {
                // Unset reads as `Medium`. The setter compares against the nullable field, so the
                // first explicit `Medium` still raises an event.
                return powerLevel ?? PowerLevel.Medium;
            }
            set
            {
                if (value != powerLevel)
                {
                    powerLevel = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(PowerLevel)));
                }
            }
        }

        public RobotCapabilities Capabilities
        {
            get
            {
                return capabilities;
            }
            set
            {
                if (value != capabilities)
                {
                    capabilities = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Capabilities)));
                    // Mirrors the new capabilities into shared data under the current robot ID,
                    // after listeners have already been notified.
                    SharedDataManager.Instance.Data.SetRobotCapabilities(SharedDataManager.Instance.Data.RobotID, capabilities);
                }
            }
        }

        /// <summary>
        /// The fields are cleared directly, so no per-property events fire during the reset. The
        /// single event at the end covers them all.
        /// </summary>
        public void ResetToDefaults()
        {
            robotStatus = null;
            firmwareVersion = null;
            wifiConnected = false;
            batteryStatus = null;
            latestDataFromCloud = null;
            HasScheduleLocalChanges = false;
            messageList = null;
            settings = null;
            powerLevel = null;
            // This goes through the property, so it raises its own `Capabilities` event and writes
            // the value it just read back to shared data if the reference changed.
            Capabilities = SharedDataManager.Instance.Data.GetRobotCapabilities(SharedDataManager.Instance.Data.RobotID);
            // A null property name means all properties changed. Subscribers filtered with
            // `SetOptimized` still re-read on it.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(null));
        }

        /// <summary>
        /// A plain auto-property: changing it raises no change event.
        /// </summary>
        public bool HasScheduleLocalChanges { get; set; }

        public event PropertyChangedEventHandler? PropertyChanged;
    }
}
