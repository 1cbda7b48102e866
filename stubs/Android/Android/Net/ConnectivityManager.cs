// Stand-in for Mono.Android's Android.Net.ConnectivityManager and NetworkInfo: the device's one
// network, on by default; the device (or a test) switches it with IsNetworkOn.
namespace Android.Net
{
    public enum ConnectivityType { Mobile = 0, Wifi = 1, MobileMms = 2, MobileSupl = 3, MobileDun = 4, MobileHipri = 5, Ethernet = 9 }

    public class NetworkInfo
    {
        public bool IsConnected => true;
        public ConnectivityType Type => ConnectivityType.Wifi;
    }

    public class ConnectivityManager
    {
        internal static readonly ConnectivityManager Instance = new ConnectivityManager();

        public static bool IsNetworkOn { get; set; } = true;

        public NetworkInfo ActiveNetworkInfo => IsNetworkOn ? new NetworkInfo() : null;
    }
}
