/*
 * Reports connectivity by asking Android's ConnectivityManager for the active network on every
 * call, with nothing cached between calls. Each method reads the type or connection flag of that
 * single active network. The file also declares EventArgs<T>, the payload type of
 * Context.AccountLogged.
 */
using Android.Content;
using Android.App;
using Android.Net;
using Java.Net;

namespace cyriLia.Certificati.Core
{
    /// <summary>
    /// Stato di connessione a internet
    /// </summary>
    public static class Reachability
    {
        public static bool IsHostReachable(string host)
        {            
            var cm = (ConnectivityManager)Android.App.Application.Context.GetSystemService(Android.Content.Context.ConnectivityService);
            // Returns true whenever the active network reports connected, whatever its type.
            if (cm.ActiveNetworkInfo != null && cm.ActiveNetworkInfo.IsConnected)
            {
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// Indirizzo da controllare di default
        /// </summary>
		public static string HostName = "www.google.com";

        /// <summary>
        /// Stato di connessione corrente
        /// </summary>
        /// <returns>Stato di connessione</returns>
        public static NetworkStatus InternetConnectionStatus()
        {
            var cm = (ConnectivityManager)Android.App.Application.Context.GetSystemService(Android.Content.Context.ConnectivityService);
            // The connection flag is not checked here, so an active network that is still
            // connecting is classified by its type alone.
            if (cm.ActiveNetworkInfo != null)
            {
                // Wi-Fi is tested first and any mobile variant counts as carrier data. Other
                // types, such as Ethernet or Bluetooth, fall through to NotReachable.
                if (cm.ActiveNetworkInfo.Type == ConnectivityType.Wifi)
                    return NetworkStatus.ReachableViaWiFiNetwork;
                else if (
                   cm.ActiveNetworkInfo.Type == ConnectivityType.Mobile
                   || cm.ActiveNetworkInfo.Type == ConnectivityType.MobileDun
                   || cm.ActiveNetworkInfo.Type == ConnectivityType.MobileHipri
                   || cm.ActiveNetworkInfo.Type == ConnectivityType.MobileMms
                   || cm.ActiveNetworkInfo.Type == ConnectivityType.MobileSupl
                   )
                    return NetworkStatus.ReachableViaCarrierDataNetwork;
            }
            return NetworkStatus.NotReachable;
        }

        /// <summary>
        /// Stato della connessione locale wifi
        /// </summary>
        /// <returns>Stato connessione locale wifi</returns>
        public static NetworkStatus LocalWifiConnectionStatus()
        {
            var cm = (ConnectivityManager)Android.App.Application.Context.GetSystemService(Android.Content.Context.ConnectivityService);
            // Only Wi-Fi counts, so a device on mobile data alone reports NotReachable here.
            if (cm.ActiveNetworkInfo != null && cm.ActiveNetworkInfo.Type == ConnectivityType.Wifi)
            {
                return NetworkStatus.ReachableViaWiFiNetwork;
            }
            return NetworkStatus.NotReachable;
        }
    }
    /// <summary>
    /// Gestisce gli eventi
    /// </summary>
    /// <typeparam name="T"> Tipo di risultato </typeparam>
    public class EventArgs<T> : System.EventArgs
    {
        /// <summary>
        /// Context.OnAccountLogged stores the saved Account here.
        /// </summary>
        public T Result { get; set; }
    }
}
