// Stand-in of the robot (a device that cannot be had here): what its command line gives it (its
// capabilities and the firmware it runs), the voice languages it has, its settings as it reports
// them, and the firmware update the cloud starts on it.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Bratazo.Common.Api;
using BratazoCloud.Common.Models.Robot;
using Newtonsoft.Json.Linq;
using TelsaRio.Common.Common;

namespace StandIn.Robot
{
    public partial class RobotState
    {
        /// <param name="capabilities">Names of RobotCapabilities members, comma-separated; null or empty for none.</param>
        /// <param name="firmwareVersion">The firmware it runs; null for the default.</param>
        public RobotState(string id, string name, string ownerEmail, string capabilities, string firmwareVersion) : this(id, name, ownerEmail)
        {
            foreach (var capability in (capabilities ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries))
            {
                typeof(RobotCapabilities).GetProperty(capability).SetValue(Capabilities, new JObject());
            }
            FirmwareVersion = firmwareVersion ?? FirmwareVersion;
        }

        /// <summary>What it can do besides cleaning: a member is set when it has that capability.</summary>
        public RobotCapabilities Capabilities { get; } = new RobotCapabilities();

        /// <summary>The voice languages it has, as ISO 639-2 codes.</summary>
        public IList<string> Languages { get; } = new[] { "ENG", "DEU", "FRA", "ITA", "SPA" };

        /// <summary>Its settings as ROBOT_SETTINGS_EVENT carries them.</summary>
        public SettingsMessage Settings()
        {
            lock (gate)
            {
                return new SettingsMessage { EcoMode = EcoMode, Mute = Mute, Language = Language };
            }
        }

        /// <summary>
        /// Downloads the firmware (status FWUpgrade, its progress as a fraction in UpdateProgress),
        /// installs it (its progress in percent in UpgradeProgress), a step a second, then restarts
        /// with the new version, back on its charger.
        /// </summary>
        public async Task UpdateFirmware(string version)
        {
            SetStatus(RobotStatus.FWUpgrade);
            for (int step = 1; step <= 5; step++)
            {
                await Task.Delay(1000);
                Changed?.Invoke(this, new AppUpdateResponse { UpdateProgress = step / 5.0 });
            }
            for (int step = 1; step <= 5; step++)
            {
                await Task.Delay(1000);
                Changed?.Invoke(this, new AppUpdateResponse { UpgradeProgress = step * 20 });
            }
            await Task.Delay(1000);
            lock (gate)
            {
                FirmwareVersion = version;
            }
            Changed?.Invoke(this, new AppUpdateResponse { FirmwareVersion = version });
            SetStatus(RobotStatus.Charging);
        }
    }

    /// <summary>The JSON of ROBOT_SETTINGS_EVENT and SET_ROBOT_SETTINGS_REQUEST: the robot's three settings.</summary>
    public class SettingsMessage
    {
        public bool? EcoMode { get; set; }
        public bool? Mute { get; set; }
        public string Language { get; set; }
    }
}
