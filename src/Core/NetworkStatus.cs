/*
 * Reachability states: not reachable, via carrier data network, or via WiFi.
 */
namespace cyriLia.Certificati.Core
{
  public enum NetworkStatus
  {
    NotReachable,
    ReachableViaCarrierDataNetwork,
    ReachableViaWiFiNetwork
  }
}
