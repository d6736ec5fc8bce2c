/*
 * Stores the app's settings and per-robot records in platform key-value storage through
 * PlatformSpecific.Instance. PersistJson and PersistInts, together with the strings store, act as
 * indexers from a key to a stored value. SharedData keeps no setting values in fields: each
 * property goes through one of these stores on every access, using a fixed key name or a prefix
 * joined to a robot id. Most public setters raise PropertyChanged after writing. Private backing
 * properties write without notifying, so Login and Logout can change several values and notify
 * once. Robot ids that get a thumbprint are recorded in a persisted list, which CertificateData
 * walks.
 */
using System;
using Bratazo.Common.Api;
using System.ComponentModel;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Globalization;
using TelsaRio.Common.InteractiveMaps;
using Bratazo.Common.PushNotifications;
using TelsaRio.Common.Functionallity;

namespace TelsaRio.Common.Common
{
    /// <summary>
    /// Stores any value as JSON text under a string key. Any exception during the storage read or
    /// the parse yields default(T): null for classes and DateTime.MinValue for DateTime.
    /// </summary>
    public class PersistJson<T>
    {
        /// <summary>
        /// Dates are written as ISO 8601 text in invariant culture and converted to UTC, so the
        /// stored form does not depend on the device's culture or time zone.
        /// </summary>
        private readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            DateFormatHandling = DateFormatHandling.IsoDateFormat,
            DateParseHandling = DateParseHandling.None,
            DateTimeZoneHandling = DateTimeZoneHandling.Utc,
            Converters = { new IsoDateTimeConverter { Culture = CultureInfo.InvariantCulture } }
        };
        public T this[string key]
        {
            get
            {
                try
                {
                    return JsonConvert.DeserializeObject<T>(PlatformSpecific.Instance.StorageStringForKey(key),
                        settings);
                }
                catch
                {
                    return default (T);
                }
            }

            // Writes use the same settings as reads, so dates are read back in the format they
            // were written.
            set { PlatformSpecific.Instance.StorageSetString(JsonConvert.SerializeObject(value, settings), key); }
        }
    }

    public class PersistInts
    {
        public int this[string key]
        {
            get { return PlatformSpecific.Instance.StorageIntForKey(key); }

            set { PlatformSpecific.Instance.StorageSetInt(value, key); }
        }
    }

    /// <summary>
    /// This is the JSON shape stored under the push-categories key by
    /// SharedData.PushNotificationCategories. A new instance starts with an empty response object
    /// rather than null.
    /// </summary>
    public class PersistPushNotificationCategories
    {
        // Define the format of the persisted values
        public GetPushNotificationCategoriesResponse PushNotification { get; set; } = new GetPushNotificationCategoriesResponse();

        public bool LocalChanges { get; set; }
    }

    public class SharedData : INotifyPropertyChanged
    {
        readonly PersistStrings Strings = new PersistStrings();
        readonly PersistInts Ints = new PersistInts();
        readonly PersistJson<DateTime> DateTimes = new PersistJson<DateTime>();
        /// <summary>
        /// This is the persisted list of robot ids that were given a thumbprint through
        /// SetThumbprint. CertificateData iterates over it.
        /// </summary>
        readonly ArrayDiskVar<string> AllRobotIds = new ArrayDiskVar<string>("allrobotids");
        readonly PersistJson<LocalRobotPassword> LocalRobotPasswords = new PersistJson<LocalRobotPassword>();
        readonly PersistJson<RobotCapabilities> RobotCapabilities = new PersistJson<RobotCapabilities>();
        readonly PersistJson<List<InteractiveMapsHandler.LocalChange>> interactiveMapsLocalChanges = new PersistJson<List<InteractiveMapsHandler.LocalChange>>();
        readonly PersistJson<List<CleaningSchedule.LocalChange>> cleaningScheduleLocalChanges = new PersistJson<List<CleaningSchedule.LocalChange>>();

        /// <summary>
        /// Per-robot keys are a prefix plus the raw robot id; for example, robot "R1" is stored
        /// under "lrpassR1". Capabilities, thumbprints, names and last known addresses follow the
        /// same pattern.
        /// </summary>
        const string LocalRobotPasswordKeyPrefix = "lrpass";

        public LocalRobotPassword GetLocalRobotPassword(string robotId)
        {
            return LocalRobotPasswords[LocalRobotPasswordKeyPrefix + robotId];
        }

        public void SetLocalRobotPassword(string robotId, LocalRobotPassword localRobotPassword)
        {
            LocalRobotPasswords[LocalRobotPasswordKeyPrefix + robotId] = localRobotPassword;
        }

        string RobotCapabilitiesKeyPrefix = "robotCapabilities";
        string InteractiveMapsLocalChangesKey = "InteractiveMapsLocalChanges";
        string CleaningScheduleLocalChangesKey = "CleaningScheduleLocalChanges";
        public RobotCapabilities GetRobotCapabilities(string robotId)
        {
            return RobotCapabilities[RobotCapabilitiesKeyPrefix + robotId];
        }

        public void SetRobotCapabilities(string robotId, RobotCapabilities robotCapabilities)
        {
            RobotCapabilities[RobotCapabilitiesKeyPrefix + robotId] = robotCapabilities;
        }

        /// <summary>
        /// Each read deserializes a new list, or returns an empty one when nothing is stored. Edits
        /// to the returned list are kept only once the list is assigned back through the setter.
        /// </summary>
        public List<InteractiveMapsHandler.LocalChange> InteractiveMapsLocalChanges
        {
            get => interactiveMapsLocalChanges[InteractiveMapsLocalChangesKey] ?? new List<InteractiveMapsHandler.LocalChange>();
            set => interactiveMapsLocalChanges[InteractiveMapsLocalChangesKey] = value;
        }

        public List<CleaningSchedule.LocalChange> CleaningScheduleLocalChanges
        {
            get => cleaningScheduleLocalChanges[CleaningScheduleLocalChangesKey] ?? new List<CleaningSchedule.LocalChange>();
            set => cleaningScheduleLocalChanges[CleaningScheduleLocalChangesKey] = value;
        }

        /// <summary>
        /// The email and the account password are masked, so the text can go to logs and reports.
        /// </summary>
        public override string ToString()
        {
            // LastFirmwareUpdateCheck is formatted with invariant culture, so the text does not
            // vary with the device locale.
            return
                string.Format(
                    "[SharedData: CertificateData={0}, RobotID={1}, Email=***, AccountPassword=***, User2ID={2}, LastFirmwareUpdateCheck={3}]",
                    CertificateData, RobotID, User2ID,
                    LastFirmwareUpdateCheck.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// A null property name tells PropertyChanged listeners that every property may have
        /// changed, so this one call serves all settings.
        /// </summary>
        public void Updated()
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(null));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The array is built fresh on each read from the robot id list. Ids whose thumbprint is
        /// blank are left out, so it holds only robots with a stored thumbprint.
        /// </summary>
        public CertificateData[] CertificateData
        {
            get
            {
                List<CertificateData> result = new List<CertificateData>();
                foreach (string id in AllRobotIds.All)
                {
                    string thumbprint = GetThumbprint(id);
                    if (!String.IsNullOrWhiteSpace(thumbprint) && !String.IsNullOrWhiteSpace(thumbprint))
                        result.Add(new CertificateData { RobotID = id, SHA1Thumbprint = thumbprint });
                }
                return result.ToArray();
            }
        }

        string _robotID
        {
            get { return Strings["robotid"]; }
            set { Strings["robotid"] = value; }
        }

        /// <summary>
        /// The setter acts only when the id changes, so assigning the same id raises no event.
        /// Clearing the id (null or empty) also sets LastFirmwareUpdateCheck to DateTime.MinValue,
        /// which raises a second Updated if the stored time was different.
        /// </summary>
        public string RobotID
        {
            get { return _robotID; }
            set
            {
                if (_robotID != value)
                {
                    _robotID = value;
                    Updated();

                    if (string.IsNullOrEmpty(value))
                    {
                        // When switching robot we should always ask the user to do a firmware check (Allow one update check per app session)
                        LastFirmwareUpdateCheck = DateTime.MinValue;
                    }
                }
            }
        }

        /// <summary>
        /// A new GUID is generated the first time this is read while unset, then persisted, so
        /// later reads return the same id.
        /// </summary>
        public string DeviceId
        {
            get
            {
                if (string.IsNullOrEmpty(Strings[deviceIdKey]))
                {
                    Strings[deviceIdKey] = Guid.NewGuid().ToString();
                }

                return Strings[deviceIdKey];
            }
        }

        /// <summary>
        /// Besides storing the address, a non-empty value is passed to
        /// PlatformSpecific.Instance.RayGunClientUser. Any exception from that call is swallowed,
        /// so it cannot stop the store. Null or empty values leave RayGunClientUser untouched.
        /// </summary>
        string _email
        {
            get { return Strings["email"]; }
            set { Strings["email"] = value; 
            try
            {
                if(!String.IsNullOrEmpty(value)) PlatformSpecific.Instance.RayGunClientUser = value;
            }
            catch
            {}
            }
        }

        public string Email
        {
            get { return _email; }
            set
            {
                _email = value;
                Updated();
            }
        }

        string _accountPassword
        {
            get { return Strings["accountpassword"]; }
            set { Strings["accountpassword"] = value; }
        }

        public string AccountPassword
        {
            get { return _accountPassword; }
            set
            {
                _accountPassword = value;
                Updated();
            }
        }

        /// <summary>
        /// Flags are kept as ints: any non-zero stored value reads as true, and writes store 1 or
        /// 0. The other boolean settings below follow the same scheme.
        /// </summary>
        bool _acceptDataPrivacyV2
        {
            get { return Ints["acceptDataPrivacyV2"] != 0; }
            set { Ints["acceptDataPrivacyV2"] = value ? 1 : 0; }
        }

        public bool AcceptDataPrivacyV2
        {
            get { return _acceptDataPrivacyV2; }
            set
            {
                _acceptDataPrivacyV2 = value;
                Updated();
            }
        }

        bool _acceptDataPrivacyLocalChange
        {
            get { return Ints["acceptDataPrivacyLocalChange"] != 0; }
            set { Ints["acceptDataPrivacyLocalChange"] = value ? 1 : 0; }
        }

        public bool AcceptDataPrivacyLocalChange
        {
            get { return _acceptDataPrivacyLocalChange; }
            set
            {
                _acceptDataPrivacyLocalChange = value;
                Updated();
            }
        }

        bool _acceptAdvertisingMail
        {
            get { return Ints["acceptAdvertisingMail"] != 0; }
            set { Ints["acceptAdvertisingMail"] = value ? 1 : 0; }
        }

        public bool AcceptAdvertisingMail
        {
            get { return _acceptAdvertisingMail; }
            set
            {
                _acceptAdvertisingMail = value;
                Updated();
            }
        }

        bool _acceptAdvertisingMailLocalChange
        {
            get { return Ints["acceptAdvertisingMailLocalChange"] != 0; }
            set { Ints["acceptAdvertisingMailLocalChange"] = value ? 1 : 0; }
        }

        public bool AcceptAdvertisingMailLocalChange
        {
            get { return _acceptAdvertisingMailLocalChange; }
            set
            {
                _acceptAdvertisingMailLocalChange = value;
                Updated();
            }
        }

        bool _isDeveloper
        {
            get { return Ints["isdeveloper"] != 0; }
            set { Ints["isdeveloper"] = value ? 1 : 0; }
        }

        public bool IsDeveloper
        {
            get { return _isDeveloper; }
            set
            {
                _isDeveloper = value;
                Updated();
            }
        }

        bool _isRetired
        {
            get { return Ints["IsRetired"] != 0; }
            set { Ints["IsRetired"] = value ? 1 : 0; }
        }

        public bool IsRetired
        {
            get { return _isRetired; }
            set
            {
                _isRetired = value;
                Updated();
            }
        }

        public string NotificationToken
        {
            get { return Strings["notificationToken"]; }
            set
            {
                Strings["notificationToken"] = value;
                Updated();
            }
        }

        public string NotificationTokenCloud
        {
            get { return Strings["notificationTokenCloud"]; }
            set
            {
                Strings["notificationTokenCloud"] = value;
                Updated();
            }
        }

        public string AppleAppId
        {
            get { return Strings["appleAppId"]; }
            set
            {
                Strings["appleAppId"] = value;
                Updated();
            }
        }

        /// <summary>
        /// This is a three-state value: 1 is imperial, 2 is metric, 0 is not yet chosen. On the
        /// first read while 0, the platform's IsMetric decides and the choice is stored; for
        /// example, a metric device stores 2 and returns false. Later reads return the stored
        /// choice even if the device setting changes, and any value other than 1 reads as metric.
        /// </summary>
        bool _unitImperial
        {
            get
            {
                switch (Ints["unitImperial"])
                {
                    case 0:
                        if (PlatformSpecific.Instance.IsMetric)
                        {
                            Ints["unitImperial"] = 2;
                            return false;
                        }
                        Ints["unitImperial"] = 1;
                        return true;
                    case 1:
                        return true;
                    default:
                        return false;
                }
            }
            // Writes never store 0, so an explicit choice is never replaced by the platform
            // default.
            set { Ints["unitImperial"] = value ? 1 : 2; }
        }

        public bool UnitImperial
        {
            get { return _unitImperial; }
            set
            {
                _unitImperial = value;
                Updated();
            }
        }

        /// <summary>
        /// Where robot discovery sends its broadcast; unset, the whole local network.
        /// </summary>
        public string BroadcastAddress
        {
            get { return Strings.Contains("broadcastaddress") ? Strings["broadcastaddress"] : "255.255.255.255"; }
            set { Strings["broadcastaddress"] = value; }
        }

        /// <summary>
        /// The address of a robot's own access point while it is being set up.
        /// </summary>
        public string RobotAccessPointAddress
        {
            get { return Strings.Contains("robotapaddress") ? Strings["robotapaddress"] : "192.168.6.1"; }
            set { Strings["robotapaddress"] = value; }
        }

        string _baseUrlHost
        {
            get { return Strings["baseurlhost"]; }
            set { Strings["baseurlhost"] = value; }
        }

        public string BaseUrlHost
        {
            get { return _baseUrlHost; }
            set
            {
                _baseUrlHost = value;
                Updated();
            }
        }

        /// <summary>
        /// Writes the backing properties so that a single Updated fires at the end. Clearing the
        /// email skips the RayGunClientUser call, because that runs only for non-empty values. The
        /// push token is unregistered before listeners are notified.
        /// </summary>
        public void Logout()
        {
            _email = null;
            _accountPassword = null;
            _robotID = null;
            Common.Model.Cloud.UnregisterPushToken();
            Updated();
        }

        /// <summary>
        /// Starts a session with no robot selected and registers the push token. Setting _robotID
        /// directly skips the RobotID setter, so LastFirmwareUpdateCheck is not reset here.
        /// </summary>
        public void Login(string email, string accountPassword)
        {
            _email = email;
            _accountPassword = accountPassword;
            _robotID = null;
            PlatformSpecific.Instance.RayGunClientUser = email;
            Common.Model.Cloud.RegisterPushToken();
            Updated();
        }
        /// <summary>
        /// This overload keeps the given robot id and does not register the push token. Like the
        /// public overload, it bypasses the RobotID setter and notifies once.
        /// </summary>
        internal void Login(string email, string accountPassword, string robotID)
        {
            _email = email;
            _accountPassword = accountPassword;
            _robotID = robotID;
            PlatformSpecific.Instance.RayGunClientUser = email;
            Updated();
        }

        /// <summary>
        /// Goes through the RobotID setter, so an unchanged id does nothing and an empty id also
        /// resets the firmware check time.
        /// </summary>
        public void ConnectToRobot(string robotID)
        {
            RobotID = robotID;
        }

        /// <summary>
        /// A stored value that is blank or only whitespace is returned as null, so callers need
        /// only one null check.
        /// </summary>
        public string GetThumbprint(string robotid)
        {
            string thumbprint = Strings["thumb" + robotid];
            if (String.IsNullOrWhiteSpace(thumbprint))
                return null;
            return thumbprint;
        }

        /// <summary>
        /// Returns the raw stored int cast to ThumbprintStatus. SetThumbprintValid writes only
        /// Valid or Invalid, so any other value did not come from that method.
        /// </summary>
        public ThumbprintStatus GetThumbprintStatus(string robotid)
        {
            return (ThumbprintStatus)Ints["vthumb" + robotid];
        }

        public void SetThumbprintValid(string robotid, bool valid)
        {
            Ints["vthumb" + robotid] = valid ? (int)ThumbprintStatus.Valid : (int)ThumbprintStatus.Invalid;
        }

        /// <summary>
        /// Only a changed value is written. The robot id is also added to the all-robots list so
        /// CertificateData can include it, and then listeners are notified.
        /// </summary>
        public void SetThumbprint(string robotid, string value)
        {
            if (Strings["thumb" + robotid] != value)
            {
                Strings["thumb" + robotid] = value;
                AllRobotIds.Add(robotid);
                Updated();
            }
        }

        public string GetName(string robotid)
        {
            return Strings["robotname" + robotid];
        }

        public void SetName(string robotid, string value)
        {
            if (Strings["robotname" + robotid] != value)
            {
                Strings["robotname" + robotid] = value;
                Updated();
            }
        }

        /// <summary>
        /// A blank robot id returns an empty string without reading storage, rather than reading
        /// the bare "lastknown" key.
        /// </summary>
        public string GetLastKnownIPAddress(string robotid)
        {
            if (String.IsNullOrWhiteSpace(robotid))
            {
                return "";
            }
            return Strings["lastknown" + robotid];
        }

        /// <summary>
        /// Blank ids and blank addresses are ignored, so a stored address can be replaced but not
        /// cleared through this method. Only a changed value is written and notified.
        /// </summary>
        public void SetLastKnownIPAddress(string robotid, string value)
        {
            if (String.IsNullOrWhiteSpace(robotid))
            {
                return;
            }
            if (String.IsNullOrWhiteSpace(value))
            {
                return;
            }
            if (Strings["lastknown" + robotid] != value)
            {
                Strings["lastknown" + robotid] = value;
                Updated();
            }
        }

        static string ContextHelpPrefix = "contexthelp_";

        /// <summary>
        /// Only the presence of the key matters: SetContextHelpShown stores the id itself as the
        /// value, and nothing in this class removes it.
        /// </summary>
        public bool IsContextHelpShown(string id)
        {
            return Strings.Contains(ContextHelpPrefix + id);
        }

        public void SetContextHelpShown(string id)
        {
            Strings[ContextHelpPrefix + id] = id;
        }

        int _user2ID
        {
            get { return Ints["usertwoid"]; }
            set { Ints["usertwoid"] = value; }
        }

        /// <summary>
        /// A stored 0 means unassigned. The first read then picks a random id from 1 to 99999 and
        /// persists it, so later reads return the same id. Assigning 0 makes the next read generate
        /// a new one.
        /// </summary>
        public int User2ID
        {
            get
            {
                if (_user2ID == 0)
                {
                    Random R = new Random();
                    _user2ID = R.Next(1, 100000);
                }
                return _user2ID;
            }
            set { _user2ID = value;  }
        }

        private readonly string deviceIdKey = "deviceid";

        /// <summary>
        /// Only a changed time is written and notified. Because it is stored through PersistJson,
        /// an unset or unreadable entry reads as DateTime.MinValue, the same value the RobotID
        /// setter writes when the robot is cleared.
        /// </summary>
        public DateTime LastFirmwareUpdateCheck
        {
            get { return lastFirmwareUpdateCheck; }
            set
            {
                if (value != lastFirmwareUpdateCheck)
                {
                    lastFirmwareUpdateCheck = value;
                    Updated();
                }
            }
        }

        DateTime lastFirmwareUpdateCheck
        {
            get { return DateTimes["lastfirmwareupdatecheck"]; }
            set { DateTimes["lastfirmwareupdatecheck"] = value; }
        }

        string pushNotificationCategoriesKey = "pushNotificationCategories";
        /// <summary>
        /// Unlike PersistJson, a missing entry returns null instead of a default value, and the
        /// default serializer settings are used. A parse error reaches the caller instead of being
        /// swallowed.
        /// </summary>
        public PersistPushNotificationCategories PushNotificationCategories
        {
            get
            {
                string jsonSerializedObject = PlatformSpecific.Instance.StorageStringForKey(pushNotificationCategoriesKey);

                if (jsonSerializedObject == null) return null;
                else return JsonConvert.DeserializeObject<PersistPushNotificationCategories>(jsonSerializedObject);
            }

            set { PlatformSpecific.Instance.StorageSetString(JsonConvert.SerializeObject(value), pushNotificationCategoriesKey); }
        }

        /// <summary>
        /// Clears the robot through the RobotID setter, so listeners are notified and the firmware
        /// check time is reset.
        /// </summary>
        internal void Disconnect()
        {
            RobotID = null;
        }
    }
}
