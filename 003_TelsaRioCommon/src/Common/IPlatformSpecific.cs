/*
 * Abstracts the platform services the shared code needs: device and locale details, a language
 * delegate, key-value storage for strings and integers, RayGun client reporting, popups and date
 * and time formatting. Implementers supply these members for each platform.
 */
using System.Collections.Generic;
using Bratazo.Common.Api;

namespace TelsaRio.Common.Common
{
    public interface IPlatformSpecific
    {
        DevicePlatform Platform { get; }

        string AppVersion { get; }

        string Language { get; }

        string Region { get; }

        string TimeZone { get; }

        string DeviceName { get; }

        ILanguageDelegate LanguageDelegate { get; }

        bool IsMetric { get; }

        string StorageStringForKey(string key);
        /// <summary>
        /// Both setters take the value first and the key second, while the getters take only the
        /// key.
        /// </summary>
        void StorageSetString(string value, string key);
        int StorageIntForKey(string key);
        void StorageSetInt(int value, string key);
        string RayGunClientUser { get; set; }
        string RayGunClientApplicationVersion { get; set; }
        void RayGunClientSendInBackground(System.Exception e, string tag);
        void RayGunClientSendInBackground(System.Exception e, List<string> tags);
        void Popup(string title, string text);
        string DateToString(System.DateTime dateTime);
        string TimeToString(System.DateTime dateTime);

        string DeviceModel { get; }
        string SystemVersion { get; }

        List<string> AddInfoTags(List<string> tags);
    }
}
