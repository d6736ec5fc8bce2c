/*
 * Supplies the version text for the settings screen, read from the platform layer on each access.
 * " CE" is appended when the Chinese cloud is the default, so a version X is shown as "X CE".
 */
using TelsaRio.Common.Common;
using TelsaRio.Common.Services;

namespace TelsaRio.Common.ViewModels.Menu
{
    public class AppSettingsViewModel
    {
        public string AppVersion
        {
            get
            {
                string version = PlatformSpecific.Instance.AppVersion;
                if (CloudConnection.IsChineseCloudDefault)
                {
                    version += " CE";
                }
                return version;
            }
        }
    }
}
