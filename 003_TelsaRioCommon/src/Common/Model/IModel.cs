/*
 * Shared enumerations for the model: login messages, power and battery levels, several robot
 * message-code tables, robot status, thumbprint state and cleaning commands, plus an interface for
 * account credentials. The code tables reuse largely the same member names with different numbers,
 * so a raw code only has meaning against the table it came from. Types are declared in two
 * namespaces, TelsaRio.Common.Common.Model and TelsaRio.Common.Common.
 */
namespace TelsaRio.Common.Common.Model
{
    public enum GMessage
    {
        /// <summary>
        /// None is 0, the default for an unset GMessage; the other members count up from 1.
        /// </summary>
        None,
        NoCloudAccountByThatEmail,
        ProbablyNoInternet,
        EmailAddressNoMatch,
        WrongPassword,
        WrongEmailOrPassword,
        CookieErrorTryAgain
    }

    public enum PowerLevel
    {
        /// <summary>
        /// Numbered 1 to 3, so default(PowerLevel), which is 0, matches no named member and
        /// Enum.IsDefined returns false for it.
        /// </summary>
        Low = 1,
        Medium = 2,
        High = 3,
    }

    public enum BatteryStatus
    {
        /// <summary>
        /// Values rise from Dead = 1 to High = 6, so a test like status &lt;= BatteryStatus.Low
        /// selects Dead, CriticalLow and Low.
        /// </summary>
        Dead = 1,
        CriticalLow = 2,
        Low = 3,
        Medium = 4,
        Normal = 5,
        High = 6,
    }

    public enum OBMinor
    {
        /// <summary>
        /// _FAILED_ is 0, the default value, while every other member of this enum is negative.
        /// </summary>
        _FAILED_ = 0,
        /// <summary>
        /// Members fall into bands: -1000 to -971, -2000 to -1998, -3000 to -2989, -4000 to -3999
        /// and -5000 to -4999. Each band counts up by one from its base, for example HELLO = -3000
        /// and SET_ROBOT_NAME_REQUEST = -2999.
        /// </summary>
        PING = -1000,
        PONG = -999,
        GET_ADDRESS_REQUEST = -998,
        GET_NETWORKS_LIST = -997,
        SET_HOME_WIFI_RESPONSE = -996,
        HOME_WIFI_SETUP_DONE = -995,
        SET_LOCAL_ROBOT_PASSWORD_RESPONSE = -994,
        SET_ROBOT_CLOUDPASSWORD_RESPONSE = -993,
        COMPLETE_SETUP_DONE = -992,
        LOCAL_ROBOT_PASSWORD_RESPONSE = -991,
        GET_FIRMWARE_VERSION = -990,
        GET_ROBOT_NAME_REQUEST = -989,
        GET_ROBOT_STATUS_REQUEST = -988,
        ROBOT_STATUS_EVENT = -987,
        CLEANING_COMMAND_REQUEST = -986,
        CLEANING_COMMAND_RESPONSE = -985,
        GET_BATTERY_STATUS_REQUEST = -984,
        BATTERY_STATUS_EVENT = -983,
        GET_SCHEDULE_REQUEST = -982,
        SET_TIME_ZONE_RESPONSE = -981,
        GET_MESSAGE_LIST_REQUEST = -980,
        ACKNOWLEDGE_MESSAGE_REQUEST = -979,
        ACKNOWLEDGE_MESSAGE_RESPONSE = -978,
        GET_ROBOT_SETTINGS_REQUEST = -977,
        SET_ROBOT_SETTINGS_RESPONSE = -976,
        /// <summary>
        /// This table has no dustbin codes, so GET_POWER_MODE_REQUEST sits at -975 (base -1000 plus
        /// 25), while OBMinor_2019041001 puts it at 1027.
        /// </summary>
        GET_POWER_MODE_REQUEST = -975,
        SET_POWER_MODE_REQUEST = -974,
        SET_POWER_MODE_RESPONSE = -973,
        POWER_MODE_EVENT = -972,
        GET_CAPABILITIES_REQUEST = -971,
        SET_HOME_WIFI_CLEAR_REQUEST = -2000,
        NETWORKS_LIST = -1999,
        COOKIE_SIGN_RESPONSE = -1998,
        HELLO = -3000,
        SET_ROBOT_NAME_REQUEST = -2999,
        ROBOT_NAME_EVENT = -2998,
        SET_ROBOT_CLOUDPASSWORD_CLEAR_REQUEST = -2997,
        SET_LOCAL_ROBOT_PASSWORD_REQUEST = -2996,
        LOCAL_ROBOT_PASSWORD = -2995,
        COOKIE_SIGN_REQUEST = -2994,
        SET_TIME_ZONE = -2993,
        MESSAGE_LIST_EVENT = -2992,
        ROBOT_SETTINGS_EVENT = -2991,
        SET_ROBOT_SETTINGS_REQUEST = -2990,
        GET_CAPABILITIES_RESPONSE = -2989,
        FIRMWARE_VERSION_RESPONSE = -4000,
        GET_ADDRESS_RESPONSE = -3999,
        SCHEDULE_EVENT = -5000,
        SET_SCHEDULE_REQUEST = -4999,
    }

