// Stand-in of the robot (a device that cannot be had here): its state, shared with the cloud
// stand-in in the same process, as the real robot reports to the real cloud. Commands change its
// status; every change is raised as the partial update the cloud pushes to the app.
using System;
using Bratazo.Common.Api;
using BratazoCloud.Common.Models.Robot;
using TelsaRio.Common.Common;
using TelsaRio.Common.Common.Model;

namespace StandIn.Robot
{
    public partial class RobotState
    {
        private readonly object gate = new object();

        public RobotState(string id, string name, string ownerEmail)
        {
            Id = id;
            Name = name;
            OwnerEmail = ownerEmail;
        }

        public string Id { get; }
        public string Name { get; private set; }
        /// <summary>The email of the account it belongs to once registered; null while factory-new.</summary>
        public string OwnerEmail { get; set; }
        /// <summary>Whether it belongs to an account, which may not exist yet.</summary>
        public bool Registered => OwnerEmail != null;
        public RobotStatus Status { get; private set; } = RobotStatus.Charging;
        public BatteryStatus Battery { get; private set; } = BatteryStatus.High;
        public bool EcoMode { get; private set; }
        public bool Mute { get; private set; }
        public string Language { get; private set; } = "ENG";
        public string FirmwareVersion { get; private set; } = "1.0.0";
        public RobotScheduleObject Schedule { get; private set; } = new RobotScheduleObject();
        public PowerLevel PowerLevel { get; private set; } = PowerLevel.Medium;
        /// <summary>The code of the cloud host it was set up for.</summary>
        public uint CloudHost { get; set; }
        /// <summary>The SHA-1 thumbprint of its TLS certificate, which the cloud hands out.</summary>
        public string Thumbprint { get; set; }
        /// <summary>The password an app must give on its local link; the cloud hands it to the owner.</summary>
        public string LocalRobotPassword { get; set; }
        public DateTime? LocalRobotPasswordTimestamp { get; set; }

        /// <summary>Each change, as the fields that changed.</summary>
        public event Action<RobotState, AppUpdateResponse> Changed;

        /// <summary>The whole state as the cloud answers AppUpdate.</summary>
        public AppUpdateResponse Snapshot()
        {
            lock (gate)
            {
                return new AppUpdateResponse
                {
                    Connected = true,
                    RobotName = Name,
                    RobotStatus = (int)Status,
                    BatteryStatus = (int)Battery,
                    FirmwareVersion = FirmwareVersion,
                    EcoMode = EcoMode,
                    Mute = Mute,
                    Language = Language,
                    Schedule = Schedule,
                    ScheduleV2 = ScheduleV2,
                    PowerMode = (int)PowerLevel,
                    RobotCapabilities = new RobotCapabilitiesEx { Capabilities = Capabilities },
                    PersistentMaps = PersistentMaps(),
                    NumberOfMapSlots = MakesMaps ? MapSlots : (int?)null,
                    LocalRobotPassword = LocalRobotPassword,
                    LocalRobotPasswordTimestamp = LocalRobotPasswordTimestamp,
                };
            }
        }

        /// <summary>
        /// A cleaning command: Play starts or resumes, Spot cleans the spot, Pause holds what is
        /// going on, Home sends it to its charger and Stop ends the cleaning. False when the
        /// command makes no sense in the current status.
        /// </summary>
        public bool Command(CleaningCommand command)
        {
            RobotStatus next;
            lock (gate)
            {
                switch (command)
                {
                    case CleaningCommand.Play:
                        next = Status == RobotStatus.PausedSpotCleaning ? RobotStatus.SpotCleaning
                            : Status == RobotStatus.PausedReturn ? RobotStatus.Return
                            : Status == RobotStatus.PausedReturnForPitstop ? RobotStatus.ReturnForPitstop
                            : RobotStatus.Cleaning;
                        break;
                    case CleaningCommand.Spot:
                        next = RobotStatus.SpotCleaning;
                        break;
                    case CleaningCommand.Pause:
                        switch (Status)
                        {
                            case RobotStatus.Cleaning: next = RobotStatus.PausedCleaning; break;
                            case RobotStatus.SpotCleaning: next = RobotStatus.PausedSpotCleaning; break;
                            case RobotStatus.Return: next = RobotStatus.PausedReturn; break;
                            case RobotStatus.ReturnForPitstop: next = RobotStatus.PausedReturnForPitstop; break;
                            default: return false;
                        }
                        break;
                    case CleaningCommand.Home:
                        if (Status == RobotStatus.Charging)
                        {
                            return false;
                        }
                        next = RobotStatus.Return;
                        break;
                    case CleaningCommand.Stop:
                        next = Status == RobotStatus.Charging ? RobotStatus.Charging : RobotStatus.Sleeping;
                        break;
                    default:
                        return false;
                }
            }
            SetStatus(next);
            return true;
        }

        public void SetStatus(RobotStatus status)
        {
            lock (gate)
            {
                if (Status == status)
                {
                    return;
                }
                Status = status;
            }
            Changed?.Invoke(this, new AppUpdateResponse { RobotStatus = (int)status });
        }

        public void SetBattery(BatteryStatus battery)
        {
            lock (gate)
            {
                if (Battery == battery)
                {
                    return;
                }
                Battery = battery;
            }
            Changed?.Invoke(this, new AppUpdateResponse { BatteryStatus = (int)battery });
        }

        public void SetName(string name)
        {
            lock (gate)
            {
                Name = name;
            }
            Changed?.Invoke(this, new AppUpdateResponse { RobotName = name });
        }

        /// <summary>Settings left null keep their value.</summary>
        public void SetSettings(bool? ecoMode, bool? mute, string language)
        {
            lock (gate)
            {
                EcoMode = ecoMode ?? EcoMode;
                Mute = mute ?? Mute;
                Language = language ?? Language;
            }
            Changed?.Invoke(this, new AppUpdateResponse { EcoMode = EcoMode, Mute = Mute, Language = Language });
        }

        public void SetPowerLevel(PowerLevel level)
        {
            lock (gate)
            {
                PowerLevel = level;
            }
            Changed?.Invoke(this, new AppUpdateResponse { PowerMode = (int)level });
        }

        public void SetSchedule(RobotScheduleObject schedule)
        {
            lock (gate)
            {
                Schedule = schedule;
            }
            Changed?.Invoke(this, new AppUpdateResponse { Schedule = schedule });
        }
    }
}
