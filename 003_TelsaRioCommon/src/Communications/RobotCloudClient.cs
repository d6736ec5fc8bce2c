/*
 * Connects this device to the cloud for one robot. The constructor adds the device id held by
 * SharedDataManager and a one-line description of the platform to the account details, then passes
 * all of them to CloudClient.
 */
using TelsaRio.Common.Common;
using TelsaRio.Common.Functionallity;

namespace Bratazo.WebSocketClient.Client
{
    /// <summary>
    /// The cloud websocket of one robot, opened for this device.
    /// </summary>
    public class RobotCloudClient : CloudClient
    {
        public RobotCloudClient(string url, string email, string accountPassword, string robotId)
            : base(url, email, accountPassword, robotId, SharedDataManager.Instance.Data.DeviceId, DeviceInformation())
        {
        }

        public bool IsMonitored { get; set; }

        private static string DeviceInformation()
        {
            var platform = PlatformSpecific.Instance;
            // With no PlatformSpecific instance the description is empty. Otherwise it is
            // platform, model, system version and app version joined by single spaces.
            return platform == null ? "" : $"{platform.Platform} {platform.DeviceModel} {platform.SystemVersion} {platform.AppVersion}";
        }
    }
}