    public enum OBMinor_2016100701
    {
        /// <summary>
        /// Positive bands start at 1000, 2000, 3000, 4000 and 5000 and count up by one. This table
        /// ends the 1000 band at SET_ROBOT_SETTINGS_RESPONSE = 1024 and has no power-mode or
        /// capabilities codes.
        /// </summary>
        PING = 1000,
        PONG = 1001,
        GET_ADDRESS_REQUEST = 1002,
        GET_NETWORKS_LIST = 1003,
        SET_HOME_WIFI_RESPONSE = 1004,
        HOME_WIFI_SETUP_DONE = 1005,
        SET_LOCAL_ROBOT_PASSWORD_RESPONSE = 1006,
        SET_ROBOT_CLOUDPASSWORD_RESPONSE = 1007,
        COMPLETE_SETUP_DONE = 1008,
        LOCAL_ROBOT_PASSWORD_RESPONSE = 1009,
        GET_FIRMWARE_VERSION = 1010,
        GET_ROBOT_NAME_REQUEST = 1011,
        GET_ROBOT_STATUS_REQUEST = 1012,
        ROBOT_STATUS_EVENT = 1013,
        CLEANING_COMMAND_REQUEST = 1014,
        CLEANING_COMMAND_RESPONSE = 1015,
        GET_BATTERY_STATUS_REQUEST = 1016,
        BATTERY_STATUS_EVENT = 1017,
        GET_SCHEDULE_REQUEST = 1018,
        SET_TIME_ZONE_RESPONSE = 1019,
        GET_MESSAGE_LIST_REQUEST = 1020,
        ACKNOWLEDGE_MESSAGE_REQUEST = 1021,
        ACKNOWLEDGE_MESSAGE_RESPONSE = 1022,
        GET_ROBOT_SETTINGS_REQUEST = 1023,
        SET_ROBOT_SETTINGS_RESPONSE = 1024,
        SET_HOME_WIFI_CLEAR_REQUEST = 2000,
        NETWORKS_LIST = 2001,
        COOKIE_SIGN_RESPONSE = 2002,
        HELLO = 3000,
        SET_ROBOT_NAME_REQUEST = 3001,
        ROBOT_NAME_EVENT = 3002,
        SET_ROBOT_CLOUDPASSWORD_CLEAR_REQUEST = 3003,
        SET_LOCAL_ROBOT_PASSWORD_REQUEST = 3004,
        LOCAL_ROBOT_PASSWORD = 3005,
        COOKIE_SIGN_REQUEST = 3006,
        SET_TIME_ZONE = 3007,
        MESSAGE_LIST_EVENT = 3008,
        ROBOT_SETTINGS_EVENT = 3009,
        SET_ROBOT_SETTINGS_REQUEST = 3010,
        FIRMWARE_VERSION_RESPONSE = 4000,
        GET_ADDRESS_RESPONSE = 4001,
        SCHEDULE_EVENT = 5000,
        SET_SCHEDULE_REQUEST = 5001,
    }
    public enum OBMinor_2016062801
    {
        PING = 1000,
        PONG = 1001,
        GET_ADDRESS_REQUEST = 1002,
        GET_NETWORKS_LIST = 1003,
        SET_HOME_WIFI_RESPONSE = 1004,
        HOME_WIFI_SETUP_DONE = 1005,
        SET_LOCAL_ROBOT_PASSWORD_RESPONSE = 1006,
        SET_ROBOT_CLOUDPASSWORD_RESPONSE = 1007,
        COMPLETE_SETUP_DONE = 1008,
        LOCAL_ROBOT_PASSWORD_RESPONSE = 1009,
        GET_FIRMWARE_VERSION = 1010,
        GET_ROBOT_NAME_REQUEST = 1011,
        GET_ROBOT_STATUS_REQUEST = 1012,
        ROBOT_STATUS_EVENT = 1013,
        CLEANING_COMMAND_REQUEST = 1014,
        CLEANING_COMMAND_RESPONSE = 1015,
        GET_BATTERY_STATUS_REQUEST = 1016,
        BATTERY_STATUS_EVENT = 1017,
        /// <summary>
        /// START_WIFIUPGRADE takes 1018 here, which shifts later names: GET_SCHEDULE_REQUEST is
        /// 1019 and SET_TIME_ZONE_RESPONSE is 1022, against 1018 and 1019 in OBMinor_2016100701.
        /// Casting a raw value between these enums can therefore land on a different name.
        /// </summary>
        START_WIFIUPGRADE = 1018,
        GET_SCHEDULE_REQUEST = 1019,
        GET_LAST_EVENT_TIMESTAMP_REQUEST = 1020,
        GET_ACTION_COMM_LIST_REQUEST = 1021,
        SET_TIME_ZONE_RESPONSE = 1022,
        SET_HOME_WIFI_CLEAR_REQUEST = 2000,
        NETWORKS_LIST = 2001,
        COOKIE_SIGN_RESPONSE = 2002,
        HELLO = 3000,
        SET_ROBOT_NAME_REQUEST = 3001,
        ROBOT_NAME_EVENT = 3002,
        SET_ROBOT_CLOUDPASSWORD_CLEAR_REQUEST = 3003,
        SET_LOCAL_ROBOT_PASSWORD_REQUEST = 3004,
        LOCAL_ROBOT_PASSWORD = 3005,
        COOKIE_SIGN_REQUEST = 3006,
        SET_TIME_ZONE = 3007,
        /// <summary>
        /// This table uses 3008 and 3009 for LAST_EVENT_TIMESTAMP_EVENT and ACTION_COMM_LIST_EVENT,
        /// codes the other positive tables give to MESSAGE_LIST_EVENT and ROBOT_SETTINGS_EVENT.
        /// </summary>
        LAST_EVENT_TIMESTAMP_EVENT = 3008,
        ACTION_COMM_LIST_EVENT = 3009,
        FIRMWARE_VERSION_RESPONSE = 4000,
        GET_ADDRESS_RESPONSE = 4001,
        SCHEDULE_EVENT = 5000,
        SET_SCHEDULE_REQUEST = 5001,
    }

