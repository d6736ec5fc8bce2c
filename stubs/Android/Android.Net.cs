// Stand-in of Android.Net and Android.Net.Wifi: only the members the app calls. The Wi-Fi the
// phone is on is StandIn.Phone's to set (the example or a test does it); a network the app asks
// the phone to join is joined at once.
using System.Collections.Generic;
using System.Linq;
using StandIn;

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        private readonly string uri;

        private Uri(string uri) { this.uri = uri; }

        public static Uri Parse(string uriString) => new Uri(uriString);

        public override string ToString() => uri;
    }

    public enum ConnectivityType { Mobile = 0, Wifi = 1 }

    public enum WifiMode { Full = 1 }

    public class Network : Java.Lang.Object
    {
    }

    public class NetworkInfo : Java.Lang.Object
    {
        public ConnectivityType Type { get; internal set; }
    }

    public class ConnectivityManager : Java.Lang.Object
    {
        private static readonly Network wifi = new Network();

        public Network[] GetAllNetworks() => Phone.WifiSsid == null ? new Network[0] : new[] { wifi };

        public NetworkInfo GetNetworkInfo(Network network) => new NetworkInfo { Type = ConnectivityType.Wifi };

        public bool BindProcessToNetwork(Network network) => true;

        public static bool SetProcessDefaultNetwork(Network network) => true;
    }
}

namespace Android.Net.Wifi
{
    public enum KeyManagementType { WpaPsk = 1, None = 0 }

    public enum SupplicantState { Disconnected = 0, Completed = 9 }

    public class WifiConfiguration : Java.Lang.Object
    {
        public Java.Util.BitSet AllowedKeyManagement { get; } = new Java.Util.BitSet();
        public int NetworkId { get; set; } = -1;
        public string PreSharedKey { get; set; }
        public int Priority { get; set; }
        public string Ssid { get; set; }
    }

    public class WifiInfo : Java.Lang.Object
    {
        /// <summary>Quoted, as Android gives it; "&lt;unknown ssid&gt;" when on no network.</summary>
        public string SSID => Phone.WifiSsid == null ? "<unknown ssid>" : "\"" + Phone.WifiSsid + "\"";
        public int NetworkId => Phone.WifiSsid == null ? -1 : 1;
        public SupplicantState SupplicantState => Phone.WifiSsid == null ? SupplicantState.Disconnected : SupplicantState.Completed;
    }

    public class WifiManager : Java.Lang.Object
    {
        public const string ActionPickWifiNetwork = "android.net.wifi.PICK_WIFI_NETWORK";

        private readonly List<WifiConfiguration> configured = new List<WifiConfiguration>();
        private WifiConfiguration enabled;

        public bool IsWifiEnabled { get; private set; } = true;
        public WifiInfo ConnectionInfo => new WifiInfo();
        public IList<WifiConfiguration> ConfiguredNetworks => configured.ToList();

        public bool SetWifiEnabled(bool enabled)
        {
            // Only the flag changes: the phone stays on its network, which Android leaves when
            // Wi-Fi is turned off.
            IsWifiEnabled = enabled;
            return true;
        }

        public int AddNetwork(WifiConfiguration config)
        {
            if (config.Ssid == null)
            {
                return -1;
            }
            configured.RemoveAll(c => c.Ssid == config.Ssid);
            config.NetworkId = configured.Count + 2;
            configured.Add(config);
            return config.NetworkId;
        }

        /// <summary>
        /// Stores nothing and only hands back the id, while Android saves the changed settings.
        /// </summary>
        public int UpdateNetwork(WifiConfiguration config) => config.NetworkId;

        public bool SaveConfiguration() => true;

        public bool EnableNetwork(int netId, bool attemptConnect)
        {
            enabled = configured.FirstOrDefault(c => c.NetworkId == netId);
            return enabled != null;
        }

        /// <summary>
        /// The phone stays on its network, unlike Android, which drops it.
        /// </summary>
        public bool Disconnect() => true;

        public bool Reconnect()
        {
            if (enabled != null)
            {
                Phone.WifiSsid = enabled.Ssid.Trim('"');
            }
            return true;
        }

        public WifiLock CreateWifiLock(WifiMode lockType, string tag) => new WifiLock();

        public class WifiLock : Java.Lang.Object
        {
        }
    }
}