    public enum OBMinor_2019041001
    {
        PING = 1000,
        PONG = 1001,
        GET_ADDRESS_REQUEST = 1002,
        GET_NETWORKS_LIST = 1003,
        SET_HOME_WIFI_RESPONSE = 1004,
        HOME_WIFI_SETUP_DONE = 1005,
        SET_LOCAL_ROBOT_PASSWORD_RESPONSE = 1006,
        SET_ROBOT_CLOUDPASSWORD_RESPONSE = 1007,
        COMPLETE_SETUP_DONE = 1008,
        LOCAL_ROBOT_PASSWORD_RESPONSE = 1009,
        GET_FIRMWARE_VERSION = 1010,
        GET_ROBOT_NAME_REQUEST = 1011,
        GET_ROBOT_STATUS_REQUEST = 1012,
        ROBOT_STATUS_EVENT = 1013,
        CLEANING_COMMAND_REQUEST = 1014,
        CLEANING_COMMAND_RESPONSE = 1015,
        GET_BATTERY_STATUS_REQUEST = 1016,
        BATTERY_STATUS_EVENT = 1017,
        GET_SCHEDULE_REQUEST = 1018,
        SET_TIME_ZONE_RESPONSE = 1019,
        GET_MESSAGE_LIST_REQUEST = 1020,
        ACKNOWLEDGE_MESSAGE_REQUEST = 1021,
        ACKNOWLEDGE_MESSAGE_RESPONSE = 1022,
        GET_ROBOT_SETTINGS_REQUEST = 1023,
        SET_ROBOT_SETTINGS_RESPONSE = 1024,
        /// <summary>
        /// Extends the 1000 band up to 1031 with dustbin, power-mode and capabilities codes, and
        /// adds GET_CAPABILITIES_RESPONSE = 3011 to the 3000 band.
        /// </summary>
        GET_DUSTBIN_STATUS_REQUEST = 1025,
        DUSTBIN_STATUS_EVENT = 1026,
        GET_POWER_MODE_REQUEST = 1027,
        SET_POWER_MODE_REQUEST = 1028,
        SET_POWER_MODE_RESPONSE = 1029,
        POWER_MODE_EVENT = 1030,
        GET_CAPABILITIES_REQUEST = 1031,
        SET_HOME_WIFI_CLEAR_REQUEST = 2000,
        NETWORKS_LIST = 2001,
        COOKIE_SIGN_RESPONSE = 2002,
        HELLO = 3000,
        SET_ROBOT_NAME_REQUEST = 3001,
        ROBOT_NAME_EVENT = 3002,
        SET_ROBOT_CLOUDPASSWORD_CLEAR_REQUEST = 3003,
        SET_LOCAL_ROBOT_PASSWORD_REQUEST = 3004,
        LOCAL_ROBOT_PASSWORD = 3005,
        COOKIE_SIGN_REQUEST = 3006,
        SET_TIME_ZONE = 3007,
        MESSAGE_LIST_EVENT = 3008,
        ROBOT_SETTINGS_EVENT = 3009,
        SET_ROBOT_SETTINGS_REQUEST = 3010,
        GET_CAPABILITIES_RESPONSE = 3011,
        FIRMWARE_VERSION_RESPONSE = 4000,
        GET_ADDRESS_RESPONSE = 4001,
        SCHEDULE_EVENT = 5000,
        SET_SCHEDULE_REQUEST = 5001,
    }

    /// <summary>
    /// Implemented by account types that expose an email and password pair, each readable and
    /// writable.
    /// </summary>
    public interface IAccountBase
    {
        string Email { get; set; }
        string AccountPassword { get; set; }
    }
}

namespace TelsaRio.Common.Common
{
    public enum RobotStatus
    {
        /// <summary>
        /// Cleaning is 1 and later members count up implicitly, so Charging is 9, Offline is 15 and
        /// IncompatibleFirmwareVersion is 16; inserting a member shifts every value after it.
        /// </summary>
        Cleaning = 1,
        PausedCleaning,
        SpotCleaning,
        PausedSpotCleaning,
        Return,
        PausedReturn,
        ReturnForPitstop,
        PausedReturnForPitstop,
        Charging,
        Sleeping,
        Error,
        Pitstop,
        ManualSteering,
        FWUpgrade,
        Offline,
        IncompatibleFirmwareVersion
    }

    public enum ThumbprintStatus
    {
        NotSet = 0,     // OLD SOFT AND NEW SOFT: !set!
        Invalid = 1,    // OLD SOFT: invalid
        Valid = 2      // OLD SOFT: valid
    }

    public enum CleaningCommand
    {
        /// <summary>
        /// Runs from Play = 1 to Stop = 5; as with RobotStatus, 0 has no name.
        /// </summary>
        Play = 1,
        Spot,
        Home,
        Pause,
        Stop,
    }
}
